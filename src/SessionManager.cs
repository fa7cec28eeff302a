/*
 * Runs the networked turn loop of a betting golf game over Photon. The master client owns the
 * authoritative GameState. It serializes that state as JSON into the room's "GameState" custom
 * property, and every client rebuilds its own copy from that property. Players never write the
 * shared state directly: they publish their choices (Action, Bet, Bank, InRound, BallPosition and
 * similar keys) as their own player custom properties, which the master folds into GameState
 * before republishing. Each room update lets the master advance the phase and lets each client
 * choose its UI, while the remaining methods settle the pot and handle cameras and ball placement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Singleton that runs on every client. Only the master client edits and publishes gameState; the
/// other clients just read back what the master sent.
/// </summary>
public class SessionManager : SimpleSingletonBehaviour<SessionManager>
{
    /// <summary>
    /// The master's handlers move between INITIALIZE, NEWROUND, BET, SWING and RESOLVE. WAIT is
    /// matched but does nothing, and neither handler matches ANTE.
    /// </summary>
    public enum GamePhase
    {
        INITIALIZE,
        NEWROUND,
        WAIT,
        ANTE,
        BET,
        SWING,
        RESOLVE,
    }

    /// <summary>
    /// IN_ROUND marks a seat that takes part in the current hole. WAITING marks an occupied seat
    /// that is out, for example after a fold or the master before anteing. DISCONNECTED marks an
    /// empty seat. SetNextActivePlayer skips both non-IN_ROUND values.
    /// </summary>
    public enum PlayerState
    {
        IN_ROUND,
        WAITING,
        DISCONNECTED
    }

    /// <summary>
    /// Actions are sent in player properties and read back through (PlayerAction)(int) casts and
    /// int comparisons, so the order of these members is what every client relies on.
    /// </summary>
    public enum PlayerAction
    {
        PENDING,
        ALLIN,
        ANTE,
        CALL,
        CHECK,
        FOLD,
        RAISE,
        READY,
        SWING,
        JOINED,
    }

    /// <summary>
    /// The local copy of the shared state. The master edits it and publishes it; on every client it
    /// is overwritten from the room property by DeserializeGameState.
    /// </summary>
    private GameState gameState = new GameState();
    public GolferManager _GolferManager;
    public BallManager _BallManager;
    /// <summary>
    /// GoToNextHole wraps back to hole 1 after this many holes, and CamerasOff disables the
    /// per-hole cameras for holes 1 through this number.
    /// </summary>
    public int _MaxHoles = 9;
    private GameObject _CameraMain;
    private GameObject _CameraGolfer;
    /// <summary>
    /// SetCurrentMarker moves this value into _PreviousMarker before storing the new marker.
    /// </summary>
    public string _CurrentMarker = "H1-Tee";
    public string _PreviousMarker = "H1-Tee";
    /// <summary>
    /// Handle to the master's per-turn bet timeout. It is set to null when the timeout fires, so
    /// StopMasterTimer only stops a timer that is still running.
    /// </summary>
    Coroutine masterTimer;
    /// <summary>
    /// Handle to this client's automatic-swing timeout, stopped when the player swings or the hole
    /// resolves.
    /// </summary>
    Coroutine clientSwingTimer;
    /// <summary>
    /// Built in Init from the room's MaxBet value. It stays null when MaxBet is neither "No Limit"
    /// nor "Pot Limit".
    /// </summary>
    SessionSettings sessionSettings;
    public SessionSettings SessionSettings => sessionSettings;

    public GameState GetGamestate()
    {
        return gameState;
    }

    protected override void Init()
    {        
        // MaxBet and Ante are read as strings from the room's custom properties. Ante must parse
        // as an int, for example "50" gives an ante of 50, or int.Parse throws.
        if ((string)PhotonNetwork.room.CustomProperties["MaxBet"] == "No Limit")
        {
            sessionSettings = new SessionSettings(SessionSettings.GameMode.NOLIMIT, int.Parse((string)PhotonNetwork.room.CustomProperties["Ante"]));
        }
        else if ((string)PhotonNetwork.room.CustomProperties["MaxBet"] == "Pot Limit")
        {
            sessionSettings = new SessionSettings(SessionSettings.GameMode.POTLIMIT, int.Parse((string)PhotonNetwork.room.CustomProperties["Ante"]));
        }

        // Only the master seeds the shared state; the other clients pick it up from the room
        // property the master publishes.
        if (PhotonNetwork.isMasterClient)
        {
            SetupGameState();
        }
    }

    /// <summary>
    /// Looks up scene objects by name, so GolferHolder and GolfBallSmall must exist or the
    /// GetComponent calls fail. It then marks this player as initialized, makes sure the overview
    /// wait screen is shown, and on the master starts the first round.
    /// </summary>
    void Start()
    {
        //Get References
        _GolferManager = GameObject.Find("GolferHolder").GetComponent<GolferManager>();
        _BallManager = GameObject.Find("GolfBallSmall").GetComponent<BallManager>();
        _CameraMain = GameObject.Find("MainCamera");
        _CameraGolfer = GameObject.Find("GolferCamera");

        //Set Custom Properties timer to true now we can manage our state properly
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add("Initialized", true);
        PhotonNetwork.player.SetCustomProperties(table);

        //If Session UI is not already in Overview set it to wait
        if (SessionUI.Instance.CurrentState != SessionUIState.OVERVIEW_WAIT)
        {
            SessionUI.Instance.SetState(SessionUIState.OVERVIEW_WAIT);
        }

        // The master goes straight from INITIALIZE to NEWROUND and republishes, and only then
        // opens the room so more players can join.
        if (PhotonNetwork.isMasterClient)
        {
            //Player Masterclient starts new round magicly
            gameState.gamePhase = GamePhase.NEWROUND; //Newround                
            SendGameStateToRoom();
            PhotonNetwork.room.IsOpen = true;
        }
    }

    /// <summary>
    /// Clears every seat to empty DISCONNECTED defaults and resets the pot and turn counters to
    /// start at hole 1. It then seats the master and publishes the result. This must run before
    /// Start switches the phase to NEWROUND.
    /// </summary>
    private void SetupGameState()
    {
        gameState.gamePhase = GamePhase.INITIALIZE;
        gameState.masterID = 0;
        gameState.currentPlayer = 0;
        gameState.currentDealer = 75;
        gameState.betStarter = 0;
        gameState.pot = 0;
        gameState.hole = 1;

        for (int i = 0; i < gameState.playerList.Length; i++)
        {
            gameState.playerList[i].ID = 0;
            gameState.playerList[i].name = string.Empty;
            gameState.playerList[i].bet = 0;
            gameState.playerList[i].bank = 0;
            gameState.playerList[i].won = 0;
            gameState.playerList[i].master = false;
            gameState.playerList[i].inRound = PlayerState.DISCONNECTED;
            gameState.playerList[i].inHole = false;
            gameState.playerList[i].allIn = false;
            gameState.playerList[i].action = PlayerAction.READY;
            gameState.playerList[i].odds = string.Empty;
            gameState.playerList[i].uiPosition = string.Empty;
            gameState.playerList[i].ballPosition = new Vector3(0,0,0);
            gameState.playerList[i].portraitName = string.Empty;
        }

        // Seat 0 becomes the master's because masterID was just set to 0. WAITING keeps the master
        // out of the round until it antes. Name and PortraitName must be strings and Bank must be
        // an int in the master's player properties, or these casts throw.
        gameState.playerList[gameState.masterID].master = true;
        gameState.playerList[gameState.masterID].inRound = PlayerState.WAITING; //Master is waiting
        gameState.playerList[gameState.masterID].ID = PhotonNetwork.player.ID;
        gameState.playerList[gameState.masterID].name = (string)PhotonNetwork.player.CustomProperties["Name"];
        gameState.playerList[gameState.masterID].bank = (int)PhotonNetwork.player.CustomProperties["Bank"];
        gameState.playerList[gameState.masterID].portraitName = (string)PhotonNetwork.player.CustomProperties["PortraitName"];

        SendGameStateToRoom();
    }

    /// <summary>
    /// Serializes the whole GameState with JsonUtility (pretty-printed) under the single
    /// "GameState" key. Every change therefore replaces the entire shared state rather than
    /// individual fields.
    /// </summary>
    private void SendGameStateToRoom()
    {
        string json = JsonUtility.ToJson(gameState, true);
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add("GameState", json);
        PhotonNetwork.room.SetCustomProperties(table);
    }

    /// <summary>
    /// Both branches read the room's current property rather than the changed hashtable. An update
    /// that did not touch "GameState", such as a CurrentHole-only change, still refreshes the local
    /// copy and the UI.
    /// </summary>
    private void UpdateGameState(ExitGames.Client.Photon.Hashtable roomChanges)
    {
        if (roomChanges.ContainsKey("GameState")) //might not be the case with ballpos changes
        {
            DeserializeGameState((string)PhotonNetwork.room.CustomProperties["GameState"]);
        }
        else
        {
            UpdateGameState();
        }
    }

    private void UpdateGameState()
    {
        DeserializeGameState((string)PhotonNetwork.room.CustomProperties["GameState"]);
    }

    /// <summary>
    /// The state is applied even before a SessionUI exists; only the UI refresh is skipped in that
    /// case.
    /// </summary>
    private void DeserializeGameState(string json)
    {
        gameState.Deserialize(json);
        if (SessionUI.InstanceExists())
        {
            SessionUI.Instance.UpdateUI(gameState);
        }
        
    }

    /* Master clients part*/

    public void MasterOnPlayerPropertiesChanged(object[] playerChanges)
    {
        // playerChanges carries the changed player at index 0 and its changed properties at index
        // 1.
        PhotonPlayer targetPlayer = playerChanges[0] as PhotonPlayer;
        ExitGames.Client.Photon.Hashtable changedProps = playerChanges[1] as ExitGames.Client.Photon.Hashtable;

        // The room state is reloaded first so the master edits the latest published copy and not
        // one that a previous update has replaced.
        UpdateGameState();

        // Runs for every property change in every phase, before the phase-specific handling below.
        gameState.AddNewPlayerToGamestate(targetPlayer, changedProps);

        Debug.Log("Player " + targetPlayer.ID + " updated its values ");

        switch (gameState.gamePhase)
        {
            case GamePhase.INITIALIZE:
                // do nothing
                break;
            case GamePhase.NEWROUND:
                // In NEWROUND an ANTE action seats the player in the round and adds one ante to
                // the pot. For example, with an ante of 50, three players anteing add 150 in
                // total.
                if (changedProps.ContainsKey("Action") && (int)changedProps["Action"] == (int)PlayerAction.ANTE)
                {
                    gameState.InsertPlayerInRound(targetPlayer, changedProps);
                    IncreasePot(sessionSettings.Ante);

                    if (changedProps.ContainsKey("BallPosition"))
                    {
                        gameState.playerList[gameState.GetGameStatePlayerPos(targetPlayer.ID)].ballPosition = (Vector3)changedProps["BallPosition"];
                    }
                }
                break;
            case GamePhase.BET:
                // In BET only the seat whose turn it is (currentPlayer) may act. Actions from
                // other seats are ignored, but the state is still republished at the end.
                if (changedProps.ContainsKey("Action") && gameState.GetGameStatePlayerPos(targetPlayer.ID) == gameState.currentPlayer)
                {
                    PlayerAction playerAction = (PlayerAction)(int)changedProps["Action"];
                    if (playerAction == PlayerAction.FOLD)
                    {
                        gameState.playerList[gameState.currentPlayer].inRound = PlayerState.WAITING; //Player is waiting
                    }
                    else if (playerAction == PlayerAction.CALL || playerAction == PlayerAction.RAISE)
                    {
                        // Bet is the amount added by this action, so it goes into both the pot and
                        // the seat's running bet. Bank is taken as the client reports it.
                        IncreasePot((int)changedProps["Bet"]);
                        gameState.playerList[gameState.currentPlayer].bet += (int)changedProps["Bet"];
                        gameState.playerList[gameState.currentPlayer].bank = (int)changedProps["Bank"];
                        if (playerAction == PlayerAction.RAISE)
                        {
                            // A raise makes this seat the betStarter. HasEveryoneBetted and the
                            // client's betting UI measure the betting round from that seat.
                            SetNewBetStarter();
                        }
                    }
                    else if (playerAction == PlayerAction.ALLIN)
                    {
                        IncreasePot((int)changedProps["Bet"]);
                        gameState.playerList[gameState.currentPlayer].bet += (int)changedProps["Bet"];
                        gameState.playerList[gameState.currentPlayer].bank = (int)changedProps["Bank"];
                        gameState.playerList[gameState.currentPlayer].allIn = true;

                        // An all-in larger than the previous bet counts as a raise. For example,
                        // with a previous bet of 40, an all-in of 60 moves betStarter here, while
                        // an all-in of 30 does not.
                        if (gameState.GetPreviousBetAmount() < (int)changedProps["Bet"])
                        {
                            SetNewBetStarter();
                        }
                    }
                    Debug.Log("Player" + gameState.GetGameStatePlayerPos(targetPlayer.ID) + "BetAction " + playerAction);

                    // The action is stored before the turn advances, so AnyoneBeforeMeBetted and
                    // HasEveryoneBetted see it when they check the seats behind the next player.
                    gameState.playerList[gameState.currentPlayer].action = playerAction;

                    SetNextActivePlayer();

                }
                break;
            case GamePhase.SWING:
                {
                    // GetGameStatePlayerPos returns -1 when the ID has no seat, and such updates
                    // are ignored.
                    int player = gameState.GetGameStatePlayerPos(targetPlayer.ID);
                    if (player != -1)
                    {
                        if (changedProps.ContainsKey("Action"))
                        {
                            gameState.playerList[player].action = (PlayerAction)(int)changedProps["Action"];
                        }

                        if (changedProps.ContainsKey("InHole"))
                        {
                            gameState.playerList[player].inHole = (bool)changedProps["InHole"];
                        }

                        if (changedProps.ContainsKey("UIPosition"))
                        {
                            gameState.playerList[player].uiPosition = (string)changedProps["UIPosition"];
                        }

                        if (changedProps.ContainsKey("BallPosition"))
                        {
                            gameState.playerList[player].ballPosition = (Vector3)changedProps["BallPosition"];
                        }

                        if (changedProps.ContainsKey("Odds"))
                        {
                            gameState.playerList[player].odds = (string)changedProps["Odds"];
                        }
                    }
                }
                break;
            case GamePhase.RESOLVE:
                // do nothing
                break;
            case GamePhase.WAIT:
                // do nothing
                break;
        }

        // The state is republished on every call, even when no case changed anything.
        SendGameStateToRoom();
    }

    /// <summary>
    /// Clears the leaving player's seat back to empty defaults and passes the turn on if it was
    /// theirs. It sends the game to RESOLVE when fewer than two seats remain IN_ROUND, except while
    /// in NEWROUND.
    /// </summary>
    public void MasterOnPlayerLeft(PhotonPlayer playerLeft)
    {
        for (int i = 0; i < gameState.playerList.Length; i++)
        {
            if (gameState.playerList[i].ID == playerLeft.ID)
            {
                gameState.playerList[i].ID = 0;
                gameState.playerList[i].name = string.Empty;
                gameState.playerList[i].bet = 0;
                gameState.playerList[i].bank = 0;
                gameState.playerList[i].won = 0;
                gameState.playerList[i].master = false;
                gameState.playerList[i].inRound = PlayerState.DISCONNECTED;
                gameState.playerList[i].inHole = false;
                gameState.playerList[i].allIn = false;
                gameState.playerList[i].action = PlayerAction.READY;
                gameState.playerList[i].odds = string.Empty;
                gameState.playerList[i].uiPosition = string.Empty;
                gameState.playerList[i].ballPosition = new Vector3(0, 0, 0);
                gameState.playerList[i].portraitName = string.Empty;

                if (gameState.currentPlayer == i)
                {
                    // The turn moves first, so when the leaving seat was also the dealer, both the
                    // dealer role and betStarter go to the next active seat.
                    SetNextActivePlayer();
                    if (gameState.currentDealer == i)
                    {
                        gameState.currentDealer = gameState.currentPlayer;
                        gameState.betStarter = gameState.currentDealer;
                    }
                }

                if (!IsEveryoneStillInRound() && gameState.gamePhase != GamePhase.NEWROUND)
                {
                    gameState.gamePhase = GamePhase.RESOLVE;
                }

                break;
            }
        }
        SendGameStateToRoom();
    }

    /// <summary>
    /// Handles a master change. The old master's seat is cleared only if its ID still matches
    /// someone in PhotonNetwork.playerList, and then the turn and phase are handled the same way as
    /// in MasterOnPlayerLeft. Afterwards newMaster's seat is flagged as master and becomes
    /// masterID.
    /// </summary>
    public void MasterOnMasterLeft(PhotonPlayer newMaster)
    {
        int newMasterGameStatePos = gameState.masterID;

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (PhotonNetwork.playerList[i].ID == gameState.playerList[newMasterGameStatePos].ID)
            {
                gameState.playerList[newMasterGameStatePos].ID = 0;
                gameState.playerList[newMasterGameStatePos].name = string.Empty;
                gameState.playerList[newMasterGameStatePos].bet = 0;
                gameState.playerList[newMasterGameStatePos].bank = 0;
                gameState.playerList[newMasterGameStatePos].won = 0;
                gameState.playerList[newMasterGameStatePos].master = false;
                gameState.playerList[newMasterGameStatePos].inRound = PlayerState.DISCONNECTED;
                gameState.playerList[newMasterGameStatePos].inHole = false;
                gameState.playerList[newMasterGameStatePos].allIn = false;
                gameState.playerList[newMasterGameStatePos].action = PlayerAction.READY;
                gameState.playerList[newMasterGameStatePos].odds = string.Empty;
                gameState.playerList[newMasterGameStatePos].uiPosition = string.Empty;
                gameState.playerList[newMasterGameStatePos].ballPosition = new Vector3(0, 0, 0);
                gameState.playerList[newMasterGameStatePos].portraitName = string.Empty;

                if (gameState.currentPlayer == newMasterGameStatePos)
                {
                    SetNextActivePlayer();
                    gameState.currentDealer = gameState.currentPlayer;
                }

                if (!IsEveryoneStillInRound() && gameState.gamePhase != GamePhase.NEWROUND)
                {
                    gameState.gamePhase = GamePhase.RESOLVE;
                }

                break;
            }
        }

        // newMaster must already have a seat, because GetGameStatePlayerPos returns -1 for an
        // unseated ID and that index is used directly.
        newMasterGameStatePos = gameState.GetGameStatePlayerPos(newMaster.ID);
        gameState.playerList[newMasterGameStatePos].master = true;
        gameState.masterID = newMasterGameStatePos;

        SendGameStateToRoom();
    }

    /// <summary>
    /// Checks on each published state whether the current phase is complete. Every transition goes
    /// through GoToGamePhase, which publishes again, so each phase change produces another room
    /// update for the next check.
    /// </summary>
    public void MasterOnRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable roomChanges)
    {
        UpdateGameState(roomChanges);

        switch (gameState.gamePhase)
        {
            case GamePhase.INITIALIZE:
                // do nothing
                break;
            case GamePhase.NEWROUND:
                // NEWROUND ends only when every player in the room (at least two) is IN_ROUND and
                // every IN_ROUND seat shows ANTE. The dealer is chosen before the swing starts.
                if (AllPlayerInRound())
                {
                    if (IsEveryoneAction(PlayerAction.ANTE))
                    {
                        gameState.SetDealer();
                        GoToGamePhase(GamePhase.SWING);
                        Debug.Log("Going to Swing, everyone has payed ante");
                    }
                }
                break;
            case GamePhase.BET:
                // Any running timeout belongs to the previous turn, so it is stopped before
                // deciding what happens next. A new 12-second timeout starts only while betting
                // continues.
                StopMasterTimer();

                if (!IsEveryoneStillInRound()) //One player left, winner
                {
                    GoToGamePhase(GamePhase.RESOLVE);
                }
                else if (HasEveryoneBetted())
                {
                    Debug.Log("Everyone betted, go to swing");
                    GoToGamePhase(GamePhase.SWING);
                }
                else //We still have to bet
                {
                    StartMasterBetTimer(12);
                }
                break;
            case GamePhase.SWING:
                // SWING waits until every IN_ROUND seat reports READY. A ball in the hole ends the
                // hole; otherwise the state is prepared for another betting round.
                if (IsEveryoneAction(PlayerAction.READY))
                {
                    if (IsAnyoneInHole())
                    {
                        Debug.Log("Going to Resolve, Someone hit the hole");
                        GoToGamePhase(GamePhase.RESOLVE);
                    }
                    else
                    {
                        Debug.Log("Going to Bet, everyone swinged done");
                        gameState.PrepareGameStateForBetting();

                        GoToGamePhase(GamePhase.BET);
                    }
                }
                break;
            case GamePhase.RESOLVE:
                StopMasterTimer();
                // ResolveHole publishes the state again while the phase is still RESOLVE, so this
                // flag decides whether a repeated RESOLVE update pays out once more.
                if(!gameState.winningsCalculated)
                {
                    ResolveHole();
                }
                break;
            case GamePhase.WAIT:
                // do nothing
                break;
        }
    }

    /// <summary>
    /// Maps the published phase to this client's UI: the ante prompt, the call or check betting
    /// panels with a 10-second timer, the swing prompt with its timeout, or the win message.
    /// </summary>
    public void ClientOnRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable roomChanges)
    {
        UpdateGameState(roomChanges);
        Debug.Log("Client Got update from room");

        switch (gameState.gamePhase)
        {
            case GamePhase.INITIALIZE:
                // do nothing
                break;
            case GamePhase.NEWROUND:
                // The ante prompt appears once at least two players are in the room and this
                // player's seat has not anted. The UI state check keeps the prompt from being
                // reset on every update.
                if (PhotonNetwork.room.PlayerCount >= 2)
                {
                    if (gameState.playerList[gameState.GetGameStatePlayerPos(PhotonNetwork.player.ID)].action != PlayerAction.ANTE && SessionUI.Instance.CurrentState != SessionUIState.OVERVIEW_ANTEUP)
                    {
                        SessionUI.Instance.SetState(SessionUIState.OVERVIEW_ANTEUP);
                    }
                }
                else if (SessionUI.Instance.CurrentState != SessionUIState.OVERVIEW_WAIT)
                {
                    SessionUI.Instance.SetState(SessionUIState.OVERVIEW_WAIT);
                }
                break;
            case GamePhase.BET:

                // It is this player's turn only when currentPlayer is its seat and the seat is
                // still IN_ROUND.
                if (gameState.currentPlayer == gameState.GetGameStatePlayerPos(PhotonNetwork.player.ID))
                {
                    if (gameState.playerList[gameState.currentPlayer].inRound == PlayerState.IN_ROUND) //It's our turn
                    {
                        // The order of these branches matters. The bet starter facing earlier bets
                        // gets no panel. A player facing a bet who is not all in gets call, raise
                        // and fold. A player still PENDING with no bet ahead gets check. An all-in
                        // player answers automatically through OnUIAfterAllIn.
                        if (AnyoneBeforeMeBetted() && gameState.betStarter == gameState.currentPlayer) //you are the dealer after you have betted you can't bet again
                        {
                            Debug.Log("Show NO GUI");
                            //No gui, just waiting to swing 
                        }
                        else if (AnyoneBeforeMeBetted() && !(gameState.playerList[gameState.currentPlayer].allIn)) //Raise, cal, Fold
                        {
                            SessionUI.Instance.SetState(SessionUIState.BETTING_CALL);
                            ClientTimer(10);
                        }
                        else if (gameState.playerList[gameState.currentPlayer].action == PlayerAction.PENDING) //Raise, Check, Fold
                        {
                            SessionUI.Instance.SetState(SessionUIState.BETTING_CHECK);
                            ClientTimer(10);
                        }
                        else if (gameState.playerList[gameState.currentPlayer].allIn)
                        {

                            SessionUI.Instance.SetState(SessionUIState.IDLE);
                            OnUIAfterAllIn();
                        }
                    }
                }
                else
                {
                    // On someone else's turn, a player still in the round sits idle, and a player
                    // who is WAITING is shown the overview wait screen.
                    if (gameState.playerList[gameState.GetGameStatePlayerPos(PhotonNetwork.player.ID)].inRound == PlayerState.IN_ROUND)
                    {
                        if (SessionUI.Instance.CurrentState != SessionUIState.IDLE)
                        {
                            SessionUI.Instance.SetState(SessionUIState.IDLE);
                        }
                    }

                    else if (gameState.playerList[gameState.GetGameStatePlayerPos(PhotonNetwork.player.ID)].inRound == PlayerState.WAITING) //We folded
                    {
                        SessionUI.Instance.SetState(SessionUIState.OVERVIEW_WAIT);
                    }
                }

                break;
            case GamePhase.SWING:
                {                
                    // The swing prompt starts only once. The checks on the shared action, the UI
                    // state and this player's own Action property stop it from restarting while
                    // this player's SWING or READY report is still on its way to the master.
                    int gameStatePos = gameState.GetGameStatePlayerPos(PhotonNetwork.player.ID);
                    if (gameStatePos != -1)
                    {
                        if (gameState.playerList[gameStatePos].inRound == PlayerState.IN_ROUND)
                        {
                            PlayerAction action = gameState.playerList[gameState.GetGameStatePlayerPos(PhotonNetwork.player.ID)].action;
                            if (action != PlayerAction.SWING && action != PlayerAction.READY && SessionUI.Instance.CurrentState != SessionUIState.SWING && (int)PhotonNetwork.player.CustomProperties["Action"] != (int)PlayerAction.SWING && (int)PhotonNetwork.player.CustomProperties["Action"] != (int)PlayerAction.READY)
                            {
                                SessionUI.Instance.SetState(SessionUIState.SWING);
                                // If the player does not swing, the 12-second timeout swings
                                // automatically through OnUISwingClub. The 10-second call only
                                // starts SessionUI's timer.
                                StartClientSwingTimer(12);
                                ClientTimer(10);
                            }                    
                        }
                    }
                      
                }
                break;            
            case GamePhase.RESOLVE:
                if (SessionUI.Instance.CurrentState != SessionUIState.OVERVIEW_WAIT)
                {
                    SessionUI.Instance.SetState(SessionUIState.OVERVIEW_WAIT);
                }
                // Once winnings are in the state, each client shows its own result along with the
                // winner count and applies its own won amount to its local bank.
                if (gameState.winningsCalculated)
                {
                    GameState.Player _you = gameState.playerList[gameState.GetGameStatePlayerPos(PhotonNetwork.player.ID)];

                    SessionUI.Instance.ShowWinMessage(gameState.playerList[gameState.GetGameStatePlayerPos(PhotonNetwork.player.ID)], gameState.numberOfWinners);

                    // Show message
                    // Adjust bank
                    PlayerManager.Instance.AdjustBank(_you.won);

                }

                // Cancels any pending automatic swing so it cannot fire after the hole has ended.
                StopClientSwingTimer();
                break;
            case GamePhase.WAIT:
                // do nothing
                break;
        }

    }

    /// <summary>
    /// Every phase change is published immediately, so all clients see it on the next room update.
    /// </summary>
    private void GoToGamePhase(GamePhase pPhase)
    {
        gameState.gamePhase = pPhase;
        SendGameStateToRoom();
    }

    /// <summary>
    /// Reported as a player property. During SWING the master copies it into the seat's inHole,
    /// which IsAnyoneInHole reads.
    /// </summary>
    public void PlayerInHole()
    {
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add("InHole", true);
        PhotonNetwork.player.SetCustomProperties(table);
    }

    /// <summary>
    /// The BET handling stops the previous timer before calling this, so only one turn timeout runs
    /// at a time.
    /// </summary>
    private void StartMasterBetTimer(float duration)
    {
        Debug.Log("Start Master Bet Timer");
        masterTimer = StartCoroutine(MasterBetTimer(duration));
    }

    private void StartClientSwingTimer(float duration)
    {
        clientSwingTimer = StartCoroutine(ClientSwingTimer(duration));
    }

    private void StopMasterTimer()
    {
        if (masterTimer != null)
        {
            Debug.Log("Stopped Master Timer");
            StopCoroutine(masterTimer);
        }
    }

    private void StopClientSwingTimer()
    {
        if(clientSwingTimer != null)
        {
            StopCoroutine(clientSwingTimer);
        }
    }

    /// <summary>
    /// Waits the given duration in Photon time, then folds the seat that was due by writing FOLD
    /// and WAITING into that player's custom properties. The master then treats this like any other
    /// property change.
    /// </summary>
    IEnumerator MasterBetTimer(float duration)
    {
        // The seat is captured now, so the timeout folds the seat that was due when the timer
        // started, whichever seat is current when it fires.
        int gameStatePos = gameState.currentPlayer;
        Debug.Log("Master Bet TIMER: " + gameStatePos);
        yield return new WaitForPhotonTime(duration);
        Debug.Log("Master Bet TIMED OUT: " + gameStatePos);

        // Cleared before folding so that a later StopMasterTimer does not try to stop a coroutine
        // that has already finished.
        masterTimer = null;

        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add("Action", PlayerAction.FOLD);
        table.Add("InRound", PlayerState.WAITING);

        //First get the playerid of GameState
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (PhotonNetwork.playerList[i].ID == gameState.playerList[gameStatePos].ID)
            {
                PhotonNetwork.playerList[i].SetCustomProperties(table);
            }
        }
    }

    /// <summary>
    /// Waits the given duration in Photon time and then plays an unanswered swing prompt as if the
    /// swing button had been pressed.
    /// </summary>
    IEnumerator ClientSwingTimer(float duration)
    {
        Debug.Log("Client Swing TIMER");

        yield return new WaitForPhotonTime(duration);
        Debug.Log("Client Swing TIMED OUT");

        OnUISwingClub();
        clientSwingTimer = null;
    }

    private void ClientTimer(float duration)
    {
        SessionUI.Instance.Timer.StartTimer(duration);
    }

    /// <summary>
    /// True only when the number of IN_ROUND seats equals the room's player count and that count is
    /// at least two. For example, three players with two anted gives 2 against 3, so the result is
    /// false.
    /// </summary>
    private bool AllPlayerInRound()
    {
        int playersInRound = 0;

        for (int i = 0; i < gameState.playerList.Length; i++)
        {
            if (gameState.playerList[i].inRound == PlayerState.IN_ROUND)
            {
                playersInRound++;
            }
        }

        if (playersInRound == PhotonNetwork.room.PlayerCount && PhotonNetwork.room.PlayerCount >= 2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only seats still IN_ROUND count, so the inHole flag of a folded player cannot end the hole.
    /// </summary>
    private bool IsAnyoneInHole()
    {
        for (int i = 0; i < gameState.playerList.Length; i++)
        {
            if (gameState.playerList[i].inHole && gameState.playerList[i].inRound == PlayerState.IN_ROUND)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Walks backwards from the seat that GetPreviousPlayer returns, wrapping past seat 0 to the
    /// last seat, and stops on reaching currentPlayer. It returns true at the first IN_ROUND seat
    /// that has RAISE, CALL or ALLIN. For example, with four seats, currentPlayer 1 and a start at
    /// 0, it checks seats 0, 3 and 2.
    /// </summary>
    private bool AnyoneBeforeMeBetted()
    {
        for (int i = gameState.GetPreviousPlayer(); i != gameState.currentPlayer; i--)
        {
            if (gameState.playerList[i].inRound == PlayerState.IN_ROUND)
            {
                if (gameState.playerList[i].action == PlayerAction.RAISE || gameState.playerList[i].action == PlayerAction.CALL || gameState.playerList[i].action == PlayerAction.ALLIN)
                {
                    return true;
                }
            }
            if (i == 0) //if we goes below 0 change to max possible index so we check the last player
            {
                // Set to Length because the loop's i-- runs next, which lands on the last seat.
                i = gameState.playerList.Length;
            }
        }
        return false;
    }

    /// <summary>
    /// When someone has bet, every IN_ROUND seat must have called or be all in. Once currentPlayer
    /// equals betStarter, meaning the turn is back at the last raiser, no seat can fail the test.
    /// When nobody has bet, every IN_ROUND seat must have checked or be all in.
    /// </summary>
    private bool HasEveryoneBetted()
    {
        if (AnyoneBeforeMeBetted())
        {
            for (int i = 0; i < gameState.playerList.Length; i++)
            {
                if (gameState.playerList[i].inRound == PlayerState.IN_ROUND)
                {
                    if (gameState.playerList[i].action != PlayerAction.CALL && gameState.currentPlayer != gameState.betStarter && !gameState.playerList[i].allIn)
                    {
                        return false;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < gameState.playerList.Length; i++)
            {
                if (gameState.playerList[i].inRound == PlayerState.IN_ROUND)
                {
                    if (gameState.playerList[i].action != PlayerAction.CHECK && !gameState.playerList[i].allIn)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true when at least two seats are IN_ROUND. One seat or none means the hole is
    /// already decided.
    /// </summary>
    private bool IsEveryoneStillInRound()
    {
        int playerInRound = 0;
        for (int i = 0; i < gameState.playerList.Length; i++)
        {
            if (gameState.playerList[i].inRound == PlayerState.IN_ROUND)
            {
                playerInRound++;
            }
        }
        if (playerInRound <= 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when every IN_ROUND seat has this action, and also true when no seat is IN_ROUND,
    /// because then nothing is checked.
    /// </summary>
    private bool IsEveryoneAction(PlayerAction pAction)
    {
        for (int i = 0; i < gameState.playerList.Length; i++)
        {
            if (gameState.playerList[i].inRound == PlayerState.IN_ROUND)
            {
                if (gameState.playerList[i].action != pAction)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The pot only grows here. Its reset between holes happens when the state is prepared for a
    /// new hole.
    /// </summary>
    private void IncreasePot(int pBet)
    {
        gameState.pot += pBet;
    }

    /// <summary>
    /// Advances currentPlayer by one with wrap-around, then skips WAITING and DISCONNECTED seats
    /// for at most one full lap. For example, with four seats, currentPlayer 3 and seat 0 folded,
    /// it moves to 0 and then stops at 1. If no seat is IN_ROUND, the lap ends on a seat that is
    /// not in the round.
    /// </summary>
    private void SetNextActivePlayer()
    {
        //First increment and make sure we are not crossing the border
        gameState.currentPlayer++;
        if (gameState.currentPlayer == gameState.playerList.Length)
        {
            gameState.currentPlayer = 0;
        }

        //Now move over the folded players
        for (int i = 0; i < gameState.playerList.Length; i++)
        {
            if (gameState.playerList[gameState.currentPlayer].inRound == PlayerState.WAITING || gameState.playerList[gameState.currentPlayer].inRound == PlayerState.DISCONNECTED)
            {
                gameState.currentPlayer++;
                if (gameState.currentPlayer == gameState.playerList.Length)
                {
                    gameState.currentPlayer = 0;
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// The raising seat becomes the reference point that ends the betting round once the turn comes
    /// back to it.
    /// </summary>
    private void SetNewBetStarter()
    {
        gameState.betStarter = gameState.currentPlayer;
    }

    /// <summary>
    /// The winnings and the next-hole reset go out as two separate room updates, in that order.
    /// </summary>
    private void SetRoomWinningandNewHole(int winPlayer1, int winPlayer2, int winPlayer3, int winPlayer4, int nrOfWinners)
    {
        Debug.Log("Send winnings");
        gameState.AddPlayerWinnings(winPlayer1, winPlayer2, winPlayer3, winPlayer4, nrOfWinners);
        SendGameStateToRoom();
        GoToNextHole();
    }

    /// <summary>
    /// Reads CurrentHole, which is stored as a string, and wraps from _MaxHoles back to 1: with
    /// nine holes, 9 becomes 1 and 4 becomes 5. It resets the state for that hole and sends the
    /// hole number and the state in one room update so they arrive together.
    /// </summary>
    private void GoToNextHole()
    {
        Debug.Log("Prepair And Go To Next Hole");
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();

        //Calculate Hole Number
        int holenr = int.Parse(PhotonNetwork.room.CustomProperties["CurrentHole"].ToString());
        if (holenr == _MaxHoles)
        {
            holenr = 1;
        }
        else
        {
            holenr++;
        }
        
        table.Add("CurrentHole", holenr.ToString());

        gameState.PrepairGameStateForNewHole(holenr);       
        
        string json = JsonUtility.ToJson(gameState, true);
        table.Add("GameState", json);

        PhotonNetwork.room.SetCustomProperties(table);
    }

    /// <summary>
    /// When the wallet covers the ante, pays it locally, resets the ball and camera for the new
    /// hole, and publishes ANTE with IN_ROUND, the new bank, the ball position and the portrait.
    /// The master then seats this player and adds the ante to the pot. A balance below the ante
    /// leaves the room.
    /// </summary>
    public void OnUIAnteUpAndPlay()
    {
        if (WalletManager.Instance.GetCreditsBalance() >= sessionSettings.Ante)
        {
            ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
            table.Add("Action", PlayerAction.ANTE);
            table.Add("InRound", PlayerState.IN_ROUND); //Are we in the round or not

            // Get this player's balance, pay the ante
            PlayerManager.Instance.AdjustBank(sessionSettings.Ante * -1);
            // Read after AdjustBank, so the published bank reflects whatever that call changed in
            // the wallet.
            table.Add("Bank", WalletManager.Instance.GetCreditsBalance());

            GolfGame.Instance.NewHole();
            _BallManager.ResetBall();

            CameraMain();
            // Disable the ante from happening again
            SessionUI.Instance.SetState(SessionUIState.OVERVIEW_WAIT);

            // Taken after ResetBall, so the master stores the reset tee position for this seat.
            table.Add("BallPosition", _BallManager._BallHolder.transform.position);
            table.Add("PortraitName", PlayerManager.Instance._Marker);

            PhotonNetwork.player.SetCustomProperties(table);
        }
        else
        {
            QuitGame();
        }
    }

    /// <summary>
    /// Publishes SWING and lets GolfGame compute the shot result. It stops the round timer and
    /// records its value with the ball hit, plays the swing animation, then cancels the
    /// automatic-swing timeout so it cannot swing a second time.
    /// </summary>
    public void OnUISwingClub()
    {
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add("Action", PlayerAction.SWING);
        PhotonNetwork.player.SetCustomProperties(table);
        GolfGame.Instance.SwingClubResult();

        double _Timer = PhotonRoundTimer.Instance.StopRoundNow();
        _GolferManager.PlaySwing();
        PlayerManager.Instance.IncrementBallsHit(_Timer);


        SessionUI.Instance.SetState(SessionUIState.IDLE);

        StopClientSwingTimer();
        clientSwingTimer = null;
    }
    /// <summary>
    /// A check adds nothing to the pot; the master only records the action and moves the turn on.
    /// </summary>
    public void OnUIBetCheck()
    {
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add("Action", PlayerAction.CHECK);

        SessionUI.Instance.SetState(SessionUIState.IDLE);

        Debug.Log("Player" + PhotonNetwork.player.ID + " Check");
        PhotonNetwork.player.SetCustomProperties(table);
    }

    /// <summary>
    /// normalized moves the bet between MinBet plus the previous bet and the settings' maximum. For
    /// example, MinBet 10, a previous bet of 40, a maximum of 200 and a slider at 0.5 give Lerp(50,
    /// 200, 0.5) = 125. A bet equal to the whole balance is sent as ALLIN.
    /// </summary>
    public void OnUIBetRaise(float normalized)
    {
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        int previousBet = gameState.GetPreviousBetAmount();

        //Calculate bet
        table.Add("Bet", Mathf.RoundToInt(Mathf.Lerp(sessionSettings.MinBet + previousBet, sessionSettings.GetMaxBet(default(GameState.Player)), normalized)));

        if ((int)table["Bet"] == WalletManager.Instance.GetCreditsBalance()) //All in
        {
            table.Add("Action", PlayerAction.ALLIN);
        }
        else
        {
            table.Add("Action", PlayerAction.RAISE);
        }

        PlayerManager.Instance.AdjustBank((int)table["Bet"]*-1);
        table.Add("Bank", WalletManager.Instance.GetCreditsBalance());

        SessionUI.Instance.SetState(SessionUIState.IDLE);

        Debug.Log("Player" + PhotonNetwork.player.ID + " Raise");
        PhotonNetwork.player.SetCustomProperties(table);
    }

    /// <summary>
    /// When the balance is above the previous bet, the player calls by paying exactly that amount.
    /// Otherwise the player goes all in with the whole balance: a previous bet of 80 with a balance
    /// of 60 sends ALLIN with Bet 60. A balance exactly equal to the previous bet also takes the
    /// all-in branch.
    /// </summary>
    public void OnUIBetCall()
    {
        int previousBet = gameState.GetPreviousBetAmount();
        if (WalletManager.Instance.GetCreditsBalance() > previousBet) //We can't pay hole amount so we ALLIN
        {
            ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
            table.Add("Action", PlayerAction.CALL);

            if (gameState.playerList[gameState.GetGameStatePlayerPos(PhotonNetwork.player.ID)].action == PlayerAction.PENDING)
            {
                table.Add("Bet", previousBet);
            }
            else
            {
                table.Add("Bet", previousBet);
            }

            PlayerManager.Instance.AdjustBank((int)table["Bet"] *-1);
            table.Add("Bank", WalletManager.Instance.GetCreditsBalance());

            SessionUI.Instance.SetState(SessionUIState.IDLE);

            Debug.Log("Player" + PhotonNetwork.player.ID + " Call");
            PhotonNetwork.player.SetCustomProperties(table);
        }
        else
        {
            ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
            table.Add("Action", PlayerAction.ALLIN); //We ALLIN
            table.Add("Bet", WalletManager.Instance.GetCreditsBalance());

            PlayerManager.Instance.AdjustBank((int)table["Bet"]*-1);
            table.Add("Bank", WalletManager.Instance.GetCreditsBalance());

            SessionUI.Instance.SetState(SessionUIState.IDLE);

            Debug.Log("Player" + PhotonNetwork.player.ID + " AllIn");
            PhotonNetwork.player.SetCustomProperties(table);
        }
    }

    /// <summary>
    /// Sends the same two values the master's timeout writes, so a manual fold and a timed-out one
    /// are handled the same way.
    /// </summary>
    public void OnUIBetFold()
    {
        //Folding happens in the room corouinte if time runs out
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add("Action", PlayerAction.FOLD);
        table.Add("InRound", PlayerState.WAITING);

        SessionUI.Instance.SetState(SessionUIState.OVERVIEW_WAIT);

        Debug.Log("Player" + PhotonNetwork.player.ID + " Fold");
        PhotonNetwork.player.SetCustomProperties(table);
    }

    /// <summary>
    /// An all-in player has nothing left to bet, so its turn is answered automatically. It sends a
    /// CALL with Bet 0 and Bank 0 when someone before it bet, and a CHECK otherwise, which lets the
    /// master move the turn on.
    /// </summary>
    public void OnUIAfterAllIn()
    {
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        if (AnyoneBeforeMeBetted())
        {
            table.Add("Action", PlayerAction.CALL);
            table.Add("Bet", 0);
            table.Add("Bank", 0);
        }
        else
        {
            table.Add("Action", PlayerAction.CHECK);
        }
        SessionUI.Instance.SetState(SessionUIState.IDLE);


        Debug.Log("Player" + PhotonNetwork.player.ID + " Call");
        PhotonNetwork.player.SetCustomProperties(table);
    }

    public void QuitGame()
    {
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// Chooses the winners in two steps. If exactly one IN_ROUND seat has not folded, that player
    /// takes the pot. Otherwise the winners are the IN_ROUND seats whose ball is in the hole. Each
    /// all-in winner is capped at its own bet plus the hole's ante, and what remains of the pot is
    /// split evenly among the other winners, rounding down.
    /// </summary>
    public void ResolveHole()
    {
        Debug.Log("ResolveHole called. The game must be over. Do we know who won?");
        // Quick'n dirty algorithm to first determine if everyone left folded
        bool deservedWin = false;
        List<int> playerPosForWinnings = new List<int>();
        List<int> playerWon = new List<int>();

        Dictionary<int, int> _DictAllInPlayers = new Dictionary<int, int>();

        int totalPot = gameState.pot;

        for (int i = 0; i < gameState.playerList.Length; i++)
        {
            if (gameState.playerList[i].action != PlayerAction.FOLD && gameState.playerList[i].inRound == PlayerState.IN_ROUND)
            {
                // The list holds player IDs, not seat indexes; later steps compare against seat
                // IDs.
                playerPosForWinnings.Add(gameState.playerList[i].ID);
            }
        }

        if (playerPosForWinnings.Count == 1)
        {
            deservedWin = true;
        }

        //The winning player(s) is/are the ones who are inHole 
        if (!deservedWin)
        {
            // The list is started again so that only players whose ball is in the hole count.
            playerPosForWinnings = new List<int>();
            for (int i = 0; i < gameState.playerList.Length; i++)
            {
                if (gameState.playerList[i].inHole == true)
                {
                    if (gameState.playerList[i].inRound == PlayerState.IN_ROUND)
                    {
                        deservedWin = true;

                        //Only store the id of the player that are in the hole
                        playerPosForWinnings.Add(gameState.playerList[i].ID);


                        if (gameState.playerList[i].allIn)
                        {
                            int playerbet = gameState.playerList[i].bet;
                            // HoleManager's "ante" entry must exist for the current hole. The cap
                            // is that ante plus the player's total bet, so a bet of 60 with an
                            // ante of 50 caps the win at 110.
                            int holeAnte = HoleManager.Instance._Hole["ante"];
                            int amount = playerbet + holeAnte;
                            _DictAllInPlayers.Add(gameState.playerList[i].ID, amount);
                        }
                    }
                }
            }
        }

        // A single winner gets the whole pot. playerWon holds one entry per seat in seat order,
        // with 0 for everyone else.
        if ((playerPosForWinnings.Count == 1))
        {
            for (int i = 0; i < gameState.playerList.Length; i++)
            {
                int playerID = gameState.playerList[i].ID;
                if (playerID == playerPosForWinnings[0])
                {
                    playerWon.Add(totalPot);
                }
                else
                {
                    playerWon.Add(0);
                }
            }
        }
        else
        {
            if (_DictAllInPlayers.Count > 0)
            // Check to see if any player went all in, if so we have to calculate the bet based on the winnings
            {
                // The capped amounts come off the pot before sharing. For example, a pot of 500
                // with one all-in winner capped at 110 and two other winners leaves 390, so each
                // non-all-in winner gets 195.
                foreach (KeyValuePair<int, int> actualWinning in _DictAllInPlayers)
                {
                    totalPot -= actualWinning.Value;              
                }
                //for remaing pot, we devide it over how many players we have that are non allin.
            }
            // numberOfshares stays 1 when every winner is all in or when there are no winners, so
            // the division never divides by zero. With no winners at all, every seat gets 0.
            int numberOfshares = 1;
            if (playerPosForWinnings.Count > _DictAllInPlayers.Count)
            {
                numberOfshares = playerPosForWinnings.Count - _DictAllInPlayers.Count;
            }

            // totalPot / numberOfshares is integer division, so 391 split two ways gives 195 each,
            // and the leftover credit is not handed to anyone.
            int actualShare = Mathf.FloorToInt(totalPot / numberOfshares);
            for (int i = 0; i < gameState.playerList.Length; i++)
            {

                int playerID = gameState.playerList[i].ID;
                if (playerPosForWinnings.Contains(playerID))
                {
                    //Now check if playerid is in all in, if so set actual shwon won
                    if (_DictAllInPlayers.ContainsKey(playerID))
                    {
                        playerWon.Add(_DictAllInPlayers[playerID]);
                    }
                    else
                    {
                        playerWon.Add(actualShare);
                    }
                }
                else
                {
                    playerWon.Add(0);
                }
            }
        }
        // Passes the amounts for the first four seats and the number of winners; clients show the
        // winner count in the win message.
        SetRoomWinningandNewHole(playerWon[0], playerWon[1], playerWon[2], playerWon[3], playerPosForWinnings.Count);
    }

    /// <summary>
    /// Flies the ball to the spot for the current hole, the previous shot index (_CurrentShot minus
    /// one), and GolfGame's current outcome and roll. The hole is 1 when HoleManager has no "hole"
    /// entry.
    /// </summary>
    public void MoveCamera()
    {
        int _Hole = 1;
        if (HoleManager.Instance._Hole.ContainsKey("hole"))
        {
            _Hole = HoleManager.Instance._Hole["hole"];
        }

        int _Shot = GolfGame.Instance._CurrentShot - 1;

        int _Outcome = GolfGame.Instance._CurrentOutcome;
        int _Roll = GolfGame.Instance._CurrentRoll;
        Debug.Log("MoveCamera() called to move ball to " + _Hole + ", " + _Shot + ", " + _Outcome + ", " + _Roll);

        _BallManager.BallFlyToPosition(_Hole, _Shot, _Outcome, _Roll);
    }

    /// <summary>
    /// Places the ball on the current hole's tee position and moves the golfer to it. The hole is 1
    /// when HoleManager has no "hole" entry.
    /// </summary>
    public void TeeBall()
    {
        Debug.Log("TeeBall called");
        int _Hole = 1;
        if (HoleManager.Instance._Hole.ContainsKey("hole"))
        {
            _Hole = HoleManager.Instance._Hole["hole"];
        }

        _BallManager.BallSnapToPosition(_Hole, 0, 1, 1, 0);
        _GolferManager.SnapToBall(1);
    }

    /// <summary>
    /// The main camera is enabled before CamerasOff runs, which is safe because CamerasOff only
    /// turns off the golfer and per-hole cameras. The chosen view is then saved.
    /// </summary>
    public void CameraMain()
    {
        Debug.Log("turning on main camera");
        _CameraMain.GetComponent<Camera>().enabled = true;
        CamerasOff();

        SaveCameraPosition("course");
    }

    /// <summary>
    /// Keeps the last view ("course", "cup" or "green") in PlayerPrefs under "_LastCameraPosition",
    /// so it persists on this device.
    /// </summary>
    private void SaveCameraPosition(string _pos)
    {
        PlayerPrefs.SetString("_LastCameraPosition", _pos);
    }

    /// <summary>
    /// Disables the golfer camera and, for each hole from 1 to _MaxHoles, the four per-hole cameras
    /// found by name. Names that are not found are skipped.
    /// </summary>
    private void CamerasOff()
    {
        for (int i = 1; i <= _MaxHoles; i++)
        {
            _CameraGolfer.GetComponent<Camera>().enabled = false;

            var _HoleCamera = GameObject.Find("Hole" + i.ToString() + "-Camera");
            if (_HoleCamera != null)
            {
                _HoleCamera.GetComponent<Camera>().enabled = false;
            }

            _HoleCamera = GameObject.Find("Hole" + i.ToString() + "-Overview-Camera");
            if (_HoleCamera != null)
            {
                _HoleCamera.GetComponent<Camera>().enabled = false;
            }

            _HoleCamera = GameObject.Find("Hole" + i.ToString() + "-Overview-Camera-Green");
            if (_HoleCamera != null)
            {
                _HoleCamera.GetComponent<Camera>().enabled = false;
            }

            _HoleCamera = GameObject.Find("Hole" + i.ToString() + "-Hole-Camera");
            if (_HoleCamera != null)
            {
                _HoleCamera.GetComponent<Camera>().enabled = false;
            }
        }
    }

    /// <summary>
    /// After turning everything else off, enables the look-down camera for the current hole. That
    /// lookup is not null-checked, so the "HoleN-Hole-Camera" object must exist for the current
    /// hole.
    /// </summary>
    public void CameraCup()
    {
        int _Hole = 1;
        if (HoleManager.Instance._Hole.ContainsKey("hole"))
        {
            _Hole = HoleManager.Instance._Hole["hole"];
        }
        Debug.Log("turning on camera for looking down at hole=" + _Hole);

        CamerasOff();

        // turn the camera off
        _CameraMain.GetComponent<Camera>().enabled = false;

        // find the _Hole camera
        GameObject _HoleCamera = GameObject.Find("Hole" + _Hole.ToString() + "-Hole-Camera");
        // turn the camera on 
        _HoleCamera.GetComponent<Camera>().enabled = true;

        SaveCameraPosition("cup");
    }

    /// <summary>
    /// When the ball manager reports the hole-camera mode, shows the cup view. Otherwise it shows
    /// the current hole's "HoleN-Camera", which must exist because that lookup is not null-checked.
    /// </summary>
    public void CameraHole()
    {
        if (_BallManager._IsHoleCamera)
        {
            CameraCup();
        }
        else
        {
            int _Hole = 1;
            if (HoleManager.Instance._Hole.ContainsKey("hole"))
            {
                _Hole = HoleManager.Instance._Hole["hole"];
            }
            Debug.Log("turning on a camera for hole=" + _Hole);

            CamerasOff();

            // turn the camera off
            _CameraMain.GetComponent<Camera>().enabled = false;

            // find the _Hole camera
            GameObject _HoleCamera = GameObject.Find("Hole" + _Hole.ToString() + "-Camera");
            // turn the camera on 
            _HoleCamera.GetComponent<Camera>().enabled = true;

            SaveCameraPosition("green");
        }
    }

    /// <summary>
    /// Keeps one step of history, so calling this twice drops the oldest marker.
    /// </summary>
    public void SetCurrentMarker(string _marker)
    {
        _PreviousMarker = _CurrentMarker;
        _CurrentMarker = _marker;
    }
}
