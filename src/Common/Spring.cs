/*
 * A spring pickup that raises the player's spring count and plays the spring sound, with the same
 * shared counting as the claw: count rises for each spring built, falls once when each is taken,
 * and a thought bubble is drawn beside every spring while count equals six. LoadContent resets
 * count before a level's springs are built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Box2DX.Dynamics;

namespace Restibo.Common
{
    public class Spring : PowerUp
    {
        static Texture2D springTexture;
        static Texture2D springBubble;
        //Bubble stuff
        static int count = 0;
        /// <summary>
        /// Set to full when the sixth spring is built and never lowered, so the bubble is opaque
        /// whenever it shows.
        /// </summary>
        static int alpha = 0;
        bool countCheck = true;
        public Spring(World world)
            : base(world, springTexture)
        {
            count++;
            if (count == 6)
            {
                alpha = 255;
            }
        }

        public static void LoadContent(ContentManager content)
        {
            // Called before each game's level is read, so count starts again from the new springs.
            count = 0;
            springTexture = content.Load<Texture2D>(@"Content\Restibo\Spring");
            springBubble = content.Load<Texture2D>(@"Content\Thoughts\t_16");
        }

        public override void givePowers(Player pl)
        {
            pl.springAmount++;
            // givePowers lowers count here and clears countCheck, so Draw does not lower it again.
            count--;
            countCheck = false;
            Acquired = true;
            Main.audio.PlaySFX("spring");
        }

        public override string WriteData()
        {
            string write = "<Spring>\n";
            write += Position.X + "\n" + Position.Y + "\n";

            return write;
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            // Catches a spring marked Acquired without going through givePowers, lowering count
            // for it once.
            if (countCheck && Acquired)
            {
                count--;
                countCheck = false;
            }
            base.Draw(spriteBatch);
            if (count == 6)
            {
                // The offset is minus half the bubble texture's size, placing it above and to the
                // left of MPos; a 100 by 80 texture moves it by (-50, -40).
                spriteBatch.Draw(springBubble, 
                    MPos - 2 * new Vector2(springBubble.Width, springBubble.Height) * 0.25f,
                    null, new Color(Color.White, (byte)alpha), 0f, Vector2.Zero, 
                    0.6f, SpriteEffects.None, 0f);
            }
        }

    }
}
