/*
 * A box-shaped wall with a strength threshold, built static when stat is set and dynamic
 * otherwise. Switching its shapes to sensors marks it destroyed, and Draw then fades it out while
 * Update counts the shard timer down. All walls share one static 256x256 texture, which
 * LoadContent must create before any wall is drawn. WriteData emits the position, size and
 * threshold.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Restibo.DrawingSystem;
using Box2DX.Dynamics;
using Box2DX.Collision;
using Restibo.ScreenSystem;

namespace Restibo.Common
{
    public class DestructableWall : PhysicsObject
    {
        public DestructableWallSource ds;
        Vector2 size;
        /// <summary>
        /// Besides being saved, threshold sets the grey of the inner panel drawn in Draw.
        /// </summary>
        int threshold;
        bool destroyed;
        bool fade;
        Vector2 origin = new Vector2(0f, 0f);
        Vector2 pos = new Vector2(0f, 0f);
        const int RECOVER_TIME = 100;
        int RecoverTimer = -1;
        const int SHARD_TIME = 300;
        /// <summary>
        /// -1 means no fade is running; Update only decrements positive values, so the timer rests
        /// at 0 after a fade.
        /// </summary>
        int ShardTimer = -1;
        Vector2 OriginalPosition = new Vector2(0f, 0f);
        public DestructableWall(World world, float width, float height, GraphicsDevice graphicsDevice, int th, bool stat, DestructableWallSource ds)
            : base(world)
        {
            this.ds = ds;
            size = new Vector2(width, height);
            threshold = th;
            destroyed = false;
            PolygonDef boxDef = new PolygonDef();
            // SetAsBox takes half extents, so the box spans the full width by height.
            boxDef.SetAsBox(width / 2, height / 2);
            if (stat)
            {
                boxDef.Density = 0;   //makes sure wall is static
            }
            else
            {
                boxDef.Density = 1.0f;
            }
            boxDef.Friction = 0.0f;
            // A restitution of 1 makes bodies rebound off the wall without losing speed.
            boxDef.Restitution = 1.0f;
            // The user data lets contact code recover this wall from a shape.
            boxDef.UserData = this;
            shapes.Add(boxDef);
        }

        private static Texture2D wallTexture;
        
        public static void LoadContent(GraphicsDevice graphics)
        {
            // The 256x256 size matches the 256 divisor used to scale this texture in Draw.
            wallTexture = DrawingHelper.CreateRectangleTexture(graphics, 256, 256, Color.Honeydew);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Centring the origin makes rotation by Angle turn around the body's position.
            origin = new Vector2(wallTexture.Width, wallTexture.Height) / 2f;
            pos = MPos;
            Color tempcolor = Color.White;
            if (destroyed && !fade)
            {
                // The alpha follows the shard timer: 300 / 8 gives 37, falling to 0 as the timer
                // runs out.
                tempcolor = new Color(Color.White, (byte)(ShardTimer/8));
            }
            if (fade)
            {
                tempcolor = new Color(Color.White, (byte)(255 - (RecoverTimer*2)));
            }
            // Multiplying size by SCALE / 256 stretches the 256-pixel texture to the wall's size
            // on screen.
            spriteBatch.Draw(wallTexture, pos, null, tempcolor, Angle, origin, new Vector2(size.X * GameScreen.SCALE/256, size.Y * GameScreen.SCALE/256), SpriteEffects.None, .05f);
            // Inner panel at 40/256 is 80% of the outer one, leaving a border. Its grey is 255 *
            // (11 - threshold) / 11: 0 is white, 11 is black, 5 gives 139. It fades with the frame.
            spriteBatch.Draw(wallTexture, pos, null, new Color((byte)(255f * (11f - threshold) / 11f), (byte)(255f * (11f - threshold) / 11f), (byte)(255f * (11f - threshold) / 11f), tempcolor.A), Angle, origin, new Vector2(size.X * 40 / 256, size.Y * 40 / 256), SpriteEffects.None, .05f);
            
        }

        /// <summary>
        /// Every shape on the body is switched, not just the first. The destroyed flag follows the
        /// sensor state and drives the fade in Draw, which runs for SHARD_TIME updates.
        /// </summary>
        public void setSensor(bool b)
        {
            // Walks the body's shape linked list through GetNext. It expects the body to have at
            // least one shape.
            Box2DX.Collision.Shape bodyShape = Body.GetShapeList();
            bodyShape.IsSensor = b;

            while (bodyShape.GetNext() != null)
            {
                bodyShape = bodyShape.GetNext();
                bodyShape.IsSensor = b;
            }
            destroyed = b;
            // The timer restarts whether the wall is being switched to a sensor or back.
            ShardTimer = SHARD_TIME;
        }

        public override void Update(float dt)
        {
            // Gravity is cleared on every update, so even a dynamic wall does not fall.
            Body.IgnoresGravity = true;
            if (ShardTimer > 0)
                ShardTimer--;
            base.Update(dt);
        }

        public override String WriteData()
        {
            String data = "<DestructableWall>\n";
            data += this.Position.X + "\n";
            data += this.Position.Y + "\n";
            data += this.size.X + "\n";
            data += this.size.Y + "\n";
            data += this.threshold + "\n";
            return data;
        }
    }
}
