using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Dynamics;

namespace Restibo.Common
{
    /// <summary>
    /// Pickup that adds a spike: walls break for a player holding their threshold in spikes.
    /// </summary>
    public class Spike : PowerUp
    {
        static Texture2D spikeTexture;

        public Spike(World world)
            : base(world, spikeTexture)
        {
        }

        public static void LoadContent(ContentManager content)
        {
            spikeTexture = content.Load<Texture2D>(@"Content\Restibo\Spike");
        }

        public override void givePowers(Player pl)
        {
            pl.spikeAmount++;
            Main.audio.PlaySFX("spike");
        }

        public override string WriteData()
        {
            return "<Spike>\n" + Position.X + "\n" + Position.Y + "\n";
        }
    }
}
