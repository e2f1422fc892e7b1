/*
 * Each component on an object made in code in the example's running scene, trading values with
 * the robot stand-in; then the rules the components rest on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ProBuilder2.Common;
using TMPro;
using UnityEngine;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// Entry set on the robot table before the scene starts, as type, key and value. Harness splits
    /// on the first two spaces only, so a value may hold spaces. Every connected test passes it
    /// ahead of its own entries.
    /// </summary>
    const string Run = "b RUN_ROBOT true";

    /// <summary>
    /// Each call makes a fresh GameObject named after T, placed at the given point, and returns the
    /// new component. Omitted coordinates put it at the origin.
    /// </summary>
    static T Add<T>(float x = 0, float y = 0, float z = 0) where T : Component
    {
        GameObject g = new GameObject(typeof(T).Name);
        g.transform.position = new Vector3(x, y, z);
        return g.AddComponent<T>();
    }

    /// <summary>
    /// A rigidbody alone has no collider, so the BoxCollider is what lets the trigger zones and
    /// tagged walls in these tests register it.
    /// </summary>
    static Rigidbody Body(float x, float y, float z)
    {
        Rigidbody b = Add<Rigidbody>(x, y, z);
        b.gameObject.AddComponent<BoxCollider>();
        return b;
    }

    /// <summary>
    /// A missing key gives NaN rather than throwing. Any comparison with NaN is false, so a wait
    /// built on it keeps stepping frames. Invariant culture makes "2.5" parse the same under any
    /// locale.
    /// </summary>
    static double Num(Harness h, string key)
    {
        string v = h.Robot.Get(key);
        return v == null ? double.NaN : double.Parse(v, CultureInfo.InvariantCulture);
    }

    // Waits until the robot holds the value: text as it is, a number within 0.001.
    static void Is(Harness h, string key, object v)
    {
        h.Until(() => v is string s ? h.Robot.Get(key) == s : Math.Abs(Num(h, key) - Convert.ToDouble(v)) < 1e-3);
    }

    static bool Near(Vector3 a, Vector3 b)
    {
        // The tolerance is 0.001 units per vector, as a straight-line distance.
        return Vector3.Distance(a, b) < 1e-3f;
    }

    static bool Near(Quaternion a, Quaternion b)
    {
        // Quaternion.Angle returns degrees, so the tolerance is a tenth of a degree.
        return Quaternion.Angle(a, b) < 0.1f;
    }

    /// <summary>
    /// The tracker is its own object, turned a quarter turn about Y. With 4096 ticks a revolution,
    /// the tests expect 4096 × 90 / 360 = 1024 ticks from it.
    /// </summary>
    static EncoderNT Encoder(string key)
    {
        EncoderNT e = Add<EncoderNT>();
        e.Tracker = new GameObject("Shaft");
        e.Tracker.transform.rotation = Quaternion.Euler(0, 90, 0);
        e.TableKey = key;
        e.TicksPerRev = 4096;
        return e;
    }

    /// <summary>
    /// The camera sits on the component's own object at the origin, with the crosshair at the
    /// viewport centre. The single LED is handed out so tests can watch its enabled flag.
    /// </summary>
    static LimelightNT Lime(out Light led)
    {
        LimelightNT l = Add<LimelightNT>();
        l.Cam = l.gameObject.AddComponent<Camera>();
        l.CrossHair = new GameObject("Cross");
        l.CrossHairPos = new Vector2(0.5f, 0.5f);
        l.HitSpacing = 0.02f;
        led = new GameObject("LED").AddComponent<Light>();
        l.LEDs = new[] { led };
        return l;
    }

    /// <summary>
    /// The box is 10 units ahead on z and shifted sideways by x. It is a cube with edges of length
    /// size, and LimeLightTarget marks it as something to track.
    /// </summary>
    static void Target(float x, float size)
    {
        BoxCollider t = Add<BoxCollider>(x, 0, 10);
        t.size = new Vector3(size, size, size);
        t.gameObject.AddComponent<LimeLightTarget>();
    }

    /// <summary>
    /// Several SensorNT can share one object, each writing its own data type to its own key. A
    /// range of 10 reaches the box at z = 3.
    /// </summary>
    static SensorNT Sensor(GameObject g, string key, SensorNT.SendData type)
    {
        SensorNT s = g.AddComponent<SensorNT>();
        s.TableKey = key;
        s.DataType = type;
        s.MaxRange = 10;
        return s;
    }

    /// <summary>
    /// Exactly one face must be blue, or Assert.Single fails.
    /// </summary>
    static pb_Face Blue(pb_Object p, Vector3 pos)
    {
        pb_Face f = Assert.Single(p.faces, x => x.color.Equals(Color.blue));
        Vector3 c = p.transform.position;
        foreach (int i in f.distinctIndices)
        {
            // Scaling by a quarter averages the corners. The result is the face centre only when
            // the face has four distinct vertices and the plane has no rotation or scale.
            c += p.vertices[i] * 0.25f;
        }
        // Only x and z are checked, each within one unit; height is ignored.
        Assert.True(Math.Abs(c.x - pos.x) <= 1 && Math.Abs(c.z - pos.z) <= 1);
        return f;
    }

    [Fact]
    public void GetNTVal_reads_into_field_and_value()
    {
        // One GetNTVal is switched across all three value types at runtime. Each switch sets the
        // type and key, then waits on the matching field.
        using (var h = new Harness(true, Run, "n Speed 2.5", "b On true", "s Name bob"))
        {
            GetNTVal g = Add<GetNTVal>();
            g.TableKey = "Speed";
            g.Out = true;
            h.Until(() => g.DoubleValue == 2.5);
            Assert.Equal(2.5, g.GetValue());
            // With Out set, the read value is expected in the log, marked by a leading '>'.
            Assert.Contains(">2.5", LogOut.ToLog());
            g.type = NTVal.ValueType.Bool;
            g.TableKey = "On";
            h.Until(() => g.BoolValue);
            Assert.Equal(true, g.GetValue());
            g.type = NTVal.ValueType.String;
            g.TableKey = "Name";
            h.Until(() => g.StringValue == "bob");
            Assert.Equal("bob", g.GetValue());
        }
    }

    [Fact]
    public void PutNTVal_writes_typed_field()
    {
        using (var h = new Harness(true, Run, "n Out 0", "s Txt a"))
        {
            PutNTVal p = Add<PutNTVal>();
            p.TableKey = "Out";
            p.DoubleValue = 4;
            // The double 4 must arrive as the exact text "4", because Is compares strings
            // literally.
            Is(h, "Out", "4");
            p.type = NTVal.ValueType.String;
            p.TableKey = "Txt";
            p.StringValue = "hi";
            Is(h, "Txt", "hi");
        }
    }

    [Fact]
    public void EncoderNT_publishes_ticks_and_drives_motor_in_copy_mode()
    {
        using (var h = new Harness(true, Run, "n Enc 0"))
        {
            EncoderNT e = Encoder("Enc");
            // 1024 is the quarter turn of the tracker built by Encoder.
            Is(h, "Enc", 1024);
            // After SetState(1), the mode the test name calls copy mode, data flows the other way:
            // the table value drives the motor.
            h.UI.SetState(1);
            e.Motor = Add<MotorNT>();
            e.Motor.Joint = e.Motor.gameObject.AddComponent<HingeJoint>();
            h.Robot.Set("n", "Enc", "2048");
            // 2048 ticks is half of 4096, so the motor is expected at half a turn, 180 degrees.
            h.Until(() => Near(e.Motor.transform.localRotation, Quaternion.Euler(180, 0, 0)));
        }
    }

    [Fact]
    public void Gyro_publishes_resets_and_logs_error_in_copy_mode()
    {
        using (var h = new Harness(true, Run, "n GX 0", "n GY 0", "n GZ 0", "b GR false"))
        {
            Gyro g = Add<Gyro>();
            // A 90 degree yaw gives GY 90. After a reset, that heading becomes zero.
            g.transform.rotation = Quaternion.Euler(0, 90, 0);
            g.TableKey = "GX";
            g.TableKeyY = "GY";
            g.TableKeyZ = "GZ";
            g.resetKey = "GR";
            Is(h, "GY", 90);
            h.Robot.Set("b", "GR", "true");
            // The robot raises GR, and the gyro is expected to write it back to false before
            // zeroing GY.
            Is(h, "GR", "false");
            Is(h, "GY", 0);
            g.transform.rotation = Quaternion.Euler(0, 135, 0);
            // 135 − 90, the heading captured at reset, gives 45.
            Is(h, "GY", 45);
            h.Robot.Set("b", "GR", "true");
            Is(h, "GY", 0);
            h.UI.SetState(1);
            h.Robot.Set("n", "GY", "5");
            // In copy mode the robot's GY of 5 differs from the gyro's zeroed reading. The
            // expected log shows that difference as the error.
            h.Until(() => LogOut.ToLog().Contains("Rotational Error: (0.00, 5.00, 0.00)"));
        }
    }

    [Fact]
    public void LimelightNT_finds_target_and_follows_led_mode()
    {
        using (var h = new Harness(true, Run, "n LimeLight 0", "n LimeLight-ledMode 0"))
        {
            LimelightNT l = Lime(out Light led);
            Target(2, 2);
            // With ledMode 0 the LED is expected to be off.
            h.Until(() => !led.enabled);
            Is(h, "LimeLight-tv", 1);
            Assert.True(Num(h, "LimeLight-tx") > 0.05);
            h.Robot.Set("n", "LimeLight-ledMode", "3");
            h.Until(() => l.Lights == LimelightNT.LightState.on);
            // The light state changes before the LED does. The LED follows only on the next frame,
            // hence the extra step.
            Assert.False(led.enabled);
            h.Frames(1);
            Assert.True(led.enabled);
        }
    }

    [Fact]
    public void LinearNT_steps_joint_within_limit_and_above_zero()
    {
        using (var h = new Harness(true, Run, "n Lift 1"))
        {
            // The bundle gives Bench/Lift a joint limited to 0.5. It also carries a MotorNT and a
            // LinearNT on the key Lift with MaxSpeed 0.1, both pointing back at the same object.
            File.WriteAllText("lift.bundle", "Bench/Lift ConfigurableJoint linearLimit.limit=0.5\nBench/Lift MotorNT TableKey=Lift\n"
                + "Bench/Lift LinearNT TableKey=Lift MaxSpeed=0.1 Joint=Bench/Lift Pully=Bench/Lift\n");
            GameObject bench = (GameObject)new WWW("file://lift.bundle").assetBundle.LoadAllAssets(typeof(GameObject))[0];
            // Bench/Lift is the first child of the instantiated bench.
            LinearNT l = GameObject.Instantiate(bench, Vector3.zero, Quaternion.identity).transform.GetChild(0).GetComponent<LinearNT>();
            // The exact float compare needs the target to stop exactly at the 0.5 limit, not just
            // near it.
            h.Until(() => l.Joint.targetPosition.y == 0.5f);
            Assert.Contains("Lift reached its max!", LogOut.ToLog());
            h.Robot.Set("n", "Lift", "-1");
            h.Until(() => l.Joint.targetPosition.y == 0);
            // Two more frames at −1 confirm the target stays at zero and does not go below it.
            h.Frames(2);
            Assert.Equal(0f, l.Joint.targetPosition.y);
        }
    }

    [Fact]
    public void MotorNT_drives_hinge_wheel_and_mimic()
    {
        using (var h = new Harness(true, Run, "n M 0.5"))
        {
            MotorNT hinge = Add<MotorNT>();
            hinge.TableKey = "M";
            hinge.torque = 3;
            hinge.MaxSpeed = 10;
            hinge.Joint = hinge.gameObject.AddComponent<HingeJoint>();
            hinge.Configurable = hinge.gameObject.AddComponent<ConfigurableJoint>();
            hinge.Mimic = new GameObject("Mimic");
            hinge.Mimic.transform.rotation = Quaternion.Euler(0, 30, 0);
            MotorNT w = Add<MotorNT>();
            w.TableKey = "M";
            w.torque = 2;
            w.MaxSpeed = 10;
            w.Wheel = w.gameObject.AddComponent<WheelCollider>();
            w.WheelSkin = new[] { new GameObject("Skin") };
            w.Axis = new[] { new Vector3(0, 1, 0) };
            // 0.5 × MaxSpeed 10 gives the hinge's 5. The wheel is expected at a motor torque of
            // 10.
            h.Until(() => hinge.Joint.motor.targetVelocity == 5 && w.Wheel.motorTorque == 10);
            // The hinge's motor force is expected to equal the torque field, 3.
            Assert.Equal(3f, hinge.Joint.motor.force);
            Assert.True(Near(hinge.Configurable.targetRotation, hinge.Mimic.transform.rotation));
            w.SetRot(45);
            // SetRot turns the skin by 45 degrees about the given Y axis.
            Assert.True(Near(w.WheelSkin[0].transform.localRotation, Quaternion.Euler(0, 45, 0)));
            // Offline, with no manager, the keys drive the motor at half power.
            DemosManager.Instance = null;
            hinge.MaxSpeed = 4;
            hinge.OfflineInput_Positive = KeyCode.K;
            Input.Type("k");
            h.Frames(1);
            // Half power of MaxSpeed 4 gives 2.
            Assert.Equal(2f, hinge.Joint.motor.targetVelocity);
        }
    }

    [Fact]
    public void RotationNT_turns_object_by_value_times_axis()
    {
        using (var h = new Harness(true, Run, "n R 90"))
        {
            RotationNT r = Add<RotationNT>(1, 2, 3);
            r.TableKey = "R";
            r.RotateAxis = new Vector3(0, 1, 0);
            r.Obj = new GameObject("Obj");
            // A value of 90 times the Y axis is expected to turn Obj 90 degrees about Y.
            h.Until(() => Near(r.Obj.transform.rotation, Quaternion.Euler(0, 90, 0)));
            // Obj was created at the origin, so the component is expected to move it to its own
            // position.
            Assert.True(Near(r.Obj.transform.position, new Vector3(1, 2, 3)));
        }
    }

    [Fact]
    public void SensorNT_publishes_distance_hit_and_info()
    {
        using (var h = new Harness(true, Run, "n D 0", "b H false", "s S x"))
        {
            BoxCollider box = Add<BoxCollider>(0, 0, 3);
            box.gameObject.AddComponent<InfoData>().StringData = "cone";
            GameObject g = new GameObject("Sensor");
            Sensor(g, "D", SensorNT.SendData.Distance);
            Sensor(g, "H", SensorNT.SendData.IsHit);
            Sensor(g, "S", SensorNT.SendData.StringData);
            // The default unit box centred at z = 3 has its near face at z = 2.5, the expected
            // distance.
            h.Until(() => h.Robot.Get("D") == "2.5" && h.Robot.Get("H") == "true" && h.Robot.Get("S") == "cone");
            UnityEngine.Object.Destroy(box.gameObject);
            // With nothing hit, distance reads −1 and the hit flag false.
            h.Until(() => h.Robot.Get("D") == "-1" && h.Robot.Get("H") == "false");
        }
    }

    [Fact]
    public void SolinoidNT_moves_to_max_or_min_from_table_or_key()
    {
        using (var h = new Harness(true, Run, "b P true"))
        {
            SolinoidNT s = Add<SolinoidNT>();
            s.TableKey = "P";
            s.Max = 0.4f;
            s.Min = 0.1f;
            s.Joint = s.gameObject.AddComponent<ConfigurableJoint>();
            // True sends the joint to Max, 0.4; false sends it to Min, 0.1.
            h.Until(() => s.Joint.targetPosition.y == 0.4f);
            h.Robot.Set("b", "P", "false");
            h.Until(() => s.Joint.targetPosition.y == 0.1f);
            // With an empty key, only the offline key drives the joint.
            s.TableKey = "";
            s.OfflineInput_Positive = KeyCode.K;
            Input.Type("k");
            h.Frames(1);
            // One press holds Max for a single frame. The next frame returns to Min.
            Assert.Equal(0.4f, s.Joint.targetPosition.y);
            h.Frames(1);
            Assert.Equal(0.1f, s.Joint.targetPosition.y);
        }
    }

    [Fact]
    public void SwitchNT_flips_while_body_inside()
    {
        using (var h = new Harness(true, Run, "b Sw false"))
        {
            SwitchNT sw = Add<SwitchNT>();
            sw.TableKey = "Sw";
            // An empty zone publishes DefaltState, true. Any body inside flips it to false.
            sw.DefaltState = true;
            BoxCollider zone = sw.gameObject.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(2, 2, 2);
            Is(h, "Sw", "true");
            Rigidbody b = Body(0, 0, 0);
            Rigidbody c = Body(0, 0, 0);
            Is(h, "Sw", "false");
            b.transform.position = new Vector3(5, 0, 0);
            h.Frames(2);
            // One body is still inside, so the value stays false. The default of true only shows
            // if the key were missing.
            Assert.False(h.Demos.RobotNT.GetBoolean("Sw", true));
            c.transform.position = new Vector3(-5, 0, 0);
            // Once both bodies have left, the default returns.
            Is(h, "Sw", "true");
        }
    }

    [Fact]
    public void simPoint_publishes_global_and_local_position()
    {
        using (var h = new Harness(true, Run, "n PX 0", "n PY 0", "n PZ 0"))
        {
            simPoint p = Add<simPoint>(0, 2, 3);
            Transform b = new GameObject("Base").transform;
            b.position = new Vector3(1, 0, 0);
            // With worldPositionStays false, the local position (0, 2, 3) is kept. Under Base at
            // (1, 0, 0), the global position becomes (1, 2, 3).
            p.transform.SetParent(b, false);
            p.TableKey = "PX";
            p.TableKeyY = "PY";
            p.TableKeyZ = "PZ";
            h.Until(() => h.Robot.Get("PX") == "1" && h.Robot.Get("PY") == "2" && h.Robot.Get("PZ") == "3");
            p.SpaceOBJ = simPoint.SpaceTrack.Local;
            // The local x is 0.
            Is(h, "PX", "0");
        }
    }

    [Fact]
    public void virtualBool_shows_true_then_clears_key()
    {
        using (var h = new Harness(true, Run, "b VB false"))
        {
            virtualBool v = Add<virtualBool>();
            v.TableKey = "VB";
            v.Indicator = new GameObject("Indicator");
            // A false key is expected to hide the indicator.
            h.Until(() => !v.Indicator.activeSelf);
            h.Robot.Set("b", "VB", "true");
            h.Until(() => v.Indicator.activeSelf);
            // Showing true is expected to make the component write the key back to false. The
            // indicator then hides again on the next frame.
            Is(h, "VB", "false");
            h.Frames(1);
            Assert.False(v.Indicator.activeSelf);
        }
    }

    [Fact]
    public void virtualPoint_draws_line_to_point_from_keys()
    {
        using (var h = new Harness(true, Run, "n VX 3", "n VY 4"))
        {
            virtualPoint v = Add<virtualPoint>(1, 0, 1);
            v.TableKey = "VX";
            v.YTableKey = "VY";
            v.Point = new GameObject("Point");
            // The LineRenderer is read straight after Add, so adding virtualPoint is expected to
            // bring one.
            LineRenderer line = v.GetComponent<LineRenderer>();
            // The Y key maps to world z, so VX 3 and VY 4 give the point (3, 0, 4). The line
            // starts at the component's own position.
            h.Until(() => line.positionCount == 2 && Near(line.GetPosition(1), new Vector3(3, 0, 4)));
            Assert.True(Near(line.GetPosition(0), new Vector3(1, 0, 1)));
            Assert.True(Near(v.Point.transform.position, new Vector3(3, 0, 4)));
        }
    }

    [Fact]
    public void PointCollider_counts_tagged_entries_and_label_faces_player()
    {
        using (var h = new Harness(false))
        {
            PointCollider goal = Add<PointCollider>();
            goal.TargetTag = "Ball";
            BoxCollider zone = goal.gameObject.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(2, 2, 2);
            goal.Display = Add<TextMeshProUGUI>(0, 2, 0);
            // One frame runs before any bodies exist, so the zone is live when they appear.
            h.Frames(1);
            Body(0, 0, 0).tag = "Ball";
            Body(0, 0, 0);
            h.Frames(2);
            // Both bodies enter, but only the one tagged Ball counts.
            Assert.Equal(1, goal.Score);
            Assert.Equal("1", goal.Display.text);
            Transform t = goal.Display.transform;
            // The label is expected to face the player.
            Assert.True(Near(t.forward, (h.UI.Player.transform.position - t.position).normalized));
        }
    }

    [Fact]
    public void BallForce_and_PuckForce_start_randomly_and_bounce_off_walls()
    {
        using (var h = new Harness(false))
        {
            Rigidbody ball = Body(0, 0, 0);
            ball.mass = 0.5f;
            ball.gameObject.AddComponent<BallForce>();
            Rigidbody puck = Body(0, 10, 0);
            puck.mass = 10;
            puck.gameObject.AddComponent<PuckForce>().forceToAdd = 3;
            Add<BoxCollider>(0, 0, 3).tag = "WallsAndFloors";
            Add<BoxCollider>(3, 10, 0).tag = "WallsAndFloors";
            h.Frames(1);
            // On the first frame each body gets a nonzero start velocity. The ball's stays at most
            // 5; the puck's stays at most 3 and has no z part.
            Assert.InRange(ball.velocity.magnitude, 1e-6f, 5);
            Assert.InRange(puck.velocity.magnitude, 1e-6f, 3);
            Assert.Equal(0f, puck.velocity.z);
            ball.transform.position = Vector3.zero;
            ball.velocity = new Vector3(0, 0, 3);
            puck.transform.position = new Vector3(0, 10, 0);
            puck.velocity = new Vector3(2, 0, 0);
            h.Frames(70);
            // Impulse divides by mass, VelocityChange does not.
            Assert.True(Near(ball.velocity, new Vector3(0, 0, -7)));
            // The puck's 2 − 3 = −1 matches forceToAdd 3 as a velocity change. The ball's change
            // of 10 at mass 0.5 matches an impulse of 5.
            Assert.True(Near(puck.velocity, new Vector3(-1, 0, 0)));
        }
    }

    [Fact]
    public void HighlightNearestFace_colours_only_nearest_face()
    {
        using (var h = new Harness(false))
        {
            HighlightNearestFace c = Add<HighlightNearestFace>();
            h.Frames(1);
            // The component is expected to create exactly one ProBuilder plane and place the main
            // camera at (25, 40, 0).
            pb_Object plane = UnityEngine.Object.FindObjectsOfType<pb_Object>().Single();
            Assert.True(Near(Camera.main.transform.position, new Vector3(25, 40, 0)));
            pb_Face first = Blue(plane, c.transform.position);
            h.Frames(30, 1);
            // After thirty one-second frames a different face is blue, and the first one has gone
            // back to white.
            Assert.NotSame(first, Blue(plane, c.transform.position));
            Assert.Equal(Color.white, first.color);
        }
    }

    [Fact]
    public void MotorNT_deadband_clamp_and_sign_change_brake()
    {
        using (var h = new Harness(true, Run, "n Arm 0.5", "n Arm-Thres 0.2", "n W 0.5"))
        {
            MotorNT m = Add<MotorNT>();
            m.TableKey = "Arm";
            m.MaxSpeed = 10;
            m.Joint = m.gameObject.AddComponent<HingeJoint>();
            MotorNT w = Add<MotorNT>();
            w.TableKey = "W";
            w.torque = 2;
            w.MaxSpeed = 10;
            w.StopTorque = 7;
            w.Wheel = w.gameObject.AddComponent<WheelCollider>();
            // 0.5 × MaxSpeed 10 gives 5, with no braking while the sign holds.
            h.Until(() => m.Joint.motor.targetVelocity == 5 && w.Wheel.motorTorque == 10 && w.Wheel.brakeTorque == 0);
            h.Robot.Set("n", "Arm", "0.2");
            // 0.2 equals Arm-Thres, so it falls in the deadband and gives zero.
            h.Until(() => m.Joint.motor.targetVelocity == 0);
            h.Robot.Set("n", "Arm", "1.7");
            // 1.7 is expected to be clamped to MaxSpeed, 10.
            h.Until(() => m.Joint.motor.targetVelocity == 10);
            h.Robot.Set("n", "W", "-0.5");
            h.Until(() => w.Wheel.brakeTorque == 7);
            // On a sign change the first frame brakes with StopTorque 7 and no drive.
            Assert.Equal(0f, w.Wheel.motorTorque);
            h.Frames(1);
            Assert.Equal(-10f, w.Wheel.motorTorque);
            // The next frame drives at −0.5 × 10 × 2 = −10 and releases the brake.
            Assert.Equal(0f, w.Wheel.brakeTorque);
        }
    }

    [Fact]
    public void LimelightNT_blink_and_target_sort()
    {
        using (var h = new Harness(true, Run, "n LimeLight 0", "n LimeLight-ledMode 2"))
        {
            LimelightNT l = Lime(out Light led);
            Target(-3, 4);
            Target(4, 2);
            // ledMode 2 puts the LED into blink.
            h.Until(() => l.Lights == LimelightNT.LightState.blink);
            for (int i = 0; i < 4; i++)
            {
                h.Frames(1, 0.2f);
                // In 0.2-second frames, the LED is expected on during the first quarter second of
                // each half-second period.
                Assert.Equal(Time.time % .5f < .25f, led.enabled);
            }
            Is(h, "LimeLight-tv", 2);
            // The default sort picks the larger target at x = −3, giving a negative tx. Smallest
            // picks x = 4, and All lands near zero, between the two.
            h.Until(() => Num(h, "LimeLight-tx") < -0.1);
            l.GetTargetBy = LimelightNT.TargetSort.Smallest;
            h.Until(() => Num(h, "LimeLight-tx") > 0.1);
            l.GetTargetBy = LimelightNT.TargetSort.All;
            h.Until(() => Math.Abs(Num(h, "LimeLight-tx")) < 0.1);
        }
    }

    [Fact]
    public void SensorNT_defaults_when_nothing_in_range()
    {
        using (var h = new Harness(true, Run, "b SB false", "n SD 0", "s SS x"))
        {
            GameObject g = new GameObject("Sensor");
            // Nothing is in range, so each sensor is expected to write its default.
            Sensor(g, "SB", SensorNT.SendData.BoolData).DefaultBoolData = true;
            Sensor(g, "SD", SensorNT.SendData.DoubleData).DefaultDoubleData = 2.5;
            Sensor(g, "SS", SensorNT.SendData.StringData).DefaultStringData = "none";
            h.Until(() => h.Robot.Get("SB") == "true" && h.Robot.Get("SD") == "2.5" && h.Robot.Get("SS") == "none");
        }
    }

    [Fact]
    public void EncoderNT_reset_key_rezeroes_and_is_written_back()
    {
        using (var h = new Harness(true, Run, "n Arm 0", "b ArmReset false"))
        {
            EncoderNT e = Encoder("Arm");
            e.resetKey = "ArmReset";
            Is(h, "Arm", 1024);
            h.Robot.Set("b", "ArmReset", "true");
            Is(h, "ArmReset", "false");
            // A reset makes the current 90 degrees the new zero.
            Is(h, "Arm", 0);
            e.Tracker.transform.rotation = Quaternion.Euler(0, 135, 0);
            // 45 degrees past the reset heading gives 4096 × 45 / 360 = 512.
            Is(h, "Arm", 512);
            h.Robot.Set("b", "ArmReset", "true");
            Is(h, "Arm", 0);
        }
    }

    [Fact]
    public void PutNTVal_missing_key_logs_error_and_writes_nothing()
    {
        using (var h = new Harness(true, Run))
        {
            PutNTVal p = Add<PutNTVal>();
            p.TableKey = "Nope";
            h.Until(() => LogOut.ToLog().Contains(">ERROR: Nope Key doesnt exist...ADD IT"));
            // The key was never set on the robot, so an error is logged and the key is not
            // created.
            Assert.False(h.Demos.RobotNT.ContainsKey("Nope"));
        }
    }
}
