// Stand-in for the network-table library: keeps /<table>/<key> entries and mirrors them with the robot over TCP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace NetworkTables
{
    public class NetworkTable
    {
        /// <summary>
        /// Entries cross the connection as tab-separated text lines of type, path and value, not in
        /// the library's binary protocol, though on the library's usual port.
        /// </summary>
        const int Port = 1735;
        static readonly object sync = new object();
        // Full path -> value; a double, bool or string value is type n, b or s.
        static readonly Dictionary<string, object> store = new Dictionary<string, object>();
        static readonly Dictionary<string, NetworkTable> tables = new Dictionary<string, NetworkTable>();
        static string ipAddress = "127.0.0.1";
        static int team;
        static bool clientMode, dsClientEnabled;
        static Client client;

        readonly string prefix;

        NetworkTable(string name)
        {
            prefix = "/" + name + "/";
        }

        public static void SetClientMode()
        {
            // Stored but never read here; Initialize starts a client whatever this is set to.
            clientMode = true;
        }

        public static void SetTeam(int number)
        {
            // Only stored here; in the library the team number decides the server address.
            team = number;
        }

        public static void SetIPAddress(string address)
        {
            ipAddress = address;
        }

        public static void SetDSClientEnabled(bool enabled)
        {
            // Stored but never read here; in the library it lets the server address come from the
            // Driver Station.
            dsClientEnabled = enabled;
        }

        public static void Initialize()
        {
            client?.Stop();
            client = new Client(ipAddress);
        }

        public static List<string> Connections()
        {
            Client c = client;
            return c != null && c.Connected ? new List<string> { c.Address } : new List<string>();
        }

        public static NetworkTable GetTable(string name)
        {
            lock (sync)
            {
                if (!tables.TryGetValue(name, out NetworkTable table))
                {
                    tables[name] = table = new NetworkTable(name);
                }
                return table;
            }
        }

        public bool IsConnected
        {
            get { return client != null && client.Connected; }
        }

        public HashSet<string> GetKeys()
        {
            lock (sync)
            {
                return new HashSet<string>(store.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).Select(k => k.Substring(prefix.Length)));
            }
        }

        public bool ContainsKey(string key)
        {
            lock (sync)
            {
                return store.ContainsKey(prefix + key);
            }
        }

        public double GetNumber(string key, double defaultValue)
        {
            return Get(key, defaultValue);
        }

        public bool GetBoolean(string key, bool defaultValue)
        {
            return Get(key, defaultValue);
        }

        public string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public bool PutNumber(string key, double value)
        {
            return Put(key, value, "n\t" + prefix + key + "\t" + value.ToString("R", CultureInfo.InvariantCulture));
        }

        public bool PutBoolean(string key, bool value)
        {
            return Put(key, value, "b\t" + prefix + key + "\t" + (value ? "true" : "false"));
        }

        public bool PutString(string key, string value)
        {
            return Put(key, value, "s\t" + prefix + key + "\t" + value);
        }

        T Get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                return store.TryGetValue(prefix + key, out object v) && v is T t ? t : defaultValue;
            }
        }

        bool Put(string key, object value, string line)
        {
            lock (sync)
            {
                store[prefix + key] = value;
            }
            client?.Send(line);
            // Always true here, even when the key already holds a value of another type; the
            // library refuses such a write and returns false.
            return true;
        }

        // Applies a received "type\tpath\tvalue" line.
        static void Apply(string line)
        {
            string[] p = line.Split('\t', 3);
            if (p.Length < 3)
            {
                return;
            }
            object value = p[0] == "b" ? p[2] == "true" : p[0] == "s" ? p[2] : null;
            if (p[0] == "n" && double.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                value = d;
            }
            if (value != null)
            {
                lock (sync)
                {
                    store[p[1]] = value;
                }
            }
        }

        // Connects in the background; retries every half second until stopped.
        class Client
        {
            public readonly string Address;
            public volatile bool Connected;
            TcpClient tcp;
            StreamWriter writer;
            bool stopped;

            public Client(string address)
            {
                Address = address;
                new Thread(Run) { IsBackground = true }.Start();
            }

            void Run()
            {
                while (true)
                {
                    TcpClient c = new TcpClient();
                    lock (this)
                    {
                        if (stopped)
                        {
                            return;
                        }
                        tcp = c;
                    }
                    try
                    {
                        c.Connect(Address, Port);
                        lock (this)
                        {
                            writer = new StreamWriter(c.GetStream()) { AutoFlush = true };
                        }
                        StreamReader reader = new StreamReader(c.GetStream());
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // An empty line ends the server's first listing of its entries.
                            Connected |= line.Length == 0;
                            Apply(line);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    Connected = false;
                    c.Close();
                    Thread.Sleep(500);
                }
            }

            public void Send(string line)
            {
                lock (this)
                {
                    if (Connected)
                    {
                        try
                        {
                            writer.Write(line + "\n");
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            public void Stop()
            {
                lock (this)
                {
                    stopped = true;
                    tcp?.Close();
                }
            }
        }
    }
}
