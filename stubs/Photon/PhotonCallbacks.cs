// Stand-in for PUN Classic's NetworkingPeer (Photon Unity Networking): applies what the server sends to the caches, on the main
// thread, and calls the callbacks by name on every active MonoBehaviour as PUN Classic's SendMonoMessage does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static partial class PhotonNetwork
{
    static readonly Dictionary<(Type, string, bool), MethodInfo> _Callbacks = new Dictionary<(Type, string, bool), MethodInfo>();

    // Reading thread: hand the message to the main thread.
    static void OnWireMessage(PhotonConnection conn, JsonObject message)
    {
        Host.Post(() =>
        {
            if (conn == _Conn)
            {
                Handle(message);
            }
        });
    }

    static void OnWireClosed(PhotonConnection conn)
    {
        Host.Post(() =>
        {
            if (conn != _Conn)
            {
                return;
            }
            bool wasInRoom = _Room != null;
            DropConnection();
            // PUN Classic sends OnConnectionFail ahead of OnDisconnectedFromPhoton when a
            // connection is lost, but this stub never sends OnConnectionFail; it sends OnLeftRoom
            // first if the client was in a room.
            Debug.LogWarning("Photon: lost the connection to the room server.");
            if (wasInRoom)
            {
                SendCallback("OnLeftRoom");
            }
            SendCallback("OnDisconnectedFromPhoton");
        });
    }

    static void Handle(JsonObject message)
    {
        string op = (string)message["op"];
        switch (op)
        {
            case "connected":
                _Connected = true;
                _Epoch = (double)message["epoch"];
                SendCallback("OnConnectedToMaster");
                break;
            case "joinedLobby":
                _InsideLobby = true;
                SendCallback("OnJoinedLobby");
                break;
            case "roomList":
                _RoomList = message["rooms"].AsArray().Select(r => RoomInfo.FromList((string)r["name"], (int)r["count"], (int)r["max"], (bool)r["open"], PhotonWire.DecodeTable(r["props"]))).ToArray();
                SendCallback("OnReceivedRoomListUpdate");
                break;
            case "joined":
                OnJoined(message);
                break;
            case "createFailed":
                SendCallback("OnPhotonCreateRoomFailed", new object[] { (short)(int)message["code"], (string)message["msg"] });
                break;
            case "joinFailed":
                SendCallback("OnPhotonJoinRoomFailed", new object[] { (short)(int)message["code"], (string)message["msg"] });
                break;
            case "left":
                SendCallback("OnLeftRoom");
                // Here OnConnectedToMaster follows OnLeftRoom at once, while PUN Classic first
                // makes its way back to the master server and reports that connection only once it
                // is made.
                SendCallback("OnConnectedToMaster");
                break;
            default:
                if (_Room != null)
                {
                    HandleInRoom(op, message);
                }
                break;
        }
    }

    static void OnJoined(JsonObject message)
    {
        JsonNode r = message["room"];
        Room joined = new Room((string)r["name"], (int)r["max"], (bool)r["open"], (bool)r["visible"], PhotonWire.DecodeTable(r["props"]));
        joined.MasterClientId = (int)message["master"];
        _Player.ID = (int)message["actor"];
        joined.Players[_Player.ID] = _Player;
        foreach (JsonNode actor in message["actors"].AsArray())
        {
            PhotonPlayer other = NewRemotePlayer(actor);
            if (other.ID != _Player.ID)
            {
                joined.Players[other.ID] = other;
            }
        }
        _Room = joined;
        _InsideLobby = false;
        if ((bool)message["created"])
        {
            SendCallback("OnCreatedRoom");
        }
        SendCallback("OnJoinedRoom");
    }

    static void HandleInRoom(string op, JsonObject message)
    {
        switch (op)
        {
            case "actorJoined":
                PhotonPlayer newcomer = NewRemotePlayer(message["actor"]);
                _Room.Players[newcomer.ID] = newcomer;
                SendCallback("OnPhotonPlayerConnected", newcomer);
                break;
            case "actorLeft":
                PhotonPlayer leaver = PhotonPlayer.Find((int)message["id"]);
                int master = (int)message["master"];
                if (master != _Room.MasterClientId)
                {
                    // As in PUN, the switch is reported while the old master is still listed.
                    _Room.MasterClientId = master;
                    SendCallback("OnMasterClientSwitched", PhotonPlayer.Find(master));
                }
                if (leaver != null)
                {
                    _Room.Players.Remove(leaver.ID);
                    SendCallback("OnPhotonPlayerDisconnected", leaver);
                }
                break;
            case "roomProps":
                Hashtable roomChanges = PhotonWire.DecodeTable(message["props"]);
                PhotonWire.Merge(_Room.CustomProperties, roomChanges);
                SendCallback("OnPhotonCustomRoomPropertiesChanged", roomChanges);
                break;
            case "playerProps":
                PhotonPlayer target = PhotonPlayer.Find((int)message["actor"]);
                if (target != null)
                {
                    Hashtable playerChanges = PhotonWire.DecodeTable(message["props"]);
                    PhotonWire.Merge(target.CustomProperties, playerChanges);
                    SendCallback("OnPhotonPlayerPropertiesChanged", new object[] { target, playerChanges });
                }
                break;
            case "roomFlags":
                _Room.SetFlags((bool)message["open"], (bool)message["visible"]);
                break;
            case "event":
                EventCallback handlers = OnEventCall;
                if (handlers != null)
                {
                    handlers((byte)(int)message["code"], PhotonWire.Decode(message["content"]), (int)message["sender"]);
                }
                break;
        }
    }

    static PhotonPlayer NewRemotePlayer(JsonNode actor)
    {
        PhotonPlayer remote = new PhotonPlayer(false, (int)actor["id"]);
        remote.CustomProperties = PhotonWire.DecodeTable(actor["props"]);
        return remote;
    }

    static void SendCallback(string methodName)
    {
        Dispatch(methodName, false, null);
    }

    static void SendCallback(string methodName, object argument)
    {
        Dispatch(methodName, true, argument);
    }

    // Calls the method on every active MonoBehaviour that has it (any visibility, base classes included); a method without
    // parameters is called without the argument. An exception is logged and the others are still called, as in Unity.
    static void Dispatch(string methodName, bool hasArgument, object argument)
    {
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            MethodInfo method = FindCallback(behaviour.GetType(), methodName, hasArgument);
            if (method == null)
            {
                continue;
            }
            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(methodName + " on " + behaviour.GetType().Name + " failed: " + e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogError(methodName + " on " + behaviour.GetType().Name + " takes another argument: " + e.Message);
            }
        }
    }

    static MethodInfo FindCallback(Type type, string methodName, bool hasArgument)
    {
        (Type, string, bool) key = (type, methodName, hasArgument);
        MethodInfo found;
        if (_Callbacks.TryGetValue(key, out found))
        {
            return found;
        }
        for (Type t = type; t != null && found == null; t = t.BaseType)
        {
            MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(m => m.Name == methodName && m.GetParameters().Length <= (hasArgument ? 1 : 0))
                .OrderByDescending(m => m.GetParameters().Length)
                .ToArray();
            found = candidates.FirstOrDefault();
        }
        _Callbacks[key] = found;
        return found;
    }
}
