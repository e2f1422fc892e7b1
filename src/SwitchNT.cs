/*
 * Publishes a bool that is the inverse of DefaltState while any collider is inside this trigger.
 */
using UnityEngine;
public class SwitchNT : NT
{
    public bool DefaltState;
    private bool SendState;
    private int Inside;
    
    void Start()
    {
        SendState = DefaltState;
    }

    void Update()
    {
        if (TestUpdate())
        {
            DemosManager.Instance.RobotNT.PutBoolean(TableKey, SendState);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Counting entries handles overlapping colliders: if two enter and one leaves, Inside is 1
        // and the state stays inverted.
        Inside++;
        SendState = !DefaltState;
    }

    private void OnTriggerExit(Collider other)
    {
        // The default comes back only when the last collider inside has left.
        if (--Inside == 0)
        {
            SendState = DefaltState;
        }
    }
}
