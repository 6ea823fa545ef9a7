/*
 * Moves a Void back and forth along the segment from start to end at SPEED world units a second
 * and draws it as a half-transparent gate texture. The position is derived on each update from the
 * distance travelled, which is kept modulo one round trip, 2 × length.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Dynamics;

namespace Restibo.Common
{
    /// <summary>
    /// A void that travels back and forth between two points.
    /// </summary>
    public class VoidGate : Void
    {
        const float SPEED = 2f;
        static Texture2D gateTexture;

        Vector2 start, end;
        float travelled;

        public VoidGate(World world, float radius, GraphicsDevice graphicsDevice, Vector2 start, Vector2 end)
            : base(world, radius, graphicsDevice)
        {
            this.start = start;
            this.end = end;
            Position = start;
        }

        public static void LoadContent(ContentManager content)
        {
            gateTexture = content.Load<Texture2D>("Content//VoidGate");
        }

        public override void Update(float dt)
        {
            float length = Vector2.Distance(start, end);
            // Example: start (0,0) and end (4,0) give a length of 4. A travelled distance of 6
            // lies in the return half, so along = 8 - 6 = 2 and the position becomes (2,0).
            travelled = (travelled + SPEED * dt) % (2 * length);
            // Out for the first length travelled, back for the second.
            float along = travelled <= length ? travelled : 2 * length - travelled;
            Position = start + (end - start) * (along / length);
            base.Update(dt);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(gateTexture, MPos, null, new Color(Color.White, (byte)128), 0, new Vector2(gateTexture.Width, gateTexture.Height) / 2f, radius * 100f / gateTexture.Width, SpriteEffects.None, 0);
        }

        public override string WriteData()
        {
            // Start and end stand in for a position line, which is why DataParser reads no
            // position before this tag's values.
            return "<VoidGate>\n" + start.X + "\n" + start.Y + "\n" + end.X + "\n" + end.Y + "\n" + radius + "\n";
        }
    }
}
