/*
 * Connection, pause, bundles, console, startup, UI, camera rig and on-screen log through the
 * example's scene, then the rules they rest on.
 */
using System.IO;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Every test except the last two builds a fresh Harness, which clears the scene, the log,
/// PlayerPrefs.txt and Startup.txt. Tests run one at a time because of the Harness assembly
/// attribute, so static state such as LogOut and Time.timeScale carries from one test into the next
/// unless it is reset.
/// </summary>
public class AppTests
{
    /// <summary>
    /// Any name other than "field" selects the robot slot. The file browser is then answered with
    /// the bundle's full path, and two frames run so callers see the state after it loads.
    /// </summary>
    static void Load(Harness h, string name)
    {
        if (name == "field")
        {
            h.UI.SelectField();
        }
        else
        {
            h.UI.SelectRobot();
        }
        FileBrowser.Answer(Harness.Bundle(name + ".bundle"));
        h.Frames(2);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Positions come out of float frame maths, so the check uses a 1e-3 distance rather than
        // equality, and the message shows both vectors.
        Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
    }

    [Fact]
    public void Connect_lists_keys_once_and_reconnects()
    {
        // The entry "n Arm 1" splits into type n, key Arm and value 1, and the constructor waits
        // until RobotNT is set. The expected strings must match the program's output exactly,
        // spelling included.
        using (var h = new Harness(true, "n Arm 1"))
        {
            string log = LogOut.ToLog();
            Assert.Contains(">Avalable connections: 1\n", log);
            Assert.Contains(">Connected! Keys Avalable:\n", log);
            Assert.Contains(">Arm\n", log);
            // After the log is cleared, two more frames must not print "Connected!" again, so the
            // key list is reported only once per connection.
            LogOut.clearLogs();
            h.Frames(2);
            Assert.DoesNotContain("Connected!", LogOut.ToLog());
            // Team parts 0 and 200 give 127.0.200.1.
            var other = new RobotServer("127.0.200.1", h.Demos.Table);
            other.Start();
            other.Set("n", "Other", "1");
            h.UI.Team1.text = "0";
            h.UI.Team2.text = "200";
            // With Local off, connect takes its address from the team fields; the assertion on
            // Team confirms the value 200 was read.
            h.UI.Local.isOn = false;
            h.UI.connect();
            // Until steps a frame and sleeps 5 ms per loop and fails after five seconds, because
            // the key only appears after frames have run.
            h.Until(() => h.Demos.RobotNT.ContainsKey("Other"));
            Assert.Equal(200, h.Demos.Team);
            // "Back" is set only on the first server, so its arrival proves that /connect 5 with
            // IPLocal switched back.
            h.Robot.Set("n", "Back", "1");
            h.Type("/connect 5 " + h.Demos.IPLocal);
            h.Until(() => h.Demos.RobotNT.ContainsKey("Back"));
            // Dispose stops only Robot, so this second server has to be stopped here.
            other.Stop();
        }
    }

    [Fact]
    public void Pause_follows_the_robot_clock()
    {
        // Once pausing follows Clock, a Clock value that is not changing holds timeScale at 0.
        // Changing it from 1 to 2 gives at least one frame at 1, and the next frame, with no
        // further change, returns it to 0.
        using (var h = new Harness(true, "n Clock 1"))
        {
            h.Type("/Pause= Clock");
            h.Frames(2);
            Assert.Equal(0, Time.timeScale);
            h.Robot.Set("n", "Clock", "2");
            h.Until(() => Time.timeScale == 1);
            h.Frames(1);
            Assert.Equal(0, Time.timeScale);
            h.Type("/DisablePause");
            h.Frames(2);
            Assert.Equal(1, Time.timeScale);
        }
    }

