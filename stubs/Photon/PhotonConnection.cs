// Stand-in for Photon's network transport: one TCP connection carrying newline-delimited JSON messages, read on its own thread.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

internal sealed class PhotonConnection
{
    readonly TcpClient _Client;
    readonly StreamReader _Reader;
    readonly StreamWriter _Writer;
    readonly object _WriteLock = new object();
    readonly Action<PhotonConnection, JsonObject> _OnMessage;
    readonly Action<PhotonConnection> _OnClosed;

    // Starts reading at once: every message, then the end of the connection, is handed to the callbacks on the reading thread.
    public PhotonConnection(TcpClient client, Action<PhotonConnection, JsonObject> onMessage, Action<PhotonConnection> onClosed)
    {
        _Client = client;
        _Client.NoDelay = true;
        NetworkStream stream = client.GetStream();
        _Reader = new StreamReader(stream, new UTF8Encoding(false));
        _Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        _OnMessage = onMessage;
        _OnClosed = onClosed;
        Thread reader = new Thread(ReadLoop) { IsBackground = true, Name = "Photon connection" };
        reader.Start();
    }

    public static TcpClient Open(string address)
    {
        int colon = address.LastIndexOf(':');
        string host = colon > 0 ? address.Substring(0, colon) : address;
        int port = colon > 0 ? int.Parse(address.Substring(colon + 1)) : 5055;
        TcpClient client = new TcpClient();
        client.Connect(host, port);
        return client;
    }

    public void Send(JsonObject message)
    {
        string line = message.ToJsonString();
        lock (_WriteLock)
        {
            try
            {
                _Writer.WriteLine(line);
            }
            catch (Exception)
            {
                // The reading thread notices the closed connection and reports it.
            }
        }
    }

    public void Close()
    {
        try
        {
            _Client.Close();
        }
        catch (Exception)
        {
        }
    }

    void ReadLoop()
    {
        try
        {
            string line;
            while ((line = _Reader.ReadLine()) != null)
            {
                if (line.Length > 0)
                {
                    _OnMessage(this, JsonNode.Parse(line).AsObject());
                }
            }
        }
        catch (Exception)
        {
            // A closed socket ends the loop like the end of the stream.
        }
        _OnClosed(this);
    }
}
