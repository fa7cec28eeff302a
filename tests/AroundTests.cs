// Around the game: the lobby's room list, the register panel and the PlayFab rewards.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AroundTests
{
    /// <summary>
    /// Reads the Text of a named child under the room's entry object; GameObject.Find gives null
    /// for a missing entry and .transform then throws, which is why the waits below check the entry
    /// exists first.
    /// </summary>
    static string EntryText(string room, string field) => GameObject.Find(room).transform.Find(field).GetComponent<Text>().text;

    /// <summary>
    /// Uses activeSelf, the child's own flag, so a hidden parent does not count here.
    /// </summary>
    static bool EntryShown(string room, string field) => GameObject.Find(room).transform.Find(field).gameObject.activeSelf;

    [Fact]
    public void LobbyListsEachRoom()
    {
        Rig.Start("Ann");
        Scene.BuildLobby();
        Rig.Connect();
        Assert.True(Rig.Shown("notify_no_rooms"));
        // Both room names include the process id, so each test process asks for room names of its
        // own.
        string open = "open-" + Environment.ProcessId, locked = "locked-" + Environment.ProcessId;
        using (Player bob = new Player("--name", "Bob", "--create", open, "--ante", "20"))
        using (Player cid = new Player("--name", "Cid", "--create", locked, "--table"))
        {
            // Cid must be in its room before Dan joins it, making the two players the entry later
            // shows as "2/4".
            cid.Expect("* In room");
            using (Player dan = Player.Join(locked, "Dan"))
            {
                cid.Do("wait 1");
                cid.Do("send Table LockRoomAndPlay");
                // The existence check comes first in the condition because EntryText throws on a
                // missing entry.
                Rig.Until(() => GameObject.Find(locked) != null && EntryText(locked, "unavailableText") == "WAIT");
                Assert.Equal("2/4", EntryText(locked, "_Players"));
                Assert.False(EntryShown(locked, "_ButtonJoin"));
                Rig.Until(() => GameObject.Find(open) != null);
                // The five fields are compared as one tuple, so a mismatch reports all of them
                // together.
                Assert.Equal(("1,000", "Bob", "No Limit", "NOLIMIT", "1/4"), (EntryText(open, "_BuyIn"), EntryText(open, "_Creator"),
                    EntryText(open, "_MinMax"), EntryText(open, "_Game"), EntryText(open, "_Players")));
                Assert.False(Rig.Shown("notify_no_rooms"));
                // Passing true lets GetComponentInChildren find the join button even on an
                // inactive child.
                GameObject.Find(open).GetComponentInChildren<Button>(true).onClick.Invoke();
                Rig.Until(() => PhotonNetwork.inRoom);
                Assert.Equal(open, PhotonNetwork.room.Name);
            }
        }
    }

    [Fact]
    public void RegisterChecksTheNameAndWantsAllThree()
    {
        Rig.Start("Ann");
        PanelRegisterInfo panel = Scene.BuildRegister();
        bool done = false;
        panel.OnContinueRegistering = () => done = true;
        // Zed enters the name in its own process first, and the test waits for that output before
        // Ann tries the same name, so Ann's check finds it taken.
        using (Player zed = new Player("--name", "Zed", "--lobby"))
        {
            zed.Do("type _ProfileName Zed");
            zed.Expect("valid username hooo Zed");
        }
        Type(panel._ProfileName, "Zed");
        Assert.StartsWith("Checking username", panel.notifyText.text);
        Rig.Until(() => panel.notifyText.text == "Username taken already");
        // Continue checks the fields in order, name first, then location, then zip, each failure
        // giving its own message, as the asserts below trace.
        Rig.Click("Continue");
        Assert.Equal("Please enter a valid username", panel.notifyText.text);
        Type(panel._ProfileName, "Ann");
        Rig.Until(() => panel.notifyText.text == "Username accepted");
        Assert.Equal("Ann", PlayerPrefs.GetString("_PlayerName"));
        Rig.Click("Continue");
        Assert.Equal("Please enter a valid location and zip", panel.notifyText.text);
        Type(panel._ProfileLoc, "Austin");
        Rig.Click("Continue");
        Assert.Equal("Please enter a valid zip", panel.notifyText.text);
        Type(panel._ProfileZip, "73301");
        Rig.Click("Continue");
        Assert.True(done);
        Assert.Equal(("Austin", "73301"), (PlayerPrefs.GetString("_PlayerLoc"), PlayerPrefs.GetString("_PlayerZip")));
        // Waits because the store file is written after Continue returns; both values are looked
        // for as quoted strings.
        Rig.Until(() => Store().Contains("\"Austin\"") && Store().Contains("\"73301\""));
    }

    [Fact]
    public void RewardsComeOnce()
    {
        Rig.Start("Ann");
        // Expected balance is the starting credits plus one reward for each of the two requests
        // made below.
        int credits = PlayFab.PlayFabService.StartingCredits + 2 * PlayFab.PlayFabService.RewardCredits;
        Rig.Until(() => Rig.Balance == credits);
        Component rewards = GameObject.Find("MetaRewardManager").GetComponent(typeof(GolfGame).Assembly.GetType("MetaRewardManager"));
        int none = 0;
        foreach (string ask in new[] { "OnSurveyComplete", "OnFaceBookLink" })
        {
            // Each reward method gets a success callback that fails the test and a second callback
            // that counts; after the earlier rewards only the second should fire, so none reaches
            // 2 and the balance stays put.
            rewards.GetType().GetMethod(ask).Invoke(rewards, new object[] { (Action<int>)(n => Assert.Fail("rewarded again")), (Action)(() => none++) });
        }
        Rig.Until(() => none == 2);
        Assert.Equal(credits, Rig.Balance);
    }

    static void Type(InputField field, string text)
    {
        field.text = text;
        // Raising onEndEdit after setting text imitates a player finishing an edit, which a plain
        // assignment to text does not do.
        field.onEndEdit.Invoke(text);
    }

    // The PlayFab stand-in's store, read between its writes.
    static string Store()
    {
        try
        {
            return File.ReadAllText(Environment.GetEnvironmentVariable("PLAYFAB_STORE"));
        }
        catch (IOException)
        {
            // A read that collides with a write gives an empty string, so the caller's Rig.Until
            // simply tries again.
            return "";
        }
    }
}
