/*
 * Simulates a rotary encoder from the rotation of a tracked object about one chosen axis. Each
 * frame Update turns the angle, taken relative to a stored reference, into ticks. It then either
 * publishes the ticks to the robot table or, when a motor is linked and RunSim() is false, reads a
 * tick target from the same key and turns the motor toward it. A reset flag from the table or the
 * inspector re-zeroes the reference.
 */
using UnityEngine;
public class EncoderNT : NT
{
    public GameObject Tracker;
    public TrackAxis Axis;
    public RelSpace Space;
    public string resetKey;
    public bool Reset;
    public bool Reverse;
    public int TicksPerRev;
    public bool Out;
    /// <summary>
    /// Reference angle subtracted from each reading; ResetPot sets it from Current.
    /// </summary>
    float Ref;
    float Current;
    [Header("Copy Settings")]
    public MotorNT Motor;
    float target;
    [Header("Advance")]
    public float LoopAt = 180;
    public enum RelSpace
    {
        Local,Global
    }
    public enum TrackAxis
    {
        Y,X,Z
    }
    // Start is called before the first frame update
    void Start()
    {
        // Current is still 0 when Start runs, so the first reference is 0.
        ResetPot();
    }

    // Update is called once per frame
    void Update()
    {
        if (Tracker != null)
        {
            Current = AxisPicker(Space == RelSpace.Local, Axis);
            // Degrees to ticks: 90° with 4096 ticks per revolution gives 1024, or −1024 when
            // Reverse is set.
            float Raw = (Current / 360) * TicksPerRev * (Reverse ? -1 : 1);
            // This value is used only in the log line below.
            float Cal = cal();
            if (Out)
            {
                LogOut.Print(TableKey + "-Pot", TableKey + " Pot reads: " + Raw.ToString() + " Raw: " + Cal.ToString());
            }
            if (TestUpdate())
            {
                if (RunSim())
                {
                    DemosManager.Instance.RobotNT.PutNumber(TableKey, Raw);
                }
                else
                {
                    if (Motor != null)
                    {
                        // In this mode the same key carries the tick target that the robot code
                        // writes.
                        target = (float)DemosManager.Instance.RobotNT.GetNumber(TableKey, 0);
                        RunToTarget(target, Raw);
                    }
                    else
                    {
                        DemosManager.Instance.RobotNT.PutNumber(TableKey, Raw);
                    }
                }
                Reset = DemosManager.Instance.RobotNT.GetBoolean(resetKey, false);
            }
            else
            {
                if (CheckTable())
                {

                    if (!CheckKey(TableKey))
                    {
                        LogOut.Print(TableKey + " Key doesnt exist...ADD IT", true);
					}
					if (!CheckKey(resetKey))
					{
						LogOut.Print(resetKey + " Key doesnt exist...ADD IT", true);
					}
				}
            }
			// Runs whether or not TestUpdate() passed, so a reset ticked in the inspector also
			// applies; writing false back stops the table flag from firing again on the next
			// frame.
			if (Reset)
			{
				ResetPot();
				Reset = false;
				DemosManager.Instance.RobotNT.PutBoolean(resetKey, false);
			}
		}
        else
        {
            if (Out==true)
            {
                LogOut.Print("Missing tracker",true);
            }
        }
       
    }
    void RunToTarget(float Target,float CurrentTicks)
    {
        if (Motor!=null)
        {
            Motor.EncoderLinked = true;
            // Converts target ticks back to degrees, so 2048 ticks at 4096 per revolution is 180°,
            // negated when Reverse is set; TicksPerRev must be non-zero.
            Motor.SetRot((Target / TicksPerRev) * 360 * (Reverse ? -1 : 1));
            if (Out)
            {
                // The logged error is in revolutions: (target − current) / ticks per revolution.
                LogOut.AddPrint(TableKey + "-Pot", " Current: " + CurrentTicks.ToString() + " Target: " + Target.ToString() + " Ticks: " + TicksPerRev.ToString() + " Error: " + ((Target - CurrentTicks)/TicksPerRev).ToString());
            }
        }
    }
    float AxisPicker(bool local,TrackAxis Axis)
    {
        float rot=0;
        switch (Axis)
        {
            case TrackAxis.Y:
                rot = local ? Tracker.transform.localRotation.eulerAngles.y : Tracker.transform.rotation.eulerAngles.y;
                break;
            case TrackAxis.X:
                rot = local ? Tracker.transform.localRotation.eulerAngles.x : Tracker.transform.rotation.eulerAngles.x;
                break;
            case TrackAxis.Z:
                rot = local ? Tracker.transform.localRotation.eulerAngles.z : Tracker.transform.rotation.eulerAngles.z;
                break;
        }
        rot = WrapAngle(rot,1,LoopAt);
        // Subtracting Ref makes every reading relative to the last reset.
        return rot-Ref;
    }
    float cal()
    {
       
        float h=0;
        switch (Space)
        {
            case RelSpace.Local:
                h = AxisCur(true);
                break;
            case RelSpace.Global:
                h = AxisCur(false);
                break;
        }
        return h;
    }
    float AxisCur(bool Local)
    {
        float rot = 0;
        switch (Axis)
        {
            case TrackAxis.Y:
                rot =WrapRaw180Angle( Local ? Tracker.transform.localRotation.eulerAngles.y : Tracker.transform.rotation.eulerAngles.y);
                break;
            case TrackAxis.X:
                rot = WrapRaw180Angle( Local ? Tracker.transform.localRotation.eulerAngles.x : Tracker.transform.rotation.eulerAngles.x);
                break;
            case TrackAxis.Z:
                rot = WrapRaw180Angle(Local ? Tracker.transform.localRotation.eulerAngles.z : Tracker.transform.rotation.eulerAngles.z);
                break;
        }
        return rot ;
    }
    void ResetPot()
    {
        
        Val.Clear();
        Rev.Clear();
        Ref += Current;
    }
}
