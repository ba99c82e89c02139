/*
 * Draws an entity as a square quad that turns by the negated camera angles, so it faces the
 * viewer. The quad shows one 16-pixel cell of a sprite sheet, and the entity also carries a
 * position and a velocity. Subclasses override Update to move and may replace Render or the
 * distance property.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;

namespace _3dPlay
{
    class Entity
    {
        protected Game game;
        protected Texture texture;

        public Vector3 speed;
        public Vector3 Position { get; protected set; }
        /// <summary>
        /// Cell of the sprite sheet to draw, counted in 16-pixel cells from the top-left of the
        /// image.
        /// </summary>
        public Offset frame;

        public bool Alive { get; protected set; }

        public Entity(Game game, Vector3 position)
        {
            this.game = game;
            this.Position = position;
            this.texture = TextureStore.Instance.Enemy(0);
            this.Alive = true;

            this.speed = Vector3.Zero;
        }

        public virtual void Render()
        {
            texture.Bind();

            // The sheet is measured in 16-pixel cells. A 64x32 texture gives 4 by 2 cells, so fw
            // is 0.25 and fh is 0.5, and frame (2,1) starts at tx 0.5, ty 0.5.
            int width = texture.Width / 16;
            int height = texture.Height / 16;

            double fw = 1 / (double)width;
            double fh = 1 / (double)height;

            double tx = frame.X * fw;
            double ty = frame.Y * fh;

            GL.PushMatrix();
            
            GL.Translate(Position);
            Vector2 theta = game.Camera.Rotation();
            GL.Rotate((float)(-theta.X / Math.PI) * 180, new Vector3(0, 1, 0));
            GL.Rotate((float)(-theta.Y / Math.PI) * 180, new Vector3(1, 0, 0));

            GL.Begin(BeginMode.Quads);
            GL.TexCoord2(tx, ty + fh); GL.Vertex3(-0.5, -0.5, 0);
            GL.TexCoord2(tx + fw, ty + fh); GL.Vertex3(0.5, -0.5, 0);
            GL.TexCoord2(tx + fw, ty); GL.Vertex3(0.5, 0.5, 0);
            GL.TexCoord2(tx, ty); GL.Vertex3(-0.5, 0.5, 0);
            GL.End();

            GL.PopMatrix();
        }

        public virtual void Update()
        {

        }

        public virtual float SqrDistanceFromCamera
        {
            get
            {
                return (game.Camera.GetPosition() - Position).LengthSquared;
            }
        }
    }
}
