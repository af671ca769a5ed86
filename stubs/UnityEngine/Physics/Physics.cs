// Stand-in for UnityEngine physics: colliders keep their shape; Physics.Raycast/RaycastAll test rays against box, sphere and capsule colliders (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Always a zero-size box at the transform's position; Unity gives the world-space box that
        /// encloses the collider's shape.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>Ray test in world space; distance along the (normalized) direction.</summary>
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal) { distance = 0f; normal = Vector3.zero; return false; }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Intersect(ray, out float d, out Vector3 n) || d > maxDistance) return false;
            hitInfo = new RaycastHit { m_Collider = this, distance = d, point = ray.GetPoint(d), normal = n };
            return true;
        }

    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// A ray whose origin lies inside the box counts as a hit at distance 0, whereas Unity's
        /// raycasts do not detect a collider that contains the ray's origin.
        /// </summary>
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin) - center;
            Vector3 dir = toLocal.MultiplyVector(ray.direction);
            Vector3 half = size * 0.5f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axisHit = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f) { if (o[i] < -half[i] || o[i] > half[i]) return false; continue; }
                float t1 = (-half[i] - o[i]) / dir[i], t2 = (half[i] - o[i]) / dir[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tMin) { tMin = t1; axisHit = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (tMax < 0f) return false;
            float tl = tMin >= 0f ? tMin : 0f;
            Vector3 localHit = o + dir * tl + center;
            Vector3 worldHit = transform.localToWorldMatrix.MultiplyPoint3x4(localHit);
            distance = (worldHit - ray.origin).magnitude;
            if (axisHit >= 0) { Vector3 ln = Vector3.zero; ln[axisHit] = -Math.Sign(dir[axisHit]); normal = transform.TransformDirection(ln).normalized; }
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return PhysicsMath.RaySphere(ray, transform.TransformPoint(center), r, out distance, out normal);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>0 = X, 1 = Y, 2 = Z axis.</summary>
        public int direction { get; set; } = 1;

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 axis = Vector3.zero; axis[direction] = 1f;
            float half = Math.Max(0f, height * 0.5f - radius);
            Vector3 a = transform.TransformPoint(center - axis * half), b = transform.TransformPoint(center + axis * half);
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return PhysicsMath.RayCapsule(ray, a, b, r, out distance, out normal);
        }
    }

    /// <summary>
    /// No Intersect override, so the base returns false and rays never hit a mesh collider here,
    /// convex or not; Unity tests rays against the mesh.
    /// </summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
    }

    public class Collision
    {
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector3 relativeVelocity { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        /// <summary>
        /// A zero-size box at the transform's position, not the shape's enclosing box as in Unity.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// Always false; Unity tests the point against the collider's shape.
        /// </summary>
        public bool OverlapPoint(Vector2 point) => false;
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector2 relativeVelocity { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool autoSimulation { get; set; } = true;
        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => RaycastAll(ray, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => RaycastAll(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) => RaycastAll(new Ray(origin, direction), maxDistance);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Engine.FindObjects(typeof(Collider), false).Cast<Collider>())
            {
                if (!c.enabled || (!triggers && c.isTrigger) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Raycast(ray, out RaycastHit h, maxDistance)) hits.Add(h);
            }
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray) => Raycast(ray, out _, float.PositiveInfinity);
        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray, out _, maxDistance);
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = default;
            if (hits.Length == 0) return false;
            hitInfo = hits.OrderBy(h => h.distance).First();
            return true;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(new Ray(origin, direction), maxDistance);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance);

        /// <summary>
        /// Does nothing: no bodies move and no contacts are produced, where Unity advances the
        /// simulation by the step.
        /// </summary>
        public static void Simulate(float step) { }
    }

    public static class Physics2D
    {
        public static bool autoSimulation { get; set; } = true;
        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        /// <summary>
        /// Empty, like Physics.Simulate, where Unity steps the 2D simulation.
        /// </summary>
        public static void Simulate(float step) { }
        /// <summary>
        /// Always null; Unity returns a 2D collider that overlaps the point, if there is one.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point) => null;
    }

    internal static class PhysicsMath
    {
        public static bool RaySphere(Ray ray, Vector3 c, float r, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float cc = oc.sqrMagnitude - r * r;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float sq = (float)Math.Sqrt(disc);
            float t = -b - sq;
            if (t < 0f) t = -b + sq;
            if (t < 0f) return false;
            // An origin inside the sphere (cc <= 0) gives a hit at distance 0, whereas Unity
            // ignores colliders that contain the ray's origin.
            distance = cc <= 0f ? 0f : t;
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }

        /// <summary>
        /// Approximates the capsule with 17 spheres spaced evenly along the segment, for example 16
        /// gaps of length/16. Their union lies inside the true capsule, so a ray that strikes the
        /// side between two sample centres can hit slightly farther away, and a grazing ray can
        /// miss where Unity's exact test would report a hit.
        /// </summary>
        public static bool RayCapsule(Ray ray, Vector3 a, Vector3 b, float r, out float distance, out Vector3 normal)
        {
            // Closest approach of the ray to the segment, refined with sphere tests at the segment's nearest point.
            float best = float.PositiveInfinity; Vector3 bestN = Vector3.zero;
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            const int samples = 16;
            for (int i = 0; i <= samples; i++)
            {
                Vector3 p = len2 > 0f ? a + ab * (i / (float)samples) : a;
                if (RaySphere(ray, p, r, out float d, out Vector3 n) && d < best) { best = d; bestN = n; }
            }
            distance = best; normal = bestN;
            return best < float.PositiveInfinity;
        }
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    /// <summary>Unity's assertions run only where UNITY_ASSERTIONS is defined (development builds); this build defines no symbols.</summary>
    public static class Assert
    {
        public static bool raiseExceptions = true;

        private static void Fail(string message, string userMessage)
        {
            if (raiseExceptions) throw new AssertionException(message, userMessage);
            Debug.LogAssertion(userMessage == null ? message : message + "\n" + userMessage);
        }

        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition) { if (!condition) Fail("Value was False", null); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition) { if (condition) Fail("Value was True", null); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void IsNull(object value) { if (value != null && !(value is Object o && o == null)) Fail("Value was not Null", null); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void IsNull(object value, string message) { if (value != null && !(value is Object o && o == null)) Fail("Value was not Null", message); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void IsNotNull(object value) { if (value == null || value is Object o && o == null) Fail("Value was Null", null); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void IsNotNull(object value, string message) { if (value == null || value is Object o && o == null) Fail("Value was Null", message); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual) { if (!Equals(expected, actual)) Fail($"Values are not equal. Expected: {expected} == {actual}", null); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual, string message) { if (!Equals(expected, actual)) Fail($"Values are not equal. Expected: {expected} == {actual}", message); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual) { if (Equals(expected, actual)) Fail($"Values are equal. Expected: {expected} != {actual}", null); }
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual, string message) { if (Equals(expected, actual)) Fail($"Values are equal. Expected: {expected} != {actual}", message); }
    }
}
