/*
 * Moves a gravity-free circle body by a small random impulse on each update, adds an upward push
 * once GameScreen.victory is set, and caps its speed at MAX_SPEED. FriendsContactFilter stops two
 * friends from colliding with each other and lets every other pair collide.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Collision;
using Box2DX.Common;
using Box2DX.Dynamics;
using Restibo.ScreenSystem;

namespace Restibo.Common
{
    /// <summary>
    /// A small floating circle that wanders by small random impulses; after victory it drifts up,
    /// out of the cage.
    /// </summary>
    public class Friends : CircleObject
    {
        /// <summary>
        /// WANDER bounds each impulse component to between -0.05 and 0.05. DRIFT is taken off Y,
        /// which points down on screen, so the push is upward.
        /// </summary>
        const float WANDER = 0.05f, DRIFT = 0.02f, MAX_SPEED = 2f;
        static Texture2D friendTexture;
        static Random rand = new Random();
        public static FriendsContactFilter fcf = new FriendsContactFilter();

        public Friends(World world, int radius)
            : base(world, friendTexture, 1f, 0f, 0.5f)
        {
            ((CircleDef)shapes[0]).Radius = radius;
            this.radius = radius;
        }

        public static void LoadContent(ContentManager content)
        {
            friendTexture = content.Load<Texture2D>("Content//Friends");
        }

        public override void Update(float dt)
        {
            Body.IgnoresGravity = true;
            Vec2 impulse = new Vec2((float)(rand.NextDouble() * 2 - 1) * WANDER, (float)(rand.NextDouble() * 2 - 1) * WANDER);
            if (GameScreen.victory)
                impulse.Y -= DRIFT;
            Body.ApplyImpulse(impulse, Body.GetWorldCenter());
            Vec2 velocity = Body.GetLinearVelocity();
            // Example: a velocity of (3, 4) has length 5, normalizes to (0.6, 0.8) and is set to
            // (1.2, 1.6), which has length 2.
            if (velocity.Length() > MAX_SPEED)
            {
                velocity.Normalize();
                Body.SetLinearVelocity(velocity * MAX_SPEED);
            }
            base.Update(dt);
        }
    }

    /// <summary>
    /// Friends pass through one another.
    /// </summary>
    public class FriendsContactFilter : ContactFilter
    {
        public override bool ShouldCollide(Shape shape1, Shape shape2)
        {
            // This returns false only when the user data of both bodies is Friends.
            return !(shape1.GetBody().GetUserData() is Friends && shape2.GetBody().GetUserData() is Friends);
        }
    }
}
