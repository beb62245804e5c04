// Stand-in for UnityEngine's Camera: the main camera lookup and a perspective projection between screen and world.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();
        public float fieldOfView = 60f;

        // First enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in all) if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera") return c;
                return null;
            }
        }

        // Vertical field of view over a Screen.width x Screen.height screen, looking along the camera's forward.
        float TanHalfFov => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var local = new Vector3((2f * pos.x / Screen.width - 1f) * TanHalfFov * Aspect, (2f * pos.y / Screen.height - 1f) * TanHalfFov, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        // Pixels from the bottom-left corner; z is the distance along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (local.z * TanHalfFov * Aspect) + 1f) * Screen.width / 2f, (local.y / (local.z * TanHalfFov) + 1f) * Screen.height / 2f, local.z);
        }
    }
}
