/*
 * Opens the NetworkTables client connection and tracks the robot table, exposing it as RobotNT for
 * the console and for the motor, sensor and indicator scripts. connectNetworkTable takes team and
 * address either from TeamNumber or from Team and IPLocal. Update then polls until the table named
 * in the console's Table field connects, giving up after MaxTryConnectionLoops frames. With
 * EnablePause set, simulation time runs only while the value under ClockKey keeps changing.
 */
using System;
using NetworkTables;
using UnityEngine;
public class DemosManager : MonoBehaviour
{
    /// <summary>
    /// Set by BundleManager.connect; Update clears it and reconnects.
    /// </summary>
    public bool Reconnect;
    public bool UseLocalTable;
    public string IPLocal;
    public int Team;
    [Header("Robot Connection Settings")]
    public static DemosManager Instance;
    public string ClockKey = "FPGA";
    /// <summary>
    /// Cleared after the first successful connection, so the key list prints only once.
    /// </summary>
    public bool ShowKeys = true;
    public Vector2 TeamNumber;
    public int MaxTryConnectionLoops;
    public string Table;
    public NetworkTable RobotNT;
    public bool EnablePause;

    private int TryConnectionLoops;
    private float LastFPGA;

    public void connectNetworkTable()
    {
        TryConnectionLoops = 0;
        NetworkTable.SetClientMode();
        if (!UseLocalTable)
        {
            // TeamNumber (12, 34) gives team 1234 and a loopback address whose middle parts are 12
            // and 34.
            NetworkTable.SetTeam((int)TeamNumber.x * 100 + (int)TeamNumber.y);
            NetworkTable.SetIPAddress("127." + (int)TeamNumber.x + "." + (int)TeamNumber.y + ".1");
        }
        else
        {
            NetworkTable.SetTeam(Team);
            NetworkTable.SetIPAddress(IPLocal);
        }
        

        NetworkTable.SetDSClientEnabled(true);
        NetworkTable.Initialize();
    }

    void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        connectNetworkTable();
    }

    // Update is called once per frame
    void Update()
    {
        // An empty console field keeps the previous Table name.
        if (!BundleManager.Instance.Table.text.Equals(String.Empty))
        {
            Table = BundleManager.Instance.Table.text;
        }
        if (NetworkTable.Connections().Count > 0)
        {
            LogOut.Print("Avalable connections: " + NetworkTable.Connections().Count);

            // Each frame with connections but no connected table counts one try. With
            // MaxTryConnectionLoops at 3, three frames log Connecting; after that every frame logs
            // Failed and RobotNT stays null until connectNetworkTable resets the count.
            if (!NetworkTable.GetTable(Table).IsConnected && TryConnectionLoops < MaxTryConnectionLoops)
            {
                LogOut.Print("Connecting to "+Table);
                TryConnectionLoops++;
            }
            else if(NetworkTable.GetTable(Table).IsConnected)
            {
                RobotNT = NetworkTable.GetTable(Table);
                if (ShowKeys)
                {
                    LogOut.Print("Connected! Keys Avalable:");
                    if (RobotNT.GetKeys() != null)
                    {
                        foreach (var Key in RobotNT.GetKeys())
                        {
                            LogOut.Print(Key);
                        }
                    }
                    else
                    {
                        LogOut.Print("connections null");
                    }
                    ShowKeys = false;
                }
                RobotNT = NetworkTable.GetTable(Table);
            }
            else
            {
                LogOut.Print("Failed connection!");
                RobotNT = null;
            }
        }
        else
        {
            LogOut.Print("Avalable connections: " + NetworkTable.Connections().Count);
        }

        if (Reconnect)
        {
            Reconnect = false;
            connectNetworkTable();
        }

        if (RobotNT != null && EnablePause)
        {
            // A clock value that changed since the last frame restarts time, and the same value
            // twice in a row stops it. Update still runs while timeScale is 0, so the check
            // continues and resumes time when the value moves again.
            if (LastFPGA != (float)RobotNT.GetNumber(ClockKey, 0))
            {
                Time.timeScale = 1;
                LastFPGA = (float)RobotNT.GetNumber(ClockKey, 0);
            }
            else
            {
                Time.timeScale = 0;
            }
        }
    }

    void FixedUpdate()
    {
    }
}
