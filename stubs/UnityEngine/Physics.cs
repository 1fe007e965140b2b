// Stand-in for Unity's physics (UnityEngine), against collider bounds: colliders, triggers sent
// from overlapping bounds, Physics.Raycast (a MeshCollider against its triangles, with
// textureCoord from the mesh's uv) and CheckCapsule, CharacterController.Move that stands on
// what lies below it, and Rigidbody velocity from AddForce. No other dynamics are simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector2 textureCoord { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Unity gives the transform of the hit collider's attached Rigidbody when there is one;
        /// this stub always gives the collider's own transform.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
                return null;
            }
        }
        internal virtual Bounds LocalBox => new Bounds();
        public Bounds bounds => LocalBox.Transformed(transform.localToWorldMatrix);
        internal bool Active => enabled && gameObject.Live;

        /// <summary>Where a ray first enters this collider, in world distance along the ray.</summary>
        internal virtual bool Cast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Matrix4x4 m = transform.worldToLocalMatrix;
            Vector3 o = m.MultiplyPoint3x4(ray.origin), d = m.MultiplyVector(ray.direction);
            Bounds b = LocalBox;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                if (Math.Min(t1, t2) > enter) { enter = Math.Min(t1, t2); axis = i; }
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (enter > exit || enter <= 0) return false;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0 ? -1 : 1;
            hit = new RaycastHit { point = ray.GetPoint(enter), distance = enter, normal = transform.TransformDirection(n), collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public int direction { get; set; } = 1;
        /// <summary>
        /// Raycasts, triggers and CheckCapsule test this box, so points near its corners count,
        /// where Unity's rounded capsule would miss them.
        /// </summary>
        internal override Bounds LocalBox
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2;
                size[direction] = Math.Max(height, radius * 2);
                return new Bounds(center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        internal override void Added() => sharedMesh = GetComponent<MeshFilter>()?.sharedMesh;
        internal override Bounds LocalBox => sharedMesh?.bounds ?? new Bounds();

        internal override bool Cast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (sharedMesh == null) return false;
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] v = sharedMesh.vertices.Select(p => m.MultiplyPoint3x4(p)).ToArray();
            int[] tri = sharedMesh.triangles;
            Vector2[] uv = sharedMesh.uv;
            float best = float.PositiveInfinity;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                // Moller-Trumbore, in world space so the distance is the world distance.
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                // Triangles are hit from both sides here; Unity by default skips mesh back faces
                // (Physics.queriesHitBackfaces is false).
                if (Math.Abs(det) < 1e-9f) continue;
                Vector3 s = ray.origin - a;
                float bu = Vector3.Dot(s, p) / det;
                Vector3 q = Vector3.Cross(s, e1);
                float bv = Vector3.Dot(ray.direction, q) / det, t = Vector3.Dot(e2, q) / det;
                if (bu < 0 || bv < 0 || bu + bv > 1 || t <= 0 || t >= best) continue;
                best = t;
                Vector2 tc = uv.Length == v.Length
                    ? uv[tri[i]] * (1 - bu - bv) + uv[tri[i + 1]] * bu + uv[tri[i + 2]] * bv
                    : Vector2.zero;
                hit = new RaycastHit { point = ray.GetPoint(t), distance = t, normal = Vector3.Cross(e1, e2).normalized, textureCoord = tc, collider = this };
            }
            return best < float.PositiveInfinity;
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public bool isGrounded { get; private set; }
        internal override Bounds LocalBox => new Bounds(center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2));

        /// <summary>Moves by motion; moving down, it stops on the top of a solid collider that it was above.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // Unlike Unity's controller, sideways and upward motion pass through colliders,
            // slopes, step offset and skin width are ignored, and Sides or Above are never
            // returned.
            Bounds before = bounds;
            Vector3 pos = transform.position + motion;
            isGrounded = false;
            if (motion.y <= 0)
            {
                Bounds after = new Bounds(before.center + motion, before.size);
                float top = float.NegativeInfinity;
                foreach (Collider c in Physics.Live().Where(c => !c.isTrigger && c.gameObject != gameObject))
                {
                    Bounds o = c.bounds;
                    if (after.min.x <= o.max.x && after.max.x >= o.min.x && after.min.z <= o.max.z && after.max.z >= o.min.z
                        && before.min.y >= o.max.y - 0.01f && after.min.y <= o.max.y)
                        top = Math.Max(top, o.max.y);
                }
                if (top > float.NegativeInfinity)
                {
                    pos.y += top - after.min.y;
                    isGrounded = true;
                }
            }
            transform.position = pos;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1;
        public bool isKinematic { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Unity collects the force and changes velocity at the next physics step, and not at
            // all for a kinematic body; here velocity changes at once, kinematic or not.
            if (mode == ForceMode.Force) velocity += force / mass * Time.fixedDeltaTime;
            else if (mode == ForceMode.Acceleration) velocity += force * Time.fixedDeltaTime;
            else if (mode == ForceMode.Impulse) velocity += force / mass;
            else velocity += force;
        }
    }

    public static class Physics
    {
        const int AllLayers = ~0;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> Live() => World.LiveObjects().SelectMany(g => g.components).OfType<Collider>().Where(c => c.Active).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            // The default mask here is every layer, while Unity's default,
            // Physics.DefaultRaycastLayers, leaves out the Ignore Raycast layer.
            foreach (Collider c in Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && !(query == QueryTriggerInteraction.Ignore && c.isTrigger)))
                if (c.Cast(ray, out RaycastHit h) && h.distance <= best) { best = h.distance; hitInfo = h; found = true; }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity) => Raycast(ray, out _, maxDistance);

        /// <summary>Whether the capsule's box meets the bounds of any collider in the layers.</summary>
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = AllLayers, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            Bounds capsule = Bounds.FromMinMax(Vector3.Min(start, end) - Vector3.one * radius, Vector3.Max(start, end) + Vector3.one * radius);
            return Live().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && !(query == QueryTriggerInteraction.Ignore && c.isTrigger) && c.bounds.Intersects(capsule));
        }

        /// <summary>One physics step: bodies move by their velocity, then trigger enters and exits are sent.</summary>
        internal static void Simulate()
        {
            // No gravity is applied here, unlike Unity for bodies with useGravity on.
            foreach (Rigidbody r in World.LiveObjects().SelectMany(g => g.components).OfType<Rigidbody>().Where(r => !r.isKinematic && r.gameObject.activeInHierarchy).ToList())
                r.transform.position += r.velocity * Time.deltaTime;
            List<Collider> live = Live().ToList();
            touching.RemoveWhere(p => !live.Contains(p.Item1) || !live.Contains(p.Item2));
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!(a.isTrigger || b.isTrigger) || !(Moves(a) || Moves(b)) || a.gameObject == b.gameObject) continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    bool now = a.bounds.Intersects(b.bounds), was = touching.Contains((a, b));
                    if (now == was) continue;
                    if (now) touching.Add((a, b)); else touching.Remove((a, b));
                    // Only enter and exit are sent; there is no OnTriggerStay and no OnCollision
                    // message, unlike Unity.
                    string message = now ? "OnTriggerEnter" : "OnTriggerExit";
                    Send(a, b, message);
                    Send(b, a, message);
                }
        }

        static bool Moves(Collider c) => c is CharacterController || c.attachedRigidbody != null;

        static void Send(Collider to, Collider other, string message)
        {
            var targets = new List<GameObject> { to.gameObject };
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject) targets.Add(body.gameObject);
            foreach (GameObject g in targets)
                foreach (Component c in g.components.ToList().Where(c => c.running)) Messages.Send(c, message, other);
        }
    }
}
