// Stand-in for the game engine's GeometryUtility and Plane: a camera's six frustum planes (normals
// pointing inward) and the test of a bounding box against them.
namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 a, Vector3 b, Vector3 c) : this(Vector3.Cross(b - a, c - a), a)
        {
        }

        public Vector3 normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }

        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(m_Normal, point) + m_Distance;
        }

        public Plane flipped
        {
            get { return new Plane { m_Normal = -m_Normal, m_Distance = -m_Distance }; }
        }
    }

    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near and far planes of the camera's view volume.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float near = camera.nearClipPlane;
            float far = camera.farClipPlane;
            Vector3 nearBL = camera.ViewportToWorldPoint(new Vector3(0f, 0f, near));
            Vector3 nearBR = camera.ViewportToWorldPoint(new Vector3(1f, 0f, near));
            Vector3 nearTL = camera.ViewportToWorldPoint(new Vector3(0f, 1f, near));
            Vector3 nearTR = camera.ViewportToWorldPoint(new Vector3(1f, 1f, near));
            Vector3 farBL = camera.ViewportToWorldPoint(new Vector3(0f, 0f, far));
            Vector3 farTR = camera.ViewportToWorldPoint(new Vector3(1f, 1f, far));
            Vector3 inside = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (near + far) * 0.5f));
            var planes = new[]
            {
                new Plane(nearBL, nearTL, farBL),
                new Plane(nearBR, farTR, nearTR),
                new Plane(nearBL, farBL, nearBR),
                new Plane(nearTL, nearTR, farTR),
                new Plane(nearBL, nearBR, nearTL),
                new Plane(farBL, farTR, camera.ViewportToWorldPoint(new Vector3(1f, 0f, far)))
            };
            for (int i = 0; i < planes.Length; i++)
            {
                if (planes[i].GetDistanceToPoint(inside) < 0f)
                {
                    planes[i] = planes[i].flipped;
                }
            }
            return planes;
        }

        /// <summary>False when the box lies wholly behind any of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            foreach (var plane in planes)
            {
                Vector3 n = plane.normal;
                var farthest = new Vector3(n.x >= 0f ? max.x : min.x, n.y >= 0f ? max.y : min.y, n.z >= 0f ? max.z : min.z);
                if (plane.GetDistanceToPoint(farthest) < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
