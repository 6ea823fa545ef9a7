using System;
using Microsoft.Xna.Framework;
using Restibo.Common;
using Restibo.ScreenSystem;
using Xunit;

namespace Restibo.Tests
{
    /// <summary>
    /// Moving about the tutorial and the level's first objects with the mouse, as a player does.
    /// </summary>
    public class MovementTests
    {
        static readonly Color TerrainColor = new Color(120, 110, 70), PlayerColor = new Color(232, 214, 120), Black = new Color(0, 0, 0);

        /// <summary>
        /// Places the player as a teleport does. The frame after it still reads the mouse through
        /// the old camera, so the mouse is put where he now stands for that frame, then on him at
        /// the screen centre (512, 409) with the given buttons.
        /// </summary>
        void Teleport(GameDriver d, Vector2 position, bool left = false, bool right = false)
        {
            d.GameScreen.Player.Position = position;
            d.MouseAtWorld(position);
            d.Frames(1);
            d.Mouse(512, 409, left, right);
        }

        /// <summary>
        /// The colour drawn at a world point, where the camera of the last render shows it.
        /// </summary>
        Color At(Color[] pixels, Vector2 world)
        {
            Vector2 screen = world * GameScreen.SCALE + GameScreen.Camera;
            return pixels[(int)screen.Y * 1024 + (int)screen.X];
        }

        static bool Near(Color c, Color expected)
        {
            return Math.Abs(c.R - expected.R) <= 8 && Math.Abs(c.G - expected.G) <= 8 && Math.Abs(c.B - expected.B) <= 8;
        }

        /// <summary>
        /// A void is black at half alpha over the backdrop, so its pixel is a dim grey.
        /// </summary>
        static bool VoidGrey(Color c)
        {
            return c.R > 60 && c.R < 140 && Math.Abs(c.G - c.B) <= 8 && c.B > 60 && c.B < 140;
        }

        [Fact]
        public void NewGameDrawsTheTutorialWhereItStandsAndFollowsTheCamera()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                Player player = game.Player;

                // At the start the camera shows the shaft floor and the underside of tutPlat2.
                Color[] px = d.Render();
                Assert.Equal(512 - player.Position.X * 50, GameScreen.Camera.X, 1);
                Assert.Equal(409 - player.Position.Y * 50, GameScreen.Camera.Y, 1);
                Assert.True(Near(At(px, new Vector2(560, 31)), TerrainColor));
                Assert.True(Near(At(px, new Vector2(560, 21.7f)), TerrainColor));
                Assert.False(Near(At(px, new Vector2(560, 25)), TerrainColor));
                Assert.True(Near(px[409 * 1024 + 512], PlayerColor));

                // Up in the void of the anchor: tutPlat4, tutPlat5, both voids and the anchor.
                player.Position = new Vector2(551, 12);
                px = d.Render();
                Assert.Equal(new Vector2(-551 * 50 + 512, -12 * 50 + 409), GameScreen.Camera);
                Assert.True(Near(px[409 * 1024 + 512], PlayerColor));
                Assert.True(Near(At(px, new Vector2(545, 13.5f)), TerrainColor));
                Assert.True(Near(At(px, new Vector2(543, 8.5f)), TerrainColor));
                Assert.True(VoidGrey(At(px, new Vector2(552.5f, 11))));
                Assert.True(VoidGrey(At(px, new Vector2(561, 15))));
                Assert.True(Near(At(px, new Vector2(551, 9)), Black));
                Vector2 anchorOnScreen = new Vector2(551, 9) * 50 + GameScreen.Camera;

                // Two units to the left the anchor is drawn 100 pixels further right.
                player.Position = new Vector2(549, 12);
                px = d.Render();
                Assert.True(Near(At(px, new Vector2(551, 9)), Black));
                Assert.True(VoidGrey(px[(int)anchorOnScreen.Y * 1024 + (int)anchorOnScreen.X]));

                // The mountains of the shaft and tutPlat1.
                player.Position = new Vector2(548, 27);
                px = d.Render();
                Assert.True(Near(At(px, new Vector2(545.5f, 25)), Black));
                player.Position = new Vector2(546, 6);
                px = d.Render();
                Assert.True(Near(At(px, new Vector2(543.5f, 4)), Black));
                Assert.True(Near(At(px, new Vector2(555, 3.5f)), TerrainColor));

                // The save point beside the shaft.
                player.Position = new Vector2(574, -2);
                px = d.Render();
                Assert.True(Near(At(px, new Vector2(570, -0.57f)), new Color(150, 200, 230)));
                Assert.True(Near(At(px, new Vector2(574, 1)), TerrainColor));

