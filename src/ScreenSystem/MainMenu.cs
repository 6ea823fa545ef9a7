/*
 * Shows three menu entries and turns Enter or a click into an action: quit the game, or replace
 * this screen with a GameScreen using save slot 0. Arrow keys and mouse hover both move the
 * selection. The middle entry is greyed out and cannot be picked unless that slot's save file
 * exists. Draw uses menuSpriteFont, which is only set once the ScreenManager has loaded this
 * screen's content.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Restibo.ScreenSystem
{
    /// <summary>
    /// The title screen: a new game, continuing the saved game when the slot holds one, or
    /// quitting. The mouse or the arrow keys and Enter choose.
    /// </summary>
    public class MainMenu : Screen
    {
        const int SLOT = 0;
        static readonly Vector2 GRAVITY = new Vector2(0, 10f);
        string[] items = { "New Game", "Continue", "Quit" };
        int selected;

        public MainMenu()
        {
            State = ScreenState.Active;
        }

        Rectangle ItemBounds(int i)
        {
            // Entries are stacked 60 pixels apart; for example, entry 1 spans y 420 to 468 and x
            // 312 to 712.
            return new Rectangle(312, 360 + i * 60, 400, 48);
        }

        bool Enabled(int i)
        {
            // Only index 1 depends on the file, and it is checked every frame, so the menu follows
            // the file appearing or vanishing.
            return i != 1 || File.Exists(DataParser.SavePath(SLOT));
        }

        public override void HandleInput(InputState input)
        {
            if (input.KeyboardState.IsKeyDown(Keys.Down) && input.LastKeyboardState.IsKeyUp(Keys.Down))
                selected = (selected + 1) % items.Length;
            if (input.KeyboardState.IsKeyDown(Keys.Up) && input.LastKeyboardState.IsKeyUp(Keys.Up))
                selected = (selected + items.Length - 1) % items.Length;

            bool pick = input.KeyboardState.IsKeyDown(Keys.Enter) && input.LastKeyboardState.IsKeyUp(Keys.Enter);
            for (int i = 0; i < items.Length; i++)
            {
                if (ItemBounds(i).Contains(input.MouseState.X, input.MouseState.Y))
                {
                    selected = i;
                    // A click counts only on the frame the button goes down; hovering alone just
                    // moves the selection.
                    pick |= input.MouseState.LeftButton == ButtonState.Pressed && input.LastMouseState.LeftButton == ButtonState.Released;
                }
            }
            if (!pick || !Enabled(selected))
                return;

            Main game = (Main)ScreenManager.Game;
            if (selected == 2)
            {
                game.Exit();
                return;
            }
            // Only New Game (index 0) passes true; Continue passes false.
            ScreenManager.AddScreen(new GameScreen(game.GameWidth, game.GameHeight, SLOT, GRAVITY, selected == 0));
            ScreenManager.RemoveScreen(this);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(new Color(196, 230, 226));
            for (int i = 0; i < items.Length; i++)
            {
                Color color = !Enabled(i) ? new Color(Color.Gray, 128) : (i == selected ? Color.White : new Color(28, 66, 62));
                Rectangle bounds = ItemBounds(i);
                ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, bounds, new Color(Color.Black, i == selected ? 96 : 32));
                ScreenManager.SpriteBatch.DrawString(menuSpriteFont, items[i], new Vector2(bounds.Center.X - menuSpriteFont.MeasureString(items[i]).X / 2, bounds.Y + 12), color);
            }
        }
    }
}
