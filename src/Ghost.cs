using OpenTK;

namespace _3dPlay
{
    /// <summary>
    /// Floating enemy that kills on touch. Unlike a Skull, it passes through walls when pushed.
    /// </summary>
    class Ghost : Entity
    {
        public Ghost(Game game, Vector3 position) : base(game, position)
        {
            this.texture = TextureStore.Instance["ghost.png"];
        }

        public override void Update()
        {
            Position += speed;
            speed *= 0.9f;
        }
    }
}
