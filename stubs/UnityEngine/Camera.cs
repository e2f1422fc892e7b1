/*
 * Stand-in for the engine's camera: a perspective view that turns viewport points into rays and
 * world points.
 */
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>
        /// The first enabled camera on an active object tagged MainCamera, or null.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in SceneManager.Active<Camera>())
                {
                    if (c.enabled && c.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Ray ViewportPointToRay(Vector3 v)
        {
            return new Ray(transform.position, transform.rotation * Direction(v));
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            return transform.position + transform.rotation * (Direction(v) * v.z);
        }

        // Camera-space direction through a viewport point, at depth 1; (0, 0) is bottom-left.
        Vector3 Direction(Vector3 v)
        {
            float t = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3((2 * v.x - 1) * t * aspect, (2 * v.y - 1) * t, 1);
        }
    }
}
