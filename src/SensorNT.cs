/*
 * Casts a ray forward, up to MaxRange, each frame and publishes one reading under TableKey, chosen
 * by DataType. The reading is the hit distance, whether anything was hit, or a bool, number or
 * string taken from an InfoData component on the hit object. A miss publishes -1, false and the
 * configured default values.
 */
using UnityEngine;
public class SensorNT : NT
{
    public enum SendData
    {
        Distance,
        IsHit,
        BoolData,
        DoubleData,
        StringData,
    }

    public SendData DataType;
    public float MaxRange;
    [Header("Default Values")]
    public bool DefaultBoolData;
    public double DefaultDoubleData;
    public string DefaultStringData = "";
    private float Dist;
    private bool Hit;
    private bool Bdata;
    private double Ddata;
    private string Sdata ="";
    void Start()
    {
        
    }

    

    void Update()
    {
        if (TestUpdate())
        {
            PutData();
        }
    }

    void PutData()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, MaxRange))
        {
            InfoData DataObj;
            // A hit object without InfoData keeps the data values from the previous frame rather
            // than the defaults.
            if (hit.transform.gameObject.TryGetComponent(out DataObj))
            {
                Bdata = DataObj.BoolData;
                Ddata = DataObj.DoubleData;
                Sdata = DataObj.StringData;
            }
            Hit = true;
            // Measured to the hit point on the object's surface.
            Dist = hit.distance;
        }
        else
        {
            Dist = -1f;
            Hit = false;
            Bdata = DefaultBoolData;
            Ddata = DefaultDoubleData;
            Sdata = DefaultStringData;
        }

        // Only the reading chosen by DataType is sent; the other values are computed but not
        // published.
        switch (DataType)
        {
            case SendData.Distance:
                DemosManager.Instance.RobotNT.PutNumber(TableKey, Dist);
                break;
            case SendData.IsHit:
                DemosManager.Instance.RobotNT.PutBoolean(TableKey, Hit);
                break;
            case SendData.BoolData:
                DemosManager.Instance.RobotNT.PutBoolean(TableKey, Bdata);
                break;
            case SendData.DoubleData:
                DemosManager.Instance.RobotNT.PutNumber(TableKey, Ddata);
                break;
            case SendData.StringData:
                DemosManager.Instance.RobotNT.PutString(TableKey, Sdata);
                break;
        }
    }

    /// <summary>
    /// Draws the full range of the ray in red in the editor.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + (transform.forward * MaxRange));
    }
}
