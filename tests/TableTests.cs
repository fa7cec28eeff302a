// The older table's jobs through GameManager as the program builds it, and the rules they rest on.
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a fresh scene through Rig and reaches the table only through the GameManager
/// singleton, so the tests share static state and depend on Rig turning off parallel runs.
/// </summary>
public class TableTests
{
    static GameManager Table => GameManager.Instance;

    // Sets room keys as the master would, for the steps that no button of this scene ends.
    static void SetRoom(params object[] pairs)
    {
        // The arguments alternate key and value; an odd count makes pairs[i + 1] throw on the last
        // key.
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        for (int i = 0; i < pairs.Length; i += 2)
        {
            table.Add(pairs[i], pairs[i + 1]);
        }
        // The Room merges the change into this client's cache at once and the server passes it on,
        // so the master's table acts on it within its next frames and the other processes a moment
        // later.
        PhotonNetwork.room.SetCustomProperties(table);
    }

    // The room moves to a phase and this table has acted on it.
    static void Phase(string phase, params object[] more)
    {
        // The phase goes first and travels in the same change as its keys: Phase("BET",
        // "_CurrentPlayer", 1, "_RequiredBet", 40) sends _CurrentPhase=BET, _CurrentPlayer=1 and
        // _RequiredBet=40 together.
        SetRoom(new object[] { "_CurrentPhase", phase }.Concat(more).ToArray());
        // The phase string has to match a GamePhase name exactly; otherwise the wait runs out
        // after Rig.Until's 20 seconds.
        Rig.Until(() => Table._ServerPhase.ToString() == phase && !Table._IsActionNecessary);
    }

    /// <summary>
    /// Player properties are compared as strings, so a stored true reads "True" and a stored 10
    /// reads "10".
    /// </summary>
    static string Prop(PhotonPlayer player, string key) => Convert.ToString(player.CustomProperties[key]);

    static Player Join(string room, string name)
    {
        // "--table" makes the other process build the table scene, which Rig's Player.Join leaves
        // out.
        Player player = new Player("--name", name, "--join", room, "--table");
        player.Expect("* In room");
        return player;
    }

    // Ann's table with the others seated; everyone has readied for the hole, Ann has locked the room and moved it to ANTE.
    static Player[] Seated(int ante = 20, params string[] others)
    {
        string room = Rig.Create("Ann", ante, table: true);
        // With no names given, DefaultIfEmpty seats only Bob; Seated(20, "Bob", "Cid") seats two.
        Player[] players = others.DefaultIfEmpty("Bob").Select(n => Join(room, n)).ToArray();
        foreach (Player p in players)
        {
            p.Expect("_CurrentPhase=NEW");
            p.Do("click _NewButton");
        }
        // The count covers every player, Ann included, but is compared with the others alone,
        // because Ann has not yet clicked New.
        Rig.Until(() => PhotonNetwork.playerList.Count(p => Prop(p, "_IsInRound") == "True") == players.Length && Rig.Shown("_NewButton"));
        Rig.Click("_NewButton");
        Rig.Click("_LockRoomButton");
        // The master has seen everyone ready when it moves the room on to ANTE.
        Rig.Until(() => Table._ServerPhase == GameManager.GamePhase.ANTE);
        return players;
    }

    [Fact]
    public void TableReportsEachSeatEverySecond()
    {
        string room = Rig.Create("Ann", 20, table: true);
        // Watched from the start: the chat line shows for five report ticks of this process's fast-run frames.
        using (Player bob = new Player("--name", "Bob", "--join", room, "--table"))
        {
            bool chatted = false;
            // The |= latches the join line once it has been seen, because the same text box later
            // switches to the report (see the final assert); the loop then also waits for Bob's
            // name.
            Rig.Until(() => (chatted |= Rig.TextOf("_PlayerPosition1") == "Bob has joined the room.") && Rig.TextOf("_PlayerName1") == "Bob");
            Assert.Equal("Ann", Rig.TextOf("_PlayerName0"));
            // Ann's bank is compared in N0 format, for example 1,000; Bob's is only checked for a
            // group separator, because his balance lives in the other process.
            Assert.Equal(Rig.Balance.ToString("N0"), Rig.TextOf("_PlayerBank0"));
            Assert.Contains(",", Rig.TextOf("_PlayerBank1"));
            // Dealer 2 shows as the marker of seat 1, which is Bob's, and not of seat 0.
            SetRoom("_CurrentDealer", 2);
            Rig.Until(() => Rig.Shown("_PlayerDealer1"));
            Assert.False(Rig.Shown("_PlayerDealer0"));
            // Five seconds of frames let the chat line's report ticks run out, so Bob's position
            // text falls back to his place.
            Host.RunFor(5);
            Assert.Equal("Tee\n", Rig.TextOf("_PlayerPosition1"));
        }
    }

