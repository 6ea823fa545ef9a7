using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Restibo.DrawingSystem;
using Xunit;

namespace Restibo.Tests
{
    public class ParticleTests
    {
        [Fact]
        public void APooledParticleTakesNoOldStepsAndAdditiveParticlesAreDrawn()
        {
            using (GameDriver d = new GameDriver())
            {
                Texture2D square = DrawingHelper.CreateRectangleTexture(d.Game.GraphicsDevice, 4, 4, Color.White);
                ParticleGenerator particles = new ParticleGenerator(1, 1);
                // A particle that fades fully each update lives one update and goes back to the pool.
                particles.addParticle(1, Vector2.Zero, Vector2.Zero, 0, 0, 255, square, Color.White, SpriteBlendMode.AlphaBlend);
                particles.Update();
                // The plain add takes it again, and it stays opaque. Blue drawn additively then
                // adds to its red.
                particles.addParticle(10, Vector2.Zero, Vector2.Zero, square, Color.Red);
                particles.Update();
                Assert.True(d.CentrePixel(Vector2.Zero, particles.Draw).R > 250);

                particles.addParticle(10, Vector2.Zero, Vector2.Zero, 0, 0, 0, square, Color.Blue, SpriteBlendMode.Additive);
                particles.Update();
                Color both = d.CentrePixel(Vector2.Zero, particles.Draw);
                Assert.True(both.R > 250 && both.B > 250, both.ToString());
            }
        }
    }
}
