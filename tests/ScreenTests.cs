using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace _3dPlay
{
    [Collection("window")]
    public class ScreenTests
    {
        [Fact]
        public void ScreenTextureHoldsTheNestedCameraView()
        {
            var colours = new HashSet<int>();
            Play.Run((game, frame) =>
            {
                if (frame == 5)
                    Play.Xdotool("keydown Left");
                if (frame == 10)
                    Play.Xdotool("keyup Left");
                if (frame < 30)
                    return true;
                var texture = (int)typeof(WalkCamera).GetField("subTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Camera);
                var pixels = new int[128 * 128];
                GL.BindTexture(TextureTarget.Texture2D, texture);
                GL.GetTexImage(TextureTarget.Texture2D, 0, PixelFormat.Bgra, PixelType.UnsignedByte, pixels);
                colours.UnionWith(pixels);
                return false;
            });

            // The nested camera, at the start point facing +Z, sees the floor under the clear colour.
            Assert.Contains(unchecked((int)0xffd0c8a0), colours);
            Assert.Contains(unchecked((int)0xff1b2632), colours);
        }

        /// <summary>
        /// Turns to face -X, walks to x 5.5, turns to face +Z and walks onto the pad at (5.5, 6),
        /// which holds turn right on the nested camera; then walks off it.
        /// </summary>
        [Fact]
        public void PadHoldsItsKeyOnTheNestedCameraWhileThePlayerStandsOnIt()
        {
            int step = 0, at = 0;
            bool noneBeforeFirstKey = false, createdByFirstKey = false, held = false, released = false;
            float before = 0, turned = 0;
            Play.Run((game, frame) =>
            {
                var camera = game.Camera;
                switch (step)
                {
                    case 0:
                        noneBeforeFirstKey = camera.walkInner == null;
                        Play.Xdotool("keydown Right");
                        break;
                    case 1:
                        if (camera.Rotation().X < 1.5 * Math.PI - 0.03)
                            return true;
                        createdByFirstKey = camera.walkInner != null;
                        Play.Xdotool("keyup Right keydown Up");
                        break;
                    case 2:
                        if (camera.Position.X > 6.1f)
                            return true;
                        Play.Xdotool("keyup Up keydown Left");
                        break;
                    case 3:
                        if (camera.Rotation().X > Math.PI + 0.03)
                            return true;
                        Play.Xdotool("keyup Left keydown Up");
                        break;
                    case 4:
                        if (camera.Position.Z < 5.4f)
                            return true;
                        Play.Xdotool("keyup Up");
                        before = camera.walkInner.Rotation().X;
                        break;
                    case 5:
                        if (frame < at + 40)
                            return true;
                        held = camera.walkInner.keys[1];
                        turned = camera.walkInner.Rotation().X - before;
                        Play.Xdotool("keydown Up");
                        break;
                    case 6:
                        if (camera.Position.Z < 7.4f)
                            return true;
                        Play.Xdotool("keyup Up");
                        break;
                    case 7:
                        released = !camera.walkInner.keys[1];
                        return false;
                }
                step++;
                at = frame;
                return true;
            });

            Assert.True(noneBeforeFirstKey && createdByFirstKey, "the first key did not create the nested camera");
            Assert.True(held, "the pad did not hold turn right");
            Assert.True(turned > 0.5f, "the nested camera turned " + turned);
            Assert.True(released, "the pad still held its key");
        }
    }
}
