/*
 * Shows Indicator while the table bool is true, then writes false back, so the robot side must set
 * it true again for the indicator to stay on.
 */
using UnityEngine;
public class virtualBool : NT
{
    public GameObject Indicator;
    void Start() { }

    void Update()
    {
        if (TestUpdate())
        {
            Indicator.SetActive(DemosManager.Instance.RobotNT.GetBoolean(TableKey, false));
            DemosManager.Instance.RobotNT.PutBoolean(TableKey, false);
        }
    }
}