    [Fact]
    public void NewHoleWaitsForPlayersThenLocksTheRoom()
    {
        string room = Rig.Create("Ann", 20, table: true);
        // The master moves the room from INITIALIZE to NEW by itself.
        Rig.Until(() => Table._ServerPhase == GameManager.GamePhase.NEW);
        // 31 frames of 1/30 s is just over one second.
        Rig.Frames(31);
        Assert.Equal("Waiting for Players", Rig.TextOf("_PanelTextNew"));
        Assert.False(Rig.Shown("_NewButton"));
        using (Player bob = new Player("--name", "Bob", "--join", room, "--table"))
        {
            // Bob clicks New as soon as his table shows.
            bob.Do("click _NewButton");
            Rig.Until(() => Rig.TextOf("_PanelTextNew") == "Ante Up & Tee Off" && Rig.Shown("_NewButton"));
            Rig.Click("_NewButton");
            Assert.False(Rig.Shown("_NewButton"));
            Rig.Click("_LockRoomButton");
            // This needs no wait because Room.IsOpen's setter changes the local field before it
            // sends.
            Assert.False(PhotonNetwork.room.IsOpen);
            Assert.True(Table._IsInRound);
            // Everyone is ready: the master clears the last outcomes, which is no hole over, and moves the room to ANTE.
            Rig.Until(() => PhotonNetwork.room.CustomProperties["_Outcome1"] != null);
            Assert.Equal("ANTE", PhotonNetwork.room.CustomProperties["_CurrentPhase"]);
            Rig.Until(() => Rig.TextOf("_PlayerAction0") == "ANTE" && Rig.TextOf("_PlayerAction1") == "ANTE");
            Rig.Frames(3);
            Assert.False(Rig.Shown("_PanelAlert"));
        }
    }

    [Fact]
    public void TableActsOnEachPhase()
    {
        using (Player bob = Seated()[0])
        {
            // A fresh store's starting credits plus two rewards, before the ante comes off.
            int bank = PlayFab.PlayFabService.StartingCredits + 2 * PlayFab.PlayFabService.RewardCredits;
            Rig.Until(() => Rig.Balance == bank - 20 && !Table._IsActionNecessary);
            Assert.Equal("Ante: 20", Rig.TextOf("_PanelTextAnte"));
            Rig.Until(() => Rig.TextOf("_PlayerAction0") == "ANTE");
            // The master's dealer and blinds come from the seats whose players are in the round, each seat once.
            Table.SetDealer();
            // With two players in the round, dealer, small blind and big blind take seats 1, 2 and
            // 0.
            Assert.Equal((1, 2, 0), (Table._CurrentDealer, Table._CurrentBlindSmall, Table._CurrentBlindBig));
            // _CurrentPlayer 1 gives Ann the turn, facing a required bet of 40.
            Phase("BET", "_CurrentPlayer", 1, "_RequiredBet", 40);
            Assert.True(Rig.Shown("_PanelAction"));
            Assert.Equal("Call", Rig.TextOf("_PanelTextCall"));
            int pot = PhotonManager.Instance.RoomInt("_CurrentPot");
            Rig.Click("Call");
            // Ante 20 plus the call of 40 makes bank - 60, and the pot grows by the same 40.
            Assert.Equal(bank - 60, Rig.Balance);
            Assert.Equal(pot + 40, PhotonManager.Instance.RoomInt("_CurrentPot"));
            // Everyone is done betting: the master moves the room on to SWING.
            Table.GotoWait();
            // Bob's process runs its own GotoWait through the "send" command, so both seats report
            // done.
            bob.Do("send Table GotoWait");
            Rig.Until(() => Table._ServerPhase == GameManager.GamePhase.SWING && !Table._IsActionNecessary);
            Assert.True(Find("GolferCamera").enabled);
            // Two seconds of frames let the panel's move finish at the local origin.
            Host.RunFor(2);
            Near(Vector3.zero, Table._PanelPosition.transform.localPosition);
        }
    }

