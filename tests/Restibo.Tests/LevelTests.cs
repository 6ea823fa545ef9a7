using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Restibo.Common;
using Restibo.ScreenSystem;
using Xunit;

namespace Restibo.Tests
{
    /// <summary>
    /// The level's pickups, save points, ball and hole, key tree and wall, played from a new game.
    /// </summary>
    public class LevelTests
    {
        /// <summary>
        /// Counts the pixels of the last drawn frame, within half pixels of a world point, whose
        /// colour is within 8 of c.
        /// </summary>
        static int Near(Color[] pixels, Vector2 world, int half, Color c)
        {
            Vector2 at = world * GameScreen.SCALE + GameScreen.Camera;
            int n = 0;
            for (int y = Math.Max(0, (int)at.Y - half); y <= Math.Min(767, (int)at.Y + half); y++)
            {
                for (int x = Math.Max(0, (int)at.X - half); x <= Math.Min(1023, (int)at.X + half); x++)
                {
                    Color k = pixels[y * 1024 + x];
                    if (Math.Abs(k.R - c.R) <= 8 && Math.Abs(k.G - c.G) <= 8 && Math.Abs(k.B - c.B) <= 8)
                        n++;
                }
            }
            return n;
        }

        static Color ColourOf(Texture2D texture)
        {
            Color[] data = new Color[texture.Width * texture.Height];
            texture.GetData(data);
            return data[data.Length / 2];
        }

