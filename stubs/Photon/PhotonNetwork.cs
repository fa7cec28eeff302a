// Stand-in for PUN Classic's PhotonNetwork (Photon Unity Networking): connection, lobby, rooms, properties, events and the shared clock,
// talking to PhotonRoomServer (the Photon cloud's stand-in) at the address in ROOM_SERVER.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static partial class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    public const string DefaultServerAddress = "127.0.0.1:5055";

    // Receives every event RaiseEvent sends to this client.
    public static EventCallback OnEventCall;

    // Added to time; tests may bump it to let timers run out.
    public static double TimeOffset;

    static PhotonConnection _Conn;
    static bool _Connected;
    static bool _InsideLobby;
    static Room _Room;
    static PhotonPlayer _Player = new PhotonPlayer(true, -1);
    static RoomInfo[] _RoomList = new RoomInfo[0];
    static double _Epoch = PhotonWire.UnixSeconds();

    static PhotonNetwork()
    {
        Host.Resetting += ResetState;
    }

    // ROOM_SERVER ("host:port"), else 127.0.0.1:5055.
    public static string ServerAddress
    {
        get
        {
            string address = Environment.GetEnvironmentVariable("ROOM_SERVER");
            return string.IsNullOrEmpty(address) ? DefaultServerAddress : address;
        }
    }

    public static bool connected
    {
        get { return _Connected; }
    }

    public static bool insideLobby
    {
        get { return _InsideLobby; }
    }

    public static bool inRoom
    {
        get { return _Room != null; }
    }

    public static Room room
    {
        get { return _Room; }
    }

    public static PhotonPlayer player
    {
        get { return _Player; }
    }

    // The players of the room sorted by ID, the local one included.
    public static PhotonPlayer[] playerList
    {
        get { return _Room == null ? new PhotonPlayer[0] : _Room.Players.Values.ToArray(); }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return _Room == null ? new PhotonPlayer[0] : _Room.Players.Values.Where(p => !p.IsLocal).ToArray(); }
    }

    public static bool isMasterClient
    {
        get { return _Room != null && _Room.MasterClientId == _Player.ID; }
    }

    // Seconds since the room server started (wall clock), so every client of one server reads the same time, and small
    // enough to keep its precision as a float; before the first connection, since this process first used Photon.
    public static double time
    {
        get { return PhotonWire.UnixSeconds() - _Epoch + TimeOffset; }
    }

    public static bool ConnectUsingSettings(string version)
    {
        if (_Conn != null)
        {
            Debug.LogWarning("ConnectUsingSettings: already connected or connecting.");
            return false;
        }
        string address = ServerAddress;
        TcpClient client;
        try
        {
            client = PhotonConnection.Open(address);
        }
        catch (Exception e)
        {
            Debug.LogError("Photon: cannot reach the room server at " + address + ": " + e.Message);
            return false;
        }
        _Conn = new PhotonConnection(client, OnWireMessage, OnWireClosed);
        Send(new JsonObject { ["op"] = "hello", ["version"] = version ?? string.Empty });
        return true;
    }

    public static void Disconnect()
    {
        if (_Conn == null)
        {
            return;
        }
        bool wasInRoom = _Room != null;
        DropConnection();
        Host.Post(() =>
        {
            if (wasInRoom)
            {
                SendCallback("OnLeftRoom");
            }
            SendCallback("OnDisconnectedFromPhoton");
        });
    }

    public static bool JoinLobby()
    {
        if (!RequireConnected("JoinLobby"))
        {
            return false;
        }
        Send(new JsonObject { ["op"] = "joinLobby" });
        return true;
    }

    public static RoomInfo[] GetRoomList()
    {
        return _RoomList;
    }

    /// <summary>
    /// typedLobby is never read here, so every room goes into the one list pushed to lobby clients,
    /// whereas PUN files the room under the given lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!RequireConnected("CreateRoom") || !RequireNotInRoom("CreateRoom"))
        {
            return false;
        }
        RoomOptions options = roomOptions ?? new RoomOptions();
        JsonArray lobbyKeys = new JsonArray();
        foreach (string key in options.CustomRoomPropertiesForLobby ?? new string[0])
        {
            lobbyKeys.Add(key);
        }
        Send(new JsonObject
        {
            ["op"] = "create",
            ["name"] = roomName ?? string.Empty,
            ["max"] = (int)options.MaxPlayers,
            ["open"] = options.IsOpen,
            ["visible"] = options.IsVisible,
            ["props"] = PhotonWire.EncodeTable(PhotonWire.NormalizeTable(options.CustomRoomProperties)),
            ["lobbyKeys"] = lobbyKeys,
            ["player"] = PhotonWire.EncodeTable(_Player.CustomProperties)
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!RequireConnected("JoinRoom") || !RequireNotInRoom("JoinRoom"))
        {
            return false;
        }
        Send(new JsonObject
        {
            ["op"] = "join",
            ["name"] = roomName ?? string.Empty,
            ["player"] = PhotonWire.EncodeTable(_Player.CustomProperties)
        });
        return true;
    }

    // Leaves at once (room is null from here on); OnLeftRoom follows when the server confirms.
    public static bool LeaveRoom()
    {
        if (_Room == null)
        {
            Debug.LogWarning("LeaveRoom: not in a room.");
            return false;
        }
        ClearRoom();
        Send(new JsonObject { ["op"] = "leave" });
        return true;
    }

    /// <summary>
    /// sendReliable is never read, and only Receivers and TargetActors are taken from the options.
    /// Every event goes over TCP, so each one arrives and in order, and none is cached for players
    /// who join later. In Photon, unreliable events may be lost, and cached events reach late
    /// joiners.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (_Room == null)
        {
            Debug.LogWarning("RaiseEvent: not in a room.");
            return false;
        }
        RaiseEventOptions o = options ?? RaiseEventOptions.Default;
        JsonArray targets = null;
        if (o.TargetActors != null)
        {
            targets = new JsonArray();
            foreach (int actor in o.TargetActors)
            {
                targets.Add(actor);
            }
        }
        Send(new JsonObject
        {
            ["op"] = "event",
            ["code"] = (int)eventCode,
            ["content"] = PhotonWire.Encode(eventContent),
            ["receivers"] = (int)o.Receivers,
            ["targets"] = targets
        });
        return true;
    }

    internal static void SendRoomProperties(Room target, Hashtable changes)
    {
        if (target == _Room && _Conn != null)
        {
            Send(new JsonObject { ["op"] = "roomProps", ["props"] = PhotonWire.EncodeTable(changes) });
            SendCallback("OnPhotonCustomRoomPropertiesChanged", changes);
        }
    }

    internal static void SendRoomFlags(Room target)
    {
        if (target == _Room && _Conn != null)
        {
            Send(new JsonObject { ["op"] = "roomFlags", ["open"] = target.IsOpen, ["visible"] = target.IsVisible });
        }
    }

    internal static void SendPlayerProperties(PhotonPlayer target, Hashtable changes)
    {
        if (_Room != null && _Conn != null && PhotonPlayer.Find(target.ID) == target)
        {
            Send(new JsonObject { ["op"] = "playerProps", ["actor"] = target.ID, ["props"] = PhotonWire.EncodeTable(changes) });
            SendCallback("OnPhotonPlayerPropertiesChanged", new object[] { target, changes });
        }
    }

    static void Send(JsonObject message)
    {
        _Conn.Send(message);
    }

    static bool RequireConnected(string what)
    {
        if (!_Connected)
        {
            Debug.LogError(what + ": not connected to the room server (call ConnectUsingSettings and wait for OnConnectedToMaster).");
            return false;
        }
        return true;
    }

    static bool RequireNotInRoom(string what)
    {
        if (_Room != null)
        {
            Debug.LogError(what + ": already in room " + _Room.Name + ".");
            return false;
        }
        return true;
    }

    static void ClearRoom()
    {
        _Room = null;
        _Player.ID = -1;
    }

    static void DropConnection()
    {
        if (_Conn != null)
        {
            _Conn.Close();
        }
        _Conn = null;
        _Connected = false;
        _InsideLobby = false;
        _RoomList = new RoomInfo[0];
        ClearRoom();
    }

    static void ResetState()
    {
        DropConnection();
        _Player = new PhotonPlayer(true, -1);
        TimeOffset = 0;
        OnEventCall = null;
    }
}
