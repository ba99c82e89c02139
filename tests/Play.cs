using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;


namespace _3dPlay
{
    /// <summary>
    /// The windows share level.lvl, the X server and TextureStore, so their tests run one at a
    /// time. OpenTK's X11 input thread keeps Mono from exiting until its toolkit is disposed.
    /// </summary>
    [CollectionDefinition("window")]
    public class Window : ICollectionFixture<Window>, IDisposable
    {
        public void Dispose()
        {
            OpenTK.Toolkit.Init().Dispose();
        }
    }

    /// <summary>
    /// Runs the real GWindow, calling step before each game update until it returns false.
    /// </summary>
    static class Play
    {
        public static Game Run(Func<Game, int, bool> step, byte[] level = null)
        {
            if (level == null)
                File.Delete("level.lvl");
            else
                File.WriteAllBytes("level.lvl", level);
            // Each window has its own GL context, so textures cached for an earlier one are stale.
            typeof(TextureStore).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            using (var window = new GWindow())
            {
                int frame = 0;
                window.UpdateFrame += (sender, e) =>
                {
                    if (frame == 0)
                        Xdotool("windowfocus " + window.WindowInfo.Handle);
                    if (!step(window.CurrentGame, frame++) || frame > 2000)
                        window.Exit();
                };
                window.Run(60);
                return window.CurrentGame;
            }
        }

        /// <summary>
        /// Presses keys and buttons for real, through the X server.
        /// </summary>
        public static void Xdotool(string args)
        {
            Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// A level.lvl whose tiles are all flat but one, at (x, z).
        /// </summary>
        public static byte[] Level(int x, int z, int height)
        {
            var level = new byte[16 * 16 * 8];
            BitConverter.GetBytes(height).CopyTo(level, (x * 16 + z) * 8);
            return level;
        }
    }
}
