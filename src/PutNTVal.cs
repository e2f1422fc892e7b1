/*
 * Each frame that passes TestUpdate, writes the field matching type to TableKey in the robot
 * network table.
 */
using UnityEngine;

public class PutNTVal : NTVal
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (TestUpdate())
        {
            switch (type)
            {
                case ValueType.Double:
                    DemosManager.Instance.RobotNT.PutNumber(TableKey, DoubleValue);
                    break;
                case ValueType.Bool:
                    DemosManager.Instance.RobotNT.PutBoolean(TableKey, BoolValue);
                    break;
                case ValueType.String:
                    DemosManager.Instance.RobotNT.PutString(TableKey, StringValue);
                    break;
            }

        }
        else
        {
            // TestUpdate fails for an absent key, so nothing is written until the key exists.
            // CheckTable runs first so CheckKey never sees a null table. The unkeyed error is
            // shown only once at a time.
            if (CheckTable() && !CheckKey(TableKey))
            {
                LogOut.Print(TableKey + " Key doesnt exist...ADD IT", true);
            }
        }
    }
}
