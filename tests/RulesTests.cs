// The rules the session's jobs rest on: dealer and betting order, the bet limits, the pot split, the next hole, the turn
// over folded seats, the timed-out fold, the all-in call and the ante a player can't pay.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Action = SessionManager.PlayerAction;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Phase = SessionManager.GamePhase;
using State = SessionManager.PlayerState;

/// <summary>
/// Each fact builds a GameState either loose with Seats or as the master's game sent to the room
/// with Put, then checks what one rule makes of it.
/// </summary>
public class RulesTests
{
    // Hears every GameState the room is given, as each seat does.
    class Recorder : MonoBehaviour
    {
        /// <summary>
        /// Every parsed state is kept in arrival order, and Winnings searches this list, so a test
        /// has to add the recorder before it sends the states it wants to see.
        /// </summary>
        public readonly List<GameState> States = new List<GameState>();

        void OnPhotonCustomRoomPropertiesChanged(Hashtable changes)
        {
            // Other room properties, such as CurrentHole, come through here as well and are
            // skipped.
            if (changes.ContainsKey("GameState"))
            {
                States.Add(JsonUtility.FromJson<GameState>((string)changes["GameState"]));
            }
        }
    }

    /// <summary>
    /// Builds four seats. Seat i gets ID 1000 + i and the i-th given state, and seats past the
    /// given states get ID 0 and DISCONNECTED; for example, Seats(IN_ROUND, WAITING) leaves seats 2
    /// and 3 disconnected.
    /// </summary>
    static GameState Seats(params State[] states)
    {
        GameState game = new GameState();
        for (int i = 0; i < 4; i++)
        {
            game.playerList[i].ID = i < states.Length ? 1000 + i : 0;
            game.playerList[i].inRound = i < states.Length ? states[i] : State.DISCONNECTED;
        }
        return game;
    }

    // The master's game as it would stand: this process's player in seat 0, the rest as given; the room is told.
    static GameState Put(Phase phase, params State[] states)
    {
        GameState game = Seats(states);
        // Seat 0 takes this process's Photon ID so the session finds its own player there.
        game.playerList[0].ID = PhotonNetwork.player.ID;
        game.gamePhase = phase;
        game.hole = 1;
        // The room sees the game as it stands at this moment, so a caller that changes the
        // returned game must call Send again, as the later facts do.
        Send(game);
        return game;
    }

    /// <summary>
    /// Replaces the room's GameState property with the game serialized as pretty-printed JSON.
    /// </summary>
    static void Send(GameState game)
    {
        Hashtable table = new Hashtable();
        table.Add("GameState", JsonUtility.ToJson(game, true));
        PhotonNetwork.room.SetCustomProperties(table);
    }

    /// <summary>
    /// Returns the first recorded state that has winningsCalculated set, or the default if none
    /// arrived.
    /// </summary>
    static GameState Winnings(Recorder recorder)
    {
        return recorder.States.Find(s => s.winningsCalculated);
    }

    [Fact]
    public void TheDealerMovesToTheNextSeatThatIsInTheRoundAndNotAllIn()
    {
        // Seat 1 is only waiting and seat 2 is all in, so both are passed over and the dealer
        // lands on 3; the next move wraps past the end to seat 0.
        GameState game = Seats(State.IN_ROUND, State.WAITING, State.IN_ROUND, State.IN_ROUND);
        game.playerList[2].allIn = true;
        game.SetDealer();
        Assert.Equal(3, game.currentDealer);
        game.SetDealer();
        Assert.Equal(0, game.currentDealer);
    }

    [Fact]
    public void BettingStartsAtTheDealerWithTheAllInPlayersChecked()
    {
        GameState game = Seats(State.IN_ROUND, State.IN_ROUND, State.DISCONNECTED, State.IN_ROUND);
        game.playerList[1].allIn = true;
        game.currentDealer = 2;
        // Seat 2, the dealer, is disconnected, so the dealer moves on to seat 3, which also acts
        // first and starts the bet; seat 0 is reset to PENDING, while the all-in seat 1 is set to
        // CHECK.
        game.PrepareGameStateForBetting();
        Assert.Equal(3, game.currentDealer);
        Assert.Equal(3, game.currentPlayer);
        Assert.Equal(3, game.betStarter);
        Assert.Equal(Action.PENDING, game.playerList[0].action);
        Assert.Equal(Action.CHECK, game.playerList[1].action);

        // The dealer left the round and everyone still in it is all in: the next of them deals.
        game = Seats(State.IN_ROUND, State.WAITING, State.IN_ROUND);
        game.playerList[0].allIn = game.playerList[2].allIn = true;
        game.currentDealer = 1;
        // Runs on a task with a five-second limit, so a dealer search that never ends fails the
        // fact instead of hanging it.
        Assert.True(System.Threading.Tasks.Task.Run(game.PrepareGameStateForBetting).Wait(5000), "no dealer found");
        // Seat 2 is the first seat after the old dealer 1 that is still in the round, so betting
        // starts with it.
        Assert.Equal(2, game.currentPlayer);
    }

