// Stand-in for the XNA 3.1 sprite batch names that MonoGame lacks (SpriteBlendMode, SaveStateMode
// and the two old SpriteBatch.Begin forms). Each hands on to MonoGame's own Begin.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public enum SaveStateMode
    {
        None,
        SaveState
    }

    public static class SpriteBatchCompat
    {
        /// <summary>
        /// XNA 3.1 blended without premultiplied alpha, so AlphaBlend is NonPremultiplied here.
        /// </summary>
        static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            switch (blendMode)
            {
                case SpriteBlendMode.Additive:
                    return BlendState.Additive;
                case SpriteBlendMode.None:
                    return BlendState.Opaque;
                default:
                    return BlendState.NonPremultiplied;
            }
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, ToBlendState(blendMode));
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
        {
            spriteBatch.Begin(sortMode, ToBlendState(blendMode), null, null, null, null, transformMatrix);
        }
    }
}
