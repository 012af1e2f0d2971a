// Stand-in for Unity's 2D physics and particle systems: bodies move by velocity and gravity each
// frame, circle colliders that start to touch send OnCollisionEnter2D to both objects (unless
// their layers are set to ignore each other), a body bounces off the box walls it runs into, and
// particle modules keep the values set on them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each Step moves simulated bodies, bounces circles with a body off the boxes they touch,
    /// gathers touching circle pairs, and sends enter messages only for pairs missing from the
    /// previous step's touching set; particle modules read and write fields of their system.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public bool simulated { get; set; } = true;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        /// <summary>
        /// Only the collider's own object is searched; Unity also attaches a collider to a
        /// Rigidbody2D on a parent object.
        /// </summary>
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public Vector2 offset { get; set; }
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
    }

    /// <summary>An unrotated box, as the play area's walls are; a body touching it bounces off.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }

        /// <summary>The point of the box nearest to p, in world space.</summary>
        internal Vector3 Closest(Vector3 p)
        {
            var c = transform.TransformPoint(offset);
            var half = Vector3.Scale(transform.lossyScale, (Vector3)size) * 0.5f;
            return new Vector3(Mathf.Clamp(p.x, c.x - Mathf.Abs(half.x), c.x + Mathf.Abs(half.x)), Mathf.Clamp(p.y, c.y - Mathf.Abs(half.y), c.y + Mathf.Abs(half.y)), p.z);
        }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public Transform transform => gameObject.transform;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }
        public static bool GetIgnoreLayerCollision(int a, int b) => ignored.Contains((a, b));

        internal static void Step(float dt)
        {
            var live = Engine.AllObjects.Where(g => g.activeInHierarchy).ToList();
            foreach (var rb in live.SelectMany(g => g.GetComponents<Rigidbody2D>()).Where(r => r.simulated))
            {
                rb.velocity += gravity * rb.gravityScale * dt;
                rb.transform.position = rb.transform.position + (Vector3)(rb.velocity * dt);
                rb.transform.Rotate(new Vector3(0, 0, rb.angularVelocity * dt));
            }
            var cols = live.SelectMany(g => g.GetComponents<CircleCollider2D>()).Where(c => c.enabled).ToList();
            var boxes = live.SelectMany(g => g.GetComponents<BoxCollider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in cols.Where(c => c.attachedRigidbody != null))
                foreach (var b in boxes.Where(b => !ignored.Contains((a.gameObject.layer, b.gameObject.layer))))
                {
                    var centre = a.transform.TransformPoint(a.offset);
                    var away = centre - b.Closest(centre);
                    if (away.magnitude > a.WorldRadius) continue;
                    now.Add((a, b));
                    // A body moving into a wall bounces back off it.
                    var normal = (Vector2)away.normalized;
                    var rb = a.attachedRigidbody;
                    var into = Vector3.Dot(rb.velocity, normal);
                    // The whole speed into the wall is reversed, with no friction, where Unity
                    // scales the rebound by the physics material's bounciness.
                    if (!a.isTrigger && !b.isTrigger && into < 0) rb.velocity -= normal * (2 * into);
                }
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    CircleCollider2D a = cols[i], b = cols[j];
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    var d = Vector3.Distance(a.transform.TransformPoint(a.offset), b.transform.TransformPoint(b.offset));
                    if (d <= a.WorldRadius + b.WorldRadius) now.Add((a, b));
                }
            // Pairs with a trigger collider get OnCollisionEnter2D here too, where Unity sends
            // OnTriggerEnter2D instead.
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList()) Collide(a, b);
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>Delivers OnCollisionEnter2D to both sides of a contact found in the step, each told about
        /// the other, even when the first side's handler has switched itself off.</summary>
        public static void Collide(Collider2D a, Collider2D b)
        {
            a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject, collider = b, otherCollider = a });
            b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject, collider = a, otherCollider = b });
        }
    }

    public class AnimationCurve
    {
        public readonly List<(float time, float value)> keys = new List<(float, float)>();
        /// <summary>
        /// Keys are appended in call order; Unity keeps them sorted by time and returns -1 when a
        /// key already sits at that time.
        /// </summary>
        public int AddKey(float time, float value) { keys.Add((time, value)); return keys.Count - 1; }
    }

    public class ParticleSystem : Component, IClonePart
    {
        /// <summary>
        /// A clone starts with an empty limit-Y curve, where Unity's Instantiate copies it.
        /// </summary>
        void IClonePart.AfterClone(GameObject go) { bursts = new List<Burst>(bursts); limitYCurve = new AnimationCurve(); }
        float _startSpeedMultiplier = 1, _startSize = 1, _simulationSpeed = 1, _limitMultiplier = 1, _radius = 1;
        MinMaxCurve _startLifetime = new MinMaxCurve { constantMin = 1, constantMax = 1 };
        List<Burst> bursts = new List<Burst> { new Burst(0, 30) };
        AnimationCurve limitYCurve = new AnimationCurve();
        public bool isPlaying { get; private set; }
        public int PlayCount { get; private set; }
        public Color startColor { get; set; } = Color.white;
        public float startSpeed { get => _startSpeedMultiplier; set => _startSpeedMultiplier = value; }
        public void Play() { isPlaying = true; PlayCount++; }
        public void Stop() => isPlaying = false;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime => new LimitVelocityOverLifetimeModule(this);

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public AnimationCurve curve;
        }

        public struct Burst
        {
            public float time;
            public short minCount, maxCount;
            public int cycleCount;
            public Burst(float time, short count) { this.time = time; minCount = maxCount = count; cycleCount = 1; }
        }

        /// <summary>Handles onto the live system: writes change the system itself.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float startSpeedMultiplier { get => ps._startSpeedMultiplier; set => ps._startSpeedMultiplier = value; }
            public float startSize { get => ps._startSize; set => ps._startSize = value; }
            public float simulationSpeed { get => ps._simulationSpeed; set => ps._simulationSpeed = value; }
            public MinMaxCurve startLifetime { get => ps._startLifetime; set => ps._startLifetime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public Burst GetBurst(int i) => ps.bursts[i];
            public void SetBurst(int i, Burst b) { while (ps.bursts.Count <= i) ps.bursts.Add(default); ps.bursts[i] = b; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float radius { get => ps._radius; set => ps._radius = value; }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal LimitVelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public float limitMultiplier { get => ps._limitMultiplier; set => ps._limitMultiplier = value; }
            public MinMaxCurve limitY => new MinMaxCurve { curve = ps.limitYCurve };
        }
    }
}
