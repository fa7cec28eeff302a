/*
 * Sits between the game and Photon: connects and joins the lobby, creates rooms with their
 * starting custom properties, and publishes the local player's state as custom player properties.
 * It also writes single room properties such as the pot and the required bet. The master client
 * keeps four seat properties, _Player1 to _Player4, each holding an actor ID or 0, filling a free
 * seat for each joining player and clearing it on leave. Photon's callbacks go on to
 * SessionManager, only once the room holds a GameState, and to GameManager, and the lobby room
 * list is drawn from a template entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Connects to Photon, creates and joins rooms, publishes the local player, keeps the seats "_Player1".."_Player4"
/// (master), fills the lobby room list and forwards the Photon callbacks to SessionManager and GameManager.
/// </summary>
public class PhotonManager : MonoBehaviour
{
    public const int MaxSeats = 4;

    public string _GameVersion = "1.0";
    /// <summary>
    /// Set it to have the player properties published on the next Update, at most once a frame.
    /// </summary>
    public bool _UpdateCustomPlayer;
    public int _MyRoomID
    {
        // The local actor number in the room, 0 outside one.
        get { return PhotonNetwork.inRoom ? PhotonNetwork.player.ID : 0; }
    }

    public bool _IsMasterClient
    {
        get { return PhotonNetwork.isMasterClient; }
    }
    public LobbyRoomController _RoomEntryTemplate;
    /// <summary>
    /// Copies of _RoomEntryTemplate, reused by index across list updates.
    /// </summary>
    List<LobbyRoomController> _RoomEntries = new List<LobbyRoomController>();

    static PhotonManager instance;

    public static PhotonManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PhotonManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (_UpdateCustomPlayer)
        {
            _UpdateCustomPlayer = false;
            UpdateCustomPlayer();
        }
    }

    public bool Connect()
    {
        if (PhotonNetwork.connected)
        {
            return true;
        }
        // Already connected returns true without reconnecting.
        return PhotonNetwork.ConnectUsingSettings(_GameVersion);
    }

    /// <summary>maxBet is "No Limit" or "Pot Limit".</summary>
    public bool CreateRoom(string roomName, int ante, string maxBet)
    {
        // Any other MaxBet string is refused before a room is made.
        if (maxBet != "No Limit" && maxBet != "Pot Limit")
        {
            Debug.LogError("CreateRoom: MaxBet must be \"No Limit\" or \"Pot Limit\", not " + maxBet);
            return false;
        }
        ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
        // Ante and the hole numbers are strings, while the pot, required bet, dealer, blinds,
        // players and seats start as int 0; RoomInt reads either form.
        props.Add("Ante", ante.ToString());
        props.Add("MaxBet", maxBet);
        props.Add("CurrentHole", "1");
        props.Add("Creator", PlayerManager.Instance._Name);
        props.Add("_CurrentPhase", GameManager.GamePhase.INITIALIZE.ToString());
        props.Add("_IsBetOver", "false");
        props.Add("_CurrentHole", "1");
        foreach (string key in new string[] { "_CurrentPot", "_RequiredBet", "_CurrentDealer", "_CurrentBlindSmall", "_CurrentBlindBig", "_CurrentPlayer", "_PreviousPlayer" })
        {
            props.Add(key, 0);
        }
        // All four seats start empty; the creator, as master, takes seat 1 in OnJoinedRoom.
        for (int seat = 1; seat <= MaxSeats; seat++)
        {
            props.Add("_Player" + seat, 0);
        }
        RoomOptions options = new RoomOptions();
        options.MaxPlayers = MaxSeats;
        options.IsOpen = true;
        options.IsVisible = true;
        options.CustomRoomProperties = props;
        // Only ante, max bet and creator show in the lobby list, and ShowRoomEntry reads just
        // these.
        options.CustomRoomPropertiesForLobby = new string[] { "Ante", "MaxBet", "Creator" };
        return PhotonNetwork.CreateRoom(roomName, options, TypedLobby.Default);
    }

    public bool JoinRoom(string roomName)
    {
        return PhotonNetwork.JoinRoom(roomName);
    }

    public void UpdateCustomPlayer()
    {
        // SetCustomProperties merges these keys into the player's existing properties.
        PhotonNetwork.player.SetCustomProperties(CustomPlayerTable());
    }

    public void UpdateCustomRoomPot(int pot)
    {
        SetRoomProperty("_CurrentPot", pot);
    }

    public void UpdateCustomRoomBet(int bet)
    {
        SetRoomProperty("_RequiredBet", bet);
    }

    public void SetRoomWinnings(int seat1, int seat2, int seat3, int seat4)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("SetRoomWinnings: not in a room");
            return;
        }
        // All four outcomes go out in one update; a nonzero value reports the hole's end in
        // OnPhotonCustomRoomPropertiesChanged.
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add("_Outcome1", seat1);
        table.Add("_Outcome2", seat2);
        table.Add("_Outcome3", seat3);
        table.Add("_Outcome4", seat4);
        PhotonNetwork.room.SetCustomProperties(table);
    }

    // The legacy GameManager keys, all as strings.
    ExitGames.Client.Photon.Hashtable CustomPlayerTable()
    {
        // Booleans become "True" or "False" through ToString.
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add("_Name", PlayerManager.Instance._Name);
        table.Add("_Marker", PlayerManager.Instance._Marker);
        table.Add("_Bank", WalletManager.Instance.GetCreditsBalance().ToString());
        GolfGame golf = GolfGame.Instance;
        if (golf != null)
        {
            table.Add("_IsAntePaid", golf._IsAntePaid.ToString());
            table.Add("_IsInHole", golf._IsInHole.ToString());
            table.Add("_IsAllIn", golf._IsAllIn.ToString());
            table.Add("_CurrentAction", golf._CurrentAction.ToString());
            table.Add("_CurrentBet", golf._CurrentBet.ToString());
            table.Add("_CurrentPosition", golf._CurrentPosition);
            table.Add("_GreenChance", golf._GreenChance);
            table.Add("_CurrentDistance", golf._CurrentRemaining + " " + golf._CurrentMeasure);
        }
        GameManager game = GameManager.Instance;
        // Without a GameManager, the fallbacks say initialized, not in a round, at phase
        // INITIALIZE, and at the tee marker of the room's current hole (at least hole 1).
        int hole = Math.Max(1, RoomInt("_CurrentHole"));
        table.Add("_IsInRound", game != null ? game._IsInRound.ToString() : bool.FalseString);
        table.Add("_IsInitialized", game != null ? game._IsInitialized.ToString() : bool.TrueString);
        table.Add("_CurrentMarker", game != null ? game._CurrentMarker : "H" + hole + "-Tee");
        table.Add("_PreviousPhase", (game != null ? game._PreviousPhase : GameManager.GamePhase.INITIALIZE).ToString());
        table.Add("_CurrentPhase", (game != null ? game._CurrentPhase : GameManager.GamePhase.INITIALIZE).ToString());
        return table;
    }

    public void SetRoomProperty(string key, object value)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("Room property " + key + " not set: not in a room");
            return;
        }
        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        table.Add(key, value);
        PhotonNetwork.room.SetCustomProperties(table);
    }

    // A room property holding a whole number (as an int or a string), 0 when missing.
    public int RoomInt(string key)
    {
        int value = 0;
        if (PhotonNetwork.inRoom && PhotonNetwork.room.CustomProperties[key] != null)
        {
            // A value that doesn't parse, such as "abc", leaves 0, since TryParse sets its out
            // value to 0 on failure.
            int.TryParse(PhotonNetwork.room.CustomProperties[key].ToString(), out value);
        }
        return value;
    }

    int SeatOf(int actorId)
    {
        // Returns the first seat holding actorId; asking for 0 finds the first free seat, and a
        // result of 0 means none.
        for (int seat = 1; seat <= MaxSeats; seat++)
        {
            if (RoomInt("_Player" + seat) == actorId)
            {
                return seat;
            }
        }
        return 0;
    }

    // Master: the first free seat for a player without one.
    void TakeSeat(PhotonPlayer player)
    {
        // A seated player keeps the seat, and with all four taken the player stays unseated.
        if (SeatOf(player.ID) == 0)
        {
            int seat = SeatOf(0);
            if (seat > 0)
            {
                SetRoomProperty("_Player" + seat, player.ID);
            }
        }
    }

    // The next occupied seat after the given one, 0 when none.
    int NextSeat(int seat)
    {
        for (int step = 1; step < MaxSeats; step++)
        {
            // Seats wrap around 1..4: from seat 3 it checks 4, 1, 2, and never returns the given
            // seat itself.
            int next = (seat - 1 + step) % MaxSeats + 1;
            if (RoomInt("_Player" + next) != 0)
            {
                return next;
            }
        }
        return 0;
    }

    // SessionManager only once the master has put the GameState in the room.
    SessionManager Session()
    {
        SessionManager session = SessionManager.Instance;
        // Without a GameState property the session handlers are skipped, and the JsonUtility read
        // in OnPhotonCustomRoomPropertiesChanged relies on its being there.
        if (session != null && PhotonNetwork.inRoom && PhotonNetwork.room.CustomProperties["GameState"] != null)
        {
            return session;
        }
        return null;
    }

    void OnConnectedToMaster()
    {
        // Joining the default lobby is what brings room list updates.
        PhotonNetwork.JoinLobby();
    }

    void OnJoinedRoom()
    {
        Debug.Log("Joined room " + PhotonNetwork.room.Name + " as player " + _MyRoomID);
        // The legacy string keys go along with Name, Bank, PortraitName, Initialized and Action in
        // one update; Bank here is an int, unlike _Bank.
        ExitGames.Client.Photon.Hashtable table = CustomPlayerTable();
        table.Add("Name", PlayerManager.Instance._Name);
        table.Add("Bank", WalletManager.Instance.GetCreditsBalance());
        table.Add("PortraitName", PlayerManager.Instance._Marker);
        table.Add("Initialized", false);
        table.Add("Action", (int)SessionManager.PlayerAction.JOINED);
        PhotonNetwork.player.SetCustomProperties(table);
        // Only the master takes seats: the creator seats itself here, and later players are seated
        // in OnPhotonPlayerConnected.
        if (PhotonNetwork.isMasterClient)
        {
            TakeSeat(PhotonNetwork.player);
        }
    }

    void OnPhotonJoinRoomFailed(object[] codeAndMessage)
    {
        // codeAndMessage holds the error code, then the message.
        Debug.LogWarning("Joining the room failed: " + codeAndMessage[1]);
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (PhotonNetwork.isMasterClient)
        {
            TakeSeat(player);
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // Every client works out the next turn when the leaver held it, so
        // GameManager.DisconnectCheck gets the new current seat, but only the master writes the
        // room. NextSeat gives 0 when no other seat is taken.
        int seat = SeatOf(player.ID);
        int current = RoomInt("_CurrentPlayer");
        if (seat > 0 && current == seat)
        {
            current = NextSeat(seat);
        }
        if (PhotonNetwork.isMasterClient)
        {
            if (seat > 0)
            {
                ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
                table.Add("_Player" + seat, 0);
                // _CurrentPlayer is written only when it changed, in the same update that frees
                // the seat.
                if (current != RoomInt("_CurrentPlayer"))
                {
                    table.Add("_CurrentPlayer", current);
                }
                PhotonNetwork.room.SetCustomProperties(table);
            }
            SessionManager session = Session();
            if (session != null)
            {
                session.MasterOnPlayerLeft(player);
            }
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.DisconnectCheck(current);
        }
    }

    void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        Debug.Log("Player " + newMaster.ID + " is the master now");
        SessionManager session = Session();
        // Only the client that became master takes over the session's master duties.
        if (newMaster.IsLocal && session != null)
        {
            session.MasterOnMasterLeft(newMaster);
        }
    }

    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        // Only the master reacts to player property changes.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        SessionManager session = Session();
        if (session != null)
        {
            session.MasterOnPlayerPropertiesChanged(playerAndUpdatedProps);
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.ValidatePhaseServer();
        }
    }

    void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable changes)
    {
        SessionManager session = Session();
        if (session != null)
        {
            // On a seated master, both the master and the client handlers run.
            if (PhotonNetwork.isMasterClient)
            {
                session.MasterOnRoomPropertiesChanged(changes);
            }
            // A joining player shows the game once the GameState seats it.
            if (JsonUtility.FromJson<GameState>((string)PhotonNetwork.room.CustomProperties["GameState"]).GetGameStatePlayerPos(PhotonNetwork.player.ID) != -1)
            {
                session.ClientOnRoomPropertiesChanged(changes);
            }
        }
        GameManager game = GameManager.Instance;
        if (game == null)
        {
            return;
        }
        // Each changed key triggers only its own GameManager refresh.
        if (changes.ContainsKey("_CurrentPhase"))
        {
            game.SetPhaseCurrent();
        }
        if (changes.ContainsKey("_CurrentPlayer"))
        {
            game.UpdatePlayerCurrent();
        }
        if (changes.ContainsKey("_CurrentPot"))
        {
            game.UpdatePot();
        }
        if (changes.ContainsKey("_CurrentHole"))
        {
            game.SetHoleCurrentFromPhoton();
        }
        // A hole's winnings; the master's reset to zero when a new hole starts is no hole over.
        for (int seat = 1; seat <= MaxSeats; seat++)
        {
            // Convert.ToInt32 takes the int or a numeric string, and the first nonzero outcome
            // reports the hole once, whatever the other seats hold.
            if (changes.ContainsKey("_Outcome" + seat) && Convert.ToInt32(changes["_Outcome" + seat]) != 0)
            {
                game.ReportHoleResolution();
                break;
            }
        }
    }

    // One entry per listed room, copied from the template; extra entries from an earlier list are destroyed.
    void OnReceivedRoomListUpdate()
    {
        if (_RoomEntryTemplate == null)
        {
            return;
        }
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        // Entries whose GameObjects were destroyed elsewhere compare equal to null in Unity and
        // are dropped first.
        _RoomEntries.RemoveAll(entry => entry == null);
        // Surplus entries are destroyed from the end and missing ones are made in the loop, so
        // entry i always shows room i.
        while (_RoomEntries.Count > rooms.Length)
        {
            Destroy(_RoomEntries[_RoomEntries.Count - 1].gameObject);
            _RoomEntries.RemoveAt(_RoomEntries.Count - 1);
        }
        for (int i = 0; i < rooms.Length; i++)
        {
            if (i == _RoomEntries.Count)
            {
                _RoomEntries.Add(Instantiate(_RoomEntryTemplate));
            }
            ShowRoomEntry(_RoomEntries[i], rooms[i]);
        }
        if (rooms.Length == 0)
        {
            _RoomEntryTemplate.NoRoomsOn();
        }
        else
        {
            _RoomEntryTemplate.NoRoomsOff();
        }
    }

    void ShowRoomEntry(LobbyRoomController entry, RoomInfo room)
    {
        string roomName = room.Name;
        string maxBet = Convert.ToString(room.CustomProperties["MaxBet"]);
        // Anything but "Pot Limit", a missing value included, lists as NOLIMIT, and an ante that
        // doesn't parse shows as 0.
        SessionSettings.GameMode mode = maxBet == "Pot Limit" ? SessionSettings.GameMode.POTLIMIT : SessionSettings.GameMode.NOLIMIT;
        int ante;
        int.TryParse(Convert.ToString(room.CustomProperties["Ante"]), out ante);
        entry.gameObject.name = roomName;
        entry.gameObject.SetActive(true);
        entry.ReportRoomBuyIn(new SessionSettings(mode, ante).BuyIn.ToString("N0"));
        entry.ReportRoomCreator(Convert.ToString(room.CustomProperties["Creator"]));
        entry.ReportRoomMaxBet(maxBet);
        entry.ReportRoomMode(mode.ToString());
        entry.ReportRoomPlayers(room.PlayerCount, room.MaxPlayers);
        // A room with MaxPlayers 0 never counts as full; a closed room that isn't full shows no
        // vacancy with isFull false.
        bool isFull = room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers;
        if (room.IsOpen && !isFull)
        {
            entry.RoomVacancy();
        }
        else
        {
            entry.RoomNoVacancy(isFull);
        }
        Button join = entry.GetComponentInChildren<Button>(true);
        if (join != null)
        {
            // Reused entries would otherwise pile up one join listener per room they ever showed;
            // roomName is a local, so each click joins its own room.
            join.onClick.RemoveAllListeners();
            join.onClick.AddListener(delegate { JoinRoom(roomName); });
        }
    }
}
