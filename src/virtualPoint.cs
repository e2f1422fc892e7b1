/*
 * Draws a line from this object to a point read from the table and moves Point to that position.
 */
using UnityEngine;
[RequireComponent(typeof(LineRenderer))]
public class virtualPoint : NT
{
    public string YTableKey;

    void Start()
    {
        
    }
    public GameObject Point;
    // Update is called once per frame
    void Update()
    {
        Vector3 read = Vector3.zero;
        if (TestUpdate())
        {
            read.x = (float)DemosManager.Instance.RobotNT.GetNumber(TableKey, 0);
            // The second key feeds Unity's z and y stays 0, so the point lies on the ground plane;
            // when TestUpdate is false, the line runs to the world origin.
            read.z = (float)DemosManager.Instance.RobotNT.GetNumber(YTableKey, 0);
        }
        
        transform.GetComponent<LineRenderer>().positionCount = 2;
        transform.GetComponent<LineRenderer>().SetPosition(0, transform.position);
        transform.GetComponent<LineRenderer>().SetPosition(1, read);
        if (Point != null)
        {
            Point.transform.position = read;
        }
    }
}
