using OpenTK;
using System.IO;
using System.Linq;
using Xunit;

namespace _3dPlay
{
    [Collection("window")]
    public class StartTests
    {
        [Fact]
        public void StartLoadsTheLevelIntoCubesWithTheCameraAndEnemies()
        {
            var level = Play.Level(14, 6, 8);
            var game = Play.Run((g, frame) => frame < 5, level);

            // One raised tile splits the quadtree down to 2x2: three leaves on each of three
            // levels, then four 1x1 leaves.
            Assert.Equal(13, game.TileMap.AABBList.Count);
            Assert.Contains(game.TileMap.AABBList, box => box.Begin == new Vector3(14, 0, 6) && box.End == new Vector3(15, 2, 7));
            Assert.Contains(game.Camera, game.entities);
            Assert.Contains(game.entities, entity => entity is Skull);
            Assert.Contains(game.entities, entity => entity is Ghost);
            Assert.Equal(level, File.ReadAllBytes("level.lvl"));
        }

        [Fact]
        public void MissingLevelLeavesTheFlatDefaultMap()
        {
            var game = Play.Run((g, frame) => frame < 5);

            var box = Assert.Single(game.TileMap.AABBList);
            Assert.Equal(Vector3.Zero, box.Begin);
            Assert.Equal(new Vector3(16, 0, 16), box.End);
        }
    }
}
