/*
 * A round target in the physics world that counts the balls touching it and, once enough have
 * arrived, removes its body and stops drawing. The private contact listener raises ballcounter and
 * flags each ball, Update compares the count with ballsNeeded and destroys the body, and Draw
 * fades the sprite as the count grows. LoadContent must run before any Draw, because the sprite
 * texture is a static field shared by every hole. WriteData turns a hole back into text lines.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Restibo.DrawingSystem;

using Box2DX.Collision;
using Box2DX.Dynamics;
using Box2DX.Common;
using Restibo.ScreenSystem;

namespace Restibo.Common
{
    public class Blackhole: CircleObject
    {
        public Int32 ballcounter = 0;
        public Int32 ballsNeeded;

        public Boolean complete;

        private static Texture2D BHTexture;

        private PowerUp reward;

        public PowerUp Reward
        {
            get { return this.reward; }
        }
        /// <summary>
        /// Box2D may report either body as Shape1, so Add checks both orders; each contact point
        /// between this hole and a Ball flags the ball and adds one to the count.
        /// </summary>
        private class BlackHoleContactListener : ContactListener
        {
            Blackhole bh;

            public BlackHoleContactListener(Blackhole b)
            {
                this.bh = b;
            }

            public override void Add(ContactPoint point)
            {
                if (point.Shape1.GetBody().GetUserData() == bh
                    && point.Shape2.GetBody().GetUserData() is Ball)
                {
                    Ball tempBall = (Ball)point.Shape2.GetBody().GetUserData();
                    tempBall.inHole = true;
                    bh.ballcounter++;

                }
                if (point.Shape2.GetBody().GetUserData() == bh
                    && point.Shape1.GetBody().GetUserData() is Ball)
                {
                    Ball tempBall = (Ball)point.Shape1.GetBody().GetUserData();
                    tempBall.inHole = true;
                    bh.ballcounter++;
                }
            }
        }

        public Blackhole(World world, float radius, GraphicsDevice graphicsDevice, int ballsNeeded, PowerUp reward)
            : base(world, DrawingHelper.CreateCircleTexture(graphicsDevice, (int)(radius * GameScreen.SCALE), 1, Color.Black, Color.Black), 0, 0, 0)
        {
            // The radius field is set from the generated texture's width, while the physics circle
            // below uses the radius argument as given.
            this.radius = texture.Width / 100f;
            this.ballsNeeded = ballsNeeded;
            this.reward = reward;

            complete = false;

            CircleDef circle = new CircleDef();
            // Clearing first leaves exactly one shape, this circle, on the body.
            shapes.Clear();
            //constants
            circle.Radius = radius;
            // Zero density with a non-sensor circle gives the hole a solid collision shape whose
            // contacts reach the listener.
            circle.Density = 0f;
            circle.Friction = 0.0f;
            circle.Restitution = 0.0f;
            circle.IsSensor = false;

            shapes.Add(circle);

            // Each hole adds its own listener; the world keeps every listener it is given.
            world.SetContactListener(new BlackHoleContactListener(this));
        }

        public override void Update(float dt)
        {
            //Destroy body here
            if (!complete)
            {   
                // complete makes sure the body is destroyed once, when the count first reaches
                // ballsNeeded, even if it steps past it.
                if (ballcounter >= ballsNeeded)
                {
                    complete = true;
                    world.DestroyBody(Body);
                }
            }
            base.Update(dt);
        }

        public static void LoadContent(ContentManager content)
        {
            BHTexture = content.Load<Texture2D>("Content\\BlackHole");
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Alpha is the fraction of balls still needed: with ballsNeeded 4 and ballcounter 1,
            // 255 * 3 / 4 = 191.25, cast to 191.
            if (!complete)
                spriteBatch.Draw(BHTexture, MPos, null,
                    new Color(Color.White,
                            (byte)(255 * (float)(ballsNeeded - ballcounter) / (float)ballsNeeded)),
                            0.0f, new Vector2(BHTexture.Width, BHTexture.Height) / 2, 1.0f, SpriteEffects.None, 0);
        }

        
        public override string WriteData()
        {
            // Writes one value per line: tag, X, Y, radius, ballsNeeded, then the reward type
            // name; a reward that matches none of the five types adds no name line.
            string toReturn = "<BlackHole>\n";

            toReturn += (this.Position.X + "\n");
            toReturn += (this.Position.Y + "\n"); 
            toReturn += (this.radius + "\n");
            toReturn += (this.ballsNeeded + "\n");
            if (this.Reward is Bubble)
                toReturn += "Bubble\n";
            else if (this.Reward is ClawP)
                toReturn += "Claw\n";
            else if (this.Reward is Feather)
                toReturn += "Feather\n";
            else if (this.Reward is Spike)
                toReturn += "Spike\n";
            else if (this.Reward is Spring)
                toReturn += "Spring\n";

            return toReturn;
        }
    
    }
}
