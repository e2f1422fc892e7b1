/*
 * Adds a value type selector with one field per type. Subclasses use only the field matching type.
 */
using UnityEngine;
public class NTVal : NT
{

    public enum ValueType { Double, Bool, String }

    public ValueType type = ValueType.Double;

    public bool BoolValue = false;
    public double DoubleValue = 0.0f;
    public string StringValue;
}
