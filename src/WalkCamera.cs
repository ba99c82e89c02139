/*
 * A first-person player that also serves as the camera. Space jumps, a mouse click fires a rocket,
 * four key flags turn and walk it, gravity and tile collision move it, and touching a Skull or
 * Ghost or falling below -10 kills it. Each instance owns a 128x128 offscreen framebuffer and may
 * own an inner WalkCamera whose keys it drives through SetKey and CheckArrow. RenderSub draws the
 * inner view into that framebuffer, and Render shows it as a quad. While renderInner is set,
 * Apply, Rotation, GetPosition and Render forward to the inner camera.
 */
using System;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using System.Windows.Forms;
using OpenTK.Input;

namespace _3dPlay
{
    class WalkCamera : Entity, ICamera
    {

        /// <summary>
        /// Yaw in X and pitch in Y, in radians; a positive pitch looks down, as ViewRay shows.
        /// </summary>
        Vector2 angle;

        static float rotationSpeed = 0.005f;
        /// <summary>
        /// Amounts per update: walking aims at speed 0.1, a jump sets vertical speed 0.2, gravity
        /// removes 0.014 from vertical speed, and rockets fly at 0.25.
        /// </summary>
        static float moveSpeed = 0.1f;
        static float jump = 0.2f;
        static float gravity = 0.014f;
        static float rocketSpeed = 0.25f;

        KeyboardDevice keyboard;

        GWindow gWindow;

        bool onGround;
        int frameBufferWidth = 128;
        int frameBufferHeight = 128;

        /// <summary>
        /// Eye point sits 0.7 above Position. While dying, deadHead rises to 1 and the eye sinks by
        /// 0.9, ending 0.2 above Position.
        /// </summary>
        public Vector3 Head
        {
            get 
            {
                Vector3 pos = Position;
                pos.Y += 0.7f - deadHead * 0.9f;
                return pos; 
            }
        }

        bool dead = false;
        float deadHead = 0f;

        public WalkCamera walkInner;

        public bool renderInner;

        public bool[] keys;

        int subTexture;
        int frameBuffer;

        public WalkCamera(GWindow gWindow, Game game) : base(game, new Vector3(14, 4, 2))
        {
            this.gWindow = gWindow;
            this.game = game;
            
            keyboard = gWindow.Keyboard;
            // Every instance subscribes, inner cameras included, so one click adds a rocket from
            // each subscribed camera until Unregister removes its handlers.
            gWindow.Mouse.ButtonDown += OnMouseDown;
            keyboard.KeyDown += OnKeyDown;

            angle = new Vector2((float)Math.PI, 0f);

            System.Windows.Forms.Cursor.Position = gWindow.Center;

            CreateFrameBuffer();
            keys = new bool[4];
        }

        public void Unregister()
        {
            gWindow.Mouse.ButtonDown -= OnMouseDown;
            keyboard.KeyDown -= OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyboardKeyEventArgs e)
        {
            if (e.Key == Key.Space && onGround && !dead)
                speed.Y = jump;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The rocket starts at Position, not at Head. ViewRay.dir has unit length, so the
            // rocket covers 0.25 per update.
            game.entities.Add(new Rocket(game, Position, ViewRay.dir * rocketSpeed));
        }

        public void Apply()
        {
            if (renderInner)
            {
                walkInner.Apply();
                return;
            }
            GL.MatrixMode(MatrixMode.Modelview);

            Matrix4 rotY = Matrix4.CreateRotationY(angle.X);
            Matrix4 rotX = Matrix4.CreateRotationX(angle.Y);
            if (dead)
            {
                rotX = Matrix4.CreateRotationZ(angle.Y);
            }
            // OpenTK matrices act on row vectors, so this product applies the translation to the
            // eye first, then yaw, then pitch. When dead, the pitch matrix is replaced by a roll
            // about Z, which tips the view over as angle.Y climbs.
            Matrix4 translation = Matrix4.CreateTranslation(-Head);

            Matrix4 view = Matrix4.Mult(Matrix4.Identity, translation);
            view = Matrix4.Mult(view, rotY);
            view = Matrix4.Mult(view, rotX);
            GL.LoadMatrix(ref view);

            
        }

