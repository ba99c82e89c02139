/*
 * Loads image files from the gfx folder into OpenGL textures and caches them by file name in one
 * lazily created store. Each file is uploaded once, and every caller asking for that name shares
 * the same Texture object. Wall, Floor and Enemy map small numeric indices to fixed file names,
 * and any other index falls to a default image. A Texture keeps its GL name and pixel size and
 * binds itself on request.
 */
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace _3dPlay
{
    public class TextureStore
    {
        Dictionary<String, Texture> textures;
        static TextureStore instance;
        public static TextureStore Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TextureStore();
                }
                return instance;
            }
        }

        private TextureStore()
        {
            textures = new Dictionary<string, Texture>();
        }

        public Texture this[string fileName]
        {
            get
            {
                // The first request for a name loads and uploads the image, and later requests
                // return that same object. Because of this, TileMap can use Texture as a
                // dictionary key by reference. Loading makes GL calls, so it needs a current GL
                // context.
                if (!textures.ContainsKey(fileName))
                    textures[fileName] = new Texture(fileName);
                return textures[fileName];
            }
        }

        public Texture Wall(int index)
        {
            switch (index)
            {
                case 1:
                    return this["dirt.png"];
                case 2:
                    return this["wall.png"];
                case 3:
                    return this["wood.png"];
                default:
                    return this["texture.png"];
            }
        }
        public Texture Floor(int index)
        {
            switch (index)
            {
                case 1:
                    return this["grass.png"];
                case 2:
                    return this["flagstone.png"];
                case 3:
                    return this["wood.png"];
                default:
                    return this["floor.png"];
            }
        }
        public Texture Enemy(int index)
        {
            switch (index)
            {
                case 1:
                    return this["skull.png"];
                default:
                    return this["explosion.png"];
            }
        }
    }

    public class Texture
    {
        /// <summary>
        /// Pixel size of the source image; Entity divides these by 16 to count sprite cells.
        /// </summary>
        public int Width { get; private set; }
        public int Height { get; private set; }
        private int ID { get; set; }

        public Texture(string fileName)
        {
            ID = Load(fileName);
        }

        private int Load(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentException(fileName);


            // The path is relative to the working directory. A missing file throws here, before a
            // texture name is generated.
            Bitmap bmp = new Bitmap("gfx/" + fileName); 

            int texture = GL.GenTexture(); 

            GL.BindTexture(TextureTarget.Texture2D, texture);
            // Format32bppArgb keeps its bytes as B, G, R, A in memory, which is why the upload
            // below declares Bgra. Rows start at the top of the image, so texture coordinate t=0
            // is the image's top row.
            BitmapData bmp_data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            Width = bmp.Width;
            Height = bmp.Height;

            GL.TexImage2D(TextureTarget.Texture2D,
                0,
                PixelInternalFormat.Rgba,
                bmp_data.Width,
                bmp_data.Height,
                0,
                OpenTK.Graphics.OpenGL.PixelFormat.Bgra,
                PixelType.UnsignedByte,
                bmp_data.Scan0);

            bmp.UnlockBits(bmp_data);
            bmp.Dispose();

            // Nearest filtering keeps pixel edges sharp. No mipmaps are created, and the default
            // minification filter expects them, so the min filter must be set here.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (float)TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (float)TextureMagFilter.Nearest);

            return texture;
            
        }

        public void Bind()
        {
            GL.BindTexture(TextureTarget.Texture2D, ID);
        }

        public static void UnBind()
        {
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }
    }
}
