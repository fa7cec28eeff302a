// Stand-in for the Photon cloud (master and game servers): rooms by name with properties, an open flag and a player limit,
// actors numbered from 1 per room, the master client, the lobby's room list and events, on loopback TCP (newline-delimited JSON).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

public class PhotonRoomServer
{
    sealed class Client
    {
        public PhotonConnection Conn;
        public bool InLobby;
        public ServerRoom Room;
        public int Actor;
        public Dictionary<string, JsonArray> Props = new Dictionary<string, JsonArray>();
    }

    sealed class ServerRoom
    {
        public string Name;
        public int MaxPlayers;
        public bool Open = true;
        public bool Visible = true;
        public int NextActor = 1;
        public int Master;
        public string[] LobbyKeys;
        public Dictionary<string, JsonArray> Props = new Dictionary<string, JsonArray>();
        public List<Client> Actors = new List<Client>();
    }

    readonly object _Gate = new object();
    readonly TcpListener _Listener;
    readonly List<Client> _Clients = new List<Client>();
    readonly Dictionary<string, ServerRoom> _Rooms = new Dictionary<string, ServerRoom>();
    readonly double _Epoch = PhotonWire.UnixSeconds();

    PhotonRoomServer(int port)
    {
        _Listener = new TcpListener(IPAddress.Loopback, port);
        _Listener.Start();
        Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
        Thread accept = new Thread(AcceptLoop) { IsBackground = true, Name = "Photon room server" };
        accept.Start();
    }

    // The port it listens on (the one asked for, or the one the system chose for 0).
    public int Port { get; private set; }

    public string Address
    {
        get { return "127.0.0.1:" + Port; }
    }

    // Listens on 127.0.0.1:port (0 = any free port) and serves on background threads.
    public static PhotonRoomServer Start(int port)
    {
        return new PhotonRoomServer(port);
    }

    // Serves until the process ends.
    public static void Run(int port)
    {
        PhotonRoomServer server = Start(port);
        Console.WriteLine("Room server listening on " + server.Address);
        Thread.Sleep(Timeout.Infinite);
    }

    void AcceptLoop()
    {
        while (true)
        {
            TcpClient tcp = _Listener.AcceptTcpClient();
            lock (_Gate)
            {
                Client client = new Client();
                _Clients.Add(client);
                client.Conn = new PhotonConnection(tcp, (conn, message) => OnMessage(client, message), conn => OnClosed(client));
            }
        }
    }

    void OnClosed(Client client)
    {
        lock (_Gate)
        {
            _Clients.Remove(client);
            if (client.Room != null)
            {
                RemoveFromRoom(client);
                PushRoomList();
            }
        }
    }

    void OnMessage(Client client, JsonObject message)
    {
        lock (_Gate)
        {
            try
            {
                Handle(client, message);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Room server: bad message " + message.ToJsonString() + ": " + e.Message);
            }
        }
    }

