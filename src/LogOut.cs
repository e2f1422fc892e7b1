/*
 * Holds on-screen log lines in one static dictionary shared by all callers. A keyed print replaces
 * the entry under its key. An unkeyed print is added only if the same text isn't already shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public static class LogOut
{
    static Dictionary<String, String> Logs = new Dictionary<string, string>();
    public static void clearLogs()
    {
        Logs.Clear();
    }
    public static void Print(String Key, String message)
    {
        Print(Key, message, false);
    }

    public static void Print(String Key, String message, Boolean Error)
    {

        if (Logs.ContainsKey(Key))
        {
            Logs.Remove(Key);
        }
        // The stored text carries a ">" or ">ERROR: " prefix.
        Logs.Add(Key, (Error == true ? ">ERROR: " : ">") + message);
    }

    public static void Print(String Message)
    {

        Print(Message, false);
    }
    public static void AddPrint(String Key, String Message, Boolean Error = false)
    {
        if (Logs.ContainsKey(Key))
        {
            // The stored prefix is dropped first, so Print puts only one in front.
            String store = Logs[Key].Substring(Logs[Key].StartsWith(">ERROR: ") ? 8 : 1) + Message;
            Print(Key, store, Error);

        }
        else
        {
            Print(Key, Message, Error);
        }
    }
    public static void Print(String Message, Boolean Error)
    {
        // Duplicates are detected on the prefixed text, so the same message as an error and as a
        // plain line can both appear.
        if (!Logs.ContainsValue((Error == true ? ">ERROR: " : ">") + Message))
        {
            // The key is made from the game time plus a random number.
            Logs.Add(Time.time.ToString() + UnityEngine.Random.Range(-99999, 999999).ToString(), (Error == true ? ">ERROR: " : ">") + Message);
        }
    }

    public static void RemoveLog(int index)
    {

        String[] Keys = new string[Logs.Keys.Count];
        Logs.Keys.CopyTo(Keys, 0);

        // An out-of-range index, including any index on an empty log, does nothing.
        if (index >= 0 && index < Keys.Length)
        {
            Logs.Remove(Keys[index]);
        }
    }
    public static String ToLog()
    {

        String Out = "";
        String[] OutT = new string[Logs.Values.Count];
        Logs.Values.CopyTo(OutT, 0);
        for (int i = 0; i < OutT.Length; i++)
        {
            Out += OutT[i] + "\n";
        }

        return Out;
    }
}
