using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Restibo.Common;
using Restibo.ScreenSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Restibo.Tests
{
    /// <summary>
    /// The keyboard and mouse a test sets, handed to the game each frame in place of the devices.
    /// </summary>
    class ScriptedInput : InputState
    {
        public KeyboardState Keyboard;
        public MouseState Mouse;

        public override void Update()
        {
            LastKeyboardState = KeyboardState;
            LastMouseState = MouseState;
            KeyboardState = Keyboard;
            MouseState = Mouse;
        }
    }

    /// <summary>
    /// The real game in a window (Xvfb in CI), run frame by frame with scripted input.
    /// </summary>
    class GameDriver : IDisposable
    {
        // One game for the whole run: MonoGame's sound does not start again in a process once a
        // game is disposed, so each test takes it back to the title menu instead.
        static Main game;
        public readonly ScriptedInput Input = new ScriptedInput();

        public GameDriver()
        {
            File.Delete(DataParser.SavePath(0));
            GameScreen.victory = false;
            if (game == null)
            {
                game = new Main();
                // Frames run back to back; the game itself steps physics by 1 / FPS.
                game.IsFixedTimeStep = false;
                game.RunOneFrame();
            }
            else
            {
                foreach (Screen screen in Manager.Screens.ToArray())
                    Manager.RemoveScreen(screen);
                game.ShowTitle();
            }
            Manager.Input = Input;
            Frames(1);
        }

        public Main Game
        {
            get { return game; }
        }

        public ScreenManager Manager
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        public Screen Top
        {
            get { return Manager.Screens.Last(); }
        }

        public GameScreen GameScreen
        {
            get { return Manager.Screens.OfType<GameScreen>().Single(); }
        }

        /// <summary>
        /// Moves the player, and the camera with him as the game does when it wraps him round.
        /// </summary>
        public void Place(Vector2 position)
        {
            GameScreen.Player.Position = position;
            Render();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        public void Mouse(int x, int y, bool left = false, bool right = false, bool middle = false)
        {
            Input.Mouse = new MouseState(x, y, 0, left ? ButtonState.Pressed : ButtonState.Released,
                middle ? ButtonState.Pressed : ButtonState.Released, right ? ButtonState.Pressed : ButtonState.Released,
                ButtonState.Released, ButtonState.Released);
        }

        /// <summary>
        /// Puts the mouse at a world position, as the camera shows it now.
        /// </summary>
        public void MouseAtWorld(Vector2 world, bool left = false, bool right = false)
        {
            Vector2 screen = world * GameScreen.SCALE + GameScreen.Camera;
            Mouse((int)screen.X, (int)screen.Y, left, right);
        }

        public void Keys(params Keys[] keys)
        {
            Input.Keyboard = new KeyboardState(keys);
        }

        /// <summary>
        /// Presses and releases a key over two frames.
        /// </summary>
        public void Tap(Keys key)
        {
            Keys(key);
            Frames(1);
            Keys();
            Frames(1);
        }

        /// <summary>
        /// Clicks a menu item or ring at a screen position.
        /// </summary>
        public void Click(int x, int y, bool right = false)
        {
            Mouse(x, y, !right, right);
            Frames(1);
            Mouse(x, y);
            Frames(1);
        }

        /// <summary>
        /// From the title menu into a new game, faded in.
        /// </summary>
        public GameScreen NewGame()
        {
            Click(512, 384);
            Frames(70);
            return GameScreen;
        }

        /// <summary>
        /// Runs frames until the condition holds, at most max of them.
        /// </summary>
        public bool FramesUntil(Func<bool> condition, int max)
        {
            for (int i = 0; i < max; i++)
            {
                if (condition())
                    return true;
                Game.RunOneFrame();
            }
            return condition();
        }

        /// <summary>
        /// The level's objects of one kind, read from every section of the game screen's grid.
        /// </summary>
        public static T[] ObjectsOf<T>(GameScreen game)
        {
            List<PhysicsObject>[,] cells = (List<PhysicsObject>[,])typeof(GameScreen)
                .GetField("objectList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            return cells.Cast<List<PhysicsObject>>().SelectMany(c => c).OfType<T>().ToArray();
        }

        /// <summary>
        /// Draws the screens as a frame does, into a target whose pixels can be read.
        /// </summary>
        public Color[] Render()
        {
            GraphicsDevice device = Game.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, Game.GameWidth, Game.GameHeight))
            {
                device.SetRenderTarget(target);
                Manager.Draw(new GameTime());
                device.SetRenderTarget(null);
                Color[] pixels = new Color[Game.GameWidth * Game.GameHeight];
                target.GetData(pixels);
                return pixels;
            }
        }

        /// <summary>
        /// Draws on black, as the world layer does, with the camera putting the world point at in
        /// the middle of a 9 by 9 target, and returns the middle pixel.
        /// </summary>
        public Color CentrePixel(Vector2 at, Action<SpriteBatch, Vector2> draw)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            Vector2 camera = new Vector2(4, 4) - at * GameScreen.SCALE;
            using (RenderTarget2D target = new RenderTarget2D(device, 9, 9))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                Manager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, Matrix.CreateTranslation(camera.X, camera.Y, 0));
                draw(Manager.SpriteBatch, camera);
                Manager.SpriteBatch.End();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[81];
                target.GetData(pixels);
                return pixels[40];
            }
        }

        public void Dispose()
        {
            File.Delete(DataParser.SavePath(0));
        }
    }
}
