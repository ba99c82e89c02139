/*
 * A projectile that flies at its speed until it hits tile geometry or comes within one unit of a
 * Skull or Ghost. It then becomes an explosion that pushes nearby entities away and removes itself
 * when the animation ends. A rocket that never hits anything dies after 100 updates.
 */
using OpenTK;

namespace _3dPlay
{
    class Rocket : Entity
    {
        float animTimer = 0f;
        int lifeTime = 100;

        float explode = 0f;

        public Rocket(Game game, Vector3 position, Vector3 speed) : base(game, position)
        {
            this.speed = speed;
            this.texture = TextureStore.Instance["rocket.png"];
        }

        public override void Update()
        {
            lifeTime--;
            if (lifeTime <= 0)
                Alive = false;
            // During flight animTimer cycles from 0 to 1 in 0.1 steps, so frame.X alternates
            // between 0 and 1.
            animTimer += 0.1f;

            if (animTimer > 1)
                animTimer -= 1;
            frame.X = (int)(animTimer * 2);

            if (explode > 0)
            {
                // The explosion lasts 14 updates: explode grows by 0.075 each time, frame.X =
                // (int)(explode*4) steps from 0 to 4, and the rocket dies once explode passes 1.
                explode += 0.075f;
                frame.X = (int)(explode * 4);
                if (explode > 1)
                    Alive = false;
                return;
            }

            AABB box = new AABB(Position + new Vector3(-0.01f, -0.01f, -0.01f), Position + new Vector3(0.01f, 0.01f, 0.01f));
            AABB boxOld = box;
            bool collided = Helper.SweepMoveAABB(ref box, ref speed, game.TileMap.AABBList, true);
            Position += box.Begin - boxOld.Begin;

            foreach (var entity in game.entities)
            {
                if (entity is Skull || entity is Ghost)
                {
                    if (entity != this)
                    {
                        if ((entity.Position - Position).LengthSquared < 1)
                        {
                            collided = true;
                        }
                    }
                }
            }

            if (collided)
            {
                explode = 0.001f;
                this.texture = TextureStore.Instance["explosion.png"];
                speed = Vector3.Zero;
                // The lifetime is reset so its countdown cannot end the explosion early.
                lifeTime = 100;

                Vector3 dist;
                float len;

                foreach (var entity in game.entities)
                {
                    dist = entity.Position - Position;
                    len = dist.Length;
                    dist /= len;
                    if (len > 3)
                        continue;
                    // The push along the unit direction is 0.5/len, with len floored at 1. An
                    // entity 2 units away gains 0.25, and nothing beyond 3 units is pushed.
                    if (len < 1)
                        len = 1;
                    entity.speed += dist / 2 / len;
                }

                Position = boxOld.Begin + new Vector3(0.05f, 0.05f, 0.05f);
            }
        }
    }
}
