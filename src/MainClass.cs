/*
 * Program entry: builds the game window and runs its loop, passing 60 to Run.
 */
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using OpenTK.Audio.OpenAL;

namespace _3dPlay
{
    class MainClass
    {
        public static void Main()
        {
            GWindow gwindow = new GWindow();
            gwindow.Run(60);
        }
    }
}
