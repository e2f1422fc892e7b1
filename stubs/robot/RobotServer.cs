// Stand-in for the robot's table server: keeps entries and relays them to every connected client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class RobotServer
{
    public const int Port = 1735;
    readonly IPAddress address;
    readonly string prefix;
    readonly object sync = new object();
    // Full path -> type letter and value text.
    readonly Dictionary<string, (string Type, string Value)> entries = new Dictionary<string, (string, string)>();
    readonly Dictionary<TcpClient, StreamWriter> clients = new Dictionary<TcpClient, StreamWriter>();
    TcpListener listener;

    // Called with "KEY = VALUE" when a client changes a value.
    public Action<string> Changed;

    public RobotServer(string address, string table)
    {
        this.address = IPAddress.Parse(address);
        prefix = "/" + table + "/";
    }

    public void Start()
    {
        TcpListener l = listener = new TcpListener(address, Port);
        l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        l.Start();
        new Thread(() => Accept(l)) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener?.Stop();
        lock (sync)
        {
            foreach (TcpClient c in clients.Keys)
            {
                c.Close();
            }
            clients.Clear();
        }
    }

    // Sets an entry of the table (type n, b or s) and sends it to all clients.
    public void Set(string type, string key, string value)
    {
        Store(type, prefix + key, value, null);
    }

    // The value text of an entry of the table, or null.
    public string Get(string key)
    {
        lock (sync)
        {
            return entries.TryGetValue(prefix + key, out var e) ? e.Value : null;
        }
    }

    // Entries of the table as "type key value" lines.
    public List<string> List()
    {
        List<string> lines = new List<string>();
        lock (sync)
        {
            foreach (var e in entries)
            {
                if (e.Key.StartsWith(prefix, StringComparison.Ordinal))
                {
                    lines.Add(e.Value.Type + " " + e.Key.Substring(prefix.Length) + " " + e.Value.Value);
                }
            }
        }
        return lines;
    }

    // Stores an entry and relays it to every client but the sender; false if a client sent no change.
    bool Store(string type, string path, string value, TcpClient from)
    {
        lock (sync)
        {
            if (from != null && entries.TryGetValue(path, out var old) && old == (type, value))
            {
                return false;
            }
            entries[path] = (type, value);
            foreach (var c in clients)
            {
                if (c.Key != from)
                {
                    Send(c.Value, type + "\t" + path + "\t" + value);
                }
            }
            return true;
        }
    }

    static void Send(StreamWriter writer, string line)
    {
        try
        {
            writer.Write(line + "\n");
        }
        catch (Exception)
        {
            // The client's own thread notices the drop.
        }
    }

    void Accept(TcpListener l)
    {
        try
        {
            while (true)
            {
                TcpClient c = l.AcceptTcpClient();
                StreamWriter w = new StreamWriter(c.GetStream()) { AutoFlush = true };
                lock (sync)
                {
                    foreach (var e in entries)
                    {
                        Send(w, e.Value.Type + "\t" + e.Key + "\t" + e.Value.Value);
                    }
                    // Ends the first entries: the client counts as connected from here.
                    Send(w, "");
                    clients[c] = w;
                }
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }
        catch (Exception)
        {
            // Listener stopped.
        }
    }

    void Serve(TcpClient c)
    {
        try
        {
            StreamReader reader = new StreamReader(c.GetStream());
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] p = line.Split('\t', 3);
                if (p.Length == 3 && Store(p[0], p[1], p[2], c))
                {
                    string key = p[1].StartsWith(prefix, StringComparison.Ordinal) ? p[1].Substring(prefix.Length) : p[1];
                    Changed?.Invoke(key + " = " + p[2]);
                }
            }
        }
        catch (Exception)
        {
            // Dropped or closed by Stop.
        }
        lock (sync)
        {
            clients.Remove(c);
        }
        c.Close();
    }
}