                // The key tree far to the west is drawn once its section is the player's.
                Teleport(d, new Vector2(92.5f, -4));
                px = d.Render();
                Assert.True(Near(At(px, new Vector2(92.5f, -9)), new Color(110, 140, 90)));
                Assert.True(Near(At(px, new Vector2(92.5f, 1)), TerrainColor));
            }
        }

        [Fact]
        public void ThePlayerWalksWhereTheMouseSteersAndJumpsHigherWithEachSpring()
        {
            using (GameDriver d = new GameDriver())
            {
                Player player = d.NewGame().Player;
                Assert.True(player.IsGrounded);
                Assert.InRange(player.Position.Y, 29.45f, 29.55f);

                // 160 pixels left of him on screen: two units a second to the left, on the floor.
                d.Mouse(352, 409);
                d.Frames(30);
                Assert.Equal(-2f, player.Body.GetLinearVelocity().X, 2);
                Assert.InRange(player.Position.X, 564.8f, 565.2f);
                Assert.True(player.IsGrounded);
                d.Mouse(512, 409);
                d.Frames(5);

                float[] rise = new float[2];
                for (int springs = 0; springs < 2; springs++)
                {
                    player.springAmount = springs;
                    float start = player.Position.Y, top = start;
                    d.Click(512, 409);
                    Assert.False(player.IsGrounded);
                    // Up and back down onto the floor, resting there after the bounces.
                    Assert.True(d.FramesUntil(() =>
                    {
                        top = Math.Min(top, player.Position.Y);
                        return player.IsGrounded && Math.Abs(player.Body.GetLinearVelocity().Y) < 0.01f;
                    }, 300));
                    Assert.InRange(player.Position.Y, 29.45f, 29.55f);
                    rise[springs] = start - top;
                }
                // Impulse 7, then 9, on a mass of about 0.785 under gravity 10.
                Assert.InRange(rise[0], 3.7f, 4.1f);
                Assert.InRange(rise[1], 6.3f, 6.7f);
            }
        }

        [Fact]
        public void GlidingCapsTheFallLowerWithEachFeatherAndShedsFeathers()
        {
            using (GameDriver d = new GameDriver())
            {
                Player player = d.NewGame().Player;
                for (int feathers = 0; feathers < 2; feathers++)
                {
                    player.featherAmount = feathers * 2;
                    Teleport(d, new Vector2(575, -9), false, true);
                    d.Frames(45);
                    // The cap, plus the one step of gravity taken after it.
                    Assert.Equal(5 - feathers * 2 + 10f / 60, player.Body.GetLinearVelocity().Y, 2);
                    Assert.Equal(0f, player.Body.GetLinearVelocity().X, 2);
                    Assert.False(player.IsGrounded);
                }
                // The mouse steers him sideways, 80 pixels to a unit a second.
                d.Mouse(672, 409, false, true);
                d.Frames(1);
                Assert.Equal(2f, player.Body.GetLinearVelocity().X, 2);

                // Feathers (200, 190, 150) trail above him as he glides down.
                Color[] px = d.Render();
                int feather = 0;
                for (int y = 250; y < 384; y++)
                    for (int x = 440; x < 584; x++)
                        if (Near(px[y * 1024 + x], new Color(200, 190, 150)))
                            feather++;
                Assert.True(feather > 100, feather + " feather pixels");
            }
        }

        [Fact]
        public void TheClawHangsHimInAMountainOnAChainAndLettingGoFlingsHim()
        {
            using (GameDriver d = new GameDriver())
            {
                Player player = d.NewGame().Player;
                // Walk left along the floor to below mountain m1, jump up into it and click there.
                d.Mouse(0, 409);
                Assert.True(d.FramesUntil(() => player.Position.X < 546, 240));
                d.Mouse(512, 409);
                d.Frames(2);
                d.Click(512, 409);
                Assert.True(d.FramesUntil(() => player.OnMountain && !player.IsGrounded, 60));
                Assert.False(player.Hanging);
                Vector2 at = player.Position;
                d.Mouse(512, 409, true);
                d.Frames(1);
                Assert.True(player.Hanging);
                Assert.Equal("clawed", Main.audio.LastSFX);
                Assert.InRange(Vector2.Distance(player.Claw_Location, at), 0, 0.3f);

                // The camera holds the claw at the centre; dragging three units right pulls him out
                // until the chain forms past sqrt(6) units, and then it holds him there.
                d.Mouse(662, 409, true);
                d.Frames(20);
                float chain = Vector2.Distance(player.Position, player.Claw_Location);
                Assert.InRange(chain, (float)Math.Sqrt(6), 3f);
                d.Frames(20);
                Assert.Equal(chain, Vector2.Distance(player.Position, player.Claw_Location), 2);
                Assert.True(player.Position.X > player.Claw_Location.X);

                // Letting go flings him back along the chain, past the claw, with gravity back.
                Vector2 claw = player.Claw_Location;
                d.Mouse(662, 409);
                d.Frames(1);
                Assert.False(player.Hanging);
                Assert.False(player.Body.IgnoresGravity);
                Assert.InRange(player.Body.GetLinearVelocity().X, -chain * 5 / 0.785f - 1, -chain * 5 / 0.785f + 1);
                d.Frames(15);
                Assert.True(player.Position.X < claw.X - 1);
            }
        }

        [Fact]
        public void HoldingTheLeftButtonNearAnAnchorSwingsHimRoundItUntilLetGo()
        {
            using (GameDriver d = new GameDriver())
            {
                Player player = d.NewGame().Player;
                Vector2 anchor = new Vector2(551, 9);
                // Drop beside the anchor with the left button held.
                Teleport(d, new Vector2(553.5f, 5), true);
                Assert.True(d.FramesUntil(() => player.orbitJoint != null, 90));
                Assert.Equal("anchor", Main.audio.LastSFX);
                float radius = Vector2.Distance(player.Position, anchor);
                Assert.InRange(radius, 1, 3);

                double swept = 0, angle = Math.Atan2(player.Position.Y - anchor.Y, player.Position.X - anchor.X);
                for (int i = 0; i < 60; i++)
                {
                    d.Frames(1);
                    Assert.Equal(radius, Vector2.Distance(player.Position, anchor), 2);
                    Assert.True(player.Body.GetLinearVelocity().Length() >= 6.99f);
                    double next = Math.Atan2(player.Position.Y - anchor.Y, player.Position.X - anchor.X);
                    swept += Math.Abs(Math.IEEERemainder(next - angle, 2 * Math.PI));
                    angle = next;
                }
                Assert.True(swept > 2.2, swept + " radians swept");

                d.Mouse(512, 409);
                d.Frames(1);
                Assert.Null(player.orbitJoint);
                d.Frames(15);
                Assert.True(Vector2.Distance(player.Position, anchor) > radius + 0.3f);
            }
        }

        [Fact]
        public void InsideAVoidHeFloatsAndARightClickBoostsHim()
        {
            using (GameDriver d = new GameDriver())
            {
                Player player = d.NewGame().Player;
                // Dropped from rest just above void v1, he enters it slower than the boost speed.
                Teleport(d, new Vector2(563.5f, 9.6f));
                Assert.True(d.FramesUntil(() => player.InVoid, 30));
                Vector2 v = Utils.Convert(player.Body.GetLinearVelocity());
                Assert.InRange(v.Y, 2f, 2.95f);
                d.Frames(20);
                Assert.True(player.Body.IgnoresGravity);
                Assert.Equal(v.Y, player.Body.GetLinearVelocity().Y, 3);

                d.Click(512, 409, true);
                Assert.Equal(3f, player.Body.GetLinearVelocity().Length(), 2);
                Assert.True(player.Body.GetLinearVelocity().Y > 0);
                Assert.True(player.InVoid);
            }
        }

        [Fact]
        public void TheVoidGateGoesBackAndForthAndHeFloatsInsideIt()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                Player player = game.Player;
                VoidGate gate = GameDriver.ObjectsOf<VoidGate>(game)[0];
                float min = float.MaxValue, max = float.MinValue, path = 0;
                Vector2 last = gate.Position;
                for (int i = 0; i < 400; i++)
                {
                    d.Frames(1);
                    Assert.Equal(-7f, gate.Position.Y, 3);
                    path += Vector2.Distance(last, gate.Position);
                    last = gate.Position;
                    min = Math.Min(min, last.X);
                    max = Math.Max(max, last.X);
                }
                // Two units a second, turning at both ends.
                Assert.InRange(path, 13.2f, 13.34f);
                Assert.InRange(min, 611f, 611.05f);
                Assert.InRange(max, 616.95f, 617f);

                // Put in the gate, he floats at his height until it has moved on, then falls.
                Teleport(d, gate.Position);
                Assert.True(d.FramesUntil(() => player.InVoid, 5));
                float y = player.Position.Y;
                d.Frames(20);
                Assert.True(player.InVoid);
                Assert.Equal(y, player.Position.Y, 2);
                Assert.True(d.FramesUntil(() => !player.InVoid, 120));
                d.Frames(10);
                Assert.True(player.Body.GetLinearVelocity().Y > 1);
            }
        }
    }
}
