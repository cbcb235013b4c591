// Stand-in for Unity's physics: Rigidbody state and forces, colliders' world bounds, trigger and collision
// messages from overlapping bounds each fixed step, Raycast against bounds. No solver: nothing moves by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        internal bool sleeping;

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            sleeping = false;
            // Force and Acceleration change velocity at once here, scaled by one fixed step,
            // whereas Unity stores the force and applies it in its next physics step, so velocity
            // read straight after the call stays the same in Unity.
            switch (mode)
            {
                case ForceMode.Force:
                    velocity += force * (Engine.FixedStep / mass);
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Engine.FixedStep;
                    break;
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                default:
                    velocity += force;
                    break;
            }
        }

        /// <summary>
        /// The position is ignored here, so no torque arises, unlike Unity, where a force off the
        /// centre of mass also turns the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => AddForce(force, mode);
        public void Sleep() => sleeping = true;
        public void WakeUp() => sleeping = false;
    }

    public class Collider : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }

        public bool isTrigger { get; set; }

        internal virtual Vector3 LocalSize => Vector3.one;
        internal Vector3 center;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Contacts and raycasts in this stub test only this axis-aligned box around the turned
        /// corners, unlike Unity, which tests the collider's real shape.
        /// </summary>
        internal virtual Bounds WorldBounds()
        {
            Vector3 half = LocalSize * 0.5f;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                Vector3 p = transform.TransformPoint(corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return new Bounds(min, max);
        }
    }

    public sealed class BoxCollider : Collider
    {
        internal Vector3 size = Vector3.one;
        internal override Vector3 LocalSize => size;
    }

    public sealed class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        // a sphere reaches as far in every direction, however it is turned
        internal override Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 reach = Vector3.one * (radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z))));
            Vector3 middle = transform.TransformPoint(center);
            return new Bounds(middle - reach, middle + reach);
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        internal float radius = 0.5f;
        internal float height = 2f;
        /// <summary>
        /// A capsule is a box here, upright along y with flat ends, while Unity rounds its ends and
        /// can lay it along any axis.
        /// </summary>
        internal override Vector3 LocalSize => new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f);
    }

    public sealed class MeshCollider : Collider
    {
        /// <summary>
        /// A mesh collider uses the unit box of the base class whatever its mesh, unlike Unity,
        /// which uses the mesh or its convex hull.
        /// </summary>
        public bool convex { get; set; }
    }

    public class Collision
    {
        internal Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public enum ConfigurableJointMotion
    {
        Locked,
        Limited,
        Free
    }

    public class Joint : Component
    {
    }

    public sealed class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion angularXMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion { get; set; } = ConfigurableJointMotion.Free;
        public Quaternion targetRotation { get; set; } = Quaternion.Identity;
    }

    public static class Physics
    {
        static readonly string[] Messages = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" };
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() => touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Active()
        {
            List<Collider> found = new List<Collider>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is Collider col && Live(col))
                    {
                        found.Add(col);
                    }
                }
            }
            return found;
        }

        internal static void Step()
        {
            List<Collider> all = Active();
            Bounds[] bounds = all.Select(c => c.WorldBounds()).ToArray();
            Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
            bool[] listens = all.Select((c, i) => Engine.Handles(c.gameObject, Messages) || bodies[i] != null && Engine.Handles(bodies[i].gameObject, Messages)).ToArray();
            Transform[] roots = bodies.Select(b => b == null ? null : b.transform.Root).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                if (!listens[i])
                {
                    continue;
                }
                for (int j = 0; j < all.Count; j++)
                {
                    Rigidbody a = bodies[i];
                    Rigidbody b = bodies[j];
                    // Pairs whose rigidbodies share one hierarchy root are skipped here, whereas
                    // Unity still reports contacts between separate rigidbodies in one hierarchy.
                    if (i == j || listens[j] && j < i || a is null && b is null || ReferenceEquals(a, b) || roots[i] != null && ReferenceEquals(roots[i], roots[j]))
                    {
                        continue;
                    }
                    bool trigger = all[i].isTrigger || all[j].isTrigger;
                    if (!trigger && (a is null || a.isKinematic) && (b is null || b.isKinematic))
                    {
                        continue;
                    }
                    if (bounds[i].Intersects(bounds[j]))
                    {
                        now.Add(i < j ? (all[i], all[j]) : (all[j], all[i]));
                    }
                }
            }
            foreach ((Collider, Collider) pair in now.ToArray())
            {
                // as in Unity, a collider turned off, deactivated or destroyed by an earlier message of this step gets no more
                if (Live(pair.Item1) && Live(pair.Item2))
                {
                    Notify(pair, touching.Contains(pair) ? "Stay" : "Enter");
                }
                else if (!touching.Contains(pair))
                {
                    now.Remove(pair);
                }
            }
            foreach ((Collider, Collider) pair in touching)
            {
                if (!now.Contains(pair) && Object.Alive(pair.Item1) && Object.Alive(pair.Item2) && pair.Item1.gameObject.activeInHierarchy && pair.Item2.gameObject.activeInHierarchy)
                {
                    Notify(pair, "Exit");
                }
            }
            touching = now;
        }

        static bool Live(Collider c) => Object.Alive(c) && c.enabled && c.gameObject.activeInHierarchy;

        static void Notify((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            Tell(pair.a, pair.b, trigger, phase);
            Tell(pair.b, pair.a, trigger, phase);
        }

        static void Tell(Collider self, Collider other, bool trigger, string phase)
        {
            if (!Object.Alive(self) || !Object.Alive(other))
            {
                return;
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            object arg = trigger ? other : new Collision { collider = other };
            Engine.SendToObject(self.gameObject, message, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
            {
                Engine.SendToObject(rb.gameObject, message, arg);
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.MaxValue;
            foreach (Collider c in Active())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = c.WorldBounds();
                if (b.Contains(ray.origin) || !Hit(ray, b, out float distance) || distance > maxDistance || distance >= best)
                {
                    continue;
                }
                best = distance;
                hitInfo = new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance };
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(new Ray(origin, direction), out hitInfo, float.MaxValue, ~(1 << 2));

        static bool Hit(Ray ray, Bounds b, out float distance)
        {
            float near = 0f;
            float far = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z };
            float[] hi = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }
}
