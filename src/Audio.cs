using OpenTK;
using OpenTK.Audio;
using OpenTK.Audio.OpenAL;

namespace _3dPlay
{
    /// <summary>
    /// Opens the default OpenAL device. The listener follows the camera, so 3D sound is heard
    /// from where the player stands.
    /// </summary>
    class Audio
    {
        AudioContext context;

        public Audio()
        {
            context = new AudioContext();
        }

        public Vector3 CameraPosition
        {
            set
            {
                AL.Listener(ALListener3f.Position, ref value);
            }
        }

        public Vector3 CameraDirection
        {
            set
            {
                Vector3 up = Vector3.UnitY;
                AL.Listener(ALListenerfv.Orientation, ref value, ref up);
            }
        }
    }
}
