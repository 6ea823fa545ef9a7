/*
 * A numbered key pickup; taking it marks that key as held in the player's KeysAcquired array, sets
 * Acquired, runs the player's victory check and plays the claw sound.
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
    public class Key : PowerUp
    {
        static Texture2D[] KeyTexture = new Texture2D[7];
        int number;
        /// <summary>
        /// num picks one of the seven key textures, so it must be 0 to 6, and it also indexes the
        /// player's KeysAcquired.
        /// </summary>
        public Key(World world, int num)
            : base(world, KeyTexture[num])
        {
            number = num;
        }

        public int Number
        {
            get { return number; }
        }

        public static void LoadContent(ContentManager content)
        {
            KeyTexture[0] = content.Load<Texture2D>(@"Content\Keys\Key_1");
            KeyTexture[1] = content.Load<Texture2D>(@"Content\Keys\Key_2");
            KeyTexture[2] = content.Load<Texture2D>(@"Content\Keys\Key_3");
            KeyTexture[3] = content.Load<Texture2D>(@"Content\Keys\Key_4");
            KeyTexture[4] = content.Load<Texture2D>(@"Content\Keys\Key_5");
            KeyTexture[5] = content.Load<Texture2D>(@"Content\Keys\Key_6");
            KeyTexture[6] = content.Load<Texture2D>(@"Content\Keys\Key_7");
        }

        public override void givePowers(Player pl)
        {
                pl.KeysAcquired[number] = true;
                Acquired = true;
                // The result of the victory check is not used here; the key tree's contact
                // listener is what sets the victory flag.
                pl.checkVictory();
                Main.audio.PlaySFX("claw");
        }

        public override string WriteData()
        {
            string write = "<Key>\n";
            write += Position.X + "\n" + Position.Y + "\n";
            // Saved as tag, X, Y and key number, each on its own line.
            write += number + "\n";

            return write;
        }

    }
}
