// A stand-in for the engine, which is not rebuilt: plain physics, not a physics engine. Each
// collider is taken as its axis-aligned box; rotation is kept but never simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public enum RigidbodyConstraints { FreezeRotation = 112, FreezeAll = 126 }

    public class PhysicMaterial : Object
    {
        public float staticFriction = 0.6f;
        public float dynamicFriction = 0.6f;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        internal float distance { get; set; }
    }

    public class Collision
    {
        public Vector3 impulse { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
        public Vector3 center;

        internal abstract Vector3 HalfSize(Vector3 scale);

        internal Bounds box
        {
            get
            {
                Vector3 s = transform.lossyScale;
                s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(center, s), HalfSize(s) * 2f);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 HalfSize(Vector3 scale) { return Vector3.Scale(size, scale) * 0.5f; }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 HalfSize(Vector3 scale) { return Vector3.one * radius * Math.Max(scale.x, Math.Max(scale.y, scale.z)); }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 HalfSize(Vector3 scale)
        {
            float r = radius * Math.Max(scale.x, scale.z);
            return new Vector3(r, Math.Max(height * 0.5f * scale.y, r), r);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public float sleepThreshold = 0.005f;
        internal Vector3 force;
        internal Vector3? nextPosition;
        internal Quaternion? nextRotation;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// Only the exact value FreezeAll holds the body still. Unity freezes each position axis by
        /// its own flag, and those flags are not defined here.
        /// </summary>
        internal bool moves { get { return !isKinematic && constraints != RigidbodyConstraints.FreezeAll; } }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) velocity += f / mass;
            else force += f;
        }

        public void AddTorque(Vector3 torque)
        {
            // The torque is scaled by mass and a fixed 0.02 here, not by the inertia tensor as in
            // Unity.
            if (!isKinematic) angularVelocity += torque * (0.02f / mass);
        }

        /// <summary>Taken at the next step.</summary>
        public void MovePosition(Vector3 p) { nextPosition = p; }
        public void MoveRotation(Quaternion r) { nextRotation = r; }
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static List<(Collider, Collider)> inTrigger = new List<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            ignored[a, b] = ignore;
            ignored[b, a] = ignore;
        }

        internal static void Clear()
        {
            touching.Clear();
            inTrigger.Clear();
        }

        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                {
                    if (c is Collider col && col.enabled) list.Add(col);
                }
            }
            return list;
        }

        /// <summary>The nearest collider on a layer in the mask that the swept sphere meets; colliders
        /// that it overlaps at the start are passed over.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            direction = direction.normalized;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.box;
                Vector3 min = b.min - Vector3.one * radius, max = b.max + Vector3.one * radius;
                float near = float.MinValue, far = float.MaxValue;
                for (int k = 0; k < 3; k++)
                {
                    if (Math.Abs(direction[k]) < 1e-8f)
                    {
                        if (origin[k] < min[k] || origin[k] > max[k]) { near = float.MaxValue; break; }
                        continue;
                    }
                    float t1 = (min[k] - origin[k]) / direction[k], t2 = (max[k] - origin[k]) / direction[k];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near >= 0 && near <= far && near <= maxDistance && near < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = c, distance = near };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            return SphereCast(ray.origin, radius, ray.direction, out RaycastHit hit, maxDistance, layerMask);
        }

        internal static void Step(float dt)
        {
            List<Collider> colliders = Colliders();
            HashSet<Rigidbody> bodies = new HashSet<Rigidbody>();
            Rigidbody[] bodyOf = new Rigidbody[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) bodyOf[i] = colliders[i].GetComponent<Rigidbody>();
            foreach (GameObject g in Engine.objects)
            {
                Rigidbody rb = g.activeInHierarchy ? g.GetComponent<Rigidbody>() : null;
                if (rb != null) bodies.Add(rb);
            }

            foreach (Rigidbody rb in bodies)
            {
                if (rb.nextPosition.HasValue) rb.position = rb.nextPosition.Value;
                if (rb.nextRotation.HasValue) rb.rotation = rb.nextRotation.Value;
                rb.nextPosition = null;
                rb.nextRotation = null;
                if (rb.moves)
                {
                    rb.velocity += ((rb.useGravity ? gravity : Vector3.zero) + rb.force / rb.mass) * dt;
                    rb.position += rb.velocity * dt;
                }
                rb.force = Vector3.zero;
            }

            Bounds[] boxes = new Bounds[colliders.Count];
            int[] order = new int[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                boxes[i] = colliders[i].box;
                order[i] = i;
            }
            Array.Sort(order, (a, b) => boxes[a].min.x.CompareTo(boxes[b].min.x));

            List<(Collider, Collider)> nowTouching = new List<(Collider, Collider)>();
            List<(Collider, Collider)> nowInTrigger = new List<(Collider, Collider)>();
            Dictionary<(Collider, Collider), Vector3> impulses = new Dictionary<(Collider, Collider), Vector3>();
            for (int oi = 0; oi < order.Length; oi++)
            {
                int first = order[oi];
                for (int oj = oi + 1; oj < order.Length && boxes[order[oj]].min.x <= boxes[first].max.x; oj++)
                {
                    // Each pair is named in scene order, so that it is the same pair from step to step.
                    int i = Math.Min(first, order[oj]), j = Math.Max(first, order[oj]);
                    Collider a = colliders[i], b = colliders[j];
                    if ((bodyOf[i] == null && bodyOf[j] == null) || bodyOf[i] == bodyOf[j]) continue;
                    if (ignored[a.gameObject.layer, b.gameObject.layer]) continue;
                    if (!Overlap(boxes[i], boxes[j], 1e-4f)) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        nowInTrigger.Add((a, b));
                        continue;
                    }
                    // A kinematic body touching a static collider or another kinematic body still
                    // gets OnCollisionEnter here, with zero impulse; Unity sends no collision
                    // message for those pairs.
                    nowTouching.Add((a, b));
                    impulses[(a, b)] = Resolve(a, bodyOf[i], b, bodyOf[j], ref boxes[i], ref boxes[j]);
                }
            }

            foreach ((Collider a, Collider b) in nowInTrigger)
            {
                string message = inTrigger.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                Engine.Send(a.gameObject, message, b);
                Engine.Send(b.gameObject, message, a);
            }
            HashSet<(Collider, Collider)> stillIn = new HashSet<(Collider, Collider)>(nowInTrigger);
            foreach ((Collider a, Collider b) in inTrigger)
            {
                if (stillIn.Contains((a, b)) || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                Engine.Send(a.gameObject, "OnTriggerExit", b);
                Engine.Send(b.gameObject, "OnTriggerExit", a);
            }
            // Only OnCollisionEnter is sent here; Unity also sends OnCollisionStay while a pair
            // keeps touching and OnCollisionExit when it parts.
            foreach ((Collider a, Collider b) in nowTouching)
            {
                if (touching.Contains((a, b))) continue;
                Vector3 impulse = impulses[(a, b)];
                Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { impulse = impulse });
                Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { impulse = -impulse });
            }
            inTrigger = nowInTrigger;
            touching = new HashSet<(Collider, Collider)>(nowTouching);
        }

        static bool Overlap(Bounds a, Bounds b, float tolerance)
        {
            for (int k = 0; k < 3; k++)
            {
                if (a.min[k] > b.max[k] + tolerance || b.min[k] > a.max[k] + tolerance) return false;
            }
            return true;
        }

        /// <summary>Pushes the moving bodies apart along the shortest way; they lose their speed into
        /// each other, and friction slows their sliding. Gives the change of a's momentum.</summary>
        static Vector3 Resolve(Collider a, Rigidbody ra, Collider b, Rigidbody rb, ref Bounds boxA, ref Bounds boxB)
        {
            bool movesA = ra != null && ra.moves, movesB = rb != null && rb.moves;
            if (!movesA && !movesB) return Vector3.zero;

            int axis = 0;
            float depth = float.MaxValue;
            for (int k = 0; k < 3; k++)
            {
                float d = Math.Min(boxA.max[k] - boxB.min[k], boxB.max[k] - boxA.min[k]);
                if (d < depth) { depth = d; axis = k; }
            }
            Vector3 n = Vector3.zero;
            n[axis] = boxA.center[axis] >= boxB.center[axis] ? 1f : -1f;

            float shareA = movesA ? (movesB ? 0.5f : 1f) : 0f;
            if (depth > 0)
            {
                Vector3 pushA = n * (depth * shareA), pushB = n * (-depth * (1f - shareA));
                if (movesA) { ra.position += pushA; boxA.center += pushA; }
                if (movesB) { rb.position += pushB; boxB.center += pushB; }
            }

            Vector3 va = movesA ? ra.velocity : Vector3.zero, vb = movesB ? rb.velocity : Vector3.zero;
            float approach = Vector3.Dot(va - vb, n);
            if (approach >= 0) return Vector3.zero;

            float ma = movesA ? ra.mass : 0f, mb = movesB ? rb.mass : 0f;
            float common = !movesA ? Vector3.Dot(va, n) : !movesB ? Vector3.Dot(vb, n) : (ma * Vector3.Dot(va, n) + mb * Vector3.Dot(vb, n)) / (ma + mb);
            Vector3 dva = n * (common - Vector3.Dot(va, n)), dvb = n * (common - Vector3.Dot(vb, n));

            float friction = ((a.material == null ? 0.6f : a.material.dynamicFriction) + (b.material == null ? 0.6f : b.material.dynamicFriction)) * 0.5f;
            Vector3 slide = (va - vb) - n * approach;
            float slowing = Math.Min(slide.magnitude, friction * Math.Abs(approach));
            Vector3 stop = slide.normalized * slowing;
            if (movesA) { dva -= stop * (movesB ? 0.5f : 1f); ra.velocity += dva; }
            if (movesB) { dvb += stop * (movesA ? 0.5f : 1f); rb.velocity += dvb; }
            return movesA ? dva * ma : -dvb * mb;
        }
    }
}
