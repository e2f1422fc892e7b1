/*
 * Base for network-table components. TestUpdate gates per-frame work, and the angle helpers turn
 * wrapped angles into continuous ones. Per-channel state lives in parallel lists indexed by the
 * index argument and grown on first use.
 */
using UnityEngine;
using System.Collections.Generic;
public class NT : MonoBehaviour
{
    public string TableKey;
    [HideInInspector]
    public List<float> Val = new List<float>();
    [HideInInspector]
    public List<float> PreAngleVal = new List<float>();
    [HideInInspector]
    public List<int> Rev = new List<int>();
    [HideInInspector]
    public List<int> Signs = new List<int>();
    /// <summary>
    /// The order matters because CheckKey dereferences the instance and the table. Also returns
    /// false when RUN_ROBOT is missing or false.
    /// </summary>
    public bool TestUpdate()
    {
        if (DemosManager.Instance == null)
        {
            LogOut.Print("instance is null", true);
            return false;
        }

        if (DemosManager.Instance.RobotNT == null)
        {
            LogOut.Print("Network Table is null", true);
            return false;
        }

        if (!CheckKey(TableKey))
        {
            return false;
        }

        if (!DemosManager.Instance.RobotNT.GetBoolean("RUN_ROBOT", false))
        {
            return false;
        }

        return true;
    }

    public bool RunSim()
    {
        return BundleManager.Instance.State == BundleManager.RunState.Sim;
    }

    public bool CheckKey(string Key)
    {
        // An empty key returns false without touching the table. A missing key logs every
        // available key on each call.
        if (Key.Length > 0)
        {
            bool Cont = DemosManager.Instance.RobotNT.ContainsKey(Key);
            if (!Cont)
            {
                HashSet<string> Keys = DemosManager.Instance.RobotNT.GetKeys();
                Debug.LogWarning("Keys Avalable: " + string.Join(", ", Keys));
            }
            return Cont;
        }
        return false;
    }

    public bool CheckTable()
    {
        if (DemosManager.Instance == null)
        {
            LogOut.Print("instance is null", true);
            return false;
        }

        if (DemosManager.Instance.RobotNT == null)
        {
            LogOut.Print("Network Table is null", true);
            return false;
        }
        return true;
    }
    public float WrapRaw180Angle(float angle)
    {
        // C# % keeps the sign, so only values above 180 are shifted. For example, 540 becomes 180
        // and 270 becomes -90, while -200 stays -200.
        angle = angle % 360;
        if (angle > 180)
        {
            angle -= 360;
        }

        return angle;
    }

    public float WrapRawAngle(float angle)
    {
        angle = angle % 360;
        return angle;
    }
    /// <summary>
    /// Counts crossings of the ±LoopLimit seam in Rev[index] and adds full turns to the wrapped
    /// angle.
    /// </summary>
    public float WrapAngle(float angle, int index = 0, float LoopLimit = 180.0f)
    {

        if (index < 0) return 0;
        if (index + 2 > Val.Count)
        {
            // Grows Val and Rev to index+2 entries. It seeds Val[index] with the new angle, so the
            // first call counts no crossing.
            for (int i = 0, missing = (index + 2) - Val.Count; i < missing; i++)
            {
                Val.Add(0);
                Rev.Add(0);
            }
            Val[index] = angle;
        }
        angle = angle % 360;
        if (angle > 180)
        {
            angle -= 360;
        }
        // A crossing counts when the sign flips and both angles are nearer LoopLimit than 0. With
        // the limit at 180, going from 170 to -170 raises Rev to 1 and returns -170 + 360 = 190.
        if ((Mathf.Sign(Val[index]) != Mathf.Sign(angle)) && closerTo(Val[index], 0, LoopLimit) == LoopLimit && closerTo(angle, 0, LoopLimit) == LoopLimit)
        {
            if (Val[index] > angle) Rev[index]++;
            else Rev[index]--;
        }

        Val[index] = angle;
        return angle + (LoopLimit * 2 * Rev[index]);
    }

    /// <summary>
    /// Compares magnitudes only and returns Max on a tie.
    /// </summary>
    float closerTo(float val, float Min, float Max)
    {
        if (Mathf.Abs(Mathf.Abs(val) - Mathf.Abs(Min)) < Mathf.Abs(Mathf.Abs(val) - Mathf.Abs(Max)))
        {
            return Min;
        }

        return Max;
    }

    /// <summary>
    /// Returns the absolute change since the last call for this index and stores its sign in Signs.
    /// The first call returns 0, and Mathf.Sign gives 1 for zero.
    /// </summary>
    public float GetChange(float Angle, int index = 0)
    {
        if (index < 0) return 0;
        float returnspan = 0.0f;
        if (index + 1 > PreAngleVal.Count)
        {
            for (int i = 0, missing = (index + 1) - PreAngleVal.Count; i < missing; i++)
            {
                PreAngleVal.Add(0);
                Signs.Add(0);
            }
            PreAngleVal[index] = Angle;
        }

        returnspan = Angle - PreAngleVal[index];
        PreAngleVal[index] = Angle;
        Signs[index] = (int)Mathf.Sign(returnspan);
        return (Mathf.Abs(returnspan));
    }

}
