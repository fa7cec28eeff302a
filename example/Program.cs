// Start program, doing Unity's part: loads the scene, joins a room through PhotonManager, runs the frame loop on the wall
// clock and takes a player's hands and eyes from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays one player's side of the game from the console, or runs the room server when the first
/// argument is "server". A background thread copies standard input into a queue and adds "quit"
/// when input ends. The frame loop steps Host by the wall-clock time since the last frame, then
/// runs Advance's start-up chain, then any pending whenIdle action, then queued commands. Commands
/// run only while the player is Ready and busyUntil has passed, so "wait", "drag" and a fresh room
/// join hold back later lines. RoomWatcher's Photon callbacks set the flags that Advance and Stop
/// read. The loop ends when left is set, or three seconds after "quit".
/// </summary>
public static class Example
{
    /// <summary>
    /// Printed when the arguments do not parse; Main then returns 2.
    /// </summary>
    const string PlayUsage = "usage: Example server [port] | Example play --name NAME [--marker M] [--create ROOM --ante N --maxbet \"No Limit\"|\"Pot Limit\"] [--join ROOM] [--table] [--lobby]";
    const string CommandUsage = "commands: click PATH | key KEYCODE | drag DX DY [SECONDS] | type PATH TEXT | slider PATH VALUE | send OBJECT METHOD | wait SECONDS | screen | quit";
    /// <summary>
    /// Target frame length of 1/30 s; the loop sleeps whatever part of it the frame did not use.
    /// </summary>
    const float FrameTime = 1f / 30f;

