/*
 * The host's part: runs the scene about 60 frames a second and reads standard input a line at a
 * time. While the file dialog is open a line answers it; "@Name [value]" is a click or an entry in
 * the UI; any other line is typed, a key a frame, then Return. The texts on screen are printed
 * whenever one changes.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        BundleManager ui = ExampleScene.Build();
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool ended = false;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            ended = true;
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        string screen = "";
        int framesLeft = 30;
        while (framesLeft > 0)
        {
            if (Input.Pending == 0 && lines.TryDequeue(out string line))
            {
                Handle(ui, line);
            }
            double now = clock.Elapsed.TotalSeconds;
            SceneManager.Step((float)(now - last));
            last = now;
            string shown = ScreenText();
            if (shown != screen)
            {
                screen = shown;
                Console.WriteLine("------------------------------\n" + screen);
            }
            // At the end of input, a few more frames let the last command's results show.
            if (ended && lines.IsEmpty && Input.Pending == 0 && !FileBrowser.IsOpen)
            {
                framesLeft--;
            }
            Thread.Sleep(Math.Max(0, 16 - (int)((clock.Elapsed.TotalSeconds - now) * 1000)));
        }
    }

    static void Handle(BundleManager ui, string line)
    {
        if (FileBrowser.IsOpen)
        {
            FileBrowser.Answer(line);
            return;
        }
        if (!line.StartsWith("@"))
        {
            Input.Type(line + "\n");
            return;
        }
        string[] words = line.Substring(1).Split(' ', 2);
        string value = words.Length > 1 ? words[1].Trim() : "";
        MethodInfo method = typeof(BundleManager).GetMethod(words[0]);
        FieldInfo field = typeof(BundleManager).GetField(words[0]);
        try
        {
            if (method != null)
            {
                ParameterInfo[] p = method.GetParameters();
                object argument = p.Length == 0 ? null : p[0].ParameterType == typeof(int) ? int.Parse(value) : GameObject.Find(value);
                method.Invoke(ui, p.Length == 0 ? null : new[] { argument });
            }
            else if (field != null && field.GetValue(ui) is TMP_InputField input)
            {
                input.text = value;
            }
            else if (field != null && field.GetValue(ui) is Toggle toggle)
            {
                toggle.isOn = bool.Parse(value);
            }
            else
            {
                Console.WriteLine("No UI action " + words[0]);
            }
        }
        catch (Exception e)
        {
            // As a click's exception in the engine, it goes to the player log.
            UnityEngine.Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
        }
    }

    /// <summary>
    /// The texts of the active labels: the log first, then the others by object name.
    /// </summary>
    static string ScreenText()
    {
        string shown = "";
        foreach (TextMeshProUGUI label in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
        {
            shown += label.name == "Log" ? label.text : "[" + label.name + "] " + label.text + "\n";
        }
        return shown;
    }
}
