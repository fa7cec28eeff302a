// Stand-in for PUN Classic's RoomInfo, Room, RoomOptions, TypedLobby, RaiseEventOptions and ReceiverGroup (Photon Unity Networking).
using System;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// A room as the lobby lists it: the properties listed for the lobby only.
public class RoomInfo
{
    protected Hashtable customPropertiesField = new Hashtable();
    protected int playerCountField;
    protected int maxPlayersField;
    protected bool openField = true;
    protected bool visibleField = true;

    internal RoomInfo(string roomName)
    {
        Name = roomName;
    }

    public string Name { get; private set; }

    public Hashtable CustomProperties
    {
        get { return customPropertiesField; }
    }

    public virtual int PlayerCount
    {
        get { return playerCountField; }
    }

    public int MaxPlayers
    {
        get { return maxPlayersField; }
    }

    public bool IsOpen
    {
        get { return openField; }
    }

    public bool IsVisible
    {
        get { return visibleField; }
    }

    [Obsolete("Use Name")]
    public string name
    {
        get { return Name; }
    }

    [Obsolete("Use CustomProperties")]
    public Hashtable customProperties
    {
        get { return CustomProperties; }
    }

    [Obsolete("Use PlayerCount")]
    public int playerCount
    {
        get { return PlayerCount; }
    }

    [Obsolete("Use IsOpen")]
    public bool open
    {
        get { return IsOpen; }
    }

    internal static RoomInfo FromList(string roomName, int count, int max, bool isOpen, Hashtable lobbyProperties)
    {
        RoomInfo info = new RoomInfo(roomName);
        info.playerCountField = count;
        info.maxPlayersField = max;
        info.openField = isOpen;
        info.customPropertiesField = lobbyProperties;
        return info;
    }

    public override string ToString()
    {
        return "Room: '" + Name + "' " + (IsOpen ? "open" : "closed") + " " + PlayerCount + "/" + MaxPlayers;
    }
}

// The room this client is in, with its players and all its properties.
public class Room : RoomInfo
{
    internal readonly SortedDictionary<int, PhotonPlayer> Players = new SortedDictionary<int, PhotonPlayer>();

    internal Room(string roomName, int max, bool isOpen, bool isVisible, Hashtable properties) : base(roomName)
    {
        maxPlayersField = max;
        openField = isOpen;
        visibleField = isVisible;
        customPropertiesField = properties;
    }

    public int MasterClientId { get; internal set; }

    public override int PlayerCount
    {
        get { return Players.Count; }
    }

    // Changing it is sent to the server, which tells the room and the lobby.
    public new bool IsOpen
    {
        get { return openField; }
        set
        {
            openField = value;
            PhotonNetwork.SendRoomFlags(this);
        }
    }

    public new bool IsVisible
    {
        get { return visibleField; }
        set
        {
            visibleField = value;
            PhotonNetwork.SendRoomFlags(this);
        }
    }

    [Obsolete("Use IsOpen")]
    public new bool open
    {
        get { return IsOpen; }
        set { IsOpen = value; }
    }

    [Obsolete("Use IsVisible")]
    public bool visible
    {
        get { return IsVisible; }
        set { IsVisible = value; }
    }

    // As in PUN Classic, the caller's cache changes and its callbacks run at once; the server merges the change and sends it
    // to the other clients in the room.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changes = PhotonWire.NormalizeTable(propertiesToSet);
        PhotonWire.Merge(customPropertiesField, changes);
        PhotonNetwork.SendRoomProperties(this, changes);
    }

    internal void SetFlags(bool isOpen, bool isVisible)
    {
        openField = isOpen;
        visibleField = isVisible;
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsOpen = true;
    public bool IsVisible = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();

    public string Name = string.Empty;
}

public enum ReceiverGroup : byte
{
    Others = 0,
    All = 1,
    MasterClient = 2
}

public class RaiseEventOptions
{
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();

    public ReceiverGroup Receivers;
    public int[] TargetActors;
}
