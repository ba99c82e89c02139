using OpenTK;

namespace _3dPlay
{
    struct Ray
    {
        public Vector3 start;
        public Vector3 dir;

        public Ray(Vector3 start, Vector3 dir)
        {
            this.start = start;
            this.dir = dir;
        }
    }
}
