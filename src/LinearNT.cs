/*
 * Moves a slide joint along its y axis each frame by stepping the joint's target position with a
 * linked motor's input value, keeping the target on one side of zero and within the joint's linear
 * limit.
 */
using UnityEngine;

public class LinearNT : NT
{
    public bool Reverse;
    public float MaxSpeed;
    public float Limit;
    public float Damper;
    public ConfigurableJoint Joint;
    public MotorNT Pully;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Pully != null)
        {
            ProcessInput(Pully.InputIn);
        }
    }
    void ProcessInput(float InputI)
    {
        // Added once per frame, so the travel speed depends on frame rate: input 1 with MaxSpeed
        // 0.01 moves 0.01 per frame.
        float Speed = InputI * MaxSpeed;
        // Re-applied on every call: only y translation stays free, driven by a spring of 50 and
        // the set damper.
        Joint.xMotion = ConfigurableJointMotion.Locked;
        Joint.zMotion = ConfigurableJointMotion.Locked;
        Joint.yMotion = ConfigurableJointMotion.Limited;
        Joint.angularXMotion = ConfigurableJointMotion.Locked;
        Joint.angularYMotion = ConfigurableJointMotion.Locked;
        Joint.angularZMotion = ConfigurableJointMotion.Locked;
        JointDrive j = Joint.yDrive;
        j.positionDamper = Damper;
        j.positionSpring = 50f;
        Joint.yDrive = j;

        Joint.targetPosition += new Vector3(0, Reverse ? -Speed : Speed, 0);
        // Keeps the target from crossing zero against the chosen direction: at or above 0
        // normally, at or below 0 when reversed.
        if (Reverse)
        {
            if (Joint.targetPosition.y > 0)
            {
                Joint.targetPosition = Vector3.zero;
            }
        }
        else
        {
            if (Joint.targetPosition.y < 0)
            {
                Joint.targetPosition = Vector3.zero;
            }
        }
        // With a limit of 0.5 and 0.01 per frame, the cap is reached after 50 frames; the target
        // is then held at ±limit and logged on every frame it is reached.
        if (Mathf.Abs(Joint.targetPosition.y) >= Joint.linearLimit.limit)
        {
            LogOut.Print(TableKey, TableKey + " Lift reached its max!", true);
            Joint.targetPosition = new Vector3(0, Reverse ? -Joint.linearLimit.limit : Joint.linearLimit.limit, 0);
        }
    }
}
