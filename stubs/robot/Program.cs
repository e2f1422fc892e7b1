// Stand-in robot front end: serves a table and sets its entries from typed lines.
using System;
using System.Globalization;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        string address = args.Length > 0 ? args[0] : "127.0.0.1";
        string table = args.Length > 1 ? args[1] : "SmartDashboard";
        RobotServer server = new RobotServer(address, table);
        server.Changed = Console.WriteLine;
        server.Start();
        Console.WriteLine("Serving table " + table + " on " + address + ":" + RobotServer.Port);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            string[] p = line.Split(' ', 3);
            if (line == "list")
            {
                server.List().ForEach(Console.WriteLine);
            }
            else if (p.Length == 3 && (p[0] == "s"
                || p[0] == "n" && double.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out _)
                || p[0] == "b" && (p[2] == "true" || p[2] == "false")))
            {
                server.Set(p[0], p[1], p[2]);
            }
            else if (line.Length > 0)
            {
                Console.WriteLine("usage: n KEY NUMBER | b KEY true|false | s KEY TEXT | list");
            }
        }
        // Stdin ended: keep serving until Ctrl+C or kill.
        ManualResetEvent done = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) =>
        {
            e.Cancel = true;
            done.Set();
        };
        done.WaitOne();
        server.Stop();
    }
}
