/*
 * Shows a modal map of the game's save points, lets the player pick an active one with the mouse
 * to move there, and then fades out. The constructor makes itself active and the game screen
 * inactive. HandleInput ignores its first call, then hit-tests each active SavePoint against a
 * 16-pixel box placed relative to the map; a left click moves the player and starts TransitionOff,
 * and a right click returns control to the game at once. Each Update while in TransitionOff calls
 * TransitionOff, which counts down the frames and darkens the overlay before handing the game a
 * fade-in and removing this screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Restibo.Common;
using Restibo.DrawingSystem;

namespace Restibo.ScreenSystem
{
    /// <summary>
    /// Layout assumes a 1024 by 768 screen: the map is centered as 1024 / 2 - width / 2 using
    /// integer division, so a map 601 pixels wide starts at x 212.
    /// </summary>
    class TeleportScreen : Screen
    {
        private GameScreen game;

        // Teleport screen elements.
        private Texture2D teleportMap;
        private Texture2D teleportThought;
        private Texture2D teleportOutline;

        // Teleport circle textures.
        private Texture2D ringCircle;
        private Texture2D highlightCircle;

        /// <summary>
        /// Starts false, so the first HandleInput after creation only flips it and reads no mouse
        /// state.
        /// </summary>
        private bool checkInput = false;

        /// <summary>
        /// Alpha of the black overlay drawn last; as a byte it starts at 0, so the overlay is
        /// invisible until a teleport begins.
        /// </summary>
        private byte TRANSITION_ALPHA;

        /// <summary>
        /// Cleared and searched again on every input pass, so it holds only the point under the
        /// cursor.
        /// </summary>
        private SavePoint teleportTarget;

        public TeleportScreen(GameScreen game)
        {
            State = ScreenState.Active;
            this.game = game;
            game.State = ScreenState.Inactive;
            // 14 frames of fade once a teleport is chosen.
            TRANSITION_OFF_TIME = 14;
        }

        public override void LoadContent()
        {
            teleportMap = ScreenManager.ContentManager.Load<Texture2D>(@"Content\teleportmap");
            teleportThought = ScreenManager.ContentManager.Load<Texture2D>(@"Content\Thoughts\t_TeleportScreen");
            teleportOutline = ScreenManager.ContentManager.Load<Texture2D>(@"Content\TeleportOutline");
            ringCircle = ScreenManager.ContentManager.Load<Texture2D>(@"Content\Circle");
            highlightCircle = DrawingHelper.CreateCircleTexture(ScreenManager.GraphicsDevice, 8, Color.White);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (State == ScreenState.TransitionOff)
            {
                TransitionOff();
            }
            base.Update(gameTime);
        }

        public override void HandleInput(InputState input)
        {
            if (checkInput)
            {
                teleportTarget = null;
                // If boxes overlap, the last matching point in the list wins.
                foreach (SavePoint p in game.SavePoints)
                {
                    // The box spans 16 pixels right and down from the spot where Draw places that
                    // point's ring, so the clickable area follows the drawn ring.
                    if (p.Active && 
                        input.MouseState.X >= (1024 / 2 - teleportMap.Width / 2) + p.Position.X &&
                        input.MouseState.X <= 16 + (1024 / 2 - teleportMap.Width / 2) + p.Position.X &&
                        input.MouseState.Y >= p.Position.Y + (44.0f + teleportMap.Height) &&
                        input.MouseState.Y <= p.Position.Y + (44.0f + teleportMap.Height) + 16.0f)
                    {
                        teleportTarget = p;
                    }
                }
                // Clicks are read once, after the loop has found the point under the cursor.
                if (input.MouseState.LeftButton == ButtonState.Pressed && input.LastMouseState.LeftButton == ButtonState.Released)
                {
                    if (teleportTarget != null)
                    {
                        // The save point's Position serves both as the world position here and as
                        // the map offset used for drawing.
                        game.Player.Position = teleportTarget.Position;
                        // With 14 steps of +4, the overlay goes from 198 to 254, staying within
                        // the byte range.
                        TRANSITION_ALPHA = 198;
                        State = ScreenState.TransitionOff;
                        game.CheckSong(true);
                    }
                    
                }
                if (input.MouseState.RightButton == ButtonState.Pressed && input.LastMouseState.RightButton == ButtonState.Released)
                {
                    // Right click cancels: the game becomes active again right away with no fade.
                    game.State = ScreenState.Active;
                    ScreenManager.RemoveScreen(this);
                }
            }
            else
                checkInput = !checkInput;

            base.HandleInput(input);
        }

        public void TransitionOff()
        {
            // On reaching zero, the game gets a nearly opaque overlay and a TransitionOn state so
            // it can fade back in from dark.
            if (TRANSITION_OFF_TIME == 0)
            {
                game.TRANSITION_ALPHA = 252;
                game.State = ScreenState.TransitionOn;
                ScreenManager.RemoveScreen(this);

            }
            else
            {
                TRANSITION_OFF_TIME--;
                TRANSITION_ALPHA += 4;
            }
        }


        public override void Draw(GameTime gameTime)
        {
            // Background transition.
            ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, Vector2.Zero, null, new Color(Color.Black, 200), 0.0f, Vector2.Zero, new Vector2(1024, 768), SpriteEffects.None, 0.0f);

            // We always want teleport map and thought drawn on screen.
            ScreenManager.SpriteBatch.Draw(teleportMap, new Vector2(1024/2 - teleportMap.Width/2, 60.0f), Color.White);
            ScreenManager.SpriteBatch.Draw(teleportThought, new Vector2(830, 300), null, Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
            ScreenManager.SpriteBatch.Draw(teleportOutline, new Vector2(0, 0), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            
            // Only active save points get a ring, which matches the points HandleInput will
            // accept.
            foreach (SavePoint p in game.SavePoints)
            {
                if (p.Active)
                    ScreenManager.SpriteBatch.Draw(ringCircle, new Vector2(1024 / 2 - teleportMap.Width / 2, 44 + teleportMap.Height) + p.Position, new Color(Color.White, 200));
            }

            // The highlight is drawn on top of the ring for the point under the cursor.
            if (teleportTarget != null)
                ScreenManager.SpriteBatch.Draw(highlightCircle, new Vector2(1024 / 2 - teleportMap.Width / 2, 44 + teleportMap.Height) + teleportTarget.Position, Color.White);
            // Transition black screen.
            ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, Vector2.Zero, null, new Color(Color.Black, TRANSITION_ALPHA), 0.0f, Vector2.Zero, new Vector2(1024, 768), SpriteEffects.None, 0.0f);

            // The black overlay was drawn just before this, after every other element, so the fade
            // covers the whole screen.
            base.Draw(gameTime);
        }
    }
}
