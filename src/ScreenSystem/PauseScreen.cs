/*
 * A pause overlay that shows the player's progress. It dims the whole screen and draws the menu
 * art and one count image per power-up stat. A giant bubble is cropped from the bottom up by the
 * share of 1547 bubbles collected, and seven keys are shown dimmed unless acquired. Bubble counts
 * and one randomly chosen hint are printed. The constructor picks the hint index, LoadContent
 * loads the textures and fills the hints, and HandleInput closes the screen on the second fresh
 * press of P or the middle mouse button.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Restibo.Common;

namespace Restibo.ScreenSystem
{
    class PauseScreen : Screen
    {
        Texture2D overlay;
        Texture2D gigaBubble;
        Rectangle srcRect;
        Player player;
        Texture2D[] powerUps = new Texture2D[5];
        Texture2D[] key = new Texture2D[7];
        /// <summary>
        /// hex is indexed directly by each power-up amount, so those amounts must stay between 0
        /// and 6.
        /// </summary>
        Texture2D[] hex = new Texture2D[7];
        /// <summary>
        /// The index is chosen in the constructor before the hints exist. This works because Draw
        /// only reads hints after LoadContent has filled them.
        /// </summary>
        int h;
        /// <summary>
        /// Counts close presses. The first press is ignored and the second removes the screen.
        /// </summary>
        int presscount = 0;
        Vector2 spikeloc, clawloc, springloc, featherloc;
        String[] hints = new String[6];

        public PauseScreen(Player p)
        {
            player = p;
            this.State = ScreenState.Active;
            System.Random r = new System.Random();
            // Random.Next excludes its upper bound, so h is 0 to 5.
            h = r.Next(0, hints.Length);
            spikeloc = new Vector2(210, 200);
            clawloc = new Vector2(420, 200);
            springloc = new Vector2(210, 395);
            featherloc = new Vector2(420, 395);
        }
        public override void LoadContent()
        {
            base.LoadContent();

            overlay = ScreenManager.ContentManager.Load<Texture2D>("Content//PauseNew");
            gigaBubble = ScreenManager.ContentManager.Load<Texture2D>("Content//Restibo//GiantBubble");
            powerUps[0] = ScreenManager.ContentManager.Load<Texture2D>("Content//Restibo//Bubble");
            powerUps[1] = ScreenManager.ContentManager.Load<Texture2D>("Content//Restibo//Feather");
            powerUps[2] = ScreenManager.ContentManager.Load<Texture2D>("Content//Restibo//Spring");
            powerUps[3] = ScreenManager.ContentManager.Load<Texture2D>("Content//Restibo//Spike");
            powerUps[4] = ScreenManager.ContentManager.Load<Texture2D>("Content//Restibo//RestiboClaw");

            // fill is the share of all 1547 bubbles collected. With a texture height of 200 and
            // 773 bubbles, fill is about 0.5, so the source rectangle starts near y 100 and keeps
            // the bottom 100 rows.
            float fill = (float)(player.totalBubbles) / 1547;
            srcRect = new Rectangle(0, (int)(gigaBubble.Height - (gigaBubble.Height*fill)), gigaBubble.Width, (int)(gigaBubble.Height * fill));

            for (int i = 0; i < 7; i++)
                key[i] = ScreenManager.ContentManager.Load<Texture2D>("Content//Keys//Key_" + (i + 1));
            for (int i = 0; i < 7; i++)
                hex[i] = ScreenManager.ContentManager.Load<Texture2D>("Content//ui" + i);
            hints[0] = "The more feathers you have, the slower you fall while gliding";
            hints[1] = "If you're moving too slow in a void, try RIGHT CLICK for a speed boost";
            hints[2] = "Having trouble breaking blocks in Voids?  Try and find Spikes!";
            hints[3] = "Bigger save points take more bubbles but also show you where more items are";
            hints[4] = "Springs make Restibo more bouncy";
            hints[5] = "You can save at any save point but teleport only between full ones";
        }

        public override void HandleInput(InputState input)
        {
            // A press only counts when the input is down now and was up on the last frame, so
            // holding it does not repeat.
            if ((input.KeyboardState.IsKeyDown(Keys.P) && input.LastKeyboardState.IsKeyUp(Keys.P))
                || (input.MouseState.MiddleButton == ButtonState.Pressed && input.LastMouseState.MiddleButton == ButtonState.Released))
            {
                if (presscount >= 1)
                    ScreenManager.RemoveScreen(this);
                presscount += 1;
            }

            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // The one-pixel texture is stretched to 1024x768 with alpha 200 to dim the screen
            // behind.
            ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel,
                    Vector2.Zero, null, new Color(Color.Black, (byte)200),
                    0.0f, Vector2.Zero,
                    new Vector2(1024, 768), SpriteEffects.None, 0.0f);
            ScreenManager.SpriteBatch.Draw(overlay, new Vector2(180, 50), null, Color.White, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
            ScreenManager.SpriteBatch.Draw(hex[player.spikeAmount], spikeloc, Color.White);
            ScreenManager.SpriteBatch.Draw(hex[player.clawAmount], clawloc, Color.White);
            ScreenManager.SpriteBatch.Draw(hex[player.springAmount], springloc, Color.White);
            ScreenManager.SpriteBatch.Draw(hex[player.featherAmount], featherloc, Color.White);
            // Shifting y by the cropped-away height keeps the visible bottom part where it would
            // sit in the full image, so the bubble appears to fill upwards.
            ScreenManager.SpriteBatch.Draw(gigaBubble, new Vector2(748, 387 + gigaBubble.Height - srcRect.Height), srcRect, Color.White, 0f, new Vector2(gigaBubble.Width/2, gigaBubble.Height/2), 1f, SpriteEffects.None, 0f);

            for (int i = 0; i < 7; i++)
            {
                Byte alpha = 100;
                if (player.KeysAcquired[i])
                {
                    alpha = 255;
                }
                // Keys sit 80 pixels apart from x 280. An acquired key is opaque, and a missing
                // one is drawn at alpha 100.
                ScreenManager.SpriteBatch.Draw(key[i], new Vector2(280 + 80 * (i), 560), null, new Color(Color.White, alpha), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
            ScreenManager.SpriteBatch.DrawString(menuSpriteFont, "" + player.bubbleAmount, new Vector2(840, 210), Color.White);
            ScreenManager.SpriteBatch.DrawString(menuSpriteFont, player.totalBubbles + " / 1547", new Vector2(860, 535), Color.White);
            // The hint is centred on x 512 by subtracting half its measured width.
            ScreenManager.SpriteBatch.DrawString(menuSpriteFont, hints[h], new Vector2(512 - menuSpriteFont.MeasureString(hints[h]).X / 2, 680), Color.White);
        }
    }
}