    [Fact]
    public void HoleOverPaysTheLastPlayerLeft()
    {
        using (Player bob = Seated()[0])
        {
            // Logs in to Facebook before the hole ends; the share at the end is read back from
            // FB.LastShare.
            FB.LogInWithReadPermissions();
            // _CurrentPlayer 2 is Bob's turn, which his process announces before he folds.
            Phase("BET", "_CurrentPlayer", 2);
            bob.Expect("I am going to bet now.");
            bob.Do("click Fold");
            // otherPlayers[0] is Bob, the only other player in the room.
            Rig.Until(() => Prop(PhotonNetwork.otherPlayers[0], "_CurrentAction") == "FOLD");
            int bank = Rig.Balance;
            // Ann is the only seat left unfolded, so RESOLVE pays her the whole pot of 40.
            SetRoom("_CurrentPhase", "RESOLVE", "_CurrentPot", 40);
            Rig.Until(() => Rig.Balance == bank + 40);
            Assert.Equal("Hole Over", Rig.TextOf("_AlertTitle"));
            Assert.Equal("WINNER! You have won the hole: 40", Rig.TextOf("_AlertText"));
            Rig.Click("_FBShareButtonObject");
            Assert.Equal("I just won 40 in chips! Come join me", FB.LastShare.ContentDescription);
            bob.Do("screen");
            bob.Expect("_AlertText: LOSS! You have lost: your ante | Ann won 40");
            Assert.Equal(bank + 40, Rig.Balance);
            // Both are done with the hole: the master moves the room to NEW on the next hole, which Bob's table plays.
            int seen = bob.Lines().Count;
            Table.GotoWait();
            bob.Do("send Table GotoWait");
            bob.Expect("_CurrentPhase=NEW", seen);
            Assert.Equal(2, PhotonManager.Instance.RoomInt("_CurrentHole"));
            bob.Do("click _NewButton");
            bob.Expect("NewHole: hole 2", seen);
        }
    }

    [Fact]
    public void DraggedBallSpinsThenTheGolferSwings()
    {
        using (Player bob = Seated()[0])
        {
            ManipulateBall ball = Table._Ball;
            Quaternion rest = ball.transform.rotation;
            // Before SWING a drag leaves the ball's rotation alone.
            Drag(ball);
            Assert.True(Same(rest, ball.transform.rotation));
            Phase("SWING");
            Drag(ball);
            Assert.False(Same(rest, ball.transform.rotation));
            // After the swing starts, three seconds bring the ball back to its resting rotation.
            Rig.Until(() => Table._GolferManager._IsSwinging);
            Host.RunFor(3);
            Assert.True(Same(rest, ball.transform.rotation));
            Rig.Until(() => Rig.TextOf("_PlayerPosition0").Contains("Green Chance: "));
        }
    }

    [Fact]
    public void OverviewCamerasAndDebugKeys()
    {
        Rig.Create("Ann", 20, table: true);
        // SendMessage calls the named method on the components of the object called Table.
        GameObject.Find("Table").SendMessage("TeeBallTest");
        Rig.Frames(2);
        Assert.True(Find("Hole1-Overview-Camera").enabled);
        Assert.Equal("Cam-H1", Table._OverviewRenderer.texture.name);
        Vector3 tee = GameObject.Find("H1-Tee").transform.position;
        Vector3 marker = GameObject.Find("Marker_tee").transform.position;
        // The tee marker sits above the hole's tee, at the tee's x and z and a height of 15.
        Assert.Equal((tee.x, 15f, tee.z), (marker.x, marker.y, marker.z));
        Assert.True(Rig.Shown("_PanelOverview"));
        GameObject.Find("Table").SendMessage("TeeBallGreen");
        Assert.True(Find("Hole1-Camera").enabled);
        Rig.Click("Overview");
        Assert.True(Find("Hole1-Overview-Camera-Green").enabled);
        Table._Debug = true;
        Host.PressKey(KeyCode.RightBracket);
        Rig.Frames(1);
        Assert.Equal("Cam-H1", Table._OverviewRenderer.texture.name);
        Assert.False(Rig.Shown("_PanelChat"));
        Rig.Click("ChatToggle");
        Assert.True(Rig.Shown("_PanelChat"));
    }

    [Fact]
    public void LeaverAndTimeOutPassTheTurn()
    {
        // Seated here returns two players outside any using, so the finally block disposes both.
        Player[] others = Seated(20, "Bob", "Cid");
        try
        {
            // _CurrentPlayer 3 is Cid's turn; Cid quitting then passes the turn back to seat 1,
            // Ann's.
            Phase("BET", "_CurrentPlayer", 3);
            others[1].Do("quit");
            Rig.Until(() => Table._CurrentPlayer == 1 && Rig.Shown("_PanelAction"));
            Assert.Equal("Check", Rig.TextOf("_PanelTextCall"));
            // Moving the shared Photon clock on by a full round makes Ann's turn timer expire,
            // which folds her.
            Rig.Later(PhotonRoundTimer.Instance._RoundSeconds);
            Assert.Equal("FOLD", Prop(PhotonNetwork.player, "_CurrentAction"));
        }
        finally
        {
            Array.ForEach(others, p => p.Dispose());
        }
    }

