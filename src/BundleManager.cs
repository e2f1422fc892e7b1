/*
 * Runs the simulator's in-game command console and loads robot and field prefabs from asset bundle
 * files. Bundle paths come from a file dialog or, at startup, from paths saved in PlayerPrefs.
 * LoadPath reads each bundle through a file URL, appends its GameObjects to Robots or Fields, and
 * raises a loaded flag. Update watches those two flags. Once both are set and DemosManager has a
 * robot table, it runs Startup.txt through ProcessCmd, the same dispatcher the terminal uses. The
 * commands spawn and delete prefabs, move spawn points, control pausing and read or write values
 * in DemosManager's table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BundleManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start; DemosManager, MotorNT and SolinoidNT reach this object through it to read the
    /// Table field and the RunPlayer toggle.
    /// </summary>
    public static BundleManager Instance;
    /// <summary>
    /// Shown in the log each frame as &lt;COPY&gt; or &lt;SIM&gt;, and set by the copy and sim
    /// commands.
    /// </summary>
    public enum RunState
    {
        Sim,
        Copy,
    }

    public CameraMove Player;
    public TMP_InputField Team1;
    public TMP_InputField Team2;
    public TMP_InputField Table;
    public Toggle Local;
    public Toggle RunPlayer;
    public DemosManager Connection;
    /// <summary>
    /// Prefabs from loaded field bundles in load order; the indices printed by the fields command
    /// are the ones spawn field accepts.
    /// </summary>
    public List<GameObject> Fields = new List<GameObject>();
    /// <summary>
    /// Prefabs from loaded robot bundles in load order, indexed the same way for robots and spawn
    /// robot.
    /// </summary>
    public List<GameObject> Robots = new List<GameObject>();
    /// <summary>
    /// Scene instances of the spawned prefabs; each spawn destroys the previous one, so at most one
    /// field and one robot come from here.
    /// </summary>
    public GameObject CurrentField;
    public GameObject CurrentRobot;
    public GameObject SpawnRobotPoint;
    public GameObject SpawnFieldPoint;
    public GameObject CameraPos;
    public GameObject Terminal;
    public TMP_InputField TerminalInput;
    public RunState State;

    /// <summary>
    /// Reloads the bundles chosen in an earlier session; a saved path whose file no longer exists
    /// is skipped.
    /// </summary>
    void Start()
    {
        Instance = this;
        if (PlayerPrefs.HasKey("RobotPath") && File.Exists(PlayerPrefs.GetString("RobotPath")))
        {
            FromPath(PlayerPrefs.GetString("RobotPath"), false);
        }
        
        if (PlayerPrefs.HasKey("FieldPath") && File.Exists(PlayerPrefs.GetString("FieldPath")))
        {
            FromPath(PlayerPrefs.GetString("FieldPath"), true);
        }
    }

    void Update()
    {
        // Slash opens the terminal and focuses its input field so typing goes straight in, and
        // player movement stops while it is open.
        if (Input.GetKeyDown(KeyCode.Slash))
        {
            Terminal.SetActive(true);
            TerminalInput.Select();
            TerminalInput.ActivateInputField();
            Player.Run = false;
        }else if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes without running anything; because the terminal is now inactive, the
            // branch below copies the RunPlayer toggle into Player.Run in this same frame.
            Player.Run = true;
            Terminal.SetActive(false);
        }

        if (Terminal.activeSelf)
        {
            // Return runs the typed line, then clears and closes the terminal.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                ProcessCmd(TerminalInput.text);
                TerminalInput.text = "";
                Terminal.SetActive(false);
                Player.Run = true;
            }
        }
        else
        {
            // While the terminal is closed, the RunPlayer toggle decides every frame whether the
            // player can move.
            Player.Run = RunPlayer.isOn;
        }

        // Both flags are cleared here, so Startup.txt runs again only after both bundles load
        // again; reloading just the robot sets LoadedRobot but leaves LoadedField false, so
        // nothing runs.
        if (LoadedRobot && LoadedField && DemosManager.Instance.RobotNT!=null)
        {
            LoadedRobot = false;
            LoadedField = false;
            RunFileCommands();
        }
        LogOut.Print("Mode", "Mode: "+(State == RunState.Copy ? "<COPY>" : "<SIM>"));
    }

    void RunFileCommands()
    {
        string path = Application.dataPath;
        int index = 0;
        // Finds the last '/' in the data folder path so that Startup.txt is looked up in its
        // parent folder: '/games/Sim/Sim_Data' becomes '/games/Sim/Startup.txt'. If no '/' appears
        // after the first character, index stays 0 and the path becomes '/Startup.txt'.
        for (int i = path.Length - 1; i > 0; i--)
        {
            if (path[i] == '/')
            {
                index = i;
                break;
            }
        }
        path = path.Substring(0, index)+"/Startup.txt";
        if (File.Exists(path))
        {
            LogOut.Print("found Startup.txt...running commands");
            string[] Cmds = File.ReadAllLines(path);
            for (int i = 0; i < Cmds.Length; i++)
            {
                // Empty lines and lines starting with '!' are skipped, so '!' marks a comment line
                // in Startup.txt.
                if (Cmds[i].Length > 0 && Cmds[i][0] != '!')
                {
                    ProcessCmd(Cmds[i]);
                }
            }
        }
        else
        {
            LogOut.Print("didnt find Startup.txt at: "+path);
        }
    }

    void ProcessCmd(string Cmd)
    {
        // The line is split on single spaces and the first token is matched case-sensitively. Two
        // spaces in a row produce an empty token, so 'spawn  robot 0' matches no kind and does
        // nothing. An empty line leaves one empty token and reaches the unknown-command message.
        string[] commands = Cmd.Split(' ');
        if (commands[0].Equals("help"))
        {
            help();
        }else if(commands[0].Equals("fields"))
        {
            fieldList();
        }else if(commands[0].Equals("robots"))
        {
            robotList();
        } else if (commands[0].Equals("spawn"))
        {
            Spawn(commands);
        } else if (commands[0].Equals("move"))
        {
            movePoint(commands);
        }
        else if (commands[0].Equals("clear"))
        {
            LogOut.clearLogs();
        } else if (commands[0].Equals("pilot"))
        {
            Player.Pilot();
        }else if (commands[0].Equals("unpilot"))
        {
            Player.unPilot();
        }else if (commands[0].Equals("delete"))
        {
            if (commands.Length < 2)
            {
                LogOut.Print("Not enough params", true);
            }
            else if (commands[1].Equals("robot"))
            {
                // The player is released with UnParent and unPilot before the robot is destroyed,
                // in the same order that SpawnNewRobot uses.
                if (CurrentRobot != null)
                {
                    Player.UnParent();
                    Player.unPilot();
                    Destroy(CurrentRobot);
                }
            }else if (commands[1].Equals("field"))
            {
                // The reference is not cleared; once Unity has destroyed the object, its
                // overloaded null comparison returns true, so later checks skip it.
                if (CurrentField != null)
                {
                    Destroy(CurrentField);
                }
            }
            else
            {
                LogOut.Print("Specify [robot, field]; entered: "+commands[1], true);
            }
        }
        else if (commands[0].Equals("speed"))
        {
            float speed;
            if (commands.Length >= 2 && float.TryParse(commands[1], out speed))
            {
                Player.Speed = speed;
            }
            else
            {
                LogOut.Print("Cant set speed, needs a number", true);
            }
        }else if (commands[0].Equals("NT"))
        {
            NTval(commands);
        }else if (commands[0].Equals("connect"))
        {
            ConectIP(commands);
        } else if (commands[0].Equals("screen"))
        {
            SetScreen(commands);
        }else if (commands[0].Equals("copy"))
        {
            // SetState takes an int, so the enum value is cast.
            SetState((int)RunState.Copy);
        }else if (commands[0].Equals("sim"))
        {
            SetState((int)RunState.Sim);
        }
        else if (commands[0].Equals("EnablePause"))
        {
            DemosManager.Instance.EnablePause = true;
        } else if (commands[0].Equals("DisablePause"))
        {
            DemosManager.Instance.EnablePause = false;
            // Pausing may have left timeScale at 0, so turning pausing off also restarts time.
            Time.timeScale = 1;
        }else if (commands[0].Equals("Pause="))
        {
            DemosManager.Instance.EnablePause = true;
            // Pause= with no value falls back to the FPGA key, and pausing is turned on in either
            // case.
            DemosManager.Instance.ClockKey = commands.Length >= 2 ? commands[1] : "FPGA";
        }
        else
        {
            LogOut.Print(Cmd+" doesnt work!", true);
        }
    }

    void SetScreen(string[] com)
    {
        if (com.Length >= 3)
        {
            // Opens windowed, since the fullscreen argument is false; int.Parse throws on a
            // non-numeric width or height instead of logging a message.
            Screen.SetResolution(int.Parse(com[1]), int.Parse(com[2]), false);
        }
        else
        {
            LogOut.Print("Cant Set Screen not enough params", true);
        }
    }

    void ConectIP(string[] com)
    {
        if (com.Length >= 3)
        {
            // UseLocalTable makes connectNetworkTable use Team and IPLocal instead of TeamNumber,
            // and the connection restarts at once with those values.
            DemosManager.Instance.UseLocalTable = true;
            DemosManager.Instance.Team = int.Parse(com[1]);
            DemosManager.Instance.IPLocal = com[2];
            DemosManager.Instance.connectNetworkTable();
        }
        else
        {
            LogOut.Print("Cant connect not enough params", true);
        }
    }
    void NTval(string[] com)
    {
        // Needs at least a type letter and a key; a type letter other than n, b or s is ignored
        // without a message.
        if (com.Length < 3)
        {
            LogOut.Print("Not enough params", true);
        }
        else if (com[1].Equals("n"))
        {
            NTNumber(com);
        }
        else if (com[1].Equals("b"))
        {
            NTBool(com);
        }
        else if (com[1].Equals("s"))
        {
            NTString(com);
        }
    }
    void NTNumber(string[] com)
    {
        // With three tokens the value is read and printed, or 0 if the key is missing. A fourth
        // token writes it: 'NT n arm 0.5' stores 0.5 under arm. A value that does not parse is
        // dropped silently.
        if (com.Length <= 3)
        {
            double value = DemosManager.Instance.RobotNT.GetNumber(com[2], 0);
            LogOut.Print(value.ToString());
        }
        else
        {
            double number = 0;
            if (double.TryParse(com[3], out number))
            {
                DemosManager.Instance.RobotNT.PutNumber(com[2], number);
            }
        }
        
    }

    void NTString(string[] com)
    {
        // Unset keys print NA. Because the line was split on spaces, only the single token after
        // the key is written: 'NT s mode auto left' stores just 'auto'.
        if (com.Length <= 3)
        {
            string value = DemosManager.Instance.RobotNT.GetString(com[2], "NA");
            LogOut.Print(value);
        }
        else
        {
            DemosManager.Instance.RobotNT.PutString(com[2], com[3]);
        }
    }

    void NTBool(string[] com)
    {
        if (com.Length <= 3)
        {
            bool value = DemosManager.Instance.RobotNT.GetBoolean(com[2], false);
            LogOut.Print(value.ToString());
        }
        else
        {
            bool tf = false;
            // bool.TryParse accepts only true or false, in any letter case; any other text leaves
            // the entry unchanged.
            if (bool.TryParse(com[3], out tf))
            {
                DemosManager.Instance.RobotNT.PutBoolean(com[2], tf);
            }
        }
    }

    void help()
    {
        LogOut.Print(
            "Avalable Commands:\n"+
            "help -> shows commands\n"+
            "clear -> clears log output\n" +
            "fields -> shows list of fields in bundle\n" +
            "robots -> shows list of robots in bundle\n" +
            "spawn [robot, field] [index] -> spawns robot/field at index in list\n" +
            "delete [robot, field] -> deletes robot/field that is currently spawned\n" +
            "move [robot, field] -> moves spawn point for robot/field to camera position\n" +
            "pilot -> moves player cam to pilot position\n" +
            "unpilot -> un-pilots the player cam to the robot\n" +
            "speed [number] -> sets player speed to number\n" +
            "NT [n,s,b] [Table Key] -> prints value [n-number, s-string, b-bool] of key\n"+
            "NT [n,s,b] [Table Key] [double, string, 1/0] -> changes value [n-number, s-string, b-bool] of key\n"+
            "connect [team] [IP] -> connects to network table\n"+
            "screen [Width] [Height] -> sets screen width and height\n"+
            "copy -> sets to copy mode\n"+
            "sim -> sets to simulation mode\n"+
            "EnablePause -> stops sim time when TableKey \"FPGA\" (default value) stops\n"+
            "DisablePause -> keeps sim running even when TableKey \"FPGA\" (default value) stops\n"+
            "Pause= [string] -> sets the value to look at to determine to pause or not (FPGA is default)\n");
    }

    void fieldList()
    {
        for (int i = 0; i < Fields.Count; i++)
        {
            LogOut.Print(i+" => "+Fields[i].name);
        }
    }
    
    void robotList()
    {
        for (int i = 0; i < Robots.Count; i++)
        {
            LogOut.Print(i+" => "+Robots[i].name);
        }
    }

    void Spawn(string[] info)
    {
        if (info.Length >= 3)
        {
            // An unknown kind is ignored silently, and int.Parse throws on a non-numeric index.
            if (info[1].Equals("robot"))
            {
                SpawnNewRobot(int.Parse(info[2]));
            }
            else if (info[1].Equals("field"))
            {
                SpawnNewField(int.Parse(info[2]));
            }
        }
        else
        {
            LogOut.Print("Not enough params", true);
        }
    }

    void movePoint(string[] info)
    {
        if (info.Length >= 2)
        {
            // Only later spawns use the moved point; an object already in the scene stays where it
            // is.
            if (info[1].Equals("robot"))
            {
                SpawnRobotPoint.transform.position = CameraPos.transform.position;
            }
            else if (info[1].Equals("field"))
            {
                SpawnFieldPoint.transform.position = CameraPos.transform.position;
            }
        }
        else
        {
            LogOut.Print("Not enough params", true);
        }
    }
    
    
    
    public void SpawnNewRobot(int Index)
    {
        // The current robot is removed before the index is checked, so with three robots 'spawn
        // robot 5' leaves no robot and logs the range error.
        if (CurrentRobot != null)
        {
            Player.UnParent();
            Player.unPilot();
            Destroy(CurrentRobot);
        }
        if (Index >= 0 && Index < Robots.Count)
        {
            // Spawned with identity rotation, whatever the spawn point's rotation is.
            CurrentRobot = Instantiate(Robots[Index], SpawnRobotPoint.transform.position, Quaternion.identity);
        }
        else
        {
            LogOut.Print("Index is out of range", true);
        }
    }
    
    public void SpawnNewField(int Index)
    {
        // Same order as SpawnNewRobot: an out-of-range index still removes the current field.
        if (CurrentField != null)
        {
            Destroy(CurrentField);
        }
        
        if (Index >= 0 && Index < Fields.Count)
        {
            CurrentField = Instantiate(Fields[Index], SpawnFieldPoint.transform.position, Quaternion.identity);
        }
        else
        {
            LogOut.Print("Index is out of range", true);
        }
    }

    public void connect()
    {
        Connection.TeamNumber.x = Int32.Parse(Team1.text);
        Connection.TeamNumber.y = Int32.Parse(Team2.text);
        // The two inputs are combined as digit pairs: 12 and 34 give 1234. Int32.Parse throws on
        // empty or non-numeric text.
        Connection.Team = Int32.Parse(Team1.text) * 100 + Int32.Parse(Team2.text);
        Connection.UseLocalTable = Local.isOn;
        // DemosManager clears this flag and reconnects on its next Update.
        Connection.Reconnect = true;
    }

    public void SelectField()
    {
        StartCoroutine(Field());
    }
    
    public void SelectRobot()
    {
        StartCoroutine(Robot());
    }

    IEnumerator Robot()
    {
        // Picks a single file, starting in the data folder; the coroutine resumes only when the
        // dialog closes.
        yield return FileBrowser.WaitForLoadDialog(FileBrowser.PickMode.Files, false, Application.dataPath, null,
            "Load Robot Bundle", "LOAD");
        if (FileBrowser.Success)
        {
            if (FileBrowser.Result.Length > 0)
            {
                FromPath(FileBrowser.Result[0], false);
                // The path is saved so that Start loads the same bundle on the next launch.
                PlayerPrefs.SetString("RobotPath", FileBrowser.Result[0]);
            }
        }
    }
    IEnumerator Field()
    {
        yield return FileBrowser.WaitForLoadDialog(FileBrowser.PickMode.Files, false, Application.dataPath, null,
            "Load Field Bundle", "LOAD");
        if (FileBrowser.Success)
        {
            if (FileBrowser.Result.Length > 0)
            {
                FromPath(FileBrowser.Result[0], true);
                PlayerPrefs.SetString("FieldPath", FileBrowser.Result[0]);
            }
        }
    }

    public void SetActive(GameObject Menu)
    {
        Menu.SetActive(true);
    }

    public void SetDisabled(GameObject Menu)
    {
        Menu.SetActive(false);
    }

    public void SetState(int state)
    {
        State = (RunState)state;
    }

    /// <summary>
    /// Windows paths begin with a drive letter and need all three slashes written here; on other
    /// systems absolute paths begin with '/', which supplies the third slash.
    /// </summary>
    private string GetFilePre()
    {
        return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "file:///" : "file://"; 
    }

    /// <summary>
    /// On Windows replaces every '/' with '\\'; adds the file URL prefix.
    /// </summary>
    private string reverseSlash(string path)
    {
        string rev = "";
        for (int i = 0; i < path.Length; i++)
        {
            if (path[i] == '/' && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                rev += "\\";
            }
            else
            {
                rev += path[i];
            }
        }
        return GetFilePre() + rev;
    }

    void FromPath(string Path, bool Field)
    {
        // The flag is cleared before loading starts, so Update cannot act on an earlier load while
        // the new bundle is still being read.
        if (Field)
        {
            LoadedField = false;
        }
        else
        {
            LoadedRobot = false;
        }
        StartCoroutine(LoadPath(Path, Field));
    }

    /// <summary>
    /// Raised by LoadPath once a bundle has been read, and cleared by Update after Startup.txt has
    /// run.
    /// </summary>
    private bool LoadedField;
    private bool LoadedRobot;
    
    IEnumerator LoadPath(string Path, bool Field)
    {
        Path = reverseSlash(Path);
        // WWW reads the local file through its file URL, and the coroutine resumes when the read
        // finishes.
        WWW www = new WWW(Path);
        yield return www;
 
        // The exception ends the coroutine, so this bundle's loaded flag stays false and the
        // startup commands do not run.
        if (www.error!=null)
        {
            www.Dispose();

            throw new System.Exception("WWW download had an error:" + www.error);

        }
        AssetBundle myLoadedAssetBundle = www.assetBundle;
        www.Dispose();
        // New prefabs are appended, so a second bundle keeps earlier indices and adds its prefabs
        // after them; loading the same bundle twice lists its prefabs twice.
        UnityEngine.Object[] TheArray = myLoadedAssetBundle.LoadAllAssets(typeof(GameObject));
 
        foreach (var TheItem in TheArray)
        {
            GameObject obj = TheItem as GameObject;

            LogOut.Print("Got: "+obj.name);
            if (Field)
            {
                Fields.Add(obj);
            }
            else
            {
                Robots.Add(obj);
            }
        }

        // Unload(false) frees the bundle's file data but keeps the loaded prefabs, so the entries
        // in Fields and Robots stay usable for Instantiate.
        myLoadedAssetBundle.Unload(false);
        if (Field)
        {
            LoadedField = true;
        }
        else
        {
            LoadedRobot = true;
        }
    }
}
