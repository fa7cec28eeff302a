// The session's jobs, played as the program joins them: this process is one player, another joins.
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;
using Action = SessionManager.PlayerAction;
using Phase = SessionManager.GamePhase;
using State = SessionManager.PlayerState;

/// <summary>
/// Ann is this process, created through Rig, and Bob, where he is needed, runs in another process
/// and is driven through Sees and Click on named controls.
/// </summary>
public class SessionTests
{
    /// <summary>
    /// The ball-input button, used for the swing by both Ann and Bob.
    /// </summary>
    const string BallButton = "SessionUI/panelBallInput/button";

    // Ann here and Bob in another process, both seated, ante: the master is in SWING.
    static void Ante(Player bob)
    {
        // The button reads ANTE UP AND PLAY only once a second player is seated. Before that it
        // reads WAITING FOR PLAYERS, as AntePaysIntoThePotAndStartsTheSwing checks.
        Rig.Until(() => Rig.Shown("buttonAnteUp") && Rig.TextOf("buttonText") == "ANTE UP AND PLAY");
        Rig.Click("buttonAnteUp");
        // Bob can click only after his screen shows his own ante button as on.
        bob.Sees("buttonAnteUp [on]");
        bob.Click("buttonAnteUp");
        Rig.Until(() => Rig.State.gamePhase == Phase.SWING);
    }

    // Both swing (Ann by the timer, Bob by clicking) and the master moves on to BET.
    static void BothSwing(Player bob)
    {
        Rig.Until(() => Rig.Shown(BallButton));
        // Ann does not click; twelve seconds pass so that her swing is taken on the timer.
        Rig.Later(12);
        bob.Sees(BallButton + " [on]");
        bob.Click(BallButton);
        bob.Click(BallButton);
        Rig.Until(() => Rig.State.gamePhase == Phase.BET, 30);
    }

    [Fact]
    public void PlayersTakeSeatsAndSeeTheOverview()
    {
        string room = Rig.Create("Ann", 20);
        using (Player bob = Player.Join(room))
        {
            Rig.Until(() => Rig.Screen().Contains("displayName: Bob"));
            Assert.Contains("displayName: Ann", Rig.Screen());
            Assert.Equal("1", Rig.TextOf("holeText"));
            Assert.Equal("4", Rig.TextOf("parText"));
            Assert.Equal("425", Rig.TextOf("yardageText"));
            // The ante of 20 shows as $20, and the bet control reads the ante over the wallet,
            // which is written with thousands separators.
            Assert.Equal("$20", Rig.TextOf("anteText"));
            Assert.Equal("Tee", Rig.TextOf("shotText"));
            Assert.Equal("No Limit", Rig.TextOf("matchText"));
            Assert.Equal("20 / " + Rig.Balance.ToString("N0"), Rig.TextOf("bet"));
            bob.Sees("displayName: Ann");
        }
    }

    [Fact]
    public void AntePaysIntoThePotAndStartsTheSwing()
    {
        string room = Rig.Create("Ann", 20);
        // Only Ann is seated yet, so the button still waits for players.
        Assert.Equal("WAITING FOR PLAYERS", Rig.TextOf("buttonText"));
        int before = Rig.Balance;
        using (Player bob = Player.Join(room))
        {
            Ante(bob);
            // Each player paid 20, so the pot is 2 × 20 = 40, and Ann's wallet and seat bank both
            // drop by 20; Ann in seat 0 deals.
            Assert.Equal(before - 20, Rig.Balance);
            Assert.Equal(40, Rig.State.pot);
            Assert.Equal(0, Rig.State.currentDealer);
            Assert.All(Rig.State.playerList.Take(2), p => Assert.Equal(State.IN_ROUND, p.inRound));
            Assert.Equal(before - 20, Rig.State.playerList[0].bank);
        }
    }

