using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Restibo.DrawingSystem;
using Xunit;

namespace Restibo.Tests
{
    public class ParticleTests
    {
        /// <summary>
        /// Draws the particles as the world layer does, on black, with the camera at (4, 4), and
        /// returns the pixel at the world origin.
        /// </summary>
        static Color Origin(GameDriver d, ParticleGenerator particles)
        {
            GraphicsDevice device = d.Game.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, 9, 9))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                d.Manager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, Matrix.CreateTranslation(4, 4, 0));
                particles.Draw(d.Manager.SpriteBatch, new Vector2(4, 4));
                d.Manager.SpriteBatch.End();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[81];
                target.GetData(pixels);
                return pixels[40];
            }
        }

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
                Assert.True(Origin(d, particles).R > 250);

                particles.addParticle(10, Vector2.Zero, Vector2.Zero, 0, 0, 0, square, Color.Blue, SpriteBlendMode.Additive);
                particles.Update();
                Color both = Origin(d, particles);
                Assert.True(both.R > 250 && both.B > 250, both.ToString());
            }
        }
    }
}
