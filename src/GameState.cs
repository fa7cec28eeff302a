/*
 * Holds the shared state of a four-seat betting game played over holes: seats, dealer and turn
 * indexes, pot and winnings flags. The state can be overwritten from JSON by Deserialize, and the
 * Photon ID search links network players to seats. Joining players claim the first DISCONNECTED
 * seat or reuse the seat that already holds their ID. A new hole resets every occupied seat to
 * WAITING. PrepareGameStateForBetting then picks the dealer and first bettor, and
 * GetPreviousBetAmount walks backwards from the current seat to find the amount still owed.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameState {
	/// <summary>
	/// Seat array, fixed at four by default; Deserialize can replace it with whatever length the
	/// JSON carries.
	/// </summary>
	public GameState.Player[] playerList = new GameState.Player[4];
	public SessionManager.GamePhase gamePhase;
	public int masterID;
	/// <summary>
	/// Seat index into playerList, not a Photon ID.
	/// </summary>
	public int currentPlayer;
	public int currentDealer;
	public int betStarter;
	public int pot;
	/// <summary>
	/// Receives the hole number passed to PrepairGameStateForNewHole.
	/// </summary>
	public int hole;
	public int shot;
	public bool winningsCalculated;
	public int numberOfWinners;
	
    public GameState() { }
    
	//Resyncs the gameState with the one in the JSON data
	public void Deserialize(string json){
		// Writes the JSON values into this same instance, so references held elsewhere keep seeing
		// the updated state.
		JsonUtility.FromJsonOverwrite(json, this);
	}

    /// <summary>
    /// Linear search by Photon ID that returns the seat index, or -1 when no seat holds that ID.
    /// </summary>
    public int GetGameStatePlayerPos(int pPhotonPlayerID){
        for (int i = 0; i < playerList.Length; i++){
            if (playerList[i].ID == pPhotonPlayerID){
                return i;
            }
        }
        Debug.Log("Could not find Photon Player ID in Gamestate ");
        return -1;   
    }

	/// <summary>
	/// Advances the dealer at least one seat, wrapping past the last seat, and stops on the first
	/// seat that is IN_ROUND and not all-in. For example, with dealer 3 of 4 seats the next
	/// candidate is 0. If no seat qualifies, the loop runs four steps and ends back on the starting
	/// seat.
	/// </summary>
	public void SetDealer()
	{
		for (int i = 0; i < playerList.Length; i++) {
			currentDealer++;
			if (currentDealer >= playerList.Length) {				
				currentDealer = 0;
			}
			if (playerList[currentDealer].inRound == SessionManager.PlayerState.IN_ROUND && playerList[currentDealer].allIn == false)
			{
				break;
			}
		}
	}

    public void AddNewPlayerToGamestate(PhotonPlayer pPlayer, ExitGames.Client.Photon.Hashtable pPlayerProp){

        // Runs only when the properties carry an Initialized flag that is false; a missing key or
        // true does nothing.
        if (pPlayerProp.ContainsKey("Initialized"))
        {
            if (!(bool)pPlayerProp["Initialized"])
            {
                    int gameStatePlayerPos = GetGameStatePlayerPos(pPlayer.ID);


                    // A player who already holds a seat is left untouched, and if no seat is
                    // DISCONNECTED the player is not added.
                    if (gameStatePlayerPos == -1)
                    {
                        for (int i = 0; i < playerList.Length; i++)
                        {
                            // Because Player is a struct, these writes through playerList[i]
                            // change the stored element in place; copying it to a local first
                            // would lose them.
                            if (playerList[i].inRound == SessionManager.PlayerState.DISCONNECTED)
                            {
                                playerList[i].action = SessionManager.PlayerAction.READY;
                                playerList[i].ID = pPlayer.ID;
                                playerList[i].name = (string)pPlayerProp["Name"];
                                playerList[i].inRound = SessionManager.PlayerState.WAITING;
                                playerList[i].inHole = false;
                                playerList[i].allIn = false;
                                playerList[i].bet = 0;
                                // Bank comes from the player's own custom properties, while name
                                // and portrait come from the passed table.
                                playerList[i].bank = (int)pPlayer.CustomProperties["Bank"];
                                playerList[i].won = 0;
                                playerList[i].odds = string.Empty;
                                playerList[i].uiPosition = string.Empty;
                                playerList[i].ballPosition = new Vector3(0f, 0f, 0f);
                                playerList[i].portraitName = (string)pPlayerProp["PortraitName"];
                                Debug.Log("New player to gamestate playerID: " + pPlayer.ID + " Gamestate pos: " + i);
                                break;

                            }
                        }
                    }

            }    
        }
    }

    /// <summary>
    /// Unlike AddNewPlayerToGamestate, the player is put straight into IN_ROUND, with a starting
    /// odds text and "Tee" as UI position.
    /// </summary>
    public void InsertPlayerInRound(PhotonPlayer pNewPlayer, ExitGames.Client.Photon.Hashtable playerProp){   
        
        int gameStatePlayerPos = GetGameStatePlayerPos(pNewPlayer.ID);


        // An ID already seated reuses its seat below, so a returning player keeps the same index.
        if (gameStatePlayerPos == -1) //new player to session masterclient
        {
            for (int i = 0; i < playerList.Length; i++)
            {
                if (playerList[i].inRound == SessionManager.PlayerState.DISCONNECTED)
                {
                    playerList[i].action = (SessionManager.PlayerAction)playerProp["Action"];
                    playerList[i].ID = pNewPlayer.ID;
                    playerList[i].name = (string)pNewPlayer.CustomProperties["Name"];
                    playerList[i].inRound = SessionManager.PlayerState.IN_ROUND;
                    playerList[i].inHole = false;
                    playerList[i].allIn = false;
                    playerList[i].bet = 0;
                    playerList[i].bank = (int)pNewPlayer.CustomProperties["Bank"];
                    playerList[i].won = 0;
                    playerList[i].odds = "<color=#bcbcbc>Green Chance:  0.08 %</color>";
                    playerList[i].uiPosition = "Tee";
                    playerList[i].ballPosition = new Vector3(0f, 0f, 0f);
                    playerList[i].portraitName = (string)pNewPlayer.CustomProperties["PortraitName"];
                    Debug.Log("Added new player " + pNewPlayer.ID + " in gamestate pos " + i);
                    break;
                    
                }
            }

        }
        else
        {
            //player did not leave publicly so just update the GameState
            
            playerList[gameStatePlayerPos].action = (SessionManager.PlayerAction)playerProp["Action"];
            playerList[gameStatePlayerPos].ID = pNewPlayer.ID;
            playerList[gameStatePlayerPos].name = (string)pNewPlayer.CustomProperties["Name"];
            playerList[gameStatePlayerPos].inRound = SessionManager.PlayerState.IN_ROUND;
            playerList[gameStatePlayerPos].inHole = false;
            playerList[gameStatePlayerPos].allIn = false;
            playerList[gameStatePlayerPos].bet = 0;
            playerList[gameStatePlayerPos].bank = (int)pNewPlayer.CustomProperties["Bank"];
            playerList[gameStatePlayerPos].won = 0;
            playerList[gameStatePlayerPos].odds = "<color=#bcbcbc>Green Chance:  0.08 %</color>";
            playerList[gameStatePlayerPos].uiPosition = "Tee";
            playerList[gameStatePlayerPos].ballPosition = new Vector3(0f, 0f, 0f);
            playerList[gameStatePlayerPos].portraitName = (string)pNewPlayer.CustomProperties["PortraitName"];
            Debug.Log("Update player " + pNewPlayer.ID + " in gamestate pos " + gameStatePlayerPos);
            
        }
    }

	/// <summary>
	/// Must run after seats are marked IN_ROUND. All-in players get CHECK so turn logic can pass
	/// over them, and the others become PENDING.
	/// </summary>
	public void PrepareGameStateForBetting(){

		//Set current action for the players to PENDING or CHECK (for all in players)
		for (int i = 0; i < playerList.Length; i++)
        {
			if (playerList[i].inRound == SessionManager.PlayerState.IN_ROUND)
            {
				if (playerList[i].allIn == true)
                {
					playerList[i].action = SessionManager.PlayerAction.CHECK;
				}
                else
                {
					playerList[i].action = SessionManager.PlayerAction.PENDING;
				}
			}
		}

		// The dealer moves only when the previous dealer's seat is not IN_ROUND; otherwise the
		// same seat deals again.
		if (playerList[currentDealer].inRound != SessionManager.PlayerState.IN_ROUND) // Previous dealer is not in this hole, next player will be the dealer
        {
			int seatsPassed = 0; // after a full turn of all-in seats, the next seat in the round deals
			// Skips seats not in the round and all-in seats. For example, with dealer 1 WAITING,
			// seat 2 all-in and seat 3 in play, the dealer becomes 3. After one full lap the
			// all-in test is dropped, so an all-in seat in the round can then deal.
			while (playerList[currentDealer].inRound != SessionManager.PlayerState.IN_ROUND || (playerList[currentDealer].allIn == true && seatsPassed < playerList.Length))
            {
                    seatsPassed++;
                    currentDealer++;
                    if (currentDealer >= playerList.Length)
                    {
                        currentDealer = 0;
                    }
            }
        }
		// The dealer also acts first, and betStarter records that seat for the betting round.
		currentPlayer = currentDealer;
        betStarter = currentPlayer;
	}

	/// <summary>
	/// Seats that are not DISCONNECTED are reset to WAITING/READY and bets are cleared, but bank
	/// totals carry over to the next hole.
	/// </summary>
	public void PrepairGameStateForNewHole(int newhole){
		winningsCalculated = false;
        numberOfWinners = 0;
        gamePhase = SessionManager.GamePhase.NEWROUND;
		hole = newhole;
        pot = 0;
		//Reset player state
		for (int i = 0; i < playerList.Length; i++) {
			if (playerList[i].inRound != SessionManager.PlayerState.DISCONNECTED) {
				playerList[i].bet = 0;
				playerList[i].won = 0;
				playerList[i].allIn = false;
				playerList[i].inHole = false;
				playerList[i].inRound = SessionManager.PlayerState.WAITING;
				playerList[i].uiPosition = string.Empty;
				playerList[i].odds = string.Empty;
				playerList[i].action = SessionManager.PlayerAction.READY;
			}
		}
	}

	/// <summary>
	/// Always writes seats 0 to 3 by fixed index, so playerList must hold at least four seats. Each
	/// amount is stored in won and also added to that seat's bank.
	/// </summary>
	public void AddPlayerWinnings(int pWinPlayer1, int pWinPlayer2, int pWinPlayer3, int pWinPlayer4, int nrOfWinners){
		playerList[0].won = pWinPlayer1;
		playerList[0].bank += pWinPlayer1;
		playerList[1].won = pWinPlayer2;
		playerList[1].bank += pWinPlayer2;
		playerList[2].won = pWinPlayer3;
		playerList[2].bank += pWinPlayer3;
		playerList[3].won = pWinPlayer4;
		playerList[3].bank += pWinPlayer4;
		winningsCalculated = true;
        numberOfWinners = nrOfWinners;
	}
	
    /// <summary>
    /// Wraps backwards, so from seat 0 it returns the last seat, for example 3 with four seats.
    /// </summary>
    public int GetPreviousPlayer()
    {
        if (currentPlayer == 0)
        {
            return playerList.Length - 1;    
        }
        else
        {
            return (currentPlayer - 1);    
        }
            
    }

    /// <summary>
    /// Walks seats backwards from the one before currentPlayer and wraps through 0. It returns the
    /// amount the current player must add to match the latest RAISE or CALL, never below zero. For
    /// example, if the last raiser bet 50 and the current player has 20 in, it returns 30. A seat
    /// counts only if its ID is still in PhotonNetwork.playerList. If no seat qualifies before the
    /// walk reaches currentPlayer, it returns 0.
    /// </summary>
    public int GetPreviousBetAmount (){
        for (int i = GetPreviousPlayer(); i != currentPlayer; i--)
        {
            if (playerList[i].inRound == SessionManager.PlayerState.IN_ROUND)
            {
                if (playerList[i].action == SessionManager.PlayerAction.RAISE || playerList[i].action == SessionManager.PlayerAction.CALL)
                {
                    for (int k = 0; k < PhotonNetwork.playerList.Length; k++)
                    {
                        if (PhotonNetwork.playerList[k].ID == playerList[i].ID)
                        {
                            return (playerList[i].bet - playerList[currentPlayer].bet > 0) ? (playerList[i].bet - playerList[currentPlayer].bet) : 0;
                        }
                    }   
                }
                else if (playerList[i].action == SessionManager.PlayerAction.ALLIN)
                {
                    // For an all-in seat, the seat just before it is checked too. If that seat bet
                    // more, its bet is the amount to match, since an all-in can be smaller than
                    // the bet it answered.
                    int j = i - 1;
                    if (j < 0)
                    {
                        j = playerList.Length - 1;    
                    }
                    if (playerList[j].bet > playerList[i].bet)
                    {
                        for (int k = 0; k < PhotonNetwork.playerList.Length; k++)
                        {
                            if (PhotonNetwork.playerList[k].ID == playerList[j].ID)
                            {
                                return (playerList[j].bet - playerList[currentPlayer].bet > 0) ? (playerList[j].bet - playerList[currentPlayer].bet) : 0;
                            }
                        }  
                    }
                    else
                    {
                        for (int k = 0; k < PhotonNetwork.playerList.Length; k++)
                        {
                            if (PhotonNetwork.playerList[k].ID == playerList[i].ID)
                            {
                                return (playerList[i].bet - playerList[currentPlayer].bet > 0) ? (playerList[i].bet - playerList[currentPlayer].bet) : 0;
                            }
                        }  
                    }
                }
            }
            if (i == 0)
            {
                // Set to Length so the loop's decrement lands on the last seat, which continues
                // the backward wrap.
                i = playerList.Length;
            }
        }
        return 0;
    }
    
    
    /// <summary>
    /// Per-seat data kept as a value type, so it is serialized inline inside GameState's JSON.
    /// </summary>
    [System.Serializable]
	public struct Player {
		public int ID;
		public string name;
		public int bet;
		public SessionManager.PlayerAction action;
		public bool master;
		/// <summary>
		/// Despite its name this holds the seat's state (DISCONNECTED, WAITING, IN_ROUND), and that
		/// state decides whether the seat is free for a joining player.
		/// </summary>
		public SessionManager.PlayerState inRound;
		public bool inHole;
		public bool allIn;
		public int won;
		public int bank;
		public string odds;
		public string uiPosition;
		public Vector3 ballPosition;
		public string portraitName;
	}
}
