/*
 * Collision and geometry helpers over OpenTK vectors. Box movement is swept one axis at a time:
 * SweepMoveAABB asks SingleAxisSweepAABB for the fraction of the step at which the box meets each
 * target, moves by the earliest one and damps velocity on contact. The ray functions find where a
 * ray enters a box or crosses a triangle's front face.
 */
using OpenTK;
using System;
using System.Collections.Generic;

namespace _3dPlay
{
    static class Helper
    {
        /// <summary>
        /// Returns the fraction of this step, 0 to 1, at which obj moving along axis first touches
        /// target, or null; the other two axes must already overlap, touching counting as overlap.
        /// A zero speed yields 1, which callers treat as no hit.
        /// </summary>
        private static float? SingleAxisSweepAABB(int axis, AABB obj, float speed, AABB target)
        {
            if (speed == 0)
                return 1;
            if (axis != 0)
                if (obj.Begin.X > target.End.X || target.Begin.X > obj.End.X)
                    return null;
            if (axis != 1)
                if (obj.Begin.Y > target.End.Y || target.Begin.Y > obj.End.Y)
                    return null;
            if (axis != 2)
                if (obj.Begin.Z > target.End.Z || target.Begin.Z > obj.End.Z)
                    return null;

            var gap = 0f;

            // Gap from the leading face to target's near side: obj End 2, target Begin 3, speed 2
            // gives gap 1 and time 0.5. A box already overlapping on this axis gets a negative
            // time and is ignored.
            if (speed > 0)
            {
                gap = target.Begin.GetAxis(axis) - obj.End.GetAxis(axis);
            }
            else
            {
                gap = target.End.GetAxis(axis) - obj.Begin.GetAxis(axis);
            }
            var time = gap / speed;

            if (time < 0 || time > 1)
                return null;

            return time;
        }
        // returns wether it hitted something or not
        public static bool SweepMoveAABB(ref AABB obj, ref Vector3 vel, List<AABB> targets, int axis, bool fullstep = false)
        {
            bool collided = false;
            var minTime = 1f;

            foreach (var target in targets)
            {
                float speed;
                switch (axis)
                {
                    case 1:
                        speed = vel.Y;
                        break;
                    case 2:
                        speed = vel.Z;
                        break;
                    default:
                        speed = vel.X;
                        break;
                }
                var time = SingleAxisSweepAABB(axis, obj, speed, target);
                if (time.HasValue && time.Value < minTime)
                    minTime = time.Value;
            }

            // On a hit the travelled fraction drops to 40 percent of the contact time, and the
            // axis velocity is halved below: contact at 0.5 moves 0.2 of the velocity, and a speed
            // of 2 becomes 1.
            if (minTime < 1)
            {
                collided = true;
                if (!fullstep) // make blocks not clip into the world too often!
                    minTime *= 0.4f;
            }

            // Both corners move equally so the box keeps its size; SetAxis returns a new vector,
            // hence the assignment.
            obj.Begin = obj.Begin.SetAxis(axis, obj.Begin.GetAxis(axis) + vel.GetAxis(axis) * minTime);
            obj.End = obj.End.SetAxis(axis, obj.End.GetAxis(axis) + vel.GetAxis(axis) * minTime);

            if (minTime < 1)
                vel = vel.SetAxis(axis, vel.GetAxis(axis) * 0.5f);
            return collided;
        }
        // returns wether it hitted something or not
        public static bool SweepMoveAABB(ref AABB obj, ref Vector3 vel, List<AABB> targets, bool fullstep = false)
        {
            bool collided = false;
            // Axes are swept in X, Y, Z order, each starting from the box as already moved; true
            // if any axis hit.
            for (var i = 0; i < 3; i++)
            {
                collided |= SweepMoveAABB(ref obj, ref vel, targets, i, fullstep);
            }

            return collided;
        }
        /// <summary>
        /// Slab test: returns start if it is inside the box, else the point where the ray enters,
        /// or null. tnear starts at 0, so boxes behind start are missed.
        /// </summary>
        public static Vector3? RayAABBIntersect(Ray ray, AABB aabb)
        {
            if (aabb.Contains(ray.start))
                return ray.start;

            float tnear = 0;
            float tfar = float.MaxValue;

            for (int i = 0; i < 3; i++)
            {
                float p, dmin, dmax, d;
                switch (i)
                {
                    case 0:
                        p = ray.start.X;
                        dmin = aabb.Begin.X;
                        dmax = aabb.End.X;
                        d = ray.dir.X;
                        break;
                    case 1:
                        p = ray.start.Y;
                        dmin = aabb.Begin.Y;
                        dmax = aabb.End.Y;
                        d = ray.dir.Y;
                        break;
                    default:
                        p = ray.start.Z;
                        dmin = aabb.Begin.Z;
                        dmax = aabb.End.Z;
                        d = ray.dir.Z;
                        break;
                }
                // A ray parallel to a slab must start strictly between its planes; lying on a face
                // counts as a miss.
                if (d == 0) // parallel
                {
                    if (p > dmin && p < dmax)
                        continue; // aabb fits through the two parallel planes

                    return null; // no intersection
                }

                var dtmin = (dmin - p) / d;
                var dtmax = (dmax - p) / d;

                var t1 = Math.Min(dtmin, dtmax);
                var t2 = Math.Max(dtmin, dtmax);

                if (t1 > tnear)
                    tnear = t1;
                if (t2 < tfar)
                    tfar = t2;

                if (tfar < tnear)
                    return null;
            }

            // Start (0,0,0), dir (1,0,0), box X 2 to 4 and Y, Z -1 to 1 gives tnear 2 and returns
            // (2,0,0); t is in units of dir.
            return ray.start + ray.dir * tnear;
        }
        public static float GetAxis(this Vector3 vec, int axis)
        {
            switch (axis)
            {
                case 0:
                    return vec.X;
                case 1:
                    return vec.Y;
                case 2:
                    return vec.Z;
            }
            return 0;
        }
        /// <summary>
        /// Returns a changed copy; an index outside 0 to 2 leaves it unchanged, and GetAxis reads
        /// such an index as 0.
        /// </summary>
        public static Vector3 SetAxis(this Vector3 vec, int axis, float val)
        {
            switch (axis)
            {
                case 0:
                    vec.X = val;
                    break;
                case 1:
                    vec.Y = val;
                    break;
                case 2:
                    vec.Z = val;
                    break;
            }
            return vec;
        }
        /// <summary>
        /// Clamps a to min..max, testing min first, so if min exceeds max a low value still returns
        /// min.
        /// </summary>
        public static T MinMax<T>(T a, T min, T max) where T : IComparable
        {
            if (a.CompareTo(min) < 0)
                return min;
            if (a.CompareTo(max) > 0)
                return max;
            return a;
        }
        /// <summary>
        /// Returns where the ray crosses the triangle, or null; normal is the unnormalised (b - a)
        /// x (c - a) and is set even on null. Degenerate triangles, parallel rays and rays
        /// travelling along the normal miss.
        /// </summary>
        public static Vector3? RayTriangleIntersect(Ray ray, Triangle tri, out Vector3 normal)
        {
            Vector3 BA = tri.b - tri.a;
            Vector3 CA = tri.c - tri.a;
            normal = Vector3.Cross(BA, CA);
            if (normal == Vector3.Zero)
                return null;
            Vector3 APO = ray.start - tri.a;

            float parameterD = -Vector3.Dot(normal, APO);
            float parameterT = Vector3.Dot(normal, ray.dir);

            if (Math.Abs(parameterT) < 0.00000001f)
            {
                return null;
            }

            if (Vector3.Dot(normal, ray.dir) > 0)
                return null;


            // Distance along dir to the plane; negative means the plane lies behind start.
            float lambda = parameterD / parameterT;

            if (lambda < 0)
                return null;

            Vector3 P = ray.start + lambda * ray.dir;


            float d00 = Vector3.Dot(BA, BA);
            float d01 = Vector3.Dot(BA, CA);
            float d11 = Vector3.Dot(CA, CA);

            Vector3 AP = P - tri.a;

            float d20 = Vector3.Dot(AP, BA);
            float d21 = Vector3.Dot(AP, CA);

            // Solves P = a + beta(b - a) + gamma(c - a); d and both numerators are negated
            // together, so signs cancel. P is inside, edges included, when beta, gamma ≥ 0 and
            // beta + gamma ≤ 1.
            float d = d01 * d01 - d00 * d11;
            float beta = (d01 * d21 - d11 * d20) / d;
            if (beta < 0 || beta > 1)
                return null;
            float gamma = (d01 * d20 - d00 * d21) / d;
            if (gamma < 0 || beta + gamma > 1)
                return null;
            return P;
        }
    }
}
