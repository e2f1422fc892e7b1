/*
 * Reports the object's rotation on three axes to the robot table, measured from a reference that a
 * reset sets, and tracks its local position offset as a vector drawn with gizmos. When RunSim() is
 * false it reads the robot's own values back and logs the difference instead of publishing.
 */
using UnityEngine;

public class Gyro : NT
{
	public string TableKeyY;
	public string TableKeyZ;
	public string resetKey;
    public Vector3 Orientation;
	public bool Out;
	Vector3 Ref;
	public bool Reset;
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
		// Each axis goes through WrapAngle with its own axis index as the second argument, and is
		// then measured from Ref.
		Orientation.x = WrapAngle(transform.rotation.eulerAngles.x, 0, 180) - Ref.x;
		Orientation.y = WrapAngle(transform.rotation.eulerAngles.y, 1, 180) - Ref.y;
		Orientation.z = WrapAngle(transform.rotation.eulerAngles.z, 2, 180) - Ref.z;
		float DisX = transform.localPosition.x - XLoc;
		float DisY = transform.localPosition.y - YLoc;
		float DisZ = transform.localPosition.z - ZLoc;
		Diff = new Vector3(DisX, DisY, DisZ);
		// Scales the offset by its own length, so its length becomes the squared distance:
		// (3,4,0), of length 5, becomes (15,20,0), of length 25.
		Diff *= Diff.magnitude;
		if (Out)
        {
            LogOut.Print("RobotGyro","Orientation: "+Orientation.ToString());
        }
        if (TestUpdate())
        {
            if (RunSim())
            {
                DemosManager.Instance.RobotNT.PutNumber(TableKey, Orientation.x);
				DemosManager.Instance.RobotNT.PutNumber(TableKeyY, Orientation.y);
				DemosManager.Instance.RobotNT.PutNumber(TableKeyZ, Orientation.z);
				Reset = DemosManager.Instance.RobotNT.GetBoolean(resetKey, false);
			}
            else
            {
                float X = (float)DemosManager.Instance.RobotNT.GetNumber(TableKey, 0);
                float Y = (float)DemosManager.Instance.RobotNT.GetNumber(TableKeyY, 0);
                float Z = (float)DemosManager.Instance.RobotNT.GetNumber(TableKeyZ, 0);
                Vector3 RobotFeedback = new Vector3(X, Y, Z);
                // The logged difference is the robot value minus the simulated value, per axis.
                LogOut.Print("RobotError", "Rotational Error: " + (RobotFeedback - Orientation).ToString());
            }
        }
        else
        {
            if (CheckTable())
            {

                if (!CheckKey(TableKey))
                {
                    LogOut.Print(TableKey + " Key doesnt exist...ADD IT", true);
                }
                if (!CheckKey(TableKeyY))
                {
                    LogOut.Print(TableKeyY + " Key doesnt exist...ADD IT", true);
                }
                if (!CheckKey(TableKeyZ))
                {
                    LogOut.Print(TableKeyZ + " Key doesnt exist...ADD IT", true);
                }
				if (!CheckKey(resetKey))
				{
					LogOut.Print(resetKey + " Key doesnt exist...ADD IT", true);
				}
			}
        }
		// Clears the table flag before re-zeroing so the reset happens once; it runs even when
		// TestUpdate() fails.
		if (Reset)
		{
			DemosManager.Instance.RobotNT.PutBoolean(resetKey, false);
			Reset = false;
			ResetVal();
		}
		
	}
	void ResetVal()
	{
		// Orientation is already measured from the old Ref, so adding it keeps Ref absolute.
		Ref += Orientation;
	}
[Header("Displacement")]
	//Disp
	public string TableKeyDisX;
	public string TableKeyDisY;
	public string TableKeyDisZ;
	public string DisresetKey;
	public bool ResetDis;
	float XLoc;
	float YLoc;
	float ZLoc;
	public Vector3 Diff;

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// Diff is drawn as a world position, and the line shows it scaled 20 times from the
		// object.
		Gizmos.DrawWireSphere(Diff, .5f);
		Gizmos.color=Color.blue;
		Gizmos.DrawLine(transform.position, transform.position + Diff * 20);

	}
}