    [Fact]
    public void Robot_bundle_loads_lists_and_reloads_next_start()
    {
        // The Harness deletes PlayerPrefs.txt before the scene is built, so "RobotPath" can only
        // come from this Load. The file is kept across SceneManager.Clear, and the rebuilt scene
        // loads the robot again after one frame.
        using (var h = new Harness(true))
        {
            Load(h, "robot");
            h.Type("/robots");
            Assert.Contains(">Got: Robot\n", LogOut.ToLog());
            Assert.Contains(">0 => Robot\n", LogOut.ToLog());
            Assert.Equal(Harness.Bundle("robot.bundle"), PlayerPrefs.GetString("RobotPath"));
            SceneManager.Clear();
            BundleManager ui = ExampleScene.Build();
            ui.Connection.IPLocal = h.Demos.IPLocal;
            h.Frames(1);
            Assert.Equal("Robot", Assert.Single(ui.Robots).name);
        }
    }

    [Fact]
    public void Console_spawn_delete_NT_speed_screen_copy()
    {
        using (var h = new Harness(true, "n Arm 5", "b On false"))
        {
            Load(h, "robot");
            h.Type("/spawn robot 0");
            // Spawning index 0 gives the instantiated name "Robot(Clone)".
            Assert.Equal("Robot(Clone)", h.UI.CurrentRobot.name);
            h.Type("/delete robot");
            Assert.True(h.UI.CurrentRobot == null);
            // /NT with a type and key only prints the value; with a value added it writes. Types
            // n, b and s are each written once here.
            h.Type("/NT n Arm");
            Assert.Contains(">5\n", LogOut.ToLog());
            h.Type("/NT n Arm 2");
            h.Type("/NT b On true");
            h.Type("/NT s Name Bo");
            // The writes reach the server only after frames have run, so Until polls for all three
            // values together.
            h.Until(() => h.Robot.Get("Arm") == "2" && h.Robot.Get("On") == "true" && h.Robot.Get("Name") == "Bo");
            h.Type("/speed 3");
            h.Type("/screen 800 600");
            h.Type("/copy");
            Assert.Equal(3, h.UI.Player.Speed);
            Assert.Equal(600, Screen.height);
            Assert.Equal(BundleManager.RunState.Copy, h.UI.State);
        }
    }

    [Fact]
    public void Console_help_clear_fields_move_sim_pause()
    {
        using (var h = new Harness(true))
        {
            Load(h, "field");
            h.Type("/help");
            Assert.Contains(">Avalable Commands:\nhelp", LogOut.ToLog());
            // /clear empties the log before /fields, so the help text must be absent afterwards.
            h.Type("/clear");
            h.Type("/fields");
            Assert.DoesNotContain("Avalable Commands", LogOut.ToLog());
            Assert.Contains(">0 => Field\n", LogOut.ToLog());
            // The player is moved away first, so the /move check cannot pass because of where the
            // player started.
            h.UI.Player.transform.position = new Vector3(1, 2, 3);
            h.Type("/move field");
            Near(h.UI.CameraPos.transform.position, h.UI.SpawnFieldPoint.transform.position);
            h.Type("/EnablePause");
            Assert.True(h.Demos.EnablePause);
            h.Type("/DisablePause");
            Assert.False(h.Demos.EnablePause);
            // The state is forced to Copy so that /sim has something to change.
            h.UI.State = BundleManager.RunState.Copy;
            h.Type("/sim");
            Assert.Equal(BundleManager.RunState.Sim, h.UI.State);
        }
    }

    [Fact]
    public void Startup_runs_once_after_both_bundles_and_table()
    {
        using (var h = new Harness(true))
        {
            // The script has two spawn lines, a "!" line and a blank line. The absence of "doesnt
            // work" shows the last two were skipped without error.
            File.WriteAllText("Startup.txt", "spawn field 0\n! note\n\nspawn robot 0\n");
            Load(h, "robot");
            // With only the robot bundle loaded, the script has not run yet.
            Assert.True(h.UI.CurrentRobot == null);
            Load(h, "field");
            Assert.Equal("Field(Clone)", h.UI.CurrentField.name);
            Assert.Equal("Robot(Clone)", h.UI.CurrentRobot.name);
            Assert.DoesNotContain("doesnt work", LogOut.ToLog());
            // After the robot is deleted, two more frames leave it null, so the script is not run
            // a second time.
            h.Type("/delete robot");
            h.Frames(2);
            Assert.True(h.UI.CurrentRobot == null);
        }
    }

