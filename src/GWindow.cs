/*
 * An 800 by 600 OpenTK window that sets fixed GL state and creates the Game on load, then drives
 * it from frame events. Each update tick calls Game.Update and checks Escape, each render frame
 * clears, renders and swaps, and the overridden OnRenderFrame adds RenderSub afterwards. The
 * projection is rebuilt on every resize.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using System;
using System.Drawing;

namespace _3dPlay
{
    class GWindow : GameWindow
    {
        public Game CurrentGame { get; private set; }

        public GWindow()
            : base(800, 600, GraphicsMode.Default, "3dPlay")
        { }

        public Point Center
        {
            get
            {
                return new Point(this.Bounds.Left + this.Bounds.Width / 2, this.Bounds.Top + this.Bounds.Height / 2);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            GL.ClearColor((Color)new System.Drawing.ColorConverter().ConvertFromString("#1b2632"));
            GL.Enable(EnableCap.DepthTest);
            GL.Enable(EnableCap.Texture2D);
            GL.Enable(EnableCap.CullFace);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            // Created after GL state is set and before the frame handlers are attached, so the
            // handlers find CurrentGame assigned.
            CurrentGame = new Game(this);

            RenderFrame += OnRenderFrame;
            UpdateFrame += OnUpdateFrame;
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            GL.Viewport(0, 0, Width, Height);

            double aspect = (double)Width / Height;
            // Vertical field of view of 0.4π radians (72 degrees), near plane 0.1, far plane 128;
            // an 800 by 600 window gives aspect 1.333.
            Matrix4 perspective = Matrix4.CreatePerspectiveFieldOfView((float)Math.PI * 0.4f, (float)aspect, 0.1f, 128);

            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadMatrix(ref perspective);
        }
        protected void OnUpdateFrame(object caller, FrameEventArgs e)
        {
            CurrentGame.Update();

            if (Keyboard[Key.Escape])
                this.Exit();

            System.Windows.Forms.Cursor.Hide();
        }
        protected void OnRenderFrame(object caller, FrameEventArgs e)
        {
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            CurrentGame.Render();
            this.SwapBuffers();
        }
        protected override void OnRenderFrame(FrameEventArgs e)
        {
            GL.Viewport(0, 0, Width, Height);
            // The base call raises RenderFrame, which runs the clear, render and swap handler, so
            // RenderSub runs after the frame is swapped.
            base.OnRenderFrame(e);

            CurrentGame.RenderSub();
        }
    }
}
