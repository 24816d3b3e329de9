// Stand-in for Unity's physics and navigation: box colliders (rotation ignored: axis-aligned bounds), the
// CharacterController, Rigidbody, casts, triggers and collisions, LayerMask; NavMeshAgent and NavMesh. Own code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public class Collision
    {
        public Collider collider;
        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
    }

    public struct Bounds
    {
        public Vector3 min, max;
        public Vector3 center => (min + max) / 2;
        public Vector3 size => max - min;
    }

    public class Collider : Component
    {
        public Bounds bounds { get { var (min, max) = box(); return new Bounds { min = min, max = max }; } }
        public bool isTrigger;
        public bool enabled = true;
        internal virtual Vector3 local_center => Vector3.zero;
        internal virtual Vector3 local_size => Vector3.one;

        internal (Vector3 min, Vector3 max) box()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.TransformPoint(local_center);
            Vector3 half = Vector3.Scale(local_size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z))) / 2f;
            return (center - half, center + half);
        }
        internal bool contains(Vector3 p)
        {
            var (min, max) = box();
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }
        internal bool overlaps(Collider other)
        {
            var (a_min, a_max) = box();
            var (b_min, b_max) = other.box();
            return a_min.x <= b_max.x && a_max.x >= b_min.x && a_min.y <= b_max.y && a_max.y >= b_min.y && a_min.z <= b_max.z && a_max.z >= b_min.z;
        }
        internal bool active => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Vector3 local_center => center;
        internal override Vector3 local_size => size;
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2f;
        public Vector3 center = Vector3.zero;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        internal override Vector3 local_center => center;
        internal override Vector3 local_size => new Vector3(radius * 2, height, radius * 2);

        //moves and stops on what it runs into (pushed out along the shallowest side, so it stands on the ground it lands on)
        public void Move(Vector3 motion)
        {
            transform.position += motion;
            isGrounded = false;
            foreach (Collider other in Physics.solid_colliders().Where(c => c.gameObject != gameObject && !(c is CharacterController) && overlaps(c)))
            {
                var (min, max) = box();
                var (o_min, o_max) = other.box();
                float[] push = { o_max.y - min.y, max.y - o_min.y, o_max.x - min.x, max.x - o_min.x, o_max.z - min.z, max.z - o_min.z };
                int side = System.Array.IndexOf(push, push.Min());
                Vector3[] directions = { Vector3.up, Vector3.down, Vector3.right, Vector3.left, Vector3.forward, Vector3.back };
                transform.position += directions[side] * push[side];
                if (side == 0) isGrounded = true;
            }
            velocity = motion / Time.deltaTime;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // The velocity changes at once, scaled by the frame's deltaTime for Force and
            // Acceleration; Unity gathers forces and applies them in its next physics step on the
            // fixed timestep.
            velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force / (mode == ForceMode.Impulse ? mass : 1f) : force * Time.deltaTime / (mode == ForceMode.Force ? mass : 1f);
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> colliders() =>
            Runner.live_objects().SelectMany(g => g.components).OfType<Collider>().Where(c => c.active);
        internal static IEnumerable<Collider> solid_colliders() => colliders().Where(c => !c.isTrigger);

        /// <summary>
        /// Does nothing here, since every query reads the colliders' boxes from their transforms at
        /// the time of the call; in Unity it pushes pending Transform changes into the physics
        /// scene.
        /// </summary>
        public static void SyncTransforms() { }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);

        //the nearest collider along the ray (its bounds grown by the radius); colliders containing the origin are not hit
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (Collider c in colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && !c.contains(origin)))
            {
                var (min, max) = c.box();
                min -= Vector3.one * radius;
                max += Vector3.one * radius;
                float enter = 0f, exit = float.PositiveInfinity;
                bool missed = false;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float d = axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                    float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) missed = true; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (missed || enter > exit || enter > maxDistance || enter >= best) continue;
                best = enter;
                hitInfo = new RaycastHit { point = origin + dir * enter, distance = enter, collider = c };
            }
            return hitInfo.collider != null;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) =>
            colliders().Any(c =>
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
                var (min, max) = c.box();
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return Vector3.Distance(closest, position) <= radius;
            });

        //one physics step: rigidbodies move, then trigger and collision messages for what touches
        internal static void simulate()
        {
            // Bodies move once per frame by the frame's deltaTime, not on Unity's fixed physics
            // timestep.
            foreach (Rigidbody body in Runner.live_objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * Time.deltaTime;
                body.transform.position += body.velocity * Time.deltaTime;
            }
            List<Collider> all = colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider mover in all.Where(c => moving(c)))
                foreach (Collider other in all)
                {
                    if (other == mover || other.gameObject == mover.gameObject || !mover.overlaps(other)) continue;
                    if (moving(other) && now.Contains((other, mover))) continue;
                    now.Add((mover, other));
                }
            foreach (var (a, b) in now)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                if (!touching.Contains((a, b)))
                {
                    if (trigger) { send(a, "OnTriggerEnter", b); send(b, "OnTriggerEnter", a); }
                    else if (!(a is CharacterController && b.GetComponent<Rigidbody>() == null))
                    {
                        Rigidbody body = a.GetComponent<Rigidbody>();
                        // A rigidbody that hits something only has its velocity zeroed on first
                        // contact and stays where it overlapped; Unity's solver pushes bodies
                        // apart and can bounce or slide them.
                        if (body != null) body.velocity = Vector3.zero;
                        send(a, "OnCollisionEnter", new Collision { collider = b });
                        send(b, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
                else if (trigger) { send(a, "OnTriggerStay", b); send(b, "OnTriggerStay", a); }
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
                if ((a.isTrigger || b.isTrigger) && !a.destroyed && !b.destroyed) { send(a, "OnTriggerExit", b); send(b, "OnTriggerExit", a); }
            touching = now;
        }

        static bool moving(Collider c) => c is CharacterController || c.GetComponent<Rigidbody>() != null;

        static void send(Collider to, string message, object argument)
        {
            foreach (MonoBehaviour b in to.GetComponents<MonoBehaviour>())
                if (!b.destroyed && b.awoken && b.gameObject.activeInHierarchy) Runner.call(b, message, argument);
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        //the nearest ground top (a solid collider that no agent walks with) straight above or below the point, within maxDistance;
        //none: false and a position that is not finite, as Unity's invalid result
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float best = float.PositiveInfinity;
            // areaMask is ignored and any solid collider without an agent counts as ground,
            // whereas Unity samples only the baked NavMesh within the given areas.
            foreach (Collider c in Physics.solid_colliders().Where(c => c.GetComponent<NavMeshAgent>() == null))
            {
                var (min, max) = c.box();
                if (sourcePosition.x < min.x || sourcePosition.x > max.x || sourcePosition.z < min.z || sourcePosition.z > max.z) continue;
                if (Mathf.Abs(max.y - sourcePosition.y) <= maxDistance && Mathf.Abs(max.y - sourcePosition.y) < Mathf.Abs(best - sourcePosition.y)) best = max.y;
            }
            bool found = !float.IsInfinity(best);
            hit = new NavMeshHit { position = found ? new Vector3(sourcePosition.x, best, sourcePosition.z) : Vector3.one * float.PositiveInfinity };
            return found;
        }
    }

    //walks straight over the ground to its destination at its speed, keeping its height above it; a point that is not finite is refused
    public class NavMeshAgent : Behaviour, IFrameUpdated
    {
        public float speed = 3.5f;
        public Vector3 destination;
        bool has_path;
        public Vector3 velocity { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            if (!float.IsFinite(target.x) || !float.IsFinite(target.y) || !float.IsFinite(target.z)) return false;
            destination = target;
            has_path = true;
            return true;
        }

        void IFrameUpdated.frame_update()
        {
            velocity = Vector3.zero;
            if (!enabled || !has_path) return;
            Vector3 to_go = destination - transform.position;
            to_go.y = 0;
            if (to_go.magnitude <= 0.01f) { has_path = false; return; }
            // The agent moves at full speed from its first frame and goes straight through
            // whatever lies in its way; Unity's agent accelerates and follows a path around
            // obstacles on the NavMesh.
            Vector3 step = Vector3.ClampMagnitude(to_go, speed * Time.deltaTime);
            transform.position += step;
            velocity = step / Time.deltaTime;
        }
    }
}
