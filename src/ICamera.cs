/*
 * Contract for a camera: apply its view, report rotation and position, update.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Drawing.Imaging;

namespace _3dPlay
{
    #region Camera
    interface ICamera
    {
        void Apply();
        Vector2 Rotation();
        void Update();
        Vector3 GetPosition();
    }
    #endregion
}
