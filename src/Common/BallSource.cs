/*
 * Keeps one ball parked on a firebrick sensor circle. The ball is added asleep with gravity off.
 * Update snaps it back to the source while it has no velocity. Once it moves with gravity on,
 * Update puts it back to sleep at the source after a few updates. When the ball reports being in a
 * hole, it is removed from the world and the source stops tracking it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Dynamics;
using Box2DX.Collision;
using Restibo.DrawingSystem;
using Restibo.ScreenSystem;

namespace Restibo.Common
{
    public class BallSource : CircleObject
    {
        Ball b;
        int r;
        int balltimer = 0;
        
        public BallSource(World world, float radius, GraphicsDevice graphicsDevice) 
            : base(world, DrawingHelper.CreateCircleTexture(graphicsDevice, (int)(radius * GameScreen.SCALE), 1, Color.Firebrick, Color.Firebrick), 0, 0, 0)
        {
            // The stored radius is recomputed from the width of the generated texture, not copied
            // from the argument.
            this.radius = texture.Width / 100f;

            r = (int)radius;
            this.world = world;
            CircleDef circ = new CircleDef();
            // The base shapes are replaced by a single zero-density sensor circle, so bodies pass
            // through the source itself.
            shapes.Clear();
            circ.Radius = radius;
            circ.Density = 0;
            circ.Friction = 0.0f;
            circ.Restitution = 0.0f;
            circ.IsSensor = true;
            shapes.Add(circ);
            // The ball's radius is truncated to an int, so 1.7 becomes 1.
            b = new Ball(world, (int)radius);
            AddBall();
        }

        public void AddBall()
        {
            b.AddToWorld();
            b.Body.PutToSleep();
            b.Body.IgnoresGravity = true;
        }

        public override void Update(float dt)
        {
            if (b != null)
            {
                // The branch order matters: hole removal wins, then a still ball is pinned to the
                // source, and only a moving ball with gravity counts towards the timer.
                if (b.inHole)
                {
                    b.RemoveFromWorld();
                    b = null;
                }
                else if (b.Body.GetLinearVelocity().LengthSquared() == 0)
                {
                    b.Position = Position;
                }
                else if (!b.Body.IgnoresGravity)
                {
                    // The check runs before the increment, so a moving ball is reset on its
                    // seventh counted update (balltimer 0 through 6).
                    if (balltimer > 5)
                    {
                        SleepBall();
                    }
                    balltimer++;
                }
            }
            base.Update(dt);
        }

        /// <summary>
        /// Teleports the ball back onto the source, freezes it and clears the timer; it does
        /// nothing once the ball has gone into a hole.
        /// </summary>
        public void SleepBall()
        {
            if (b != null)
            {
                b.Body.PutToSleep();
                b.Body.SetXForm(Utils.Convert(this.Position), 0);
                b.Body.IgnoresGravity = true;
                balltimer = 0;
            }
        }

        /// <summary>
        /// Only the ball is drawn; the source's own texture is not drawn here.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (b != null)
            {
                b.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Writes a tag line followed by X, Y and radius, each on its own line.
        /// </summary>
        public override string WriteData()
        {
            String data = "<BallSource>\n";
            data += this.Position.X + "\n";
            data += this.Position.Y + "\n";
            data += this.radius + "\n";
            return data;
        }
    }
}