    [Fact]
    public void ShotsReachEverySeatAndTheMasterGoesToBet()
    {
        string room = Rig.Create("Ann", 20);
        using (Player bob = Player.Join(room))
        {
            Ante(bob);
            Rig.Until(() => Rig.Shown("timerText"));
            // Ann swings with Space; Space pressed again once the swing is sent neither spins nor swings.
            Rig.Until(() => Rig.Shown(BallButton));
            Host.PressKey(KeyCode.Space);
            Rig.Frames(30);
            Host.PressKey(KeyCode.Space);
            // _BallsHit reaching 1 marks the swing as sent; the two presses after it must leave
            // the count at 1.
            Rig.Until(() => PlayerManager.Instance._BallsHit == 1);
            Host.PressKey(KeyCode.Space);
            Rig.Frames(3);
            Host.PressKey(KeyCode.Space);
            Rig.Frames(30);
            bob.Sees(BallButton + " [on]");
            bob.Click(BallButton);
            bob.Click(BallButton);
            Rig.Until(() => Rig.State.gamePhase == Phase.BET, 30);
            // After both shots every seat has left the tee, has odds that name a green chance and
            // has a ball position, and the game is on its second shot.
            Assert.All(Rig.State.playerList.Take(2), p => Assert.NotEqual("Tee", p.uiPosition));
            Assert.All(Rig.State.playerList.Take(2), p => Assert.Contains("Green Chance", p.odds));
            Assert.All(Rig.State.playerList.Take(2), p => Assert.NotEqual(Vector3.zero, p.ballPosition));
            Assert.Equal(1, PlayerManager.Instance._BallsHit);
            Assert.Equal(2, GolfGame.Instance._CurrentShot);
        }
    }

    [Fact]
    public void BetsGoRoundAndACallEndsTheRound()
    {
        string room = Rig.Create("Ann", 20);
        using (Player bob = Player.Join(room))
        {
            Ante(bob);
            BothSwing(bob);
            // Ann opens with nothing to call, so Check is shown and Call is not.
            Rig.Until(() => Rig.Shown("buttonCheck"));
            Assert.False(Rig.Shown("buttonCall"));
            Rig.Click("buttonRaise");
            // Half the slider sets the raise halfway between the ante and the wallet, 20 +
            // (balance − 20) / 2 in integer division.
            Rig.Find<UnityEngine.UI.Slider>("raiseSlider").value = 0.5f;
            Assert.Equal((20 + (Rig.Balance - 20) / 2).ToString(), Rig.TextOf("bet"));
            // The minimum raise adds 20, taking the pot from 40 to 60, and Bob is asked for 20.
            Rig.Click("buttonRaiseMin");
            Rig.Until(() => Rig.State.currentPlayer == 1);
            Assert.Equal(60, Rig.State.pot);
            Assert.Equal(Action.RAISE, Rig.State.playerList[0].action);
            bob.Sees("requiredBetText: Required Bet: 20");
            // Bob's call brings the pot to 80, ends the round and sends the game back to SWING.
            bob.Click("buttonCall");
            Rig.Until(() => Rig.State.gamePhase == Phase.SWING);
            Assert.Equal(80, Rig.State.pot);
        }
    }

    [Fact]
    public void TheLastPlayerLeftTakesThePotAndTheNextHoleStarts()
    {
        string room = Rig.Create("Ann", 20);
        using (Player bob = Player.Join(room))
        {
            Ante(bob);
            BothSwing(bob);
            Rig.Until(() => Rig.Shown("buttonCheck"));
            int before = Rig.Balance;
            // Ann checks and Bob folds, so Ann, the last one left, takes the 40 pot, which is both
            // antes.
            Rig.Click("buttonCheck");
            Rig.Until(() => Rig.State.currentPlayer == 1);
            bob.Sees("buttonFold [on]");
            bob.Click("buttonFold");
            Rig.Until(() => Rig.State.hole == 2);
            Rig.Until(() => Rig.Shown("bodyText"));
            // Ann's wallet rises by 40, while Bob's loss is his own ante of 20.
            Assert.Equal("WINNER! You have won the hole: 40", Rig.TextOf("bodyText"));
            Assert.Equal(before + 40, Rig.Balance);
            Assert.Equal(Phase.NEWROUND, Rig.State.gamePhase);
            Assert.Equal("2", PhotonNetwork.room.CustomProperties["CurrentHole"]);
            // The room's hole is now "2", and that hole's overview shows par 3 with the shot back
            // at the tee.
            Rig.Until(() => Rig.TextOf("parText") == "3");
            Assert.Equal("Tee", Rig.TextOf("shotText"));
            bob.Sees("bodyText: LOSS! You have lost: 20");
        }
    }