    [Fact]
    public void WinningsGoToEachSeatsBank()
    {
        GameState game = Seats(State.IN_ROUND, State.IN_ROUND, State.WAITING, State.DISCONNECTED);
        game.playerList[0].bank = 100;
        // Seat 0's 60 is added to its bank of 100, giving 160, and is recorded as won; the last
        // argument comes back as numberOfWinners.
        game.AddPlayerWinnings(60, 0, 0, 0, 1);
        Assert.Equal(160, game.playerList[0].bank);
        Assert.Equal(60, game.playerList[0].won);
        Assert.True(game.winningsCalculated);
        Assert.Equal(1, game.numberOfWinners);
    }

    [Fact]
    public void ThePreviousBetIsWhatIsLeftToCallAfterARaiseOrAnAllIn()
    {
        // A room is needed because the seats compared below carry PhotonNetwork.player.ID.
        Rig.Create("Ann");
        GameState game = Seats(State.IN_ROUND, State.IN_ROUND, State.IN_ROUND, State.WAITING);
        game.currentPlayer = 0;
        game.playerList[0].bet = 20;
        // The local player in seat 2 raised to 70 over seat 0's 20, so the amount left to call is
        // 70 − 20 = 50.
        game.playerList[2].ID = PhotonNetwork.player.ID;
        game.playerList[2].action = Action.RAISE;
        game.playerList[2].bet = 70;
        Assert.Equal(50, game.GetPreviousBetAmount());

        // An all-in below the bet before it leaves that bet to call.
        game.playerList[2].action = Action.ALLIN;
        game.playerList[2].bet = 30;
        // The local ID is now also in seat 1 with 90, and seat 2's all-in of 30 is skipped, so the
        // expected 70 is 90 − 20.
        game.playerList[1].ID = PhotonNetwork.player.ID;
        game.playerList[1].bet = 90;
        Assert.Equal(70, game.GetPreviousBetAmount());
    }

    [Fact]
    public void NoLimitLetsTheWholeWalletBetAndPotLimitThePot()
    {
        // The 20 given here is the ante and sets the pot-limit cap while the pot is below it.
        Rig.Create("Ann", 20, "Pot Limit");
        SessionSettings potLimit = Rig.Session.SessionSettings;
        // The cap is 20 for the pot the session starts with, follows the pot once it is 50, and is
        // cut to the wallet when the pot exceeds Rig.Balance.
        Assert.Equal(20, potLimit.GetMaxBet(default(GameState.Player)));
        Rig.Session.GetGamestate().pot = 50;
        Assert.Equal(50, potLimit.GetMaxBet(default(GameState.Player)));
        Rig.Session.GetGamestate().pot = Rig.Balance + 1;
        Assert.Equal(Rig.Balance, potLimit.GetMaxBet(default(GameState.Player)));
        // No limit caps the bet only at the wallet, whatever the pot holds.
        Assert.Equal(Rig.Balance, new SessionSettings(SessionSettings.GameMode.NOLIMIT, 20).GetMaxBet(default(GameState.Player)));
        Assert.Equal(1000, potLimit.BuyIn);
    }

    [Fact]
    public void TheLastPlayerLeftTakesThePotAndAfterHoleNineComesOne()
    {
        Rig.Create("Ann");
        // Created before anything is sent so that the state carrying the winnings is recorded.
        Recorder recorder = new GameObject("recorder").AddComponent<Recorder>();
        Hashtable hole = new Hashtable();
        // The room starts on hole 9 so that ResolveHole's advance wraps around to 1.
        hole.Add("CurrentHole", "9");
        PhotonNetwork.room.SetCustomProperties(hole);
        GameState game = Put(Phase.WAIT, State.IN_ROUND, State.WAITING, State.IN_ROUND);
        // Seat 1 is only waiting and seat 2 has folded, so seat 0 is the one player left and takes
        // the whole 100.
        game.playerList[2].action = Action.FOLD;
        game.pot = 100;
        Send(game);
        Rig.Session.ResolveHole();
        Assert.Equal(new[] { 100, 0, 0 }, new[] { Winnings(recorder).playerList[0].won, Winnings(recorder).playerList[1].won, Winnings(recorder).playerList[2].won });
        // The room's hole is written back as the string "1", and the master's own state moves to
        // hole 1 in NEWROUND.
        Assert.Equal("1", PhotonNetwork.room.CustomProperties["CurrentHole"]);
        Assert.Equal(1, Rig.State.hole);
        Assert.Equal(Phase.NEWROUND, Rig.State.gamePhase);
    }

