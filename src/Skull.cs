using OpenTK;

namespace _3dPlay
{
    /// <summary>
    /// Floating enemy that kills on touch. It drifts only when pushed, and the tiles stop it.
    /// </summary>
    class Skull : Entity
    {
        public Skull(Game game, Vector3 position) : base(game, position)
        {
            this.texture = TextureStore.Instance.Enemy(1);
        }

        public override void Update()
        {
            float size = 0.3f;
            AABB box = new AABB(Position + new Vector3(-size, -size, -size), Position + new Vector3(size, size, size));
            AABB boxOld = box;
            Helper.SweepMoveAABB(ref box, ref speed, game.TileMap.AABBList);
            Position += box.Begin - boxOld.Begin;
            // The push eases off, so it comes to an end.
            speed *= 0.9f;
        }
    }
}
