using UnityEngine;
/// <summary>
/// Publishes a bool that flips from DefaltState while any trigger collider is inside.
/// </summary>
public class SwitchNT : NT
{
    public bool DefaltState;
    private bool SendState;
    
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
        SendState = !DefaltState;
    }

    private void OnTriggerExit(Collider other)
    {
        // Any one collider leaving restores the default, even if others are still inside.
        SendState = DefaltState;
    }
}
