using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Restibo.DrawingSystem;

namespace Restibo.ScreenSystem
{
    /// <summary>
    /// Holds the screens, bottom first. Each frame every screen that is not Inactive gets the
    /// input, every screen is updated, and all are drawn in order inside one batch.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        List<Screen> screens = new List<Screen>();
        SpriteBatch spriteBatch;
        Texture2D pixel;
        PolyDrawer polyDrawer;
        bool loaded;

        public InputState Input = new InputState();

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public ContentManager ContentManager
        {
            get { return Game.Content; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public Texture2D Pixel
        {
            get { return pixel; }
        }

        public PolyDrawer PolyDrawer
        {
            get { return polyDrawer; }
        }

        public List<Screen> Screens
        {
            get { return screens; }
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            pixel = DrawingHelper.CreateRectangleTexture(GraphicsDevice, 1, 1, Color.White);
            polyDrawer = new PolyDrawer(GraphicsDevice);
            loaded = true;
            foreach (Screen screen in screens)
                screen.LoadContent();
        }

        public void AddScreen(Screen screen)
        {
            screen.ScreenManager = this;
            if (loaded)
                screen.LoadContent();
            screens.Add(screen);
        }

        /// <summary>
        /// The screen now on top comes back from Inactive; a fading screen keeps its state.
        /// </summary>
        public void RemoveScreen(Screen screen)
        {
            screens.Remove(screen);
            if (screens.Count > 0 && screens[screens.Count - 1].State == Screen.ScreenState.Inactive)
                screens[screens.Count - 1].State = Screen.ScreenState.Active;
        }

        public override void Update(GameTime gameTime)
        {
            Input.Update();
            // By index, so a screen added during the walk gets this frame's input too.
            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i].State != Screen.ScreenState.Inactive)
                    screens[i].HandleInput(Input);
            }
            foreach (Screen screen in screens.ToArray())
                screen.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            foreach (Screen screen in screens.ToArray())
                screen.Draw(gameTime);
            spriteBatch.End();
        }
    }
}
