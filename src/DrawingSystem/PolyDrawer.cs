/*
 * Draws a filled convex polygon with a BasicEffect rather than the sprite batch. The points are
 * split into a fan of triangles from the first point, and texture coordinates come from world
 * pixel positions so the texture repeats across the shape.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Restibo.DrawingSystem
{
    /// <summary>
    /// Draws a filled convex polygon in world pixels, tiled with a texture, inside the game's
    /// camera-translated sprite batch.
    /// </summary>
    public class PolyDrawer
    {
        GraphicsDevice graphicsDevice;
        BasicEffect effect;

        public PolyDrawer(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            effect = new BasicEffect(graphicsDevice);
            effect.TextureEnabled = true;
        }

        /// <summary>
        /// The sprite batch applies its shader only at Begin, so it is ended around the polygon
        /// and begun again as GameScreen began it.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2[] pixels, Vector2 camera, Texture2D texture)
        {
            spriteBatch.End();

            // A fan of n points gives n - 2 triangles of three vertices each, so 5 points give 3
            // triangles and 9 vertices; at least three points are expected.
            VertexPositionTexture[] vertices = new VertexPositionTexture[(pixels.Length - 2) * 3];
            for (int i = 0; i < pixels.Length - 2; i++)
            {
                vertices[i * 3] = Vertex(pixels[0], texture);
                vertices[i * 3 + 1] = Vertex(pixels[i + 1], texture);
                vertices[i * 3 + 2] = Vertex(pixels[i + 2], texture);
            }
            Viewport viewport = graphicsDevice.Viewport;
            // The same camera translation that the sprite batch is begun with, so polygons line up
            // with sprites.
            effect.World = Matrix.CreateTranslation(camera.X, camera.Y, 0);
            effect.View = Matrix.Identity;
            // Top at 0 and bottom at the viewport height, so y grows downward and one unit is one
            // pixel, as in sprite coordinates.
            effect.Projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, 1);
            effect.Texture = texture;
            graphicsDevice.BlendState = BlendState.NonPremultiplied;
            // Triangles are drawn whatever their winding.
            graphicsDevice.RasterizerState = RasterizerState.CullNone;
            // Wrap makes texture coordinates past 1 repeat the texture.
            graphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length / 3);
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, Matrix.CreateTranslation(camera.X, camera.Y, 0));
        }

        static VertexPositionTexture Vertex(Vector2 pixel, Texture2D texture)
        {
            // With a 256 x 256 texture, pixel (384, 128) maps to (1.5, 0.5), so the pattern stays
            // fixed in world space instead of stretching over each polygon.
            return new VertexPositionTexture(new Vector3(pixel, 0), pixel / new Vector2(texture.Width, texture.Height));
        }
    }
}
