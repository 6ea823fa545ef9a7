/*
 * A pickup that, when given to a player, adds one to both the player's current and total bubble
 * counts and plays the bubble sound; it saves itself as a tag line followed by its X and Y, each
 * on its own line.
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
    public class Bubble : PowerUp
    {
        static Texture2D BubbleTexture;
        public Bubble(World world)
            : base(world, BubbleTexture)
        {
        }

        public static void LoadContent(ContentManager content)
        {
            BubbleTexture = content.Load<Texture2D>(@"Content\Restibo\Bubble");
        }

        public override void givePowers(Player pl)
        {
            pl.bubbleAmount++;
            pl.totalBubbles++;
            Main.audio.PlaySFX("bubble");
        }

        public override string WriteData()
        {
            string write = "<Bubble>\n";
            write += Position.X + "\n" + Position.Y + "\n";

            return write;
        }
    }
}
