/*
 * Drives one simulated motor, applying input either to a HingeJoint motor or to a WheelCollider.
 * The input comes from a table number or from offline keys. Update picks the input source,
 * ProcessInput applies the deadband and the clamp, and ApplyJoint or ApplyWheel turns the result
 * into velocity or torque. When a ConfigurableJoint is set, it copies the Mimic object's rotation
 * each frame.
 */
using UnityEngine;
public class MotorNT : NT
{
    public KeyCode OfflineInput_Positive;
    public KeyCode OfflineInput_Negative;
    public float torque;
    public float StopTorque;
    public float MaxSpeed;
    public float MassAttached;
    [HideInInspector]public bool EncoderLinked;
    [Header("Hinge Joint Motor")] 
    public HingeJoint Joint;
    [Header("GameObject Motor")]
    public WheelCollider Wheel;
    public GameObject[] WheelSkin;
    public Vector3[] Axis;
    [Header("Config Joint")] 
    public ConfigurableJoint Configurable;
    public GameObject Mimic;
    
    [Header("Debug")]
    public bool OutPrint;
    [HideInInspector]public float Speeed;
    
    void Start()
    {
        
    }

    void Update()
    {
        if (TestUpdate())
        {
            if (RunSim())
            {
                InputIn = (float)DemosManager.Instance.RobotNT.GetNumber(TableKey, 0);
            }
            else if(!EncoderLinked)
            {
                InputIn = (float)DemosManager.Instance.RobotNT.GetNumber(TableKey, 0);
            }
            else
            {
                InputIn = 0;
            }
        }else if (!BundleManager.Instance.RunPlayer.isOn)
        {
            // Offline keys give half power; when both keys are held, the positive key wins.
            InputIn = Input.GetKey(OfflineInput_Positive) ? 0.5f : (Input.GetKey(OfflineInput_Negative) ? -0.5f : 0);
        }

        // An encoder-linked motor is left untouched on frames where neither TestUpdate nor RunSim
        // is true.
        if (TestUpdate() || RunSim() || !EncoderLinked)
        {
            ProcessInput(InputIn);
        }

        if (Configurable != null)
        {
            // RotateTowards with a 360 degree step covers any angle, so the target snaps to
            // Mimic's rotation in one frame.
            Configurable.targetRotation =
                Quaternion.RotateTowards(Configurable.targetRotation, Mimic.transform.rotation, 360f);
        }
    }

    [HideInInspector]public float InputIn;
    private float LastInput;
    
    void ProcessInput(float InputVal)
    {
        if(OutPrint)
            LogOut.Print(TableKey+"-Motor", TableKey+"-Motor:> Raw Input: "+InputVal);

        // The deadband comes from the table key TableKey-Thres, or is 0.01 without a table. With a
        // threshold of 0.05, an input of 0.03 becomes 0, and 1.4 is clamped to 1.
        float threshold = DemosManager.Instance != null && DemosManager.Instance.RobotNT != null
            ? (float)DemosManager.Instance.RobotNT.GetNumber(TableKey + "-Thres", 0.01)
            : 0.01f;
        float Input = Mathf.Abs(InputVal) > threshold ? InputVal : 0; 
        Input = Mathf.Clamp(Input, -1f, 1f);
        
        if(OutPrint)
            LogOut.AddPrint(TableKey+"-Motor", " Clamped Input: "+Input);
        if (Joint != null)
        {
            ApplyJoint(Input);
        }else if(Wheel != null)
        {
            ApplyWheel(Input);
        }

        // The raw input is stored, not the clamped one; ApplyWheel compares its sign on the next
        // frame.
        LastInput = InputVal;
    }
    

    void ApplyJoint(float InputVal)
    {
        JointMotor MotorState = Joint.motor;
        MotorState.force = torque;
        // An input of 0.5 with MaxSpeed 200 targets 100 degrees per second.
        Speeed = MotorState.targetVelocity = InputVal * MaxSpeed;
        Joint.massScale = MassAttached;
        Joint.motor = MotorState;
        if(OutPrint)
            LogOut.AddPrint(TableKey+"-Motor", " Force: "+MotorState.force+" Speed: "+Speeed);
    }

    void ApplyWheel(float InputVal)
    {
        // Mathf.Sign returns 1 for zero, so only a change to or from a negative value brakes. A
        // last input of 0.4 followed by -0.4 gives one braking frame; the next frame drives,
        // because LastInput is now -0.4.
        if (Mathf.Sign(LastInput) == Mathf.Sign(InputVal))
        {
            Wheel.steerAngle = Wheel.transform.rotation.eulerAngles.y;
            // Torque scales by both torque and MaxSpeed: 2 x 0.5 x 100 gives 100.
            Speeed = Wheel.motorTorque = torque*InputVal * MaxSpeed;
            Wheel.mass = MassAttached;

            if (Mathf.Abs(InputVal) < 0.01)
            {
                Wheel.brakeTorque = StopTorque;
            }
            else
            {
                Wheel.brakeTorque = 0;
            }

            // rpm / 60 is turns per second, and multiplying by the frame time and 360 gives
            // degrees this frame: 120 rpm at 0.02 s is 14.4 degrees.
            float angle = Wheel.rpm / 60 * Time.deltaTime;
            angle *= 360;
            // Axis needs an entry for every WheelSkin index.
            for (int i = 0; i < WheelSkin.Length; i++)
            {
                if (WheelSkin[i] != null)
                {
                    WheelSkin[i].transform.Rotate(angle * Axis[i].x, angle * Axis[i].y, angle * Axis[i].z);
                }
            }
        }
        else
        {
            Wheel.motorTorque = 0;
            Wheel.brakeTorque = StopTorque;
        }
        if(OutPrint)
            LogOut.AddPrint(TableKey+"-Motor", " Torque: "+Wheel.motorTorque+" Brake: "+Wheel.brakeTorque+" RPM: "+Wheel.rpm);
    }

    /// <summary>
    /// Sets absolute local rotations rather than adding to them, scaling Rot by each skin's Axis
    /// and by the joint's axis.
    /// </summary>
    public void SetRot(float Rot)
    {
        Debug.Log("Setting Rot to: "+Rot);
        for (int i = 0; i < WheelSkin.Length; i++)
        {
            if (WheelSkin[i] != null)
            {
                WheelSkin[i].transform.localRotation = Quaternion.Euler(Rot * Axis[i].x, Rot * Axis[i].y, Rot * Axis[i].z);
            }
        }

        if (Joint != null)
        {
            Joint.transform.localRotation = Quaternion.Euler(Rot * Joint.axis);
        }
    }
}
