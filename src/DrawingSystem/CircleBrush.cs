using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Restibo.DrawingSystem
{
    /// <summary>
    /// Holds circle settings. The texture is built only by Load, so Load must run before Draw, and
    /// again after any property change for that change to show.
    /// </summary>
    public class CircleBrush
    {
        /// <summary>
        /// The color of the circle.
        /// </summary>
        private Color color = Color.Black;
        /// <summary>
        /// The border color of the circle.
        /// </summary>
        private Color borderColor;
        /// <summary>
        /// The radius of the circle.
        /// </summary>
        private int radius = 5;
        /// <summary>
        /// The layer depth of the circle.
        /// </summary>
        private float layer;
        /// <summary>
        /// The texture of the circle.
        /// </summary>
        private Texture2D circleTexture;

        /// <summary>
        /// Support parameterless construction.
        /// </summary>
        public CircleBrush()
        {
        }

        public CircleBrush(int radius, Color color, Color borderColor)
        {
            this.color = color;
            this.borderColor = borderColor;
            this.radius = radius;
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }
        public int Radius
        {
            get { return radius; }
            set { radius = value; }
        }
        public float Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        public void Load(GraphicsDevice graphicsDevice)
        {
            circleTexture = DrawingHelper.CreateCircleTexture(graphicsDevice, radius, color, borderColor);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            // The origin is the texture centre plus one pixel. For a 17-pixel texture that is x
            // 9.5 (float division) and y 9 (integer division).
            spriteBatch.Draw(circleTexture, position, null, Color.White, 0.0f, new Vector2((1.0f + circleTexture.Width / 2.0f), (1 + circleTexture.Height / 2)), 1.0f, SpriteEffects.None, layer);
        }
    }
}
