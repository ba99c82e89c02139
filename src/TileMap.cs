/*
 * Holds a fixed 16 by 16 grid of tiles, each with a height and a texture index, and turns it into
 * collision boxes and textured quads. The constructor reads level.lvl when it exists and then
 * calls Regen. Regen builds a quadtree, makes one Cube per leaf, collects each Cube's box, groups
 * its vertices by texture and writes the grid back to level.lvl. Set changes only the grid, so an
 * edit shows up in drawing and collision only after the next Regen.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _3dPlay
{
    struct TileIndex
    {
        public int X;
        public int Y;
        public TileIndex(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
	struct Tile
	{
		public int height;
        public int texture;
        public Tile(int height, int texture)
        {
            this.height = height;
            this.texture = texture;
        }

		/// <summary>
		/// Equality compares height and texture. Equals casts its argument to Tile, so a non-Tile
		/// argument throws. Distinct tiles can share a hash: (1,2) and (2,1) both give 3.
		/// </summary>
		public static bool operator == (Tile a, Tile b)
		{
            return a.Equals(b);
		}
        public static bool operator !=(Tile a, Tile b)
        {
            return !(a == b);
        }
        public override bool Equals(object obj)
        {
            return height == ((Tile)obj).height && texture == ((Tile)obj).texture;
        }
        public override int GetHashCode()
        {
            return height ^ texture;
        }
	}
	class TileMap
	{
		/// <summary>
		/// The root quadtree covers 1 &lt;&lt; 4 = 16 tiles per side, which matches Width and
		/// Height.
		/// </summary>
		const int quadSize = 4; 

		public int Width
		{
			get
			{
				return 16;
			}
		}
		public int Height
		{
			get
			{
				return 16;
			}
		}

        public List<AABB> AABBList { get; private set; }

        Tile[][] tiles;

        public QuadTree Quad { get; private set; }
        Dictionary<Texture, List<RenderVertex>> renderLists;

		public TileMap()
		{
			tiles = new Tile[Width][];
			for (int i = 0; i < tiles.Length; i++)
			{
				tiles[i] = new Tile[Height];
			}
            Load();
            Regen();
		}

        public void Regen()
        {
            renderLists = new Dictionary<Texture, List<RenderVertex>>();

            AABBList = new List<AABB>();
            Quad = new QuadTree(new Offset(0, 0), quadSize, tiles);


            List<Cube> list = new List<Cube>();

            Quad.AddCubes(list);
            
            foreach (var cube in list)
            {
                AABBList.Add(cube.BoundingBox);
                cube.AddToRenderLists(renderLists);
            }

            Console.WriteLine("Total cubes: " + list.Count);
            Save();
        }

		public void Render()
		{
            // One Begin/End batch per texture, because a texture cannot be bound inside a
            // Begin/End pair.
            foreach (var kv in renderLists)
            {
                kv.Key.Bind();
                GL.Begin(BeginMode.Quads);
                foreach (var t in kv.Value)
                {
                    GL.TexCoord2(t.tex);
                    GL.Vertex3(t.pos);
                }
                GL.End();
            }
			Texture.UnBind();
		}

		public void Set(TileIndex index, Tile tile)
		{
			if (index.X < 0 || index.Y < 0 || index.X > tiles[0].Length - 1 || index.Y > tiles.Length - 1)
				return;
			tiles[index.X][index.Y] = tile;
		}
		public Tile Get(TileIndex index)
		{
			// A read outside the grid returns default(Tile), height 0 and texture 0, instead of
			// throwing.
			if (index.X < 0 || index.Y < 0 || index.X > tiles[0].Length - 1 || index.Y > tiles.Length - 1)
				return default(Tile);
			return tiles[index.X][index.Y];
		}

        public void Save()
        {
            // File layout: for each X column and each Y tile, two little-endian Int32 values,
            // height then texture, 16*16*8 = 2048 bytes in total. Load reads in the same order.
            System.IO.FileStream stream = new System.IO.FileStream("level.lvl", System.IO.FileMode.Create);
            System.IO.BinaryWriter w = new System.IO.BinaryWriter(stream);
            foreach (var line in tiles)
            {
                foreach (var tile in line)
                {
                    w.Write(tile.height);
                    w.Write(tile.texture);
                }
            }
            w.Close();
            stream.Close();

        }

        public void Load()
        {
            System.IO.FileStream stream;
            try
            {
                stream = new System.IO.FileStream("level.lvl", System.IO.FileMode.Open);
            }
            catch (System.IO.FileNotFoundException)
            {
                // With no level file every tile stays at its default. Other IO errors, or a file
                // shorter than 2048 bytes, still throw.
                return;
            }

            System.IO.BinaryReader r = new System.IO.BinaryReader(stream);
            for (int i = 0; i < tiles.Length; i++)
                for (int j = 0; j < tiles[i].Length; j++)
                {
                    int h = r.ReadInt32();
                    int t = r.ReadInt32();
                    tiles[i][j] = new Tile(h, t);
                }


            r.Close();
            stream.Close();

        }
    }
}