    [Fact]
    public void WhenTheMasterLeavesTheNewMasterCarriesOn()
    {
        Rig.Start("Ann");
        // Bob creates the room, named after this process ID, and Ann joins it and builds the
        // session scene herself.
        using (Player bob = new Player("--name", "Bob", "--create", "leave-" + System.Environment.ProcessId, "--ante", "20"))
        {
            bob.Expect("* In room");
            Rig.Connect();
            // Ann joins the room Bob created and builds the session scene, instead of creating the
            // room through Rig.Create.
            PhotonManager.Instance.JoinRoom("leave-" + System.Environment.ProcessId);
            Rig.Until(() => PhotonNetwork.inRoom);
            Scene.BuildSession();
            Rig.Until(() => Rig.Shown("buttonAnteUp") && Rig.TextOf("buttonText") == "ANTE UP AND PLAY");
            Rig.Click("buttonAnteUp");
            bob.Sees("buttonAnteUp [on]");
            bob.Click("buttonAnteUp");
            Rig.Until(() => Rig.State.gamePhase == Phase.SWING);
            int before = Rig.Balance;
            bob.Do("quit");
            // Once Bob quits, Ann must become master and finish the hole as the only seat left,
            // taking the 40 pot.
            Rig.Until(() => PhotonNetwork.isMasterClient && Rig.State.hole == 2);
            // masterID holds a seat index, so it is compared with Ann's seat from
            // GetGameStatePlayerPos.
            int me = Rig.State.GetGameStatePlayerPos(PhotonNetwork.player.ID);
            Assert.Equal(me, Rig.State.masterID);
            Assert.True(Rig.State.playerList[me].master);
            Assert.Equal(1, Rig.State.playerList.Count(p => p.inRound != State.DISCONNECTED));
            Assert.Equal(before + 40, Rig.Balance);
        }
    }

    [Fact]
    public void AChatMessageShowsOverTheSeatForFourSeconds()
    {
        Rig.Create("Ann");
        UnityEngine.UI.InputField chat = Rig.Find<UnityEngine.UI.InputField>("chatInput");
        chat.text = "hello";
        chat.onEndEdit.Invoke("hello");
        // The message is still over the seat after 3 seconds and gone by 4.5.
        Rig.Until(() => Rig.Screen().Contains("position: hello"));
        Rig.Later(3);
        Assert.Contains("position: hello", Rig.Screen());
        Rig.Later(1.5);
        Assert.DoesNotContain("position: hello", Rig.Screen());

        // A seat put back in the pool while it shows a message shows positions again when it is used.
        chat.onEndEdit.Invoke("hello");
        Rig.Until(() => Rig.Screen().Contains("position: hello"));
        // The seat is turned off and on as the pool does it, and the next UpdateUI must show
        // positions instead of the old message.
        GameObject seat = Object.FindObjectOfType<GameplayPlayerEntryUI>().gameObject;
        seat.SetActive(false);
        seat.SetActive(true);
        PrefabSingletonBehaviour<SessionUI>.Instance.UpdateUI(Rig.State);
        Assert.DoesNotContain("position: hello", Rig.Screen());
    }

    [Fact]
    public void ShareAWinOnceWhenLoggedIn()
    {
        Rig.Create("Ann");
        // After the login, a share of the 12,500 win is posted once, with the amount written with
        // thousands separators, and the button is then disabled.
        FB.LogInWithReadPermissions();
        Rig.Frames(2);
        GameState.Player winner = Rig.State.playerList[0];
        winner.won = 12500;
        PrefabSingletonBehaviour<SessionUI>.Instance.ShowWinMessage(winner, 1);
        Rig.Frames(10);
        Rig.Click("buttonShare");
        Assert.Equal("I just won 12,500 in chips! Come join me", FB.LastShare.ContentDescription);
        Assert.False(Rig.Find<UnityEngine.UI.Button>("buttonShare").interactable);

        // After logging out, clicking Share on a new win message adds no second share, and the
        // button stays disabled.
        FB.LogOut();
        PrefabSingletonBehaviour<SessionUI>.Instance.ShowWinMessage(winner, 2);
        Rig.Click("buttonShare");
        Assert.Single(FB.Shares);
        Assert.False(Rig.Find<UnityEngine.UI.Button>("buttonShare").interactable);
    }
}
