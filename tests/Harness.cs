/*
 * Builds the example's scene through its own method and runs its frames against a robot
 * stand-in of the test's own, on a loopback address and table of its own.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Harness : IDisposable
{
    static int next = 1;
    public readonly RobotServer Robot;
    public readonly BundleManager UI;

    /// <summary>
    /// Entries are "type key value" lines set on the robot before the scene starts.
    /// </summary>
    public Harness(bool connect, params string[] entries)
    {
        SceneManager.Clear();
        LogOut.clearLogs();
        File.Delete("PlayerPrefs.txt");
        File.Delete("Startup.txt");
        string address = "127.0.1." + next;
        string table = "T" + next++;
        Robot = new RobotServer(address, table);
        Robot.Start();
        foreach (string entry in entries)
        {
            string[] p = entry.Split(' ', 3);
            Robot.Set(p[0], p[1], p[2]);
        }
        UI = ExampleScene.Build();
        UI.Connection.IPLocal = address;
        UI.Connection.Table = table;
        if (connect)
        {
            Until(() => UI.Connection.RobotNT != null);
        }
    }

    public DemosManager Demos
    {
        get { return UI.Connection; }
    }

    public void Frames(int count, float seconds = 1 / 60f)
    {
        for (int i = 0; i < count; i++)
        {
            SceneManager.Step(seconds);
        }
    }

    /// <summary>
    /// Runs frames until the condition holds; fails after five seconds.
    /// </summary>
    public void Until(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(5);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Frames(1);
            Thread.Sleep(5);
        }
    }

    /// <summary>
    /// Types a line as the user does, a key a frame, then Return.
    /// </summary>
    public void Type(string line)
    {
        Input.Type(line + "\n");
        Frames(line.Length + 1);
    }

    /// <summary>
    /// The full path of stubs/bundles/NAME, found by walking up from the test's folder.
    /// </summary>
    public static string Bundle(string name)
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs/bundles")))
        {
            dir = Path.GetFullPath(Path.Combine(dir, ".."));
        }
        return Path.Combine(dir, "stubs/bundles", name);
    }

    public void Dispose()
    {
        Robot.Stop();
    }
}