    [Fact]
    public void UI_state_and_menus()
    {
        using (var h = new Harness(false))
        {
            // State 1 is shown in the on-screen log as COPY after one frame.
            h.UI.SetState(1);
            h.Frames(1);
            Assert.Contains(">Mode: <COPY>\n", GameObject.Find("Log").GetComponent<TextMeshProUGUI>().text);
            h.UI.SetActive(h.UI.Terminal);
            Assert.True(h.UI.Terminal.activeSelf);
            h.UI.SetDisabled(h.UI.Terminal);
            Assert.False(h.UI.Terminal.activeSelf);
        }
    }

    [Fact]
    public void Free_flight_look_zoom_pan_speed()
    {
        using (var h = new Harness(false))
        {
            CameraMove m = h.UI.Player;
            m.Look = KeyCode.L;
            m.Pan = KeyCode.P;
            h.UI.RunPlayer.isOn = true;
            Input.SetAxisRaw("Mouse X", -90);
            // Type runs one frame per character plus one for Return, so "l" gives a look frame
            // with Mouse X at -90, which turns forward to +X.
            h.Type("l");
            Input.SetAxisRaw("Mouse X", 0);
            Near(new Vector3(1, 0, 0), m.Cam.transform.forward);
            Vector3 p = m.transform.position;
            h.Type("w");
            // One "w" frame moves 1/60 along x, which is speed 1 times a 1/60 s frame.
            Near(p + new Vector3(1 / 60f, 0, 0), m.transform.position);
            // Look with the wheel zooms; the Return frame after it adds the wheel to Speed.
            Input.SetAxisRaw("Mouse ScrollWheel", 6);
            h.Type("l");
            // The wheel value of 6 adds 6/60 of travel, for 7/60 in all, and Speed ends at 7,
            // which is 1 + 6.
            Near(p + new Vector3(7 / 60f, 0, 0), m.transform.position);
            Assert.Equal(7, m.Speed);
            Input.SetAxisRaw("Mouse ScrollWheel", 0);
            Input.SetAxisRaw("Mouse X", 1);
            h.Type("p");
            // Panning with Mouse X 1 for one frame at speed 7 moves 7/60 along z.
            Near(p + new Vector3(7 / 60f, 0, 7 / 60f), m.transform.position);
        }
    }

    [Fact]
    public void Rig_follows_Body_and_pilots()
    {
        using (var h = new Harness(false))
        {
            Load(h, "robot");
            h.UI.SpawnNewRobot(0);
            h.Frames(1);
            Transform rig = h.UI.Player.transform;
            // The body is taken as the robot's first child.
            Transform body = h.UI.CurrentRobot.transform.GetChild(0);
            Vector3 p = rig.position;
            body.position += new Vector3(2, 0, 1);
            body.rotation = Quaternion.Euler(0, 90, 0);
            h.Frames(1);
            // Before /pilot the rig only follows the body's change in position, (2,0,1); the
            // body's 90° turn is not copied.
            Near(p + new Vector3(2, 0, 1), rig.position);
            h.Type("/pilot");
            h.Frames(2);
            // When piloting, the rig sits on the body's first child and takes the body's rotation.
            // /unpilot sets the rotation back to identity.
            Near(body.GetChild(0).position, rig.position);
            Assert.True(Quaternion.Angle(body.rotation, rig.rotation) < 0.1f);
            h.Type("/unpilot");
            Assert.True(Quaternion.Angle(Quaternion.identity, rig.rotation) < 0.1f);
        }
    }

    [Fact]
    public void Log_display_replaces_keyed_and_drops_oldest()
    {
        using (var h = new Harness(true))
        {
            h.Frames(1, 2);
            LogOut.clearLogs();
            LogOut.Print("old");
            // Printing under key "K" again replaces "one" with "two" rather than adding a line.
            LogOut.Print("K", "one");
            LogOut.Print("K", "two");
            h.Frames(1);
            TextMeshProUGUI text = GameObject.Find("Log").GetComponent<TextMeshProUGUI>();
            Assert.StartsWith(">old\n>two\n>Avalable", text.text);
            // Another two-second frame drops "old", the oldest line, while "two" stays.
            h.Frames(1, 2);
            Assert.StartsWith(">two\n>Avalable", text.text);
        }
    }

