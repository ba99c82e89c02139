using OpenTK;

namespace _3dPlay
{
    struct Triangle
    {
        public Vector3 a;
        public Vector3 b;
        public Vector3 c;
    }
}
