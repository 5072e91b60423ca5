// Stand-in for the Unity engine's 2D physics (Physics2D, Rigidbody2D, Collider2D and its shapes, Collision2D,
// RaycastHit2D, LayerMask, Bounds): not Unity, only what the project's scripts call. Colliders are axis-aligned
// bounds at their transforms; bodies move by their velocity each fixed step and stop at static colliders;
// overlaps send OnCollision*2D / OnTrigger*2D by name; queries test those bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public struct LayerMask
    {
        // Unity's builtin layers, then the layers the project's scripts ask for (from 8 on).
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Ground", "Player", "Radiation", "Obsticles", "Flag", "Ladder", "BoostRight", "BoostLeft"
        };

        public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }
    }

    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    /// <summary>
    /// Unity's RaycastHit2D also has normal, distance and fraction and converts to bool, while this
    /// stub has only collider and point, so callers see a miss as a null collider.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    /// <summary>
    /// Unity's Collision2D also gives collider, rigidbody, contacts and relativeVelocity, while
    /// this stub keeps only the other collider and answers gameObject from it.
    /// </summary>
    public class Collision2D
    {
        readonly Collider2D other;

        internal Collision2D(Collider2D other) { this.other = other; }

        /// <summary>The other body's GameObject, or the other collider's when it has no body (as in Unity).</summary>
        public GameObject gameObject
        {
            get
            {
                var rb = other.Body();
                return rb != null ? rb.gameObject : other.gameObject;
            }
        }
    }

    public class Rigidbody2D : Component
    {
        internal Vector2 force;

        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float drag;
        public float gravityScale = 1f;
        public bool isKinematic;

        static Rigidbody2D() { Physics2D.Hook(); }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
        }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else this.force += force;
        }
    }

    /// <summary>Host side: isTrigger, offset and the shapes' sizes set the bounds; the body is the nearest
    /// Rigidbody2D on the object or its parents.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        static Collider2D() { Physics2D.Hook(); }

        public Bounds bounds
        {
            get
            {
                var b = Physics2D.Box(this);
                return new Bounds(new Vector3((b.x0 + b.x1) / 2, (b.y0 + b.y1) / 2, transform.position.z), new Vector3(b.x1 - b.x0, b.y1 - b.y0, 0));
            }
        }

        internal Rigidbody2D Body() { return GetComponentInParent<Rigidbody2D>(); }

        /// <summary>The shape's box in local space.</summary>
        internal virtual void Local(out Vector2 min, out Vector2 max) { min = max = offset; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void Local(out Vector2 min, out Vector2 max)
        {
            min = offset - size / 2f;
            max = offset + size / 2f;
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);

        /// <summary>
        /// Only the size rectangle is used, so the capsule acts as a full box here, while Unity's
        /// capsule has rounded ends.
        /// </summary>
        internal override void Local(out Vector2 min, out Vector2 max)
        {
            min = offset - size / 2f;
            max = offset + size / 2f;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        /// <summary>
        /// The rectangle spanning all points stands in for the polygon, so a triangle or concave
        /// outline fills its whole bounding box here, unlike Unity, which tests the actual outline.
        /// </summary>
        internal override void Local(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            foreach (var p in points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
            if (points.Length == 0) min = max = Vector2.zero;
            min += offset;
            max += offset;
        }
    }

    /// <summary>
    /// Box gives a circle a square box with sides twice its scaled radius, so contacts and queries
    /// treat it as that square, while Unity tests the round shape.
    /// </summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    }

    public static class Physics2D
    {
        const float Slop = 0.01f;

        internal struct Aabb
        {
            public float x0, y0, x1, y1;
        }

        class Contact
        {
            public Collider2D a, b;
            public bool trigger;
        }

        static bool hooked;
        static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Host.physicsStep += Step;
            Host.resetHooks += () =>
            {
                contacts.Clear();
                gravity = new Vector2(0f, -9.81f);
                Physics.gravity = new Vector3(0f, -9.81f, 0f);
            };
        }

        // ---- bounds ----------------------------------------------------------------------------

        /// <summary>The collider's local box turned, scaled and moved by its transform; a circle keeps its
        /// radius, scaled by the larger scale.</summary>
        internal static Aabb Box(Collider2D c)
        {
            var t = c.transform;
            Vector3 pos = t.position, scale = t.lossyScale;
            var rot = t.rotation;
            bool turned = rot.x != 0 || rot.y != 0 || rot.z != 0;
            Vector2 min, max;
            if (c is CircleCollider2D circle)
            {
                var center = new Vector3(circle.offset.x * scale.x, circle.offset.y * scale.y, 0);
                if (turned) center = rot * center;
                float r = circle.radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
                return new Aabb { x0 = pos.x + center.x - r, y0 = pos.y + center.y - r, x1 = pos.x + center.x + r, y1 = pos.y + center.y + r };
            }
            c.Local(out min, out max);
            var box = new Aabb { x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue };
            for (int i = 0; i < 4; i++)
            {
                var p = new Vector3(((i & 1) == 0 ? min.x : max.x) * scale.x, ((i & 2) == 0 ? min.y : max.y) * scale.y, 0);
                if (turned) p = rot * p;
                box.x0 = Math.Min(box.x0, pos.x + p.x);
                box.y0 = Math.Min(box.y0, pos.y + p.y);
                box.x1 = Math.Max(box.x1, pos.x + p.x);
                box.y1 = Math.Max(box.y1, pos.y + p.y);
            }
            return box;
        }

        /// <summary>How far two boxes overlap on each axis (negative when apart).</summary>
        static Vector2 Overlap(Aabb a, Aabb b)
        {
            return new Vector2(Math.Min(a.x1 - b.x0, b.x1 - a.x0), Math.Min(a.y1 - b.y0, b.y1 - a.y0));
        }

        /// <summary>Enabled colliders of active objects in the layer mask, with their bounds now.</summary>
        static List<(Collider2D c, Aabb box)> Colliders(int layerMask)
        {
            var found = new List<(Collider2D, Aabb)>();
            foreach (var go in Host.Objects())
            {
                if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
                foreach (var comp in go.components)
                    if (comp is Collider2D c && c.enabled && !c.destroyed) found.Add((c, Box(c)));
            }
            return found;
        }

        // ---- simulation (one fixed step) -------------------------------------------------------

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var bodies = new List<Rigidbody2D>();
            foreach (var go in Host.Objects())
                if (go.activeInHierarchy)
                    foreach (var comp in go.components)
                        if (comp is Rigidbody2D rb && !rb.destroyed) bodies.Add(rb);

            foreach (var rb in bodies)
                if (rb.isKinematic) Advance(rb, dt);

            var obstacles = new List<(Collider2D c, Aabb box, Rigidbody2D body)>();
            foreach (var (c, box) in Colliders(-1))
            {
                var rb = c.Body();
                // Only static colliders and kinematic bodies go into the obstacle list, so two
                // dynamic bodies are never pushed apart here, though they still get contact
                // messages, while Unity separates them.
                if (!c.isTrigger && (rb == null || rb.isKinematic)) obstacles.Add((c, box, rb));
            }
            foreach (var rb in bodies)
            {
                if (rb.isKinematic || rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
                rb.velocity += (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
                rb.force = Vector2.zero;
                if (rb.drag > 0) rb.velocity *= 1f / (1f + dt * rb.drag);
                var own = new List<Collider2D>();
                foreach (var c in rb.GetComponentsInChildren<Collider2D>())
                    if (c.enabled && !c.isTrigger && c.Body() == rb) own.Add(c);
                Move(rb, own, obstacles, 0, rb.velocity.x * dt);
                Move(rb, own, obstacles, 1, rb.velocity.y * dt);
                if (rb.angularVelocity != 0) rb.rotation += rb.angularVelocity * dt;
            }
            SendContacts();
        }

        static void Advance(Rigidbody2D rb, float dt)
        {
            rb.position += rb.velocity * dt;
            if (rb.angularVelocity != 0) rb.rotation += rb.angularVelocity * dt;
        }

        /// <summary>Moves a dynamic body along one axis, then pushes its solid colliders out of static ones:
        /// back along the move when the move caused the overlap, else (y pass) along the smaller overlap.</summary>
        static void Move(Rigidbody2D rb, List<Collider2D> own, List<(Collider2D c, Aabb box, Rigidbody2D body)> obstacles, int axis, float delta)
        {
            var t = rb.transform;
            if (delta != 0) t.position += axis == 0 ? new Vector3(delta, 0, 0) : new Vector3(0, delta, 0);
            foreach (var c in own)
            {
                var a = Box(c);
                foreach (var o in obstacles)
                {
                    var b = o.box;
                    if (b.x0 >= a.x1 - Slop || a.x0 >= b.x1 - Slop || b.y0 >= a.y1 - Slop || a.y0 >= b.y1 - Slop || ReferenceEquals(o.body, rb)) continue;
                    var pen = Overlap(a, b);
                    Vector2 push;
                    float along = axis == 0 ? pen.x : pen.y;
                    if (delta != 0 && along <= Math.Abs(delta) + Slop)
                        push = (axis == 0 ? Vector2.right : Vector2.up) * (-Math.Sign(delta) * along);
                    else if (axis == 1)
                    {
                        bool byX = pen.x < pen.y;
                        float side = byX ? Math.Sign((a.x0 + a.x1) - (b.x0 + b.x1)) : Math.Sign((a.y0 + a.y1) - (b.y0 + b.y1));
                        if (side == 0) side = 1;
                        push = byX ? new Vector2(side * pen.x, 0) : new Vector2(0, side * pen.y);
                    }
                    else continue;
                    t.position += (Vector3)push;
                    var v = rb.velocity;
                    if (push.x != 0 && Math.Sign(v.x) == -Math.Sign(push.x)) v.x = 0;
                    if (push.y != 0 && Math.Sign(v.y) == -Math.Sign(push.y)) v.y = 0;
                    rb.velocity = v;
                    a = Box(c);
                }
            }
        }

        /// <summary>Finds the touching pairs (at least one with a body, not the same body) and sends
        /// Enter/Stay/Exit to both sides.</summary>
        static void SendContacts()
        {
            var all = Colliders(-1);
            var bodies = new Rigidbody2D[all.Count];
            for (int i = 0; i < all.Count; i++) bodies[i] = all[i].c.Body();
            var order = new int[all.Count];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (p, q) => all[p].box.x0.CompareTo(all[q].box.x0));
            var now = new Dictionary<long, Contact>();
            for (int i = 0; i < order.Length; i++)
            {
                int p = order[i];
                for (int j = i + 1; j < order.Length; j++)
                {
                    int q = order[j];
                    if (all[q].box.x0 > all[p].box.x1 + Slop) break;
                    if ((bodies[p] == null && bodies[q] == null) || (bodies[p] != null && bodies[p] == bodies[q])) continue;
                    var pen = Overlap(all[p].box, all[q].box);
                    if (pen.x < -Slop || pen.y < -Slop) continue;
                    Collider2D a = all[p].c, b = all[q].c;
                    if (a.GetInstanceID() > b.GetInstanceID()) { var s = a; a = b; b = s; }
                    now[((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID()] = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var pair in now)
            {
                var stage = before.TryGetValue(pair.Key, out var old) && old.trigger == pair.Value.trigger ? "Stay" : "Enter";
                if (old != null && old.trigger != pair.Value.trigger) Notify(old, "Exit");
                Notify(pair.Value, stage);
            }
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key)) Notify(pair.Value, "Exit");
        }

        static void Notify(Contact contact, string stage)
        {
            var method = (contact.trigger ? "OnTrigger" : "OnCollision") + stage + "2D";
            Deliver(contact.a, contact.b, method, contact.trigger);
            Deliver(contact.b, contact.a, method, contact.trigger);
        }

        /// <summary>Sends to every behaviour (disabled ones too) of the collider's object and of its body's.</summary>
        static void Deliver(Collider2D self, Collider2D other, string method, bool trigger)
        {
            if (self.destroyed) return;
            object arg = trigger ? (object)other : new Collision2D(other);
            var rb = self.Body();
            var first = self.gameObject;
            foreach (var go in new[] { first, rb != null && rb.gameObject != first ? rb.gameObject : null })
            {
                if (go == null) continue;
                foreach (var comp in go.components.ToArray())
                    if (comp is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Host.Send(mb, method, arg);
            }
        }

        // ---- queries ---------------------------------------------------------------------------

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, Vector2.zero, direction, distance, layerMask);
        }

        /// <summary>The box turned by angle is cast by its axis-aligned extent.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            float r = angle * Mathf.Deg2Rad, cos = Math.Abs(Mathf.Cos(r)), sin = Math.Abs(Mathf.Sin(r));
            var half = new Vector2(size.x * cos + size.y * sin, size.x * sin + size.y * cos) / 2f;
            return Cast(origin, half, direction, distance, layerMask);
        }

        /// <summary>The nearest collider whose bounds, grown by half, the ray from origin meets within distance.</summary>
        static RaycastHit2D Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            foreach (var (c, b) in Colliders(layerMask))
            {
                float t0 = 0, t1 = distance;
                if (!Slab(origin.x, dir.x, b.x0 - half.x, b.x1 + half.x, ref t0, ref t1)
                    || !Slab(origin.y, dir.y, b.y0 - half.y, b.y1 + half.y, ref t0, ref t1) || t0 >= best) continue;
                best = t0;
                var p = origin + dir * t0;
                hit = new RaycastHit2D { collider = c, point = new Vector2(Mathf.Clamp(p.x, b.x0, b.x1), Mathf.Clamp(p.y, b.y0, b.y1)) };
            }
            return hit;
        }

        static bool Slab(float origin, float dir, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(dir) < 1e-9f) return origin >= min && origin <= max;
            float a = (min - origin) / dir, b = (max - origin) / dir;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }

        /// <summary>
        /// The first collider in scene order that meets the area is returned, while Unity returns
        /// the one with the lowest z when several fall in the area.
        /// </summary>
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            var area = new Aabb { x0 = Math.Min(pointA.x, pointB.x), y0 = Math.Min(pointA.y, pointB.y), x1 = Math.Max(pointA.x, pointB.x), y1 = Math.Max(pointA.y, pointB.y) };
            foreach (var (c, b) in Colliders(layerMask))
            {
                var pen = Overlap(area, b);
                if (pen.x >= 0 && pen.y >= 0) return c;
            }
            return null;
        }

        /// <summary>
        /// Each collider is tested by its bounding box, so the corners of a circle or polygon's box
        /// count as hits here, while Unity tests the real shape.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (var (c, b) in Colliders(layerMask))
            {
                var near = new Vector2(Mathf.Clamp(point.x, b.x0, b.x1), Mathf.Clamp(point.y, b.y0, b.y1));
                if ((near - point).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