        public override void Update()
        {
            // The chain grows only at its deepest camera: a camera that has no inner one creates
            // it when any of its key flags is set. Update then runs down the whole chain.
            if (keys[0] || keys[1] || keys[2] || keys[3])
            {
                if (walkInner == null)
                {
                    walkInner = new WalkCamera(gWindow, game);
                }
            }

            if (walkInner != null)
                walkInner.Update();

            ///UPDATE 3D SOUND

            game.audio.CameraPosition = Position;
            game.audio.CameraDirection = ViewRay.dir;

            if (dead)
            {
                // While dying, pitch rises by 0.07 per update up to π/2, and deadHead reaches 1
                // after 15 updates (15*0.07, clamped).
                angle.Y = Helper.MinMax<float>(angle.Y + 0.07f, -(float)Math.PI / 2f, (float)Math.PI / 2f);
                deadHead = Helper.MinMax<float>(deadHead + 0.07f, 0, 1);
            }

            Vector2 move = new Vector2();

            if (!dead)
            {
                if (keys[3])
                    angle.X -= 0.025f;
                if (keys[1])
                    angle.X += 0.025f;
                var difAngle = new Vector2();
                if (keys[0])
                    difAngle.X += 1;
                if (keys[2])
                    difAngle.X -= 1;

                if (difAngle.X != 0 || difAngle.Y != 0)
                    difAngle.Normalize();
                difAngle *= moveSpeed;

                // Forward and back move along the horizontal part of ViewRay, (sin yaw, -cos yaw).
                // Since difAngle is normalised first, the target step is exactly moveSpeed.
                move.X += (float)Math.Sin(angle.X) * difAngle.X;
                move.Y -= (float)Math.Cos(angle.X) * difAngle.X;

                move.X -= (float)Math.Cos(angle.X) * difAngle.Y;
                move.Y -= (float)Math.Sin(angle.X) * difAngle.Y;
            }

            if (onGround)
            {
                // On the ground, velocity moves 1/5 of the way toward the target each update: from
                // rest with a target of 0.1 it goes 0.02, 0.036, 0.049 and so on. In the air the
                // target is 1.5 times larger but blended at only 1/30.
                speed.X = (move.X + speed.X * 4) / 5;
                speed.Z = (move.Y + speed.Z * 4) / 5;
            }
            else
            {
                move *= 1.5f;
                speed.X = (move.X + speed.X * 29) / 30;
                speed.Z = (move.Y + speed.Z * 29) / 30;
            }
            speed.Y -= gravity;

            float size = 0.3f;

            // The player box is a 0.6 cube centred on Position. The sweeps passed 0 and 2 run
            // first. The sweep passed 1 runs afterwards on a box rebuilt at the moved position,
            // and its result sets onGround.
            AABB box = new AABB(Position + new Vector3(-size, -size, -size), Position + new Vector3(size, size, size));
            AABB boxOld = box;

            bool collided = false;
            collided |= Helper.SweepMoveAABB(ref box, ref speed, game.TileMap.AABBList, 0);
            collided |= Helper.SweepMoveAABB(ref box, ref speed, game.TileMap.AABBList, 2);

            Vector3 dif = box.Begin - boxOld.Begin;


            if (collided)
            {
                // When blocked, the same sweeps are retried from a box 0.01 higher. If that box
                // moves freely, the player is lifted 0.01 and vertical speed is zeroed, so pushing
                // against a low edge climbs it over repeated updates. The retry also changes speed
                // through ref, while dif keeps the first attempt's motion.
                Vector3 add = new Vector3(0f, 0.01f, 0f);
                box = new AABB(Position + new Vector3(-size, -size, -size) + add, Position + new Vector3(size, size, size) + add);
                bool collided2 = false;
                collided2 |= Helper.SweepMoveAABB(ref box, ref speed, game.TileMap.AABBList, 0);
                collided2 |= Helper.SweepMoveAABB(ref box, ref speed, game.TileMap.AABBList, 2);
                if (!collided2)
                {
                    Position += new Vector3(0, 0.01f, 0f);
                    speed.Y = 0;
                }
            }

            Position += dif;
            box = new AABB(Position + new Vector3(-size, -size, -size), Position + new Vector3(size, size, size));
            boxOld = box;

            onGround = Helper.SweepMoveAABB(ref box, ref speed, game.TileMap.AABBList, 1);

            dif = box.Begin - boxOld.Begin;

            Position += dif;

            // Touching means a squared distance under 1, that is, centres closer than 1 unit.
            // Nothing here ever clears dead.
            foreach (var entity in game.entities)
            {
                if (entity is Skull || entity is Ghost)
                {
                    if ((entity.Position - Position).LengthSquared < 1)
                    {
                        dead = true;
                    }
                }
            }

            if (Position.Y < -10)
            {
                dead = true;
            }
        }

