// Stand-in for Unity's physics: colliders, Rigidbody, trigger/collision messages and Raycast (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity physics. Colliders reduce to a world capsule or oriented box. Raycast tests
    /// every live collider and keeps the nearest hit. Simulate moves non-kinematic bodies, then
    /// collects the overlapping pairs by collider id and compares them with the last step's set to
    /// send Enter, Stay and Exit messages. Exit is sent only while both colliders remain valid.
    /// </summary>
    public struct LayerMask
    {
        static string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "FrontendSelection", "Collidable", "TerrainCollider", "IgnoreOcclusion", "OcclusionZone", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        /// <summary>
        /// Layer names come from the fixed table above, unlike Unity, which reads them from the
        /// project's tag and layer settings.
        /// </summary>
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider collider { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public Quaternion rotation { get { return transform.rotation; } }

        /// <summary>
        /// The transform moves at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }

    // A collider's world shape: a capsule (segment a-b, radius r; a sphere when a == b) or an oriented box.
    internal struct Shape
    {
        public bool box;
        public Vector3 a, b, center, half;
        public float r;
        public Quaternion rot;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        internal virtual Shape GetShape() { return new Shape(); }

        public Bounds bounds
        {
            get
            {
                Shape s = GetShape();
                Vector3 ext;
                Vector3 mid;
                if (s.box)
                {
                    mid = s.center;
                    ext = Vector3.zero;
                    Vector3[] axes = { Vector3.right * s.half.x, Vector3.up * s.half.y, Vector3.forward * s.half.z };
                    foreach (Vector3 ax in axes)
                    {
                        Vector3 w = s.rot * ax;
                        ext += new Vector3(Mathf.Abs(w.x), Mathf.Abs(w.y), Mathf.Abs(w.z));
                    }
                }
                else
                {
                    mid = (s.a + s.b) * 0.5f;
                    Vector3 d = s.b - mid;
                    ext = new Vector3(Mathf.Abs(d.x) + s.r, Mathf.Abs(d.y) + s.r, Mathf.Abs(d.z) + s.r);
                }
                return new Bounds(mid, ext * 2f);
            }
        }

        internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            Shape sh = new Shape();
            sh.a = sh.b = transform.TransformPoint(center);
            sh.r = radius * MaxAbs(MaxAbs(s.x, s.y), s.z);
            return sh;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward;
            float along = Mathf.Abs(direction == 0 ? s.x : direction == 1 ? s.y : s.z);
            float across = direction == 0 ? MaxAbs(s.y, s.z) : direction == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y);
            Shape sh = new Shape();
            sh.r = radius * across;
            Vector3 c = transform.TransformPoint(center);
            Vector3 h = transform.rotation * axis * Mathf.Max(0f, height * 0.5f * along - sh.r);
            sh.a = c - h;
            sh.b = c + h;
            return sh;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape GetShape()
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            Shape sh = new Shape();
            sh.box = true;
            sh.center = transform.TransformPoint(center);
            sh.rot = transform.rotation;
            sh.half = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            return sh;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

        class Contact
        {
            public Collider a, b;
            public bool trigger;
        }

        // The project's layer collision matrix: pairs of layers whose colliders never touch.
        static HashSet<int> s_ignoredLayers = new HashSet<int>();

        internal static void Reset() { s_contacts.Clear(); s_ignoredLayers.Clear(); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_ignoredLayers.Add(layer1 * 32 + layer2); s_ignoredLayers.Add(layer2 * 32 + layer1); }
            else { s_ignoredLayers.Remove(layer1 * 32 + layer2); s_ignoredLayers.Remove(layer2 * 32 + layer1); }
        }

        // ---- Raycast ----

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Shape s = c.GetShape();
                float t;
                Vector3 n;
                if (s.box ? RayBox(origin, d, s, out t, out n) : RayCapsule(origin, d, s, out t, out n))
                {
                    if (t <= best)
                    {
                        best = t;
                        found = true;
                        hitInfo.point = origin + d * t;
                        hitInfo.normal = n;
                        hitInfo.collider = c;
                    }
                }
            }
            return found;
        }

        static bool RayBox(Vector3 o, Vector3 d, Shape s, out float t, out Vector3 n)
        {
            Quaternion inv = Quaternion.Inverse(s.rot);
            Vector3 lo = inv * (o - s.center), ld = inv * d;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = 0;
            float sign = 1f;
            n = Vector3.zero;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(lo, i), di = Get(ld, i), h = Get(s.half, i);
                if (Mathf.Abs(di) < 1e-8f)
                {
                    if (oi < -h || oi > h) return false;
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                float sg = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sg = 1f; }
                if (t1 > tEnter) { tEnter = t1; axis = i; sign = sg; }
                tExit = Mathf.Min(tExit, t2);
            }
            if (tEnter > tExit || tEnter < 0f) return false;
            t = tEnter;
            Vector3 ln = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            n = s.rot * (ln * sign);
            return true;
        }

        static bool RayCapsule(Vector3 o, Vector3 d, Shape s, out float t, out Vector3 n)
        {
            t = float.PositiveInfinity;
            RaySphere(o, d, s.a, s.r, ref t);
            RaySphere(o, d, s.b, s.r, ref t);
            Vector3 axis = s.b - s.a;
            float len = axis.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = axis / len, op = o - s.a;
                Vector3 dp = d - u * Vector3.Dot(d, u), pp = op - u * Vector3.Dot(op, u);
                float A = Vector3.Dot(dp, dp), B = 2f * Vector3.Dot(pp, dp), C = Vector3.Dot(pp, pp) - s.r * s.r;
                float disc = B * B - 4f * A * C;
                if (A > 1e-8f && disc >= 0f)
                {
                    float t0 = (-B - Mathf.Sqrt(disc)) / (2f * A);
                    float along = Vector3.Dot(op + d * t0, u);
                    if (t0 >= 0f && along >= 0f && along <= len && t0 < t) t = t0;
                }
            }
            n = Vector3.zero;
            if (float.IsInfinity(t)) return false;
            Vector3 p = o + d * t;
            n = (p - ClosestOnSegment(s.a, s.b, p)).normalized;
            return true;
        }

        static void RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float t)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            float disc = b * b - cc;
            if (disc < 0f) return;
            float t0 = -b - Mathf.Sqrt(disc);
            if (t0 >= 0f && t0 < t) t = t0;
        }

        static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        // ---- simulation ----

        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.m_deferred || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                {
                    Collider col = c as Collider;
                    if (col != null && col.enabled) list.Add(col);
                }
            }
            return list;
        }

        /// <summary>
        /// Overlaps only produce messages here: bodies are never pushed apart or slowed by contact,
        /// unlike Unity, which resolves collisions between non-trigger colliders.
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb == null || rb.isKinematic || !go.activeInHierarchy || go.m_deferred) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                go.transform.position += rb.velocity * dt;
                Vector3 w = rb.angularVelocity;
                if (w.sqrMagnitude > 0f) go.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * go.transform.rotation;
            }

            List<Collider> cols = LiveColliders();
            int n = cols.Count;
            Shape[] shapes = new Shape[n];
            Bounds[] bounds = new Bounds[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = cols[i].attachedRigidbody;
                shapes[i] = cols[i].GetShape();
                bounds[i] = cols[i].bounds;
            }
            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            for (int i = 0; i < n; i++)
            {
                if (bodies[i] == null || !bodies[i].detectCollisions) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || (bodies[j] != null && (j < i || bodies[j] == bodies[i] || !bodies[j].detectCollisions))) continue;
                    if (s_ignoredLayers.Contains(cols[i].gameObject.layer * 32 + cols[j].gameObject.layer)) continue;
                    if (!bounds[i].Intersects(bounds[j]) || !Overlap(shapes[i], shapes[j])) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    if (!trigger && bodies[i].isKinematic && (bodies[j] == null || bodies[j].isKinematic)) continue;
                    Collider a = cols[i], b = cols[j];
                    if (a.m_id > b.m_id) { a = cols[j]; b = cols[i]; }
                    now[((long)a.m_id << 32) | (uint)b.m_id] = new Contact { a = a, b = b, trigger = trigger };
                }
            }
            foreach (KeyValuePair<long, Contact> kv in now)
            {
                Report(kv.Value, s_contacts.ContainsKey(kv.Key) ? "Stay" : "Enter");
            }
            foreach (KeyValuePair<long, Contact> kv in s_contacts)
            {
                Contact c = kv.Value;
                if (now.ContainsKey(kv.Key) || !Valid(c.a) || !Valid(c.b)) continue;
                Report(c, "Exit");
            }
            s_contacts = now;
        }

        static bool Valid(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

        static void Report(Contact c, string phase)
        {
            if (!Valid(c.a) || !Valid(c.b)) return;
            Deliver(c.a, c.b, c.trigger, phase);
            if (Valid(c.a) && Valid(c.b)) Deliver(c.b, c.a, c.trigger, phase);
        }

        static void Deliver(Collider self, Collider other, bool trigger, string phase)
        {
            object arg = other;
            if (!trigger)
            {
                Rigidbody rb = other.attachedRigidbody;
                Collision col = new Collision();
                col.collider = other;
                col.rigidbody = rb;
                arg = col;
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Send(self.gameObject, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Send(body.gameObject, message, arg);
        }

        static void Send(GameObject go, string message, object arg)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_destroyed) Engine.SendMessage(c, message, arg);
            }
        }

        // ---- overlap tests ----

        static bool Overlap(Shape s, Shape t)
        {
            if (s.box && t.box) return BoxBox(s, t);
            if (s.box) return CapsuleBox(t, s);
            if (t.box) return CapsuleBox(s, t);
            return SegmentDistance(s.a, s.b, t.a, t.b) <= s.r + t.r;
        }

        static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        static Vector3 ClosestOnBox(Shape box, Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(box.rot) * (p - box.center);
            l = new Vector3(Mathf.Clamp(l.x, -box.half.x, box.half.x), Mathf.Clamp(l.y, -box.half.y, box.half.y), Mathf.Clamp(l.z, -box.half.z, box.half.z));
            return box.center + box.rot * l;
        }

        static bool CapsuleBox(Shape cap, Shape box)
        {
            // Alternating projection between the two convex sets converges to the closest pair.
            Vector3 p = (cap.a + cap.b) * 0.5f;
            Vector3 q = ClosestOnBox(box, p);
            for (int i = 0; i < 16; i++)
            {
                p = ClosestOnSegment(cap.a, cap.b, q);
                q = ClosestOnBox(box, p);
            }
            return (p - q).sqrMagnitude <= cap.r * cap.r;
        }

        static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a <= 1e-12f && e <= 1e-12f) return r.magnitude;
            if (a <= 1e-12f)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-12f)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom != 0f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
        }

        static bool BoxBox(Shape a, Shape b)
        {
            Vector3[] ua = { a.rot * Vector3.right, a.rot * Vector3.up, a.rot * Vector3.forward };
            Vector3[] ub = { b.rot * Vector3.right, b.rot * Vector3.up, b.rot * Vector3.forward };
            List<Vector3> axes = new List<Vector3>(ua);
            axes.AddRange(ub);
            foreach (Vector3 x in ua)
            {
                foreach (Vector3 y in ub)
                {
                    Vector3 c = Vector3.Cross(x, y);
                    if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized);
                }
            }
            Vector3 d = b.center - a.center;
            foreach (Vector3 axis in axes)
            {
                float ra = 0f, rb = 0f;
                for (int i = 0; i < 3; i++)
                {
                    ra += Get(a.half, i) * Mathf.Abs(Vector3.Dot(ua[i], axis));
                    rb += Get(b.half, i) * Mathf.Abs(Vector3.Dot(ub[i], axis));
                }
                if (Mathf.Abs(Vector3.Dot(d, axis)) > ra + rb) return false;
            }
            return true;
        }
    }
}
