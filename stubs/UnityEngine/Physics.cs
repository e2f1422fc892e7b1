/*
 * Stand-in for the engine's physics: rigidbodies that move by their velocity, boxes along the world
 * axes that report trigger and collision messages when they start to overlap, and raycasts.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange,
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1, 1, 1);

        /// <summary>
        /// Unlike a Unity BoxCollider, the box ignores the object's rotation and scale and stays
        /// aligned with the world axes at its set size.
        /// </summary>
        internal Vector3 min
        {
            get { return transform.position + center - size * 0.5f; }
        }

        internal Vector3 max
        {
            get { return transform.position + center + size * 0.5f; }
        }
    }

    /// <summary>
    /// Unity also pulls a rigidbody down by gravity and pushes bodies apart on contact; here a body
    /// only moves by its velocity in Step.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        public float mass = 1;

        /// <summary>
        /// Only Impulse and VelocityChange change velocity; Force and Acceleration do nothing, and
        /// unlike Unity the position adds no spin.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity += force * (1 / mass);
            }
            else if (mode == ForceMode.VelocityChange)
            {
                velocity += force;
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        // Pairs of boxes that overlapped at the end of the last step.
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity);
        }

        /// <summary>
        /// The nearest box that the ray enters from outside within maxDistance.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default(RaycastHit);
            Vector3 d = direction.normalized;
            // Only box colliders can be hit, while Unity tests every collider type.
            foreach (BoxCollider box in SceneManager.Active<BoxCollider>())
            {
                Vector3 a = box.min, b = box.max;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                if (Slab(origin.x, d.x, a.x, b.x, ref enter, ref exit) && Slab(origin.y, d.y, a.y, b.y, ref enter, ref exit)
                    && Slab(origin.z, d.z, a.z, b.z, ref enter, ref exit) && enter >= 0 && enter <= maxDistance
                    && (hit.collider == null || enter < hit.distance))
                {
                    hit = new RaycastHit { transform = box.transform, point = origin + d * enter, distance = enter, collider = box };
                }
            }
            return hit.collider != null;
        }

        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (d == 0)
            {
                return o >= min && o <= max;
            }
            float t1 = (min - o) / d, t2 = (max - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        /// <summary>
        /// Unity also sends OnCollisionStay, OnCollisionExit and OnTriggerStay; this step sends
        /// only the enter messages and OnTriggerExit.
        /// </summary>
        internal static void Step()
        {
            foreach (Rigidbody body in SceneManager.Active<Rigidbody>())
            {
                body.transform.position += body.velocity * Time.deltaTime;
            }
            List<BoxCollider> boxes = SceneManager.Active<BoxCollider>();
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if (a.gameObject == b.gameObject || !Overlap(a, b)
                        || (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                    {
                        Enter(a, b);
                        Enter(b, a);
                    }
                }
            }
            foreach ((BoxCollider a, BoxCollider b) in touching)
            {
                // Pairs of removed or inactive boxes are forgotten without a message.
                if (!now.Contains((a, b)) && !now.Contains((b, a)) && (a.isTrigger || b.isTrigger)
                    && boxes.Contains(a) && boxes.Contains(b))
                {
                    a.gameObject.Send("OnTriggerExit", b);
                    b.gameObject.Send("OnTriggerExit", a);
                }
            }
            touching = now;
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        static void Enter(BoxCollider self, BoxCollider other)
        {
            if (self.isTrigger || other.isTrigger)
            {
                self.gameObject.Send("OnTriggerEnter", other);
                return;
            }
            // The point of the other box nearest this object's position.
            Vector3 p = self.transform.position, min = other.min, max = other.max;
            p = new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
            self.gameObject.Send("OnCollisionEnter", new Collision { collider = other, contacts = new[] { new ContactPoint { point = p } } });
        }
    }
}
