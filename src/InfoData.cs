/*
 * Plain component holding a string, a bool and a double value.
 */
using UnityEngine;

public class InfoData : MonoBehaviour
{
    public string StringData = "";
    public bool BoolData;
    public double DoubleData;
}
