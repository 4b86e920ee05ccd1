// Stand-in for Unity's physics: Rigidbody velocity moves its object every fixed step, a Collider is a box around its
// object, Raycast finds the nearest one, and triggers are told when an overlap starts and stops.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool Bounds(out Vector3 min, out Vector3 max)
        {
            // The box stays lined up with the world axes and ignores the object's rotation, while
            // Unity's BoxCollider turns with its transform.
            Vector3 half = Vector3.Scale(size, transform.lossyScale) / 2, c = transform.position + center;
            min = c - half;
            max = c + half;
            return enabled;
        }
    }

    public class BoxCollider : Collider { }

    public static class Physics
    {
        static readonly HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        internal static void Reset() { touching.Clear(); }

        internal static void Step(float dt)
        {
            // Only velocity moves a body here, with no gravity, drag or collision response; a
            // Unity Rigidbody falls by default.
            foreach (Rigidbody body in Scene.All<Rigidbody>().ToList()) body.transform.position += body.velocity * dt;

            List<Collider> colliders = Scene.All<Collider>().Where(c => c.enabled).ToList();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && Overlap(colliders[i], colliders[j]))
                        now.Add(Tuple.Create(colliders[i], colliders[j]));
            foreach (Tuple<Collider, Collider> pair in now.Where(p => !touching.Contains(p)).ToList()) Tell(pair, "OnTriggerEnter");
            foreach (Tuple<Collider, Collider> pair in touching.Where(p => !now.Contains(p)).ToList()) Tell(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 amin, amax, bmin, bmax;
            a.Bounds(out amin, out amax);
            b.Bounds(out bmin, out bmax);
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        static void Tell(Tuple<Collider, Collider> pair, string message)
        {
            if (pair.Item1) pair.Item1.SendMessage(message, pair.Item2);
            if (pair.Item2) pair.Item2.SendMessage(message, pair.Item1);
        }

        /// <summary>The nearest enabled collider that the ray meets within maxDistance; one the ray starts in is
        /// not met.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in Scene.All<Collider>())
            {
                Vector3 min, max;
                if (!c.Bounds(out min, out max)) continue;
                float near = 0, far = float.MaxValue;
                bool missed = false;
                for (int axis = 0; axis < 3 && !missed; axis++)
                {
                    float o = Get(ray.origin, axis), d = Get(ray.direction, axis), lo = Get(min, axis), hi = Get(max, axis);
                    if (Math.Abs(d) < 1e-8f) { missed = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    missed = near > far;
                }
                bool inside = ray.origin.x >= min.x && ray.origin.x <= max.x && ray.origin.y >= min.y && ray.origin.y <= max.y && ray.origin.z >= min.z && ray.origin.z <= max.z;
                if (missed || inside || near > best) continue;
                best = near;
                hitInfo = new RaycastHit { collider = c, distance = near, point = ray.GetPoint(near) };
            }
            return hitInfo.collider != null;
        }

        static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
    }
}
