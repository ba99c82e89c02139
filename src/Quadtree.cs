/*
 * Packs a square tile grid into a quadtree whose leaves each cover a block of identical tiles,
 * then turns each leaf into one box. A node compares its square with its top-left tile and splits
 * into four half-size children when any tile differs.
 */
using OpenTK;
using System.Collections.Generic;
using System.Linq;

namespace _3dPlay
{
	struct Offset
	{
		public int X;
		public int Y;
		public Offset(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	class QuadTree
	{
		public int Width
		{
			get
			{
				return 1 << quadSize;
			}
		}
		public int Height
		{
			get
			{
				return 1 << quadSize;
			}
		}

		Offset offset;
		int quadSize;

		QuadTree[] children;
	    public Tile tile;

		/// <summary>
		/// The square that starts at offset, with side 1 &lt;&lt; quadSize, must lie inside tiles.
		/// At quadSize 0 the square is a single tile, which cannot differ from itself, and that
		/// ends the recursion. Children 1, 2 and 3 are shifted by half a side in X, in Y, or in
		/// both.
		/// </summary>
		public QuadTree(Offset offset, int quadSize, Tile[][] tiles)
		{
			this.offset = offset;
			this.quadSize = quadSize;

		    bool createBranch = false;
			tile = tiles[offset.X][offset.Y];
			for (int i = offset.X; i < offset.X + Width; i++)
				for (int j = offset.Y; j < offset.Y + Width; j++)
				{
					if (tiles[i][j] != tile)
					{
						createBranch = true;
						break;
					}
					if (createBranch)
						break;
				}

            if (createBranch)
			{
				children = new QuadTree[4];
				for (int i = 0; i < 4; i++)
				{
                    Offset offset1 = offset;
                    switch(i)
                    {
                        case 1: offset1.X = offset.X + Width / 2; break;
                        case 2: offset1.Y = offset.Y + Height / 2; break;
                        case 3:
                            offset1.X = offset.X + Width / 2;
                            offset1.Y = offset1.Y + Height / 2; break;
                    }

                    children[i] = new QuadTree(offset1, quadSize - 1, tiles);
				}
			}
		}

        public void AddCubes(List<Cube> dest)
        {
            if (children == null)
            {
                // Grid X maps to world X and grid Y to world Z. For example, a uniform 16x16 area
                // of height 8 becomes one box of 16 by 2 by 16.
                dest.Add(new Cube(new Vector3(offset.X, 0, offset.Y), ActiveSides.All, TextureStore.Instance.Wall(tile.texture), TextureStore.Instance.Floor(tile.texture), new Vector3(Width, tile.height / 4f, Height)));
            }
            else
                foreach (QuadTree branch in children)
                {
                    branch.AddCubes(dest);
                }
        }
	}
}