    void Handle(Client client, JsonObject message)
    {
        switch ((string)message["op"])
        {
            // The version sent with hello is never read, so clients of any version see and join
            // the same rooms, unlike Photon, which keeps clients of different game versions apart.
            case "hello":
                client.Conn.Send(new JsonObject { ["op"] = "connected", ["epoch"] = _Epoch });
                break;
            case "joinLobby":
                client.InLobby = true;
                client.Conn.Send(new JsonObject { ["op"] = "joinedLobby" });
                client.Conn.Send(RoomList());
                break;
            case "create":
                Create(client, message);
                break;
            case "join":
                Join(client, message);
                break;
            case "leave":
                if (client.Room != null)
                {
                    RemoveFromRoom(client);
                    PushRoomList();
                }
                client.Conn.Send(new JsonObject { ["op"] = "left" });
                break;
            case "roomProps":
                if (client.Room != null)
                {
                    Merge(client.Room.Props, message["props"].AsArray());
                    BroadcastToOthers(client, new JsonObject { ["op"] = "roomProps", ["props"] = message["props"].DeepClone() });
                    PushRoomList();
                }
                break;
            case "playerProps":
                Client target = client.Room == null ? null : client.Room.Actors.FirstOrDefault(a => a.Actor == (int)message["actor"]);
                if (target != null)
                {
                    Merge(target.Props, message["props"].AsArray());
                    BroadcastToOthers(client, new JsonObject { ["op"] = "playerProps", ["actor"] = target.Actor, ["props"] = message["props"].DeepClone() });
                }
                break;
            case "roomFlags":
                if (client.Room != null)
                {
                    client.Room.Open = (bool)message["open"];
                    client.Room.Visible = (bool)message["visible"];
                    Broadcast(client.Room, new JsonObject { ["op"] = "roomFlags", ["open"] = client.Room.Open, ["visible"] = client.Room.Visible });
                    PushRoomList();
                }
                break;
            case "event":
                if (client.Room != null)
                {
                    RaiseEvent(client, message);
                }
                break;
        }
    }

    void Create(Client client, JsonObject message)
    {
        string name = (string)message["name"];
        if (string.IsNullOrEmpty(name))
        {
            name = Guid.NewGuid().ToString("N");
        }
        if (client.Room != null || _Rooms.ContainsKey(name))
        {
            client.Conn.Send(Failure("createFailed", 32766, client.Room != null ? "Already in a room." : "A game with the specified id already exist."));
            return;
        }
        ServerRoom room = new ServerRoom
        {
            Name = name,
            MaxPlayers = (int)message["max"],
            Open = (bool)message["open"],
            Visible = (bool)message["visible"],
            LobbyKeys = message["lobbyKeys"].AsArray().Select(k => (string)k).ToArray()
        };
        Merge(room.Props, message["props"].AsArray());
        _Rooms[name] = room;
        Enter(client, room, message, true);
    }

    void Join(Client client, JsonObject message)
    {
        ServerRoom room;
        if (client.Room != null)
        {
            client.Conn.Send(Failure("joinFailed", 32766, "Already in a room."));
        }
        else if (!_Rooms.TryGetValue((string)message["name"], out room))
        {
            client.Conn.Send(Failure("joinFailed", 32758, "Game does not exist"));
        }
        else if (!room.Open)
        {
            client.Conn.Send(Failure("joinFailed", 32764, "Game closed"));
        }
        else if (room.MaxPlayers > 0 && room.Actors.Count >= room.MaxPlayers)
        {
            client.Conn.Send(Failure("joinFailed", 32765, "Game full"));
        }
        else
        {
            Enter(client, room, message, false);
        }
    }

    void Enter(Client client, ServerRoom room, JsonObject message, bool created)
    {
        client.InLobby = false;
        client.Room = room;
        client.Actor = room.NextActor++;
        client.Props.Clear();
        Merge(client.Props, message["player"].AsArray());
        if (room.Actors.Count == 0)
        {
            room.Master = client.Actor;
        }
        room.Actors.Add(client);

        JsonArray actors = new JsonArray();
        foreach (Client actor in room.Actors)
        {
            actors.Add(ActorJson(actor));
        }
        client.Conn.Send(new JsonObject
        {
            ["op"] = "joined",
            ["created"] = created,
            ["actor"] = client.Actor,
            ["master"] = room.Master,
            ["actors"] = actors,
            ["room"] = new JsonObject
            {
                ["name"] = room.Name,
                ["max"] = room.MaxPlayers,
                ["open"] = room.Open,
                ["visible"] = room.Visible,
                ["props"] = Table(room.Props, null)
            }
        });
        foreach (Client other in room.Actors.Where(a => a != client))
        {
            other.Conn.Send(new JsonObject { ["op"] = "actorJoined", ["actor"] = ActorJson(client) });
        }
        PushRoomList();
    }