    /// <summary>
    /// Filled by the reader thread and drained by the frame loop, so it must be a concurrent queue.
    /// </summary>
    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
    static string name, marker, createRoom, joinRoom, maxBet = "No Limit";
    static int ante = 10;
    static bool table, lobbyOnly, walletReady, connecting, awaitingRoom, joined, left, quitting;
    /// <summary>
    /// Set from RoomWatcher's callback and taken at the start of the next Advance, so the join is
    /// handled only after Host.Step returns.
    /// </summary>
    internal static bool joinedPending;
    /// <summary>
    /// now is the clock time at the start of the current frame; no command runs before busyUntil;
    /// quitBy is the deadline after "quit".
    /// </summary>
    static double now, busyUntil, quitBy;
    /// <summary>
    /// One-shot action run once busyUntil has passed, before any command; Drag uses it to let go of
    /// the mouse.
    /// </summary>
    static Action whenIdle;
    static GameObject lobby, register;

    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "server")
        {
            // A port argument that is not a number makes int.Parse throw.
            PhotonRoomServer.Run(args.Length > 1 ? int.Parse(args[1]) : DefaultPort());
            return 0;
        }
        if (args.Length == 0 || args[0] != "play" || !ParseArgs(args))
        {
            Console.WriteLine(PlayUsage);
            return 2;
        }
        // A background thread does not keep the process alive, and the "quit" added at end of
        // input lets a piped script end the run.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            commands.Enqueue("quit");
        }) { IsBackground = true };
        reader.Start();

        // The managers come first because BuildLobby hands its room entry template to
        // PhotonManager.Instance.
        Scene.BuildManagers(name, marker);
        Scene.BuildWorld();
        register = Scene.BuildRegister().gameObject;
        lobby = Scene.BuildLobby();
        new GameObject("RoomWatcher").AddComponent<RoomWatcher>();
        // The flag only ever turns on; Advance waits for it, together with the PlayFab login,
        // before connecting.
        WalletManager.Instance.RegisterOnChangedWallet(() => walletReady = true);

        Stopwatch clock = Stopwatch.StartNew();
        while (!left && !(quitting && now > quitBy))
        {
            double frameStart = clock.Elapsed.TotalSeconds;
            // The step is capped at 1/3 s, so a stall of 2 s still advances the game by only 0.333
            // s; the first frame steps by the few microseconds since the clock started.
            Host.Step((float)Math.Min(frameStart - now, 1.0 / 3.0));
            now = frameStart;
            Advance();
            // whenIdle is cleared before it runs, so an action that sets a new whenIdle keeps it.
            if (now >= busyUntil && whenIdle != null)
            {
                Action a = whenIdle;
                whenIdle = null;
                a();
            }
            // Peeking first leaves a command queued while not Ready; "quit" is let through anyway.
            // Several commands can run in one frame until one of them moves busyUntil ahead.
            while (now >= busyUntil && commands.TryPeek(out string next) && (Ready || next.Trim() == "quit") && commands.TryDequeue(out string line))
                Execute(line.Trim());
            // A frame that took longer than FrameTime skips the sleep.
            double spare = FrameTime - (clock.Elapsed.TotalSeconds - frameStart);
            if (spare > 0) Thread.Sleep(TimeSpan.FromSeconds(spare));
        }
        if (PhotonNetwork.connected) PhotonNetwork.Disconnect();
        Console.WriteLine("* Stopped.");
        return 0;
    }

    // Commands wait until the player is in the room, or in the lobby with no room to go to.
    static bool Ready => joined || (PhotonNetwork.insideLobby && !awaitingRoom && createRoom == null && joinRoom == null);

    /// <summary>
    /// Takes the port from the text after the last colon of ROOM_SERVER, so "host:6000" gives 6000;
    /// with no colon the whole value is parsed, and an unset or empty variable gives 5055.
    /// </summary>
    static int DefaultPort()
    {
        string address = Environment.GetEnvironmentVariable("ROOM_SERVER");
        return string.IsNullOrEmpty(address) ? 5055 : int.Parse(address.Substring(address.LastIndexOf(':') + 1));
    }

    /// <summary>
    /// Starts at 1 to skip "play". An option that takes a value also skips it; a missing value
    /// becomes null. Any unknown word fails the parse, and success also needs a non-empty name.
    /// </summary>
    static bool ParseArgs(string[] args)
    {
        for (int i = 1; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--name": name = value; i++; break;
                case "--marker": marker = value; i++; break;
                case "--create": createRoom = value; i++; break;
                case "--join": joinRoom = value; i++; break;
                // A missing or non-numeric ante fails the whole parse.
                case "--ante": if (!int.TryParse(value, out ante)) return false; i++; break;
                case "--maxbet": maxBet = value; i++; break;
                case "--table": table = true; break;
                case "--lobby": lobbyOnly = true; break;
                default: return false;
            }
        }
        // --lobby wins over --create and --join wherever it appears.
        if (lobbyOnly) createRoom = joinRoom = null;
        return !string.IsNullOrEmpty(name);
    }

    // The start-up steps that follow each other between frames: PlayFab and wallet, Photon, the room, then the game objects
    // (built at the end of a frame, as a scene load completes, so their Start runs in the next one).
    static void Advance()
    {
        if (joinedPending)
        {
            joinedPending = false;
            OnJoinedRoom();
        }
        // connecting is set before Connect, so the connection is tried once only; failure stops
        // the loop.
        if (!connecting && PlayFab.PlayFabClientAPI.IsClientLoggedIn() && walletReady)
        {
            connecting = true;
            Console.WriteLine("* Logged in as " + PlayerManager.Instance._Name + " with " + WalletManager.Instance.GetCreditsBalance() + " credits; connecting.");
            if (!PhotonManager.Instance.Connect()) Stop("* Cannot reach the room server.");
        }
        // With both --create and --join, only the create is tried. The names are then cleared, so
        // a failed request is never retried: OnRoomFailed clears awaitingRoom and Ready turns true
        // in the lobby.
        if (connecting && !awaitingRoom && !joined && PhotonNetwork.insideLobby && (createRoom != null || joinRoom != null))
        {
            awaitingRoom = createRoom != null
                ? PhotonManager.Instance.CreateRoom(createRoom, ante, maxBet)
                : PhotonManager.Instance.JoinRoom(joinRoom);
            createRoom = joinRoom = null;
        }
    }

    /// <summary>
    /// Hides the lobby and registration objects, then builds the golf session, or the poker-style
    /// table with --table.
    /// </summary>
    static void OnJoinedRoom()
    {
        awaitingRoom = false;
        joined = true;
        Console.WriteLine("* In room " + PhotonNetwork.room.Name + " as player " + PhotonNetwork.player.ID + (PhotonNetwork.isMasterClient ? " (master)" : ""));
        lobby.SetActive(false);
        register.SetActive(false);
        if (table) Scene.BuildTable();
        else Scene.BuildSession();
        // The player's hands act from the next frame, once the built objects have started, as after a scene load.
        busyUntil = Math.Max(busyUntil, now + FrameTime / 2);
    }

    /// <summary>
    /// Element 1 of the Photon callback data is the message.
    /// </summary>
    internal static void OnRoomFailed(object[] codeAndMessage)
    {
        awaitingRoom = false;
        Console.WriteLine("* No room: " + codeAndMessage[1] + " (staying in the lobby)");
    }

    /// <summary>
    /// Only a player who had joined stops; a leave before that is ignored.
    /// </summary>
    internal static void OnLeftRoom()
    {
        if (joined) Stop("* Left the room.");
    }

    /// <summary>
    /// The frame loop checks left at the top of its next pass.
    /// </summary>
    static void Stop(string message)
    {
        Console.WriteLine(message);
        left = true;
    }

    /// <summary>
    /// Splits on spaces, and each command checks its word count, so a wrong count falls to the
    /// usage text. Parse errors print the message and usage; any other exception goes to the Unity
    /// log, and the loop keeps running.
    /// </summary>
    static void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Everything after the first word, so "type Box hello world" gives "Box hello world", and
        // Type receives "hello world" with its inner spaces kept.
        string rest = words.Length > 1 ? line.Substring(line.IndexOf(' ')).Trim() : "";
        try
        {
            switch (words[0])
            {
                case "click" when words.Length == 2: Click(words[1]); break;
                // Key names match case-insensitively; an unknown name throws ArgumentException,
                // which prints the usage.
                case "key" when words.Length == 2: Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
                case "drag" when words.Length >= 3: Drag(Num(words[1]), Num(words[2]), words.Length > 3 ? Num(words[3]) : 0.5f); break;
                case "type" when words.Length >= 2: Type(words[1], rest.Substring(words[1].Length).Trim()); break;
                case "slider" when words.Length == 3: Slide(words[1], Num(words[2])); break;
                case "send" when words.Length == 3: Send(words[1], words[2]); break;
                case "wait" when words.Length == 2: busyUntil = now + Num(words[1]); break;
                case "screen": PrintScreen(); break;
                case "quit": Quit(); break;
                default: Console.WriteLine(CommandUsage); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
        {
            Console.WriteLine("* " + e.Message + "\n" + CommandUsage);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses whatever the machine's locale is.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// Takes the first match from Named, which puts active objects first. Prints why and returns
    /// null when nothing is found or the match is hidden.
    /// </summary>
    static T One<T>(string path) where T : Component
    {
        T found = Scene.Named<T>(path).FirstOrDefault();
        if (found == null) Console.WriteLine("* No " + typeof(T).Name + " named " + path);
        else if (!found.gameObject.activeInHierarchy) { Console.WriteLine("* " + Scene.PathOf(found.transform) + " is not shown"); found = null; }
        return found;
    }

    /// <summary>
    /// Invokes onClick directly, but only while the button is interactable, as a real click would.
    /// </summary>
    static void Click(string path)
    {
        Button button = One<Button>(path);
        if (button == null) return;
        if (!button.interactable) Console.WriteLine("* " + Scene.PathOf(button.transform) + " is not clickable");
        else button.onClick.Invoke();
    }

    static void Type(string path, string text)
    {
        InputField field = One<InputField>(path);
        if (field == null) return;
        field.text = text;
        // onEndEdit is raised with the same text so its listeners run as when the player finishes
        // typing.
        field.onEndEdit.Invoke(text);
    }

    static void Slide(string path, float value)
    {
        Slider slider = One<Slider>(path);
        if (slider != null) slider.value = value;
    }

    static void Send(string objectName, string method)
    {
        // GameObject.Find sees only active objects, hence the wording of the message.
        GameObject target = GameObject.Find(objectName);
        if (target == null) Console.WriteLine("* No active object " + objectName);
        else target.SendMessage(method);
    }

    // The ball drag: press on the ball, move the mouse at (dx, dy) for the given time, let go.
    static void Drag(float dx, float dy, float seconds)
    {
        ManipulateBall ball = UnityEngine.Object.FindObjectOfType<ManipulateBall>();
        if (ball == null)
        {
            Console.WriteLine("* No ball to drag");
            return;
        }
        // Presses on the ball, holds button 0 and keeps both mouse axes at dx, dy every frame
        // until busyUntil; whenIdle then releases everything. For "drag 0 -5 1", Mouse Y stays at
        // -5 for one second.
        Host.MouseDown(ball.gameObject);
        Host.SetMouseButton(0, true);
        Host.SetAxis("Mouse X", dx);
        Host.SetAxis("Mouse Y", dy);
        busyUntil = now + seconds;
        whenIdle = () =>
        {
            Host.SetMouseButton(0, false);
            Host.SetAxis("Mouse X", 0);
            Host.SetAxis("Mouse Y", 0);
        };
    }

    /// <summary>
    /// Lists every active Text, InputField, Slider and Button by the path that commands accept;
    /// line breaks in texts become " | ", so each entry stays on one line.
    /// </summary>
    static void PrintScreen()
    {
        Console.WriteLine("--- screen ---");
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine(Scene.PathOf(text.transform) + ": " + text.text.Replace("\n", " | "));
        foreach (InputField field in UnityEngine.Object.FindObjectsOfType<InputField>())
            Console.WriteLine(Scene.PathOf(field.transform) + " [input]: " + field.text);
        foreach (Slider slider in UnityEngine.Object.FindObjectsOfType<Slider>())
            Console.WriteLine(Scene.PathOf(slider.transform) + " [slider]: " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            Console.WriteLine(Scene.PathOf(button.transform) + (button.interactable ? " [on]" : " [off]"));
        Console.WriteLine("--- end ---");
    }

    /// <summary>
    /// Runs only once. The exit starts at once when not in a room; otherwise the session or table
    /// manager is asked to quit, or the room is left directly. The loop then ends through
    /// OnLeftRoom, or at the three-second deadline.
    /// </summary>
    static void Quit()
    {
        if (quitting) return;
        quitting = true;
        quitBy = now + 3;
        if (!PhotonNetwork.inRoom) left = true;
        else if (SessionManager.Instance != null) SessionManager.Instance.QuitGame();
        else if (GameManager.Instance != null) GameManager.Instance.QuitGame();
        else PhotonNetwork.LeaveRoom();
    }
}

// Hears the Photon callbacks, as any behaviour in the scene does, and tells the start program.
public class RoomWatcher : MonoBehaviour
{
    /// <summary>
    /// Only sets a flag, so the room objects are built by Advance after Host.Step returns.
    /// </summary>
    void OnJoinedRoom() => Example.joinedPending = true;
    void OnPhotonJoinRoomFailed(object[] codeAndMessage) => Example.OnRoomFailed(codeAndMessage);
    void OnPhotonCreateRoomFailed(object[] codeAndMessage) => Example.OnRoomFailed(codeAndMessage);
    void OnLeftRoom() => Example.OnLeftRoom();
}
