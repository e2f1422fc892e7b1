/*
 * Rotates Obj to the table value times RotateAxis, in degrees, and moves it to this object's
 * position; an axis of (0,1,0) with a value of 90 gives a 90 degree yaw.
 */
using UnityEngine;
public class RotationNT : NT
{
    public Vector3 RotateAxis;
    public GameObject Obj;
    void Start()
    {
        
    }

    void Update()
    {
        if (TestUpdate())
        {
            Obj.transform.rotation = Quaternion.Euler(RotateAxis * (float)DemosManager.Instance.RobotNT.GetNumber(TableKey, 0));
            Obj.transform.position = transform.position;
        }
    }
}