        [Fact]
        public void TouchingAPickupTakesItOnceWithItsSoundAndABurst()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                Player p = game.Player;
                var kinds = new (PowerUp item, Func<int> count, string sound)[]
                {
                    (game.bubbles[0], () => p.totalBubbles, "bubble"),
                    (game.feathers[0], () => p.featherAmount, "feather"),
                    (game.springs[0], () => p.springAmount, "spring"),
                    (game.spikes[0], () => p.spikeAmount, "spike"),
                    (game.claws[0], () => p.clawAmount, "claw"),
                    // A key is taken with the claw's sound.
                    (game.keys[0], () => p.KeysAcquired.Count(k => k), "claw"),
                };
                foreach (var kind in kinds)
                {
                    PowerUp item = kind.item;
                    Color colour = ColourOf(item.Texture);
                    Vector2 start = item.Position + new Vector2(-2, -0.1f);
                    d.Place(start);
                    d.Mouse(512, 409);
                    d.Frames(10);
                    Assert.True(Near(d.Render(), item.Position, 4, colour) > 0, kind.sound);

                    int before = kind.count();
                    d.Mouse(512 + 240, 409);
                    Assert.True(d.FramesUntil(() => kind.count() == before + 1, 60), kind.sound);
                    Assert.Equal(kind.sound, Main.audio.LastSFX);
                    Assert.True(item.Dead);

                    // Seen from where he started, it bursts into pieces of itself that fade away.
                    d.Place(start);
                    d.Mouse(512, 409);
                    d.Frames(1);
                    Assert.True(Near(d.Render(), item.Position, 30, colour) > 0, kind.sound);
                    d.Frames(45);
                    Assert.Equal(0, Near(d.Render(), item.Position, 12, colour));
                }
                Assert.Equal(p.totalBubbles, p.bubbleAmount);
                // Each upgrade's spot was walked over again on the way to the next one.
                Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { p.featherAmount, p.springAmount, p.spikeAmount, p.clawAmount });
            }
        }

        [Fact]
        public void ASavePointTakesBubblesOneAtATimeOnTheGroundAndSavesWhenFull()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                Player p = game.Player;
                SavePoint point = game.SavePoints.Single(s => s.Position.X == 570);
                p.bubbleAmount = 12;

                // In reach but still in the air, the held right button hands nothing over.
                d.Place(new Vector2(570.4f, -1.8f));
                d.Mouse(512, 409);
                d.Frames(1);
                d.Mouse(512, 409, right: true);
                Assert.True(d.FramesUntil(() => p.IsGrounded, 60));
                Assert.Equal(0, point.BubbleTotal);

                // Coming into reach saved the game; the next save is the full point's.
                Assert.True(File.Exists(DataParser.SavePath(0)));
                File.Delete(DataParser.SavePath(0));
                Color pointerColour = ColourOf(d.Game.Content.Load<Texture2D>("Content//SavePoints//HollowPointer"));
                Vector2 pointer = point.Position + Vector2.Normalize(game.keys[0].Position - point.Position) * 76 / 50f;
                Assert.Equal(0, Near(d.Render(), pointer, 3, pointerColour));

                for (int i = 0; i < 120 && !point.Active; i++)
                {
                    int last = point.BubbleTotal;
                    d.Frames(1);
                    Assert.InRange(point.BubbleTotal - last, 0, 1);
                    Assert.Equal(12, p.bubbleAmount + point.BubbleTotal);
                    Assert.Equal(point.Active, File.Exists(DataParser.SavePath(0)));
                }
                Assert.True(point.Active);
                d.Frames(6);
                Assert.Equal(2, p.bubbleAmount);

                // A full point of size 1 points at the nearest key.
                d.Mouse(512, 409);
                d.Frames(1);
                Assert.True(Near(d.Render(), pointer, 3, pointerColour) > 0);
            }
        }

        [Fact]
        public void ContinueResumesAtTheSaveWithItsCountsKeysAndFills()
        {
            using (GameDriver d = new GameDriver())
            {
                // Without a save file Continue does nothing.
                d.Click(512, 444);
                Assert.IsType<MainMenu>(d.Top);

                GameScreen game = d.NewGame();
                Player p = game.Player;
                SavePoint point = game.SavePoints.Single(s => s.Position.X == 570);
                // From the save point he walks over the bubbles and upgrades to the second key,
                // comes back and fills the point.
                d.Place(new Vector2(571, -0.6f));
                d.Mouse(912, 409);
                Assert.True(d.FramesUntil(() => p.KeysAcquired[1], 400));
                d.Place(new Vector2(570.4f, -0.6f));
                d.Mouse(512, 409, right: true);
                Assert.True(d.FramesUntil(() => point.Active, 120));
                d.Mouse(512, 409);
                d.Tap(Keys.Escape);
                Assert.True(d.FramesUntil(() => d.Top is MainMenu, 80));

                d.Click(512, 444);
                GameScreen resumed = d.GameScreen;
                Assert.NotSame(game, resumed);
                d.Frames(70);
                Player q = resumed.Player;
                Assert.Equal(570f, q.Position.X, 1);
                Assert.Equal(-0.5f, q.Position.Y, 1);
                Assert.Equal(new[] { 14, 24, 1, 1, 1, 1 }, new[] { q.bubbleAmount, q.totalBubbles, q.featherAmount, q.springAmount, q.spikeAmount, q.clawAmount });
                Assert.Equal(new[] { true, true, false, false, false, false, false }, q.KeysAcquired);
                Assert.Equal(new[] { 10, 0 }, resumed.SavePoints.OrderByDescending(s => s.Position.X).Select(s => s.BubbleTotal));

                // What he took is left out of the world: walking over the bubbles takes nothing.
                Assert.All(resumed.bubbles, b => Assert.Null(b.Body));
                Assert.NotNull(resumed.keys[2].Body);
                d.Mouse(912, 409);
                Assert.True(d.FramesUntil(() => q.Position.X > 577, 120));
                Assert.Equal(14, q.bubbleAmount);
            }
        }

        /// <summary>
        /// Puts him on the ground at a place, the mouse over him, and lets him come to rest.
        /// </summary>
        static void Stand(GameDriver d, Vector2 at)
        {
            d.Place(at);
            d.Mouse(512, 409);
            d.Frames(30);
        }

        /// <summary>
        /// From the ground under the black hole, a jump straight up into its void.
        /// </summary>
        static void JumpUnderTheHole(GameDriver d)
        {
            Stand(d, new Vector2(625, -0.5f));
            d.Click(512, 409);
        }

        [Fact]
        public void ABallPushedIntoTheBlackHoleOpensItAndFreesItsSpike()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                Player p = game.Player;
                Blackhole hole = game.blackholes[0];

                // While the hole is shut he bumps into it; the spike inside stays out of reach.
                JumpUnderTheHole(d);
                d.Frames(120);
                Assert.Equal(0, p.spikeAmount);

                // From the ledge west of the void he jumps at the ball, which drifts on to the hole.
                // The gate moving across his path may throw him off; then he jumps again.
                for (int tries = 0; tries < 8 && !hole.complete; tries++)
                {
                    Stand(d, new Vector2(613.5f, -3));
                    d.Mouse(832, 409);
                    d.FramesUntil(() => p.Position.X >= 614, 30);
                    d.Click(832, 409);
                    d.FramesUntil(() => hole.complete, 150);
                }
                Assert.True(hole.complete);
                Assert.Equal(1, hole.ballcounter);

                JumpUnderTheHole(d);
                Assert.True(d.FramesUntil(() => p.spikeAmount == 1, 90));
                Assert.Equal("spike", Main.audio.LastSFX);
                Assert.True(hole.Reward.Dead);
            }
        }

        [Fact]
        public void AllSevenKeysAtTheTreeWinAndTheFriendsDriftOutOfTheOpenedCage()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                Player p = game.Player;
                Friends[] friends = GameDriver.ObjectsOf<Friends>(game);
                Assert.Equal(14, friends.Length);
                for (int i = 0; i < 6; i++)
                    p.KeysAcquired[i] = true;

                // With six keys he walks into the tree and nothing happens. Meanwhile the friends
                // wander in the cage, passing through one another rather than pushing apart.
                d.Place(new Vector2(104, -0.6f));
                d.Mouse(112, 409);
                Assert.True(d.FramesUntil(() => p.Position.X < 95.5f, 150));
                d.Mouse(512, 409);
                d.Frames(30);
                Assert.False(GameScreen.victory);
                Assert.All(friends, f => Assert.InRange(Vector2.Distance(f.Position, new Vector2(100, 20)), 0f, 1f));

                p.KeysAcquired[6] = true;
                Assert.True(d.FramesUntil(() => GameScreen.victory, 5));

                // The top of the cage opens and they drift up through it onto the surface.
                d.Place(new Vector2(106, -0.6f));
                Assert.True(d.FramesUntil(() => friends.Count(f => f.Position.Y < 0) >= 7, 1200));
                Assert.All(friends.Where(f => f.Position.Y < 0), f => Assert.InRange(f.Position.X, 95f, 104f));
            }
        }

        [Fact]
        public void TakenFeathersAndSpikesShowOnThePauseScreen()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                Player p = game.Player;
                d.Place(new Vector2(584, -0.6f));
                d.Mouse(752, 409);
                Assert.True(d.FramesUntil(() => p.spikeAmount == 1, 120));
                Assert.Equal(1, p.featherAmount);

                d.Tap(Keys.P);
                Assert.Equal("PauseScreen", d.Top.GetType().Name);
                Color[] pause = d.Render();
                Color tile = ColourOf(d.Game.Content.Load<Texture2D>("Content//ui1"));
                // The spike count's tile stands at (210, 200), the feather count's at (420, 395).
                Assert.Equal(tile, pause[232 * 1024 + 242]);
                Assert.Equal(tile, pause[427 * 1024 + 452]);
                d.Tap(Keys.P);
                Assert.Same(game, d.Top);
            }
        }

        /// <summary>
        /// Walks at the wall from the ground west of it and returns how far east he got.
        /// </summary>
        static float WalkAtTheWall(GameDriver d, int frames)
        {
            Stand(d, new Vector2(626.5f, -0.5f));
            d.Mouse(752, 409);
            float furthest = 0;
            for (int i = 0; i < frames; i++)
            {
                d.Frames(1);
                furthest = Math.Max(furthest, d.GameScreen.Player.Position.X);
            }
            d.Mouse(512, 409);
            d.Frames(1);
            return furthest;
        }

        [Fact]
        public void SpikesBreakTheWallAndLeavingTheSectionPutsItBack()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                Player p = game.Player;
                // Just inside the wall's west side, on its frame.
                Vector2 frame = new Vector2(628.55f, -2);

                // Without a spike he bounces off it.
                Assert.InRange(WalkAtTheWall(d, 90), 627.9f, 628.1f);
                Assert.True(Near(d.Render(), frame, 1, Color.Honeydew) > 0);

                // With one, the wall's threshold, it breaks: he walks on and it fades out, its
                // panel with it.
                DestructableWallSource wall = GameDriver.ObjectsOf<DestructableWallSource>(game).Single();
                Color whole = d.CentrePixel(wall.Position, (batch, camera) => wall.Draw(batch));
                p.spikeAmount = 1;
                Assert.True(WalkAtTheWall(d, 90) > 630);
                Color fading = d.CentrePixel(wall.Position, (batch, camera) => wall.Draw(batch));
                d.Frames(300);
                Color gone = d.CentrePixel(wall.Position, (batch, camera) => wall.Draw(batch));
                Assert.True(whole.R > fading.R && fading.R > gone.R, whole + " " + fading + " " + gone);
                d.Place(new Vector2(626.5f, -0.6f));
                Assert.Equal(0, Near(d.Render(), frame, 1, Color.Honeydew));

                // After a visit to another section it stands whole again.
                d.Place(new Vector2(500, -0.6f));
                d.Frames(3);
                d.Place(new Vector2(626.5f, -0.6f));
                d.Frames(3);
                Assert.True(Near(d.Render(), frame, 1, Color.Honeydew) > 0);
                p.spikeAmount = 0;
                Assert.InRange(WalkAtTheWall(d, 90), 627.9f, 628.1f);
            }
        }
    }
}
