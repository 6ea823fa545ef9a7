/*
 * Pickup that raises the player's feather count by one and plays the "feather" effect; its level
 * entry is the tag and then its position.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Dynamics;

namespace Restibo.Common
{
    /// <summary>
    /// Pickup that adds a feather: gliding falls slower with each.
    /// </summary>
    public class Feather : PowerUp
    {
        static Texture2D featherTexture;

        /// <summary>
        /// LoadContent must run first, because the constructor passes the static texture to the
        /// base as it stands at that moment.
        /// </summary>
        public Feather(World world)
            : base(world, featherTexture)
        {
        }

        public static void LoadContent(ContentManager content)
        {
            featherTexture = content.Load<Texture2D>(@"Content\Restibo\Feather");
        }

        public override void givePowers(Player pl)
        {
            pl.featherAmount++;
            Main.audio.PlaySFX("feather");
        }

        public override string WriteData()
        {
            // X then Y, which is the order DataParser reads the position just after the tag.
            return "<Feather>\n" + Position.X + "\n" + Position.Y + "\n";
        }
    }
}