        public override void Render()
        {
            if (renderInner)
            {
                walkInner.Render();
                return;
            }
            // Shows the framebuffer texture on a fixed 3 by 3 quad spanning x 2..5 and y 1..4 at z
            // 1.1 in world coordinates. The texture stays bound afterwards.
            GL.BindTexture(TextureTarget.Texture2D, subTexture);
            GL.Begin(BeginMode.Quads);
            float x = 2f;
            float x2 = x + 3f;
            float y = 1f;
            float y2 = y + 3f;
            GL.TexCoord2(0, 0);
            GL.Vertex3(x, y, 1.1f);
            GL.TexCoord2(1, 0);
            GL.Vertex3(x2, y, 1.1f);
            GL.TexCoord2(1, 1);
            GL.Vertex3(x2, y2, 1.1f);
            GL.TexCoord2(0, 1);
            GL.Vertex3(x, y2, 1.1f);
            GL.End();
        }

        public void RenderSub()
        {
            // renderInner is set before recursing so that, during game.Render below, this camera
            // answers as walkInner. The inner chain is rendered first, so every texture this pass
            // draws already holds its view. Without an inner camera nothing is drawn.
            renderInner = true;
            if (walkInner != null)
            {
                walkInner.RenderSub();

                LoadFrameBuffer();

                GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                game.Render();

                UnloadFrameBuffer();
            }
            renderInner = false;
        }

        public Ray ViewRay
        {
            get
            {
                Vector3 direction = Vector3.UnitX;
                direction.X = (float)Math.Sin(angle.X) * (float)Math.Cos(angle.Y);
                direction.Z = -(float)Math.Cos(angle.X) * (float)Math.Cos(angle.Y);
                direction.Y = -(float)Math.Sin(angle.Y);

                return new Ray(Position, direction);
            }
        }

        public Vector2 Rotation()
        {
            if (renderInner)
            {
                return walkInner.Rotation();
            }
            return angle;
        }

        public Vector3 GetPosition()
        {
            if (renderInner)
            {
                return walkInner.GetPosition();
            }
            return Position;
        }

        private void CreateFrameBuffer()
        {
            subTexture = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, subTexture);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, frameBufferWidth, frameBufferHeight, 0, PixelFormat.Rgba, PixelType.UnsignedByte, IntPtr.Zero);
            GL.BindTexture(TextureTarget.Texture2D, 0);

            uint depth;

            GL.Ext.GenRenderbuffers(1, out depth);
            GL.Ext.BindRenderbuffer(RenderbufferTarget.RenderbufferExt, depth);
            GL.Ext.RenderbufferStorage(RenderbufferTarget.RenderbufferExt, RenderbufferStorage.DepthComponent24, frameBufferWidth, frameBufferHeight);


            GL.Ext.GenFramebuffers(1, out frameBuffer);
            GL.Ext.BindFramebuffer(FramebufferTarget.FramebufferExt, frameBuffer);
            GL.Ext.FramebufferTexture2D(FramebufferTarget.FramebufferExt, FramebufferAttachment.ColorAttachment0Ext, TextureTarget.Texture2D, subTexture, 0);
            GL.Ext.FramebufferRenderbuffer(FramebufferTarget.FramebufferExt, FramebufferAttachment.DepthAttachmentExt, RenderbufferTarget.RenderbufferExt, depth);

            GL.Ext.BindFramebuffer(FramebufferTarget.FramebufferExt, 0);
        }
        private void LoadFrameBuffer()
        {
            GL.Ext.BindFramebuffer(FramebufferTarget.FramebufferExt, frameBuffer);
            // Saves the window viewport so UnloadFrameBuffer can restore it; the two calls must be
            // paired, in this order.
            GL.PushAttrib(AttribMask.ViewportBit);
            GL.Viewport(0, 0, frameBufferWidth, frameBufferHeight);
        }
        private void UnloadFrameBuffer()
        {
            GL.PopAttrib();
            GL.Ext.BindFramebuffer(FramebufferTarget.FramebufferExt, 0);
        }


        public override float SqrDistanceFromCamera
        {
            get
            {
                return 10000000;
            }
        }

        /// <summary>
        /// Sets the flag on walkInner, not on this camera, and does nothing when there is none. dir
        /// indexes the four-entry keys array: 0 forward, 2 back, 1 and 3 turn.
        /// </summary>
        internal void SetKey(int dir, bool pressed)
        {
            if (walkInner != null)
            {
                walkInner.keys[dir] = pressed;
            }
        }

        internal void CheckArrow(Vector3 pos, int dir)
        {
            if (walkInner == null)
                return;

            // Presses key dir on walkInner while pos is within 1 unit of this camera and releases
            // it otherwise. It then repeats one level down, so each camera's position drives the
            // next camera's keys.
            var sqrDist = (pos - Position).LengthSquared;

            SetKey(dir, sqrDist < 1);

            walkInner.CheckArrow(pos, dir);
        }
    }
}
