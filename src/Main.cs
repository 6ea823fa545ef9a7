using System;
using Microsoft.Xna.Framework;
using Restibo.ScreenSystem;

namespace Restibo
{
    /// <summary>
    /// The game: a 1024 x 768 window with the mouse shown, stepped at a fixed 1 / FPS. It holds the
    /// ScreenManager and starts on the title menu with the Title song.
    /// </summary>
    public class Main : Game
    {
        public const int FPS = 60;
        public static Audio audio;

        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public Main()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = GameWidth;
            graphics.PreferredBackBufferHeight = GameHeight;
            Content.RootDirectory = "";
            IsMouseVisible = true;
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromSeconds(1.0 / FPS);

            audio = new Audio();
            screenManager = new ScreenManager(this);
            Components.Add(screenManager);
        }

        public int GameWidth
        {
            get { return 1024; }
        }

        public int GameHeight
        {
            get { return 768; }
        }

        protected override void Initialize()
        {
            base.Initialize();
            ShowTitle();
        }

        public void ShowTitle()
        {
            screenManager.AddScreen(new MainMenu());
            audio.SwapSong("Title");
        }
    }
}