    [Fact]
    public void LogOut_dedupes_by_prefixed_text_appends_and_ignores_bad_index()
    {
        LogOut.clearLogs();
        // The repeated "a" is dropped, but the error form counts as different text because its
        // ">ERROR: " prefix differs.
        LogOut.Print("a");
        LogOut.Print("a");
        LogOut.Print("a", true);
        LogOut.AddPrint("K", "x");
        // AddPrint adds to the text of the keyed entry, so x and y join into "xy".
        LogOut.AddPrint("K", "y");
        // Only indexes 0 to 2 exist, so -1 and 3 change nothing.
        LogOut.RemoveLog(-1);
        LogOut.RemoveLog(3);
        Assert.Equal(">a\n>ERROR: a\n>xy\n", LogOut.ToLog());
        LogOut.RemoveLog(0);
        Assert.Equal(">ERROR: a\n>xy\n", LogOut.ToLog());
    }

    [Fact]
    public void Console_errors()
    {
        using (var h = new Harness(true))
        {
            GameObject.Find("Log").GetComponent<LogDisplay>().enabled = false;
            // Each command takes a different error path. No field bundle is loaded, so index 0 is
            // out of range, and /connect and /screen each have one parameter too few.
            h.Type("/jump");
            h.Type("/spawn robot");
            h.Type("/spawn field 0");
            h.Type("/delete cat");
            h.Type("/connect 1");
            h.Type("/screen 9");
            string log = LogOut.ToLog();
            Assert.Contains(">ERROR: jump doesnt work!\n", log);
            Assert.Contains(">ERROR: Not enough params\n", log);
            Assert.Contains(">ERROR: Index is out of range\n", log);
            Assert.Contains(">ERROR: Specify [robot, field]; entered: cat\n", log);
            Assert.Contains(">ERROR: Cant connect not enough params\n", log);
            Assert.Contains(">ERROR: Cant Set Screen not enough params\n", log);
        }
    }

    [Fact]
    public void Camera_falls_back_to_BODY_prefix()
    {
        using (var h = new Harness(false))
        {
            // A robot with no children makes the camera log that it cannot find the body. A child
            // whose name starts with "BODY_" is then found and followed.
            GameObject robot = new GameObject("R");
            h.UI.CurrentRobot = robot;
            h.Frames(1);
            Assert.Contains(">Unable to find robot body\n", LogOut.ToLog());
            GameObject body = new GameObject("BODY_1");
            body.transform.SetParent(robot.transform, false);
            h.Frames(1);
            Vector3 p = h.UI.Player.transform.position;
            body.transform.position = new Vector3(0, 0, 2);
            h.Frames(1);
            Near(p + new Vector3(0, 0, 2), h.UI.Player.transform.position);
        }
    }

    [Fact]
    public void NT_angle_helpers()
    {
        NT nt = new GameObject().AddComponent<NT>();
        // With one argument, -170 becomes 190 but -10 stays -10; with a second argument of 1, 170
        // becomes -190.
        Assert.Equal(170, nt.WrapAngle(170));
        Assert.Equal(190, nt.WrapAngle(-170));
        Assert.Equal(170, nt.WrapAngle(170));
        Assert.Equal(-10, nt.WrapAngle(-10));
        Assert.Equal(-170, nt.WrapAngle(-170, 1));
        Assert.Equal(-190, nt.WrapAngle(170, 1));
        // 540 becomes 180 and 270 becomes -90, while -200 is returned unchanged.
        Assert.Equal(180, nt.WrapRaw180Angle(540));
        Assert.Equal(-90, nt.WrapRaw180Angle(270));
        Assert.Equal(-200, nt.WrapRaw180Angle(-200));
        // The first call returns 0 and records sign 1. Going from 10 down to 4 then returns a size
        // of 6 and records sign -1.
        Assert.Equal(0, nt.GetChange(10));
        Assert.Equal(1, nt.Signs[0]);
        Assert.Equal(6, nt.GetChange(4));
        Assert.Equal(-1, nt.Signs[0]);
    }
}
