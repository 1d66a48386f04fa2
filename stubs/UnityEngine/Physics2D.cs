// Stand-in for the Unity engine: plain 2D physics. Each fixed step, overlapping shapes send trigger
// enter/exit (at least one side with a Rigidbody2D) and collision enter between solid colliders, then
// bodies move by their velocity; a Dynamic body is pushed out of the solid colliders it overlaps by the
// shortest way (two Dynamic bodies half each), and a one-way platform (usedByEffector with a
// PlatformEffector2D) blocks only what meets it from above. Overlap and raycast queries filter by layer mask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        [SerializeField] private float m_gravityScale = 1f;
        [SerializeField] private RigidbodyType2D m_bodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private float m_mass = 1f;
        private Vector2 m_velocity;

        public Vector2 velocity { get => m_velocity; set => m_velocity = value; }
        public float gravityScale { get => m_gravityScale; set => m_gravityScale = value; }
        public RigidbodyType2D bodyType { get => m_bodyType; set => m_bodyType = value; }

        /// <summary>
        /// Velocity changes whatever the body type, so a Kinematic body speeds up here and goes on
        /// moving by that velocity; in Unity, forces have no effect on a Kinematic or Static body.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            m_velocity += mode == ForceMode2D.Impulse ? force / m_mass : force / m_mass * Time.fixedDeltaTime;
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private bool m_isTrigger;
        [SerializeField] private Vector2 m_offset;
        [SerializeField] private bool m_usedByEffector;

        public bool isTrigger { get => m_isTrigger; set => m_isTrigger = value; }
        public Vector2 offset { get => m_offset; set => m_offset = value; }
        public bool usedByEffector { get => m_usedByEffector; set => m_usedByEffector = value; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 Center => transform.TransformPoint(m_offset);
        internal abstract Vector2 HalfExtents { get; }
        internal virtual float Radius => -1f;
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_size = Vector2.one;
        public Vector2 size { get => m_size; set => m_size = value; }
        /// <summary>
        /// The box stays aligned to the world axes: lossyScale sizes it, but the transform's
        /// rotation is never used, whereas Unity turns a box collider with its transform.
        /// </summary>
        internal override Vector2 HalfExtents
        {
            get
            {
                var scale = transform.lossyScale;
                return new Vector2(Mathf.Abs(m_size.x * scale.x) / 2, Mathf.Abs(m_size.y * scale.y) / 2);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_radius = 0.5f;
        public float radius { get => m_radius; set => m_radius = value; }
        internal override float Radius
        {
            get
            {
                var scale = transform.lossyScale;
                return m_radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            }
        }
        internal override Vector2 HalfExtents => new Vector2(Radius, Radius);
    }

    /// <summary>
    /// Has no settings here: its presence alone makes a usedByEffector collider block only from
    /// above; Unity's effector has useOneWay and a surface arc that decide this.
    /// </summary>
    public class PlatformEffector2D : Behaviour { }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider?.attachedRigidbody;
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        private static readonly Dictionary<(Collider2D, Collider2D), bool> s_contacts = new Dictionary<(Collider2D, Collider2D), bool>();
        private static readonly HashSet<(Collider2D, Collider2D)> s_ignored = new HashSet<(Collider2D, Collider2D)>();
        private static readonly HashSet<(Collider2D, Collider2D)> s_passing = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Solid colliders this close still touch, so a pair pushed apart keeps its contact.</summary>
        private const float CONTACT_SKIN = 0.01f;

        private static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        private static IEnumerable<Collider2D> ActiveColliders() =>
            Loop.Objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.m_components.OfType<Collider2D>())
                .Where(c => !c.m_destroyed && c.enabled)
                .ToArray();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            var key = Key(collider1, collider2);
            if (!ignore)
            {
                s_ignored.Remove(key);
                return;
            }
            s_ignored.Add(key);
            if (s_contacts.TryGetValue(key, out var isTrigger))
            {
                s_contacts.Remove(key);
                SendPair(key, isTrigger, false);
            }
        }

        /// <summary>
        /// Sends enter for new contacts and exit for ended ones where the shapes stand now, as Box2D collides before
        /// it integrates; then moves the bodies and pushes them out of solid colliders.
        /// </summary>
        internal static void Simulate(float pDeltaTime)
        {
            var shapes = ActiveColliders().Select(c => new Shape(c)).ToArray();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (var i = 0; i < shapes.Length; i++)
            {
                for (var j = i + 1; j < shapes.Length; j++)
                {
                    var a = shapes[i];
                    var b = shapes[j];
                    // Only one side needs a body, so solid Kinematic bodies also get collision
                    // messages against Static colliders and other Kinematic bodies; Unity reports
                    // those contacts only when full kinematic contacts are turned on.
                    if (a.Body == null && b.Body == null)
                        continue;
                    if (a.Body != null && a.Body == b.Body)
                        continue;
                    var key = Key(a.Collider, b.Collider);
                    var isTrigger = a.Collider.isTrigger || b.Collider.isTrigger;
                    if (s_ignored.Contains(key) || s_passing.Contains(key) || !a.Overlaps(b, isTrigger ? 0 : CONTACT_SKIN))
                        continue;
                    now[key] = isTrigger;
                }
            }
            foreach (var ended in s_contacts.Keys.Where(k => !now.ContainsKey(k)).ToArray())
            {
                var isTrigger = s_contacts[ended];
                s_contacts.Remove(ended);
                SendPair(ended, isTrigger, false);
            }
            foreach (var started in now.Where(p => !s_contacts.ContainsKey(p.Key)).ToArray())
            {
                s_contacts[started.Key] = started.Value;
                SendPair(started.Key, started.Value, true);
            }

            foreach (var body in Loop.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components.OfType<Rigidbody2D>()).ToArray())
            {
                if (body.m_destroyed || body.bodyType == RigidbodyType2D.Static)
                    continue;
                if (body.bodyType == RigidbodyType2D.Dynamic)
                    body.velocity += gravity * body.gravityScale * pDeltaTime;
                body.transform.position += (Vector3)(body.velocity * pDeltaTime);
            }
            Resolve(ActiveColliders().Where(c => !c.isTrigger).ToArray());
        }

        /// <summary>
        /// Pushes each Dynamic body out of the solid colliders it overlaps, by the shortest way; two Dynamic bodies
        /// move half each, Static and Kinematic ones not at all. A pair that first meets a one-way platform other
        /// than from above passes through it until they part.
        /// </summary>
        private static void Resolve(Collider2D[] pSolids)
        {
            for (var i = 0; i < pSolids.Length; i++)
            {
                for (var j = i + 1; j < pSolids.Length; j++)
                {
                    var a = new Shape(pSolids[i]);
                    var b = new Shape(pSolids[j]);
                    var movesA = a.Body != null && a.Body.bodyType == RigidbodyType2D.Dynamic;
                    var movesB = b.Body != null && b.Body.bodyType == RigidbodyType2D.Dynamic;
                    var key = Key(a.Collider, b.Collider);
                    if (!movesA && !movesB || a.Body == b.Body || s_ignored.Contains(key))
                        continue;
                    var push = a.Separation(b);
                    if (push == Vector2.zero)
                    {
                        s_passing.Remove(key);
                        continue;
                    }
                    if (s_passing.Contains(key) || IsOneWay(b.Collider) && push.y <= 0 || IsOneWay(a.Collider) && push.y >= 0)
                    {
                        s_passing.Add(key);
                        continue;
                    }
                    // Two Dynamic bodies each move half the overlap whatever their masses, while
                    // Unity shares the correction by mass. Only positions change: velocity keeps
                    // its push into the other collider, so a body resting on the ground gains
                    // downward speed from gravity every step, where Unity removes the velocity
                    // along the contact normal.
                    if (movesA)
                        a.Body.transform.position += (Vector3)(movesB ? push / 2 : push);
                    if (movesB)
                        b.Body.transform.position -= (Vector3)(movesA ? push / 2 : push);
                }
            }
        }

        private static bool IsOneWay(Collider2D pCollider) => pCollider.usedByEffector && pCollider.GetComponent<PlatformEffector2D>() != null;

        /// <summary>A collider that is disabled, deactivated or destroyed ends its contacts at once, with exit messages.</summary>
        internal static void Remove(Collider2D pCollider)
        {
            s_passing.RemoveWhere(k => k.Item1 == (object)pCollider || k.Item2 == (object)pCollider);
            foreach (var key in s_contacts.Keys.Where(k => k.Item1 == (object)pCollider || k.Item2 == (object)pCollider).ToArray())
            {
                var isTrigger = s_contacts[key];
                s_contacts.Remove(key);
                SendPair(key, isTrigger, false);
            }
        }

        private static void SendPair((Collider2D, Collider2D) pKey, bool pIsTrigger, bool pEnter)
        {
            Send(pKey.Item1, pKey.Item2, pIsTrigger, pEnter);
            Send(pKey.Item2, pKey.Item1, pIsTrigger, pEnter);
        }

        private static void Send(Collider2D pSelf, Collider2D pOther, bool pIsTrigger, bool pEnter)
        {
            if (pSelf.gameObject == null || pSelf.gameObject.m_destroyed)
                return;
            // Only enter and exit messages are sent; Unity also sends OnTriggerStay2D and
            // OnCollisionStay2D for every step a contact lasts.
            var message = pIsTrigger ? (pEnter ? "OnTriggerEnter2D" : "OnTriggerExit2D") : (pEnter ? "OnCollisionEnter2D" : "OnCollisionExit2D");
            object argument = pIsTrigger ? pOther : new Collision2D { collider = pOther, otherCollider = pSelf };
            var receivers = new List<GameObject> { pSelf.gameObject };
            var body = pSelf.attachedRigidbody;
            if (body != null && body.gameObject != pSelf.gameObject)
                receivers.Add(body.gameObject);
            foreach (var receiver in receivers)
            {
                foreach (var component in receiver.m_components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!component.m_destroyed)
                        Loop.Send(component, message, argument);
                }
            }
        }

        /// <summary>A collider's world shape, computed once a step.</summary>
        private readonly struct Shape
        {
            public readonly Collider2D Collider;
            public readonly Rigidbody2D Body;
            private readonly Vector2 m_center;
            private readonly Vector2 m_half;
            private readonly float m_radius;

            public Shape(Collider2D pCollider)
            {
                Collider = pCollider;
                Body = pCollider.attachedRigidbody;
                m_center = pCollider.Center;
                m_half = pCollider.HalfExtents;
                m_radius = pCollider.Radius;
            }

            /// <summary>Whether the shapes overlap, or lie closer than pSkin.</summary>
            public bool Overlaps(Shape b, float pSkin)
            {
                if (m_radius >= 0 && b.m_radius >= 0)
                    return (m_center - b.m_center).sqrMagnitude < (m_radius + b.m_radius + pSkin) * (m_radius + b.m_radius + pSkin);
                if (m_radius >= 0)
                    return CircleInRect(m_center, m_radius + pSkin, b.m_center, b.m_half);
                if (b.m_radius >= 0)
                    return CircleInRect(b.m_center, b.m_radius + pSkin, m_center, m_half);
                var d = m_center - b.m_center;
                return Mathf.Abs(d.x) < m_half.x + b.m_half.x + pSkin && Mathf.Abs(d.y) < m_half.y + b.m_half.y + pSkin;
            }

            /// <summary>The shortest move that takes this shape out of b; zero when they do not overlap.</summary>
            public Vector2 Separation(Shape b)
            {
                if (m_radius >= 0 && b.m_radius >= 0)
                {
                    var d = m_center - b.m_center;
                    var depth = m_radius + b.m_radius - d.magnitude;
                    return depth <= 0 ? Vector2.zero : (d.sqrMagnitude > 0 ? d.normalized : new Vector2(0, 1)) * depth;
                }
                if (m_radius >= 0)
                    return CircleOutOfRect(m_center, m_radius, b.m_center, b.m_half);
                if (b.m_radius >= 0)
                    return -CircleOutOfRect(b.m_center, b.m_radius, m_center, m_half);
                return BoxOutOfBox(m_center, m_half, b.m_center, b.m_half);
            }
        }

        private static Vector2 BoxOutOfBox(Vector2 pCenter, Vector2 pHalf, Vector2 pOtherCenter, Vector2 pOtherHalf)
        {
            var d = pCenter - pOtherCenter;
            var depthX = pHalf.x + pOtherHalf.x - Mathf.Abs(d.x);
            var depthY = pHalf.y + pOtherHalf.y - Mathf.Abs(d.y);
            if (depthX <= 0 || depthY <= 0)
                return Vector2.zero;
            return depthX < depthY ? new Vector2(d.x < 0 ? -depthX : depthX, 0) : new Vector2(0, d.y < 0 ? -depthY : depthY);
        }

        /// <summary>A circle whose centre is outside the rectangle leaves it away from the nearest point; one inside, by the nearest side.</summary>
        private static Vector2 CircleOutOfRect(Vector2 pCenter, float pRadius, Vector2 pRectCenter, Vector2 pHalf)
        {
            var d = pCenter - ClosestInRect(pCenter, pRectCenter, pHalf);
            if (d.sqrMagnitude == 0)
                return BoxOutOfBox(pCenter, new Vector2(pRadius, pRadius), pRectCenter, pHalf);
            var depth = pRadius - d.magnitude;
            return depth <= 0 ? Vector2.zero : d.normalized * depth;
        }

        private static bool InMask(Collider2D pCollider, int pLayerMask) => (pLayerMask & (1 << pCollider.gameObject.layer)) != 0;

        private static int Fill(IEnumerable<Collider2D> pFound, Collider2D[] pResults)
        {
            var count = 0;
            foreach (var collider in pFound)
            {
                if (count == pResults.Length)
                    break;
                pResults[count++] = collider;
            }
            return count;
        }

        /// <summary>
        /// The default mask of -1 here and in the other queries takes every layer, Ignore Raycast
        /// included; Unity's default for these queries leaves the Ignore Raycast layer out.
        /// </summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = -1) =>
            Fill(ActiveColliders().Where(c => InMask(c, layerMask) && (c.Radius >= 0
                ? (c.Center - point).sqrMagnitude < (c.Radius + radius) * (c.Radius + radius)
                : CircleInRect(point, radius, c.Center, c.HalfExtents))), results);

        /// <summary>
        /// angle is ignored, so the query box is always aligned to the world axes; Unity turns the
        /// box by this angle before testing it.
        /// </summary>
        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = -1) =>
            Fill(ActiveColliders().Where(c => InMask(c, layerMask) && (c.Radius >= 0
                ? CircleInRect(c.Center, c.Radius, point, size / 2)
                : Mathf.Abs(c.Center.x - point.x) < c.HalfExtents.x + size.x / 2 && Mathf.Abs(c.Center.y - point.y) < c.HalfExtents.y + size.y / 2)), results);

        private static Vector2 ClosestInRect(Vector2 pPoint, Vector2 pRectCenter, Vector2 pHalf) =>
            new Vector2(Mathf.Clamp(pPoint.x, pRectCenter.x - pHalf.x, pRectCenter.x + pHalf.x), Mathf.Clamp(pPoint.y, pRectCenter.y - pHalf.y, pRectCenter.y + pHalf.y));

        private static bool CircleInRect(Vector2 pCenter, float pRadius, Vector2 pRectCenter, Vector2 pHalf) =>
            (ClosestInRect(pCenter, pRectCenter, pHalf) - pCenter).sqrMagnitude < pRadius * pRadius;

        /// <summary>Every collider the ray crosses, nearest first; one that holds the origin is hit at distance 0.</summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var collider in ActiveColliders())
            {
                if (!InMask(collider, layerMask))
                    continue;
                var t = collider.Radius >= 0 ? RayCircle(origin, dir, collider.Center, collider.Radius) : RayBox(origin, dir, collider.Center, collider.HalfExtents);
                if (t >= 0 && t <= distance)
                    hits.Add(new RaycastHit2D { collider = collider, distance = t, point = origin + dir * t });
            }
            var count = 0;
            foreach (var hit in hits.OrderBy(h => h.distance))
            {
                if (count == results.Length)
                    break;
                results[count++] = hit;
            }
            return count;
        }

        private static float RayCircle(Vector2 pOrigin, Vector2 pDir, Vector2 pCenter, float pRadius)
        {
            var m = pOrigin - pCenter;
            var c = m.sqrMagnitude - pRadius * pRadius;
            if (c <= 0)
                return 0;
            var b = Vector2.Dot(m, pDir);
            var discriminant = b * b - c;
            if (b > 0 || discriminant < 0)
                return -1;
            return -b - Mathf.Sqrt(discriminant);
        }

        private static float RayBox(Vector2 pOrigin, Vector2 pDir, Vector2 pCenter, Vector2 pHalf)
        {
            var tMin = 0f;
            var tMax = float.PositiveInfinity;
            for (var axis = 0; axis < 2; axis++)
            {
                var o = axis == 0 ? pOrigin.x : pOrigin.y;
                var d = axis == 0 ? pDir.x : pDir.y;
                var lo = (axis == 0 ? pCenter.x : pCenter.y) - (axis == 0 ? pHalf.x : pHalf.y);
                var hi = (axis == 0 ? pCenter.x : pCenter.y) + (axis == 0 ? pHalf.x : pHalf.y);
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                        return -1;
                    continue;
                }
                var t1 = (lo - o) / d;
                var t2 = (hi - o) / d;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax)
                    return -1;
            }
            return tMin;
        }
    }
}
