// Stand-in for PUN Classic's PhotonPlayer (Photon Unity Networking): a player in the room, with its custom properties.
using System;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
    internal PhotonPlayer(bool isLocal, int actorId)
    {
        IsLocal = isLocal;
        ID = actorId;
        CustomProperties = new Hashtable();
    }

    public int ID { get; internal set; }

    public bool IsLocal { get; private set; }

    public Hashtable CustomProperties { get; internal set; }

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
}
