/*
 * Creates textures by filling a Color array and uploading it with SetData. A circle texture tests
 * the distance from each pixel's centre to the texture's centre. Pixels within radius minus
 * borderWidth get the fill colour, those up to radius get the border colour, and the rest are
 * transparent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Restibo.DrawingSystem
{
    /// <summary>
    /// Builds plain textures. A circle texture is 2 x radius wide, transparent outside the circle.
    /// </summary>
    public static class DrawingHelper
    {
        public static Texture2D CreateCircleTexture(GraphicsDevice graphicsDevice, int radius, Color color)
        {
            // With a border width of 0 every pixel inside the radius passes the first test, so no
            // border ring is drawn.
            return CreateCircleTexture(graphicsDevice, radius, 0, color, color);
        }

        public static Texture2D CreateCircleTexture(GraphicsDevice graphicsDevice, int radius, Color color, Color borderColor)
        {
            // Draws a ring one pixel wide in borderColor.
            return CreateCircleTexture(graphicsDevice, radius, 1, color, borderColor);
        }

        public static Texture2D CreateCircleTexture(GraphicsDevice graphicsDevice, int radius, int borderWidth, Color color, Color borderColor)
        {
            int diameter = radius * 2;
            Color[] data = new Color[diameter * diameter];
            for (int y = 0; y < diameter; y++)
            {
                for (int x = 0; x < diameter; x++)
                {
                    // Distance from the centre of this pixel to the centre of the texture.
                    Vector2 d = new Vector2(x + 0.5f - radius, y + 0.5f - radius);
                    // Example: radius 2 gives a 4 by 4 texture. Pixel (0,0) has offset (-1.5,-1.5)
                    // and length 2.12, so it is transparent; pixel (1,1) has offset (-0.5,-0.5)
                    // and length 0.71, so it gets the fill.
                    float length = d.Length();
                    if (length <= radius - borderWidth)
                        data[y * diameter + x] = color;
                    else if (length <= radius)
                        data[y * diameter + x] = borderColor;
                    else
                        data[y * diameter + x] = Color.Transparent;
                }
            }
            Texture2D texture = new Texture2D(graphicsDevice, diameter, diameter);
            texture.SetData(data);
            return texture;
        }

        public static Texture2D CreateRectangleTexture(GraphicsDevice graphicsDevice, int width, int height, Color color)
        {
            // Every pixel gets the same colour.
            Color[] data = new Color[width * height];
            for (int i = 0; i < data.Length; i++)
                data[i] = color;
            Texture2D texture = new Texture2D(graphicsDevice, width, height);
            texture.SetData(data);
            return texture;
        }
    }
}
