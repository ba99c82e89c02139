using OpenTK;

namespace _3dPlay
{
    struct RenderVertex
    {
        public Vector2 tex;
        public Vector3 pos;

        public RenderVertex(Vector2 tex, Vector3 pos)
        {
            this.tex = tex;
            this.pos = pos;
        }
    }
}