    [Fact]
    public void PanelRecordsPositionsAndTweens()
    {
        // Uses a bare scene with no managers or room: only the panel and its canvas.
        Host.Reset();
        GameObject canvas = Scene.Obj("Canvas");
        Scene.Add<UnityEngine.UI.CanvasScaler>(canvas);
        canvas.transform.position = new Vector3(480, 270, 0);
        MovePanel panel = Scene.Add<MovePanel>(Scene.Obj("Panel", canvas.transform));
        panel.transform.localPosition = new Vector3(5, 6, 0);
        // SetOn records the current place (5, 6, 0) as the on stop; SetOff records (300, 0, 0) as
        // the off stop.
        panel.SetOn();
        panel.transform.localPosition = new Vector3(300, 0, 0);
        panel.SetOff();
        panel.MoveOff();
        Assert.False(panel.gameObject.activeSelf);
        panel.MoveOnEditor();
        Assert.True(panel.gameObject.activeSelf);
        Near(new Vector3(5, 6, 0), panel.transform.localPosition);
        panel.TweenOff();
        Host.RunFor(1);
        // After one second the tween is under way but not yet finished, so x lies between the two
        // stops.
        Assert.InRange(panel.transform.localPosition.x, 100f, 299f);
        Host.RunFor(1);
        Near(new Vector3(300, 0, 0), panel.transform.localPosition);
        panel.TweenOn();
        Host.RunFor(2);
        Near(new Vector3(5, 6, 0), panel.transform.localPosition);
    }

    // ---- the rules and error paths the jobs rest on ----

    [Fact]
    public void AnteNobodyCanAffordRemovesThePlayer()
    {
        // An ante of 5000 is more than a fresh bank holds, so Ann is put out of the room.
        using (Player bob = Seated(5000)[0])
        {
            Rig.Until(() => !PhotonNetwork.inRoom);
            Assert.Equal("Game Over", Rig.TextOf("_AlertTitle"));
            Assert.StartsWith("You cannot afford to ante.", Rig.TextOf("_AlertText"));
        }
    }

    [Fact]
    public void AllInWinnerInASharedHoleTakesAtMostBetPlusAnte()
    {
        using (Player bob = Seated()[0])
        {
            // The master resolves on the seats as it holds them: its own and Bob's, both in the hole, Bob all in for 10.
            GolfGame.Instance._IsInHole = true;
            PhotonManager.Instance.UpdateCustomPlayer();
            PhotonNetwork.otherPlayers[0].SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "_IsInHole", "True" }, { "_IsAllIn", "True" }, { "_CurrentBet", "10" } });
            SetRoom("_CurrentPot", 100);
            Table.ResolveHole();
            // Bob's share is capped at his all-in bet plus the ante, 10 + 20 = 30; Ann gets the
            // rest of the pot of 100, which is 70.
            Assert.Equal(70, PhotonNetwork.room.CustomProperties["_Outcome1"]);
            Assert.Equal(30, PhotonNetwork.room.CustomProperties["_Outcome2"]);
            Rig.Until(() => Rig.TextOf("_AlertText") == "WINNER! You have won a share of the hole: 70");
        }
    }

    static Camera Find(string name) => GameObject.Find(name).GetComponent<Camera>();

    /// <summary>
    /// Positions count as equal when they lie within 0.01 of each other.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);

    /// <summary>
    /// Rotations count as equal when the absolute differences of their components add up to less
    /// than 1e-4.
    /// </summary>
    static bool Same(Quaternion a, Quaternion b) => Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y) + Math.Abs(a.z - b.z) + Math.Abs(a.w - b.w) < 1e-4;

    // Presses on the ball, moves the mouse for half a second and lets go.
    static void Drag(ManipulateBall ball)
    {
        // Holds mouse button 0 on the ball with Mouse X at 1 for half a second, then releases. The
        // extra 0.1 s of frames lets the table handle the release.
        Host.MouseDown(ball.gameObject);
        Host.SetMouseButton(0, true);
        Host.SetAxis("Mouse X", 1);
        Host.RunFor(0.5f);
        Host.SetMouseButton(0, false);
        Host.SetAxis("Mouse X", 0);
        Host.RunFor(0.1f);
    }
}
