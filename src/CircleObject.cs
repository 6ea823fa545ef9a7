/*
 * Builds a physics object with one circular shape whose radius comes from its texture, draws that
 * texture centred and rotated on the body, and writes its position and material values as tagged
 * text; subclasses may change or replace the shape it leaves in the shapes list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Collision;
using Box2DX.Common;
using Box2DX.Dynamics;
using Restibo.Common;

namespace Restibo
{
    public class CircleObject : PhysicsObject
    {
        protected Texture2D texture;
        protected float radius;

        protected float Density, Friction, Restitution;

        public CircleObject(World world, Texture2D texture, float density, float friction, float restitution)
            : base(world) 
        {
            this.texture = texture;

            Density = density;
            Friction = friction;
            Restitution = restitution;

            // Radius in physics units is the texture width divided by 100, so a 64-pixel-wide
            // texture gives 0.64; the texture must already be loaded because its width is read
            // here.
            radius = texture.Width / 100f;

            CircleDef circle = new CircleDef();
            circle.Radius = radius;
            circle.Density = density;
            circle.Friction = friction;
            circle.Restitution = restitution;
            shapes.Add(circle);
        }

        public float Radius
        {
            get { return radius; }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Origin at the texture's centre, so the sprite sits centred on MPos and turns about
            // that point by Angle.
            Vector2 origin = new Vector2(texture.Width, texture.Height) / 2;
            spriteBatch.Draw(texture, MPos, null, Color.White, Angle, origin, 1.0f, SpriteEffects.None, 0);

            base.Draw(spriteBatch);
        }

        public override string WriteData()
        {
            string write = "<CircleObject>\n";
            write += "[Position=(" + Position.X + "," + Position.Y + ")]\n";
            write += "[Density=" + Density + "]\n";
            write += "[Friction=" + Friction + "]\n";
            write += "[Restitution=" + Restitution + "]\n";
            write += "</CircleObject>\n";
            return write;
        }

    }
}
