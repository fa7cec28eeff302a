// The test rig: a room server, a fresh PlayFab store and the scene the start program builds, run on this thread's frames;
// a second player is the start program in its own process, driven by its commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Rig
{
    static PhotonRoomServer server;
    static int rooms;

    public static SessionManager Session => SessionManager.Instance;
    // The game as the room holds it, which every seat sees.
    public static GameState State => JsonUtility.FromJson<GameState>((string)PhotonNetwork.room.CustomProperties["GameState"]);
    public static int Balance => WalletManager.Instance.GetCreditsBalance();

    // A fresh scene with the managers logged in to PlayFab; not yet in a room.
    public static void Start(string name = "Ann")
    {
        Host.Reset();
        Scene.Made.Clear();
        PhotonNetwork.TimeOffset = 0;
        if (server == null)
        {
            server = PhotonRoomServer.Start(0);
        }
        Environment.SetEnvironmentVariable("ROOM_SERVER", server.Address);
        Environment.SetEnvironmentVariable("PLAYFAB_STORE", Path.Combine(Path.GetTempPath(), "rig-" + Guid.NewGuid() + ".json"));
        Scene.BuildManagers(name, "Marker_" + name);
        Scene.BuildWorld();
        Until(() => PlayFab.PlayFabClientAPI.IsClientLoggedIn() && Balance > 0);
    }

    // Starts and creates a room of its own; the session's or the table's objects are built once in it.
    public static string Create(string name = "Ann", int ante = 20, string maxBet = "No Limit", bool table = false)
    {
        Start(name);
        string room = "room" + (++rooms) + "-" + Environment.ProcessId;
        Connect();
        Assert.True(PhotonManager.Instance.CreateRoom(room, ante, maxBet));
        Until(() => PhotonNetwork.inRoom);
        if (table)
        {
            Scene.BuildTable();
        }
        else
        {
            Scene.BuildSession();
        }
        Frames(3);
        return room;
    }

    public static void Connect()
    {
        PhotonManager.Instance.Connect();
        Until(() => PhotonNetwork.insideLobby);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Step(1f / 30f);
        }
    }

    // Runs frames (the network answers in real time) until the condition holds.
    public static void Until(Func<bool> condition, double seconds = 20)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting");
            Host.Step(1f / 30f);
            Thread.Sleep(2);
        }
    }

    // Moves the shared Photon clock on, so that the timers waiting on it run out.
    public static void Later(double seconds)
    {
        PhotonNetwork.TimeOffset += seconds;
        Frames(2);
    }

    public static T Find<T>(string name) where T : Component
    {
        return Scene.Named<T>(name).First();
    }

    public static string TextOf(string name)
    {
        return Find<Text>(name).text;
    }

    // As a player does: looks a moment (panels fade in), then clicks.
    public static void Click(string name)
    {
        Frames(15);
        Button button = Scene.Named<Button>(name).First(b => b.gameObject.activeInHierarchy);
        Assert.True(button.interactable, name + " is not clickable");
        button.onClick.Invoke();
    }

    public static bool Shown(string name)
    {
        return Scene.Named<Component>(name).Any(c => c.gameObject.activeInHierarchy);
    }

    // Everything seated players see: each active text, by its object name.
    public static List<string> Screen()
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.name + ": " + t.text).ToList();
    }
}

// Another player: the start program in its own process, on the same room server and PlayFab store.
public sealed class Player : IDisposable
{
    readonly Process process;
    readonly List<string> lines = new List<string>();

    public Player(params string[] arguments)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        start.ArgumentList.Add("play");
        foreach (string argument in arguments)
        {
            start.ArgumentList.Add(argument);
        }
        process = Process.Start(start);
        process.OutputDataReceived += (sender, e) =>
        {
            if (e.Data != null)
            {
                lock (lines)
                {
                    lines.Add(e.Data);
                }
            }
        };
        process.BeginOutputReadLine();
    }

    public static Player Join(string room, string name = "Bob")
    {
        Player player = new Player("--name", name, "--join", room);
        player.Expect("* In room");
        return player;
    }

    // As a player does: looks a moment (panels fade in), then clicks.
    public void Click(string path)
    {
        Do("wait 0.5");
        Do("click " + path);
    }

    public void Do(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
    }

    // Runs this process's frames until the other player has printed a line containing the text.
    public string Expect(string text, int from = 0)
    {
        string found = null;
        Rig.Until(() => (found = Lines().Skip(from).FirstOrDefault(l => l.Contains(text))) != null, 30);
        return found;
    }

    // Looks at the other player's screen until it shows the text.
    public void Sees(string text, double seconds = 30)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (true)
        {
            int seen = Lines().Count;
            Do("screen");
            Expect("--- end ---", seen);
            if (Lines().Skip(seen).Any(l => l.Contains(text)))
            {
                return;
            }
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "the other player never saw " + text);
        }
    }

    public List<string> Lines()
    {
        lock (lines)
        {
            return lines.ToList();
        }
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            process.Kill();
        }
        process.WaitForExit();
        process.Dispose();
    }
}
