/*
 * A translucent ball drawn at reduced scale, built on the circle object with density 5 and no
 * friction or bounce; its shared texture comes from LoadContent, which must run before any Ball is
 * built, since the base constructor reads the texture's width.
 */
using Box2DX.Collision;
using Box2DX.Common;
using Box2DX.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Restibo.Common
{
    public class Ball : CircleObject
    {
        static Texture2D BallTexture;

        public Ball(World world,int radius)
            : base(world, BallTexture, 5f, 0f, 0f)
        {
            this.radius = texture.Width / 100f;

            CircleDef circle = new CircleDef();
            // Drops the shape the base constructor added and adds one with the same values but
            // IsSensor set to false, so the body keeps a single solid circle.
            shapes.Clear();
            circle.Radius = radius;
            circle.Density = 5f;
            circle.Friction = 0f;
            circle.Restitution = 0f;
            circle.IsSensor = false;
            shapes.Add(circle);
            inHole = false;
        }
        //Used to see if the ball has made it in the hole
        public bool inHole;

        //Laod the content
        public static void LoadContent(ContentManager content)
        {
            BallTexture = content.Load<Texture2D>(@"Content\Ball");
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Drawn at 0.4 scale and half alpha, with no rotation and without calling base Draw.
            spriteBatch.Draw(texture, MPos, null, new Color(Color.White, (byte)128), 0, new Vector2(texture.Width, texture.Height) / 2, 0.4f, SpriteEffects.None, 0);
        }
    }
}
