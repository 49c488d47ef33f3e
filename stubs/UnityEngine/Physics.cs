// Stand-in for Unity's physics, written from the game's callers: sphere colliders, rigidbodies moved by
// velocity and gravity, and the trigger/collision messages; nothing pushes anything.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Each Step moves the object of every active, undestroyed rigidbody by its velocity, with
    /// gravity and drag applied first. It then tests each pair of enabled colliders on active
    /// objects where at least one has a rigidbody, the two don't share one, and the pair isn't
    /// ignored, comparing centre distance with the sum of radii. Only pairs that start or stop
    /// touching send Enter or Exit: trigger messages when either collider is a trigger, collision
    /// messages otherwise.
    /// </summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
        public bool enabled { get; set; } = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.m_Parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }

        public void Sleep()
        {
            velocity = Vector3.zero;
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Transform transform
        {
            get { return collider.transform; }
        }
    }

    public static class Physics
    {
        struct Pair : IEquatable<Pair>
        {
            public readonly Collider a, b;

            public Pair(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        static readonly HashSet<Pair> s_Ignored = new HashSet<Pair>(), s_Touching = new HashSet<Pair>();

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null)
            {
                return;
            }
            if (ignore)
            {
                s_Ignored.Add(new Pair(collider1, collider2));
            }
            else
            {
                s_Ignored.Remove(new Pair(collider1, collider2));
            }
        }

        /// <summary>
        /// The default mask of -1 takes every layer, Ignore Raycast included, unlike Unity, whose
        /// default mask leaves that layer out.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0
                && Vector3.Distance(position, c.transform.position) <= radius + c.radius).ToArray();
        }

        // Only objects with a collider are checked for being active: most objects have none.
        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var go in Runtime.s_Live)
            {
                foreach (var c in go.m_Components)
                {
                    if (c is Collider collider && collider.enabled && !go.m_Destroyed && go.activeInHierarchy)
                    {
                        list.Add(collider);
                    }
                }
            }
            return list;
        }

        static bool Present(Collider c)
        {
            return !c.m_Destroyed && c.enabled && c.gameObject.m_Live && c.gameObject.activeInHierarchy;
        }

        internal static void Reset()
        {
            s_Ignored.Clear();
            s_Touching.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }

        internal static void Step(float dt)
        {
            foreach (var go in Runtime.s_Live.ToArray())
            {
                var rb = go.GetComponent<Rigidbody>();
                if (rb != null && !go.m_Destroyed && go.activeInHierarchy)
                {
                    var v = rb.useGravity ? rb.velocity + gravity * dt : rb.velocity;
                    rb.velocity = v * Math.Max(0f, 1f - rb.drag * dt);
                    go.transform.position += rb.velocity * dt;
                }
            }
            s_Ignored.RemoveWhere(p => p.a.m_Destroyed || p.b.m_Destroyed);
            s_Touching.RemoveWhere(p => !Present(p.a) || !Present(p.b));
            var colliders = Colliders();
            var positions = colliders.Select(c => c.transform.position).ToArray();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            var events = new List<KeyValuePair<Pair, bool>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var pair = new Pair(colliders[i], colliders[j]);
                    if ((bodies[i] == null && bodies[j] == null) || ReferenceEquals(bodies[i], bodies[j]) || s_Ignored.Contains(pair))
                    {
                        continue;
                    }
                    float reach = colliders[i].radius + colliders[j].radius;
                    bool touching = (positions[i] - positions[j]).sqrMagnitude <= reach * reach;
                    // Only a change of state raises a message, so unlike Unity, no OnTriggerStay
                    // or OnCollisionStay is sent while a pair keeps touching.
                    if (touching ? s_Touching.Add(pair) : s_Touching.Remove(pair))
                    {
                        events.Add(new KeyValuePair<Pair, bool>(pair, touching));
                    }
                }
            }
            foreach (var e in events)
            {
                var p = e.Key;
                var kind = e.Value ? "Enter" : "Exit";
                if (p.a.isTrigger || p.b.isTrigger)
                {
                    Notify(p.a, "OnTrigger" + kind, p.b);
                    Notify(p.b, "OnTrigger" + kind, p.a);
                }
                else
                {
                    Notify(p.a, "OnCollision" + kind, new Collision { collider = p.b });
                    Notify(p.b, "OnCollision" + kind, new Collision { collider = p.a });
                }
            }
        }

        // The message goes to the collider's object and, when it differs, to its rigidbody's object.
        static void Notify(Collider self, string message, object other)
        {
            var body = self.attachedRigidbody;
            foreach (var go in new[] { self.gameObject, body == null ? null : body.gameObject }.Distinct())
            {
                if (go != null)
                {
                    foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                    {
                        Runtime.Send(mb, message, true, other);
                    }
                }
            }
        }
    }
}