    // The room closes when its last actor leaves; when the master leaves, the lowest remaining actor becomes master.
    void RemoveFromRoom(Client client)
    {
        ServerRoom room = client.Room;
        room.Actors.Remove(client);
        client.Room = null;
        if (room.Actors.Count == 0)
        {
            _Rooms.Remove(room.Name);
            return;
        }
        if (room.Master == client.Actor)
        {
            room.Master = room.Actors.Min(a => a.Actor);
        }
        Broadcast(room, new JsonObject { ["op"] = "actorLeft", ["id"] = client.Actor, ["master"] = room.Master });
    }

    void RaiseEvent(Client sender, JsonObject message)
    {
        JsonArray targets = message["targets"] as JsonArray;
        int receivers = (int)message["receivers"];
        foreach (Client actor in sender.Room.Actors)
        {
            bool receives;
            if (targets != null)
            {
                receives = targets.Any(t => (int)t == actor.Actor);
            }
            else if (receivers == 2)
            {
                receives = actor.Actor == sender.Room.Master;
            }
            else
            {
                receives = receivers == 1 || actor != sender;
            }
            if (receives)
            {
                actor.Conn.Send(new JsonObject
                {
                    ["op"] = "event",
                    ["code"] = (int)message["code"],
                    ["content"] = message["content"] == null ? null : message["content"].DeepClone(),
                    ["sender"] = sender.Actor
                });
            }
        }
    }

    void PushRoomList()
    {
        JsonObject list = null;
        foreach (Client client in _Clients.Where(c => c.InLobby))
        {
            list = list ?? RoomList();
            client.Conn.Send((JsonObject)list.DeepClone());
        }
    }

    JsonObject RoomList()
    {
        JsonArray rooms = new JsonArray();
        foreach (ServerRoom room in _Rooms.Values.Where(r => r.Visible))
        {
            HashSet<string> listed = new HashSet<string>(room.LobbyKeys.Select(k => PhotonWire.Encode(k).ToJsonString()));
            rooms.Add(new JsonObject
            {
                ["name"] = room.Name,
                ["count"] = room.Actors.Count,
                ["max"] = room.MaxPlayers,
                ["open"] = room.Open,
                ["props"] = Table(room.Props, listed)
            });
        }
        return new JsonObject { ["op"] = "roomList", ["rooms"] = rooms };
    }

    void Broadcast(ServerRoom room, JsonObject message)
    {
        foreach (Client actor in room.Actors)
        {
            actor.Conn.Send(message);
        }
    }

    // The sender has already taken the change and called its callbacks.
    void BroadcastToOthers(Client sender, JsonObject message)
    {
        foreach (Client actor in sender.Room.Actors)
        {
            if (actor != sender)
            {
                actor.Conn.Send(message);
            }
        }
    }

    static JsonObject ActorJson(Client actor)
    {
        return new JsonObject { ["id"] = actor.Actor, ["props"] = Table(actor.Props, null) };
    }

    static JsonObject Failure(string op, int code, string text)
    {
        return new JsonObject { ["op"] = op, ["code"] = code, ["msg"] = text };
    }

    // Properties are kept as the [key, value] pairs of the wire, by the key's JSON text; a null value removes the key.
    static void Merge(Dictionary<string, JsonArray> props, JsonArray changes)
    {
        foreach (JsonNode pair in changes)
        {
            string key = pair[0].ToJsonString();
            if (pair[1] == null)
            {
                props.Remove(key);
            }
            else
            {
                props[key] = (JsonArray)pair.DeepClone();
            }
        }
    }

    static JsonArray Table(Dictionary<string, JsonArray> props, HashSet<string> onlyKeys)
    {
        JsonArray pairs = new JsonArray();
        foreach (KeyValuePair<string, JsonArray> pair in props)
        {
            if (onlyKeys == null || onlyKeys.Contains(pair.Key))
            {
                pairs.Add(pair.Value.DeepClone());
            }
        }
        return pairs;
    }
}
