using OpenTK;

namespace _3dPlay
{
    /// <summary>
    /// Axis-aligned box from Begin to End. A struct, so a copy keeps its corners while the
    /// original is swept.
    /// </summary>
    struct AABB
    {
        public Vector3 Begin;
        public Vector3 End;

        public AABB(Vector3 begin, Vector3 end)
        {
            Begin = begin;
            End = end;
        }

        /// <summary>
        /// Points on a face are outside, as in Helper's parallel-ray test.
        /// </summary>
        public bool Contains(Vector3 point)
        {
            return point.X > Begin.X && point.X < End.X
                && point.Y > Begin.Y && point.Y < End.Y
                && point.Z > Begin.Z && point.Z < End.Z;
        }
    }
}
