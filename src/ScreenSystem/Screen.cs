using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Restibo.ScreenSystem
{
    /// <summary>
    /// A layer of the game the ScreenManager updates and draws in order. Screens that are not
    /// Inactive get the input.
    /// </summary>
    public abstract class Screen
    {
        public enum ScreenState
        {
            TransitionOn,
            TransitionOff,
            Active,
            Inactive
        }

        public ScreenState State = ScreenState.Active;
        public ScreenManager ScreenManager;
        public Screen Next;
        public int TRANSITION_ON_TIME, TRANSITION_OFF_TIME;
        public SpriteFont menuSpriteFont;

        public virtual void LoadContent()
        {
            menuSpriteFont = ScreenManager.ContentManager.Load<SpriteFont>("Content//MenuFont");
        }

        public virtual void HandleInput(InputState input)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }
}
