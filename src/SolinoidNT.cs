/*
 * Moves a ConfigurableJoint along its y axis between Min and Max, acting as a two-position piston
 * driven by a table bool or offline keys.
 */
using UnityEngine;
public class SolinoidNT : NT
{
    public KeyCode OfflineInput_Positive;
    public KeyCode OfflineInput_Negative;
    public float Max;
    public float Min;
    public ConfigurableJoint Joint;
    [HideInInspector]public bool InputIn;
    void Start()
    {
        
    }

    void Update()
    {
        if (TestUpdate())
        {
            InputIn = DemosManager.Instance.RobotNT.GetBoolean(TableKey, false);
        }else if(!BundleManager.Instance.RunPlayer.isOn)
        {
            // The positive key gives true; the negative key or no key both give false.
            InputIn =  Input.GetKey(OfflineInput_Positive) ? true : (Input.GetKey(OfflineInput_Negative) ? false : false);
        }
        
        ProcessInput(InputIn);
    }


    void ProcessInput(bool InputVal)
    {
        // The joint is reconfigured every frame: only y may move, within its limit, pulled toward
        // Max or Min by a spring of 5000 with a damper of 50.
        Joint.xMotion = ConfigurableJointMotion.Locked;
        Joint.zMotion = ConfigurableJointMotion.Locked;
        Joint.yMotion = ConfigurableJointMotion.Limited;
        Joint.angularXMotion = ConfigurableJointMotion.Locked;
        Joint.angularYMotion = ConfigurableJointMotion.Locked;
        Joint.angularZMotion = ConfigurableJointMotion.Locked;
        JointDrive drive = Joint.yDrive;
        drive.positionDamper = 50;
        drive.positionSpring = 5000;
        Joint.yDrive = drive;
        Joint.targetPosition = new Vector3( 0f, InputVal ? Max : Min , 0f);
    }
}
