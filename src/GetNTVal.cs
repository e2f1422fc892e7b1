/*
 * Each frame that passes TestUpdate, reads TableKey from the robot network table as the selected
 * type. The result goes into the typed field and into Value, and is optionally logged under its
 * key.
 */
using UnityEngine;

public class GetNTVal : NTVal
{

    public bool Out = false;
    object Value;
    public void Update()
    {
        if (TestUpdate())
        {

            switch (type)
            {
                case ValueType.Double:
                    // The second argument is the value GetNumber returns when the key has no
                    // number.
                    Value = DoubleValue = DemosManager.Instance.RobotNT.GetNumber(TableKey, 9999999.0);
                    if (Out == true) LogOut.Print(TableKey, DoubleValue.ToString());
                    break;
                case ValueType.Bool:
                    Value = BoolValue = DemosManager.Instance.RobotNT.GetBoolean(TableKey, false);
                    if (Out == true) LogOut.Print(TableKey, BoolValue.ToString());
                    break;
                case ValueType.String:
                    Value = StringValue = DemosManager.Instance.RobotNT.GetString(TableKey, "NaN");
                    if (Out == true) LogOut.Print(TableKey, StringValue.ToString());
                    break;
            }


        }
    }
    // return the actual value
    public object GetValue()
    {
        // Null until the first successful read, then the boxed last value.
        return Value;
    }
}
