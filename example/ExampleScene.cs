/*
 * The host's part: builds in code the scene that the engine would load, with every field of
 * DemosManager and BundleManager wired as the scene wires it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class ExampleScene
{
    /// <summary>
    /// Creates every object in one call and returns the BundleManager, through which the host
    /// reaches the rest; both managers sit on the Manager object, so BundleManager.Connection
    /// points at a component on that same object.
    /// </summary>
    public static BundleManager Build()
    {
        GameObject manager = new GameObject("Manager");
        DemosManager demos = manager.AddComponent<DemosManager>();
        demos.UseLocalTable = true;
        demos.IPLocal = "127.0.0.1";
        demos.Table = "SmartDashboard";
        demos.MaxTryConnectionLoops = 100;
        BundleManager bundles = manager.AddComponent<BundleManager>();
        bundles.Connection = demos;

        GameObject player = new GameObject("Player");
        player.transform.position = new Vector3(0, 3, -8);
        CameraMove move = player.AddComponent<CameraMove>();
        move.Forward = KeyCode.W;
        move.Backward = KeyCode.S;
        move.Left = KeyCode.A;
        move.Right = KeyCode.D;
        move.Up = KeyCode.E;
        move.Down = KeyCode.Q;
        move.Look = KeyCode.Mouse1;
        move.Pan = KeyCode.Mouse2;
        move.Mount = Child("Mount", player);
        move.Cam = Child("Camera", move.Mount);
        // Camera.main only returns an enabled camera on an active object with this tag, so without
        // it that lookup gives null.
        move.Cam.tag = "MainCamera";
        move.Cam.AddComponent<Camera>();
        bundles.Player = move;
        bundles.CameraPos = move.Cam;
        bundles.SpawnRobotPoint = new GameObject("SpawnRobot");
        bundles.SpawnFieldPoint = new GameObject("SpawnField");

        GameObject log = new GameObject("Log");
        // The label's object is named Log, which the host prints bare, while every other label
        // gets a [name] prefix.
        log.AddComponent<LogDisplay>().LogOutText = log.AddComponent<TextMeshProUGUI>();
        bundles.Terminal = new GameObject("Terminal");
        bundles.TerminalInput = bundles.Terminal.AddComponent<TMP_InputField>();
        // Inactive from the start: the input field takes no typed characters while its object is
        // inactive in the hierarchy, so nothing reaches it until it is activated.
        bundles.Terminal.SetActive(false);
        bundles.Team1 = new GameObject("Team1").AddComponent<TMP_InputField>();
        bundles.Team2 = new GameObject("Team2").AddComponent<TMP_InputField>();
        bundles.Table = new GameObject("Table").AddComponent<TMP_InputField>();
        bundles.Local = new GameObject("Local").AddComponent<Toggle>();
        bundles.Local.isOn = true;
        bundles.RunPlayer = new GameObject("RunPlayer").AddComponent<Toggle>();
        return bundles;
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        // Passing false keeps the child's local position at zero, so Mount and then Camera both
        // sit at the Player's (0, 3, -8) in world space.
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
