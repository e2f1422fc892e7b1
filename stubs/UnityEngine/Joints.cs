/*
 * Stand-in for the engine's joints and wheel collider. They only hold the values scripts set;
 * nothing simulates them.
 */
namespace UnityEngine
{
    public struct JointMotor
    {
        public float force;
        public float targetVelocity;
        public bool freeSpin;
    }

    public struct JointDrive
    {
        public float positionSpring;
        public float positionDamper;
        public float maximumForce;
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public enum ConfigurableJointMotion
    {
        Locked,
        Limited,
        Free,
    }

    public class Joint : Component
    {
    }

    /// <summary>
    /// Unlike Unity, which drives the hinge with motor only when useMotor is true, this stub has no
    /// useMotor and applies nothing.
    /// </summary>
    public class HingeJoint : Joint
    {
        public JointMotor motor;
        public float massScale = 1;
        public Vector3 axis = new Vector3(1, 0, 0);
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion = ConfigurableJointMotion.Free;
        public JointDrive yDrive;
        public Vector3 targetPosition = Vector3.zero;
        public Quaternion targetRotation = Quaternion.identity;
        public SoftJointLimit linearLimit;
    }

    /// <summary>
    /// Holds its values; it never turns, so rpm stays 0.
    /// </summary>
    public class WheelCollider : Collider
    {
        public float steerAngle;
        public float motorTorque;
        public float brakeTorque;
        public float mass;
        public float rpm;
    }
}
