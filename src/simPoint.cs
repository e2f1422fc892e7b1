/*
 * Publishes this object's position as three numbers under TableKey, TableKeyY and TableKeyZ. The
 * values are in world space or parent-relative space, as SpaceOBJ selects.
 */
using UnityEngine;

public class simPoint : NT
{
    public enum SpaceTrack
    {
        Global,
        Local,
    }
    public string TableKeyY;
    public string TableKeyZ;
    public SpaceTrack SpaceOBJ;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = Vector3.zero;
        switch (SpaceOBJ)
        {
            case SpaceTrack.Global:
                pos = transform.position;
                break;
            case SpaceTrack.Local:
                // localPosition is relative to the parent, so moving the whole robot does not
                // change these values.
                pos = transform.localPosition;
                break;
        }

        if (TestUpdate())
        {
            DemosManager.Instance.RobotNT.PutNumber(TableKey, pos.x);
            DemosManager.Instance.RobotNT.PutNumber(TableKeyY, pos.y);
            DemosManager.Instance.RobotNT.PutNumber(TableKeyZ, pos.z);
        }
    }
}
