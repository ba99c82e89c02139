using OpenTK;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace _3dPlay
{
    [Collection("window")]
    public class GeometryTests
    {
        static readonly List<AABB> wall = new List<AABB> { new AABB(new Vector3(2, 0, 0), new Vector3(3, 1, 1)) };

        [Fact]
        public void SweepStopsShortOfABoxInTheWayAndPassesOneThatIsMissed()
        {
            var box = new AABB(Vector3.Zero, Vector3.One);
            var vel = new Vector3(2, 0, 0);
            Assert.True(Helper.SweepMoveAABB(ref box, ref vel, wall));
            // Contact comes halfway through the step, the box covers 40% of that, and the speed
            // is halved.
            Assert.Equal(0.4f, box.Begin.X, 4);
            Assert.Equal(1, vel.X);

            box = new AABB(new Vector3(0, 1.5f, 0), new Vector3(1, 2.5f, 1));
            vel = new Vector3(2, 0, 0);
            Assert.False(Helper.SweepMoveAABB(ref box, ref vel, wall));
            Assert.Equal(2, box.Begin.X);
            Assert.Equal(2, vel.X);
        }

        [Fact]
        public void RayMeetsABoxAtItsEntryPoint()
        {
            var box = wall[0];

            Assert.Equal(new Vector3(2, 0.5f, 0.5f), Helper.RayAABBIntersect(new Ray(new Vector3(0, 0.5f, 0.5f), Vector3.UnitX), box));
            Assert.Null(Helper.RayAABBIntersect(new Ray(new Vector3(0, 0.5f, 0.5f), -Vector3.UnitX), box));
            Assert.Null(Helper.RayAABBIntersect(new Ray(new Vector3(0, 2, 0.5f), Vector3.UnitX), box));
            Assert.Equal(new Vector3(2.5f, 0.5f, 0.5f), Helper.RayAABBIntersect(new Ray(new Vector3(2.5f, 0.5f, 0.5f), Vector3.UnitY), box));
        }

        [Fact]
        public void RayHitsOnlyTheFrontOfATriangle()
        {
            // Counter-clockwise seen from +Z, so the front faces +Z.
            var tri = new Triangle { a = Vector3.Zero, b = Vector3.UnitX, c = Vector3.UnitY };
            Vector3 normal;

            Assert.Equal(new Vector3(0.25f, 0.25f, 0), Helper.RayTriangleIntersect(new Ray(new Vector3(0.25f, 0.25f, 1), -Vector3.UnitZ), tri, out normal));
            Assert.Null(Helper.RayTriangleIntersect(new Ray(new Vector3(0.25f, 0.25f, -1), Vector3.UnitZ), tri, out normal));
            Assert.Null(Helper.RayTriangleIntersect(new Ray(new Vector3(0.75f, 0.75f, 1), -Vector3.UnitZ), tri, out normal));
        }

        [Fact]
        public void CubeSpansItsSizeAndFacesOutwards()
        {
            Play.Run((game, frame) =>
            {
                var wallTexture = TextureStore.Instance.Wall(2);
                var floorTexture = TextureStore.Instance.Floor(2);
                var cube = new Cube(new Vector3(1, 0, 2), ActiveSides.All, wallTexture, floorTexture, new Vector3(2, 1, 3));
                var lists = new Dictionary<Texture, List<RenderVertex>>();
                cube.AddToRenderLists(lists);

                Assert.Equal(new Vector3(1, 0, 2), cube.BoundingBox.Begin);
                Assert.Equal(new Vector3(3, 1, 5), cube.BoundingBox.End);
                Assert.Equal(8, lists[floorTexture].Count);
                Assert.Equal(16, lists[wallTexture].Count);
                var centre = new Vector3(2, 0.5f, 3.5f);
                foreach (var list in lists.Values)
                    for (int i = 0; i < list.Count; i += 4)
                    {
                        var normal = Vector3.Cross(list[i + 1].pos - list[i].pos, list[i + 2].pos - list[i].pos);
                        Assert.True(Vector3.Dot(normal, list[i].pos + list[i + 2].pos - 2 * centre) > 0);
                    }
                // Texture coordinates run in world units: the top repeats its texture 2 by 3 times.
                Assert.Equal(2, lists[floorTexture].Take(4).Max(v => v.tex.X) - lists[floorTexture].Take(4).Min(v => v.tex.X));
                Assert.Equal(3, lists[floorTexture].Take(4).Max(v => v.tex.Y) - lists[floorTexture].Take(4).Min(v => v.tex.Y));

                var top = new Dictionary<Texture, List<RenderVertex>>();
                new Cube(Vector3.Zero, ActiveSides.Up, wallTexture, floorTexture, Vector3.One).AddToRenderLists(top);
                Assert.Equal(new[] { floorTexture }, top.Keys);
                Assert.Equal(4, top[floorTexture].Count);
                return false;
            });
        }
    }
}
