// Stand-in for PUN Classic's PhotonPlayer (Photon Unity Networking): a player in the room, with its custom properties.
using System;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer : IComparable<PhotonPlayer>
{
    string nickName;

    internal PhotonPlayer(bool isLocal, int actorId, string nick)
    {
        IsLocal = isLocal;
        ID = actorId;
        nickName = nick ?? string.Empty;
        CustomProperties = new Hashtable();
    }

    public int ID { get; internal set; }

    public bool IsLocal { get; private set; }

    public Hashtable CustomProperties { get; internal set; }

    public bool IsMasterClient
    {
        get { return PhotonNetwork.room != null && PhotonNetwork.room.MasterClientId == ID; }
    }

    public string NickName
    {
        get { return nickName; }
        set
        {
            nickName = value ?? string.Empty;
            if (IsLocal)
            {
                PhotonNetwork.SendNickName(nickName);
            }
        }
    }

    [Obsolete("Use CustomProperties")]
    public Hashtable customProperties
    {
        get { return CustomProperties; }
    }

    // Works on any player of the room (the master sets other players' props too). The caller's cache changes and its
    // callbacks run at once, the other clients get it from the server;
    // outside a room only the local player's cache changes, and it is sent on joining.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changes = PhotonWire.NormalizeTable(propertiesToSet);
        PhotonWire.Merge(CustomProperties, changes);
        PhotonNetwork.SendPlayerProperties(this, changes);
    }

    // The player with this actor ID in the current room, or null.
    public static PhotonPlayer Find(int ID)
    {
        PhotonPlayer player;
        if (PhotonNetwork.room != null && PhotonNetwork.room.Players.TryGetValue(ID, out player))
        {
            return player;
        }
        return null;
    }

    internal void SetNickFromServer(string nick)
    {
        nickName = nick ?? string.Empty;
    }

    public int CompareTo(PhotonPlayer other)
    {
        return ID.CompareTo(other.ID);
    }

    public override string ToString()
    {
        return "#" + ID.ToString("00") + " '" + NickName + "'" + (IsMasterClient ? "(master)" : string.Empty);
    }
}