    [Fact]
    public void PlayersInTheHoleShareThePotAndAnAllInWinnerGetsAtMostBetAndAnte()
    {
        Rig.Create("Ann", 20);
        Recorder recorder = new GameObject("recorder").AddComponent<Recorder>();
        GameState game = Put(Phase.WAIT, State.IN_ROUND, State.IN_ROUND, State.IN_ROUND, State.IN_ROUND);
        // Seats 0, 1 and 3 are in the hole and seat 2 is not. The all-in seat 3 is capped at bet
        // plus ante, 30 + 20 = 50, and the remaining 250 − 50 = 200 is split evenly, 100 each,
        // between seats 0 and 1.
        game.playerList[0].inHole = game.playerList[1].inHole = game.playerList[3].inHole = true;
        game.playerList[3].allIn = true;
        game.playerList[3].bet = 30;
        game.pot = 250;
        Send(game);
        Rig.Session.ResolveHole();
        GameState won = Winnings(recorder);
        Assert.Equal(new[] { 100, 100, 0, 50 }, new[] { won.playerList[0].won, won.playerList[1].won, won.playerList[2].won, won.playerList[3].won });
        Assert.Equal(3, won.numberOfWinners);
    }

    [Fact]
    public void TheTurnPassesOverFoldedSeatsAndARaiseRestartsTheRound()
    {
        Rig.Create("Ann");
        // Seat 1 is waiting and seat 3 is disconnected, so after Ann's raise in seat 0 the turn
        // skips to seat 2.
        GameState game = Put(Phase.BET, State.IN_ROUND, State.WAITING, State.IN_ROUND, State.DISCONNECTED);
        game.playerList[2].action = Action.PENDING;
        Send(game);
        Rig.Until(() => Rig.Shown("buttonCheck"));
        // Ann's minimum raise makes her seat the betStarter, so the round runs until the turn
        // comes back to her, and the pot ends at 20.
        Rig.Click("buttonRaise");
        Rig.Click("buttonRaiseMin");
        Assert.Equal(2, Rig.State.currentPlayer);
        Assert.Equal(0, Rig.State.betStarter);
        Assert.Equal(20, Rig.State.pot);
    }

    [Fact]
    public void APlayerWhoDoesNotBetInTwelveSecondsFoldsAndTheLastOneLeftWins()
    {
        Rig.Create("Ann");
        GameState game = Put(Phase.BET, State.IN_ROUND, State.IN_ROUND);
        game.playerList[1].action = Action.PENDING;
        game.pot = 40;
        Send(game);
        // Ann in seat 0 never acts. Once the twelve seconds run out she folds, seat 1 is the last
        // player left and wins, and the hole moves to 2 with Ann's seat back to WAITING.
        Rig.Later(12);
        Rig.Until(() => Rig.State.hole == 2);
        Assert.Equal(State.WAITING, Rig.Session.GetGamestate().playerList[0].inRound);
    }

    [Fact]
    public void APlayerAlreadyAllInActsByItself()
    {
        Rig.Create("Ann");
        GameState game = Put(Phase.BET, State.IN_ROUND, State.IN_ROUND);
        game.playerList[0].allIn = true;
        game.playerList[0].action = Action.CHECK;
        game.playerList[1].action = Action.RAISE;
        game.betStarter = 1;
        Send(game);
        // Seat 1's raise, with seat 1 as betStarter, puts the all-in seat 0 to act. Within two
        // frames the session answers CALL for it and the turn passes to seat 1.
        Rig.Frames(2);
        Assert.Equal(1, Rig.State.currentPlayer);
        Assert.Equal(Action.CALL, Rig.State.playerList[0].action);
    }

    [Fact]
    public void ACallTheWalletCannotCoverGoesAllIn()
    {
        string room = Rig.Create("Ann");
        // Bob joins from a second process so that seat 1 can hold a real player's ID.
        using (Player bob = Player.Join(room))
        {
            Rig.Until(() => PhotonNetwork.room.PlayerCount == 2);
            // Adjusting by 60 − balance leaves the wallet at exactly 60.
            PlayerManager.Instance.AdjustBank(60 - Rig.Balance);
            GameState game = Put(Phase.BET, State.IN_ROUND, State.IN_ROUND);
            game.playerList[1].ID = PhotonNetwork.otherPlayers[0].ID;
            game.playerList[1].action = Action.RAISE;
            game.playerList[1].bet = 100;
            game.betStarter = 1;
            Send(game);
            Rig.Until(() => Rig.Shown("buttonCall"));
            // Calling Bob's 100 with only 60 puts all 60 in, sets allIn, and leaves the bank and
            // the wallet at 0.
            Rig.Click("buttonCall");
            Assert.True(Rig.State.playerList[0].allIn);
            Assert.Equal(60, Rig.State.playerList[0].bet);
            Assert.Equal(0, Rig.State.playerList[0].bank);
            Assert.Equal(0, Rig.Balance);
        }
    }

    [Fact]
    public void APlayerWhoCannotPayTheAnteLeavesTheRoom()
    {
        Rig.Create("Ann", 20);
        // The wallet is cut to 10, below the ante of 20.
        PlayerManager.Instance.AdjustBank(10 - Rig.Balance);
        Rig.Session.OnUIAnteUpAndPlay();
        Rig.Until(() => !PhotonNetwork.inRoom);
        // The ante is not taken, so the wallet is still 10 after the player has left the room.
        Assert.Equal(10, Rig.Balance);
    }
}
