/*
 * A void is a half-transparent black circular sensor region. Its shared listener turns gravity off
 * for any non-void body that touches it and back on when the contact ends. On first contact it
 * also sets a player's Boost. While the contact persists it keeps InVoid set and gravity off, and
 * on exit it clears InVoid and Charging. LoadContent must run before any Void is built, because
 * the constructor reads the texture width.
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
    public class Void : PhysicsObject
    {
        public float radius;
        float Scale;

        public Void(World world, float radius, GraphicsDevice graphicsDevice)
            : base(world)
        {
            this.radius = radius;
            // This works out to a drawn width of 512 * Scale = 2 * radius * SCALE, the circle's
            // diameter in pixels. For example, radius 1 with SCALE 50 gives Scale 100 / 256.
            this.Scale = (radius * GameScreen.SCALE) / (0.5f * voidTexture.Width);
            CircleDef circ = new CircleDef();
            // The base shapes are replaced by one circle of the same radius.
            shapes.Clear();

            circ.Radius = radius;
            circ.Density = 0;
            circ.Friction = 0.0f;
            circ.Restitution = 0.0f;
            // As a sensor, the void lets bodies pass through while its contacts still reach the
            // listener.
            circ.IsSensor = true;

            shapes.Add(circ);
        }

        private static Texture2D voidTexture;

        public static void LoadContent(GraphicsDevice graphics)
        {
            voidTexture = DrawingHelper.CreateCircleTexture(graphics, 512, Color.Black);
        }

        public override void Update(float dt)
        {
            // Gravity is cleared on every update so the void itself never falls.
            Body.IgnoresGravity = true;
            base.Update(dt);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Alpha 128 draws the black circle half-transparent, and the centred origin places it
            // on the body position.
            spriteBatch.Draw(voidTexture, MPos, null, new Color(Color.White, (byte)128), 0, new Vector2(voidTexture.Width, voidTexture.Height) / 2f, Scale, SpriteEffects.None, 0);
        }

        public override string WriteData()
        {
            String data = "<Void>\n";
            data += this.Position.X + "\n";
            data += this.Position.Y + "\n";
            data += this.radius + "\n";
            return data;
        }

        /// <summary>
        /// A single static listener is shared by every void.
        /// </summary>
        public static VoidContactListener voidListener = new VoidContactListener();
    }

    public class VoidContactListener : ContactListener
    {
        public VoidContactListener()
        {
        }

        /// <summary>
        /// Contacts between two voids change nothing, because each branch requires exactly one side
        /// to be a Void.
        /// </summary>
        public override void Add(ContactPoint point)
        {
            if ((point.Shape1.GetBody().GetUserData() as Void) != null && ((point.Shape2.GetBody().GetUserData() as Void) == null))
            {
                point.Shape2.GetBody().IgnoresGravity = true;
            }
            if ((point.Shape2.GetBody().GetUserData() as Void) != null && ((point.Shape1.GetBody().GetUserData() as Void) == null))
            {
                point.Shape1.GetBody().IgnoresGravity = true;
            }
            if ((point.Shape2.GetBody().GetUserData() as Void) != null && (point.Shape1.GetBody().GetUserData() as Player) != null)
            {
                ((point.Shape1.GetBody().GetUserData() as Player)).Boost = true;
            }
            if ((point.Shape1.GetBody().GetUserData() as Void) != null && (point.Shape2.GetBody().GetUserData() as Player) != null)
            {
                ((point.Shape2.GetBody().GetUserData() as Player)).Boost = true;
            }
        }

        /// <summary>
        /// Persist runs for contacts that are still touching, so a player's gravity is switched off
        /// again on each step even if something else turned it back on.
        /// </summary>
        public override void Persist(ContactPoint point)
        {
            if ((point.Shape2.GetBody().GetUserData() as Void) != null && (point.Shape1.GetBody().GetUserData() as Player) != null)
            {
                Player player = (point.Shape1.GetBody().GetUserData() as Player);
                player.InVoid = true;
                player.Body.IgnoresGravity = true;
            }
            if ((point.Shape1.GetBody().GetUserData() as Void) != null && (point.Shape2.GetBody().GetUserData() as Player) != null)
            {
                Player player = ((point.Shape2.GetBody().GetUserData() as Player));
                player.InVoid = true;
                player.Body.IgnoresGravity = true;
            }
        }

        /// <summary>
        /// Leaving any void turns gravity back on. A player still touching another void has it
        /// cleared again when that contact persists.
        /// </summary>
        public override void Remove(ContactPoint point)
        {
            if ((point.Shape1.GetBody().GetUserData() as Void) != null && ((point.Shape2.GetBody().GetUserData() as Void) == null))
            {
                point.Shape2.GetBody().IgnoresGravity = false;
            }
            if ((point.Shape2.GetBody().GetUserData() as Void) != null && ((point.Shape1.GetBody().GetUserData() as Void) == null))
            {
                point.Shape1.GetBody().IgnoresGravity = false; 
            }
            if ((point.Shape1.GetBody().GetUserData() as Void) != null && (point.Shape2.GetBody().GetUserData() as Player) != null)
            {
                ((point.Shape2.GetBody().GetUserData() as Player)).InVoid = false;
                ((point.Shape2.GetBody().GetUserData() as Player)).Charging = false;
            }
            if ((point.Shape2.GetBody().GetUserData() as Void) != null && (point.Shape1.GetBody().GetUserData() as Player) != null)
            {
                ((point.Shape1.GetBody().GetUserData() as Player)).InVoid = false;
                ((point.Shape1.GetBody().GetUserData() as Player)).Charging = false;
            }
        }
    }
}
