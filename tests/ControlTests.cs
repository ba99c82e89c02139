using OpenTK;
using System;
using System.Linq;
using Xunit;

namespace _3dPlay
{
    /// <summary>
    /// The player starts at (14, 4, 2) facing +Z and has landed on the floor by frame 60.
    /// </summary>
    [Collection("window")]
    public class ControlTests
    {
        [Fact]
        public void WalkingForwardMovesAlongTheViewUntilARaisedTileStopsIt()
        {
            Vector3 landed = Vector3.Zero;
            var game = Play.Run((g, frame) =>
            {
                if (frame == 60)
                {
                    landed = g.Camera.Position;
                    Play.Xdotool("keydown Up");
                }
                if (frame == 200)
                    Play.Xdotool("keyup Up");
                return frame < 210;
            }, Play.Level(14, 6, 8));

            var walked = game.Camera.Position - landed;
            Assert.True(walked.Z > 2, "walked " + walked);
            Assert.Equal(0, walked.X, 2);
            Assert.True(game.Camera.Position.Z < 5.71f, "went into the tile at z 6: " + game.Camera.Position);
        }

        [Fact]
        public void SpaceJumpsOnlyFromTheGround()
        {
            float last = float.MaxValue, landed = 0, peak = 0;
            bool roseInAir = false;
            Play.Run((g, frame) =>
            {
                float y = g.Camera.Position.Y;
                if (frame == 2)
                    Play.Xdotool("key space");
                if (frame < 90 && y > last)
                    roseInAir = true;
                last = y;
                if (frame == 90)
                {
                    landed = y;
                    Play.Xdotool("key space");
                }
                if (frame > 90)
                    peak = Math.Max(peak, y);
                return frame < 150;
            });

            Assert.False(roseInAir);
            Assert.True(peak - landed > 1, "jumped " + (peak - landed));
        }

        [Fact]
        public void TouchingASkullKillsAndTheDeadStopMoving()
        {
            Vector3 died = Vector3.Zero;
            var game = Play.Run((g, frame) =>
            {
                if (frame == 60)
                {
                    Assert.Equal(0, g.Camera.Rotation().Y);
                    g.entities.Add(new Skull(g, g.Camera.Position + new Vector3(0, 0, 0.5f)));
                }
                if (frame == 100)
                {
                    died = g.Camera.Position;
                    Play.Xdotool("keydown Up");
                }
                if (frame == 140)
                    Play.Xdotool("keyup Up");
                return frame < 150;
            });

            Assert.True(game.Camera.Rotation().Y > 1, "the view did not tip");
            Assert.True((game.Camera.Position - died).Xz.Length < 0.1f, "moved from " + died + " to " + game.Camera.Position);
        }

        [Fact]
        public void FallingOffTheLevelKills()
        {
            var game = Play.Run((g, frame) =>
            {
                if (frame == 60)
                    Play.Xdotool("keydown Down");
                if (frame == 100)
                    Play.Xdotool("keyup Down");
                return frame < 200;
            });

            Assert.True(game.Camera.Position.Y < -10);
            Assert.True(game.Camera.Rotation().Y > 1, "the view did not tip");
        }

        [Fact]
        public void RocketExplodesAgainstARaisedTile()
        {
            int explosionFrame;
            var rocket = Fire(Play.Level(14, 6, 8), game => { }, out explosionFrame);

            Assert.InRange(rocket.Position.Z, 5.5f, 6);
            Assert.True(explosionFrame >= 3, "no explosion frames");
        }

        [Fact]
        public void RocketExplodesBesideASkullAndPushesIt()
        {
            Skull skull = null;
            int explosionFrame;
            var rocket = Fire(null, game =>
            {
                skull = new Skull(game, new Vector3(14, game.Camera.Position.Y, 5));
                game.entities.Add(skull);
            }, out explosionFrame);

            Assert.InRange(rocket.Position.Z, 3, 4.5f);
            Assert.True(explosionFrame >= 3, "no explosion frames");
            Assert.True(skull.Position.Z > 5.5f, "skull not pushed: " + skull.Position);
        }

        /// <summary>
        /// Clicks at frame 60 and returns the rocket once the game has dropped it, which must come
        /// before its 100-update life runs out.
        /// </summary>
        static Rocket Fire(byte[] level, Action<Game> setup, out int explosionFrame)
        {
            Rocket rocket = null;
            int fired = 0, shown = 0;
            Play.Run((game, frame) =>
            {
                if (frame == 50)
                    setup(game);
                if (frame == 60)
                {
                    fired = frame;
                    Play.Xdotool("mousedown 1");
                }
                if (frame == 65)
                    Play.Xdotool("mouseup 1");
                if (rocket == null)
                    rocket = game.entities.OfType<Rocket>().FirstOrDefault();
                else if (!game.entities.Contains(rocket))
                    return false;
                else
                    shown = Math.Max(shown, rocket.frame.X);
                Assert.True(frame < fired + 90 || fired == 0, "the rocket outlived its explosion");
                return true;
            }, level);
            Assert.NotNull(rocket);
            explosionFrame = shown;
            return rocket;
        }
    }
}
