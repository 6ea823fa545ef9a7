/*
 * Checks the title menu shown at start, then that clicking the screen centre starts a game that
 * fades in and settles the player on the ground at the tutorial start.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Restibo.Common;
using Restibo.ScreenSystem;
using Xunit;

namespace Restibo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensTheTitleMenuWithTheTitleSong()
        {
            using (GameDriver driver = new GameDriver())
            {
                // At start, MainMenu is on top, the mouse is visible, the back buffer is 1024 by
                // 768 and the Title song plays.
                Assert.IsType<MainMenu>(driver.Top);
                Assert.True(driver.Game.IsMouseVisible);
                Assert.Equal(1024, driver.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(768, driver.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                Assert.Equal("Title", Main.audio.Song);
            }
        }

        [Fact]
        public void NewGameFadesInWithThePlayerAtTheTutorialStart()
        {
            using (GameDriver driver = new GameDriver())
            {
                // The click at 512, 384 is the centre of the 1024 by 768 screen.
                driver.Click(512, 384);
                GameScreen game = driver.GameScreen;
                Assert.Equal(Screen.ScreenState.TransitionOn, game.State);
                // The fade on ends within 70 frames and leaves TRANSITION_ALPHA at 0.
                driver.Frames(70);
                Assert.Equal(Screen.ScreenState.Active, game.State);
                Assert.Equal(0, game.TRANSITION_ALPHA);
                // The player settles near x 566 and y 29.3 to 29.6, standing on the ground.
                Assert.InRange(game.Player.Position.X, 565.5f, 566.5f);
                Assert.InRange(game.Player.Position.Y, 29.3f, 29.6f);
                Assert.True(game.Player.IsGrounded);
            }
        }
    }
}
