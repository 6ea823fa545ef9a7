/*
 * A claw pickup that raises the player's claw count and shows a thought bubble beside every claw
 * while the shared count of claws in play equals six. The count rises with each claw built and
 * falls once per claw when it is taken; LoadContent resets it before a level's claws are built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Box2DX.Dynamics;

namespace Restibo.Common
{
    public class ClawP : PowerUp
    {
        static Texture2D ClawTexture;
        static Texture2D clawBubble;
        static int count = 0;
        static int alpha = 0;
        
        /// <summary>
        /// Cleared once this claw has lowered count, so givePowers and Draw between them lower it
        /// at most once.
        /// </summary>
        bool countCheck = true;
        public ClawP(World world)
            : base(world, ClawTexture)
        {
            count++;
            if (count == 6)
            {
                alpha = 255;
            }
        }

        public static void LoadContent(ContentManager content)
        {
            // Called before each game's level is read, so count starts again from the new claws.
            count = 0;
            ClawTexture = content.Load<Texture2D>(@"Content\Restibo\RestiboClaw");
            clawBubble = content.Load<Texture2D>(@"Content\Thoughts\t_12");

        }

        public override void givePowers(Player pl)
        {
            pl.clawAmount++;
            // Lowered here, and countCheck cleared so Draw does not lower it again.
            count--;
            countCheck = false;
            Acquired = true;
           Main.audio.PlaySFX("claw");
        }

        public override string WriteData()
        {
            string write = "<Claw>\n";
            write += Position.X + "\n" + Position.Y + "\n";

            return write;
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            // Catches a claw marked Acquired without going through givePowers, lowering count for
            // it once.
            if (countCheck && Acquired)
            {
                count--;
                countCheck = false;
            }
            base.Draw(spriteBatch);
            if (count == 6)
            {
                // The bubble sits a quarter of its size to the right of and above MPos; a 100 by
                // 80 texture gives an offset of (25, -20), drawn at 0.8 scale.
                spriteBatch.Draw(clawBubble, MPos +new Vector2(clawBubble.Width,-clawBubble.Height)*0.25f, null, new Color(Color.White, (byte)alpha), 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
            }
        }

    }
}
