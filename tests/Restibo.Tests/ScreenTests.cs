/*
 * Drives a running game through a GameDriver to check pausing, teleporting between filled save
 * points, returning to the title menu and the song chosen for each map section. Each test starts a
 * new game, feeds keys, mouse input and frame steps, then checks the top screen, the game screen's
 * state, the player's position and what the shared Main.audio last played. Fill is the shared step
 * that charges a save point until it turns active.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Restibo.Common;
using Restibo.ScreenSystem;
using Xunit;

namespace Restibo.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void PauseStopsTheGameUntilPIsPressedAgain()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                d.Tap(Keys.P);
                Assert.Equal("PauseScreen", d.Top.GetType().Name);
                // The game screen stays under the pause screen but is Inactive.
                Assert.Equal(Screen.ScreenState.Inactive, game.State);
                // The hint is written in white in the menu font across the line at y 680.
                Assert.Contains(d.Render().Skip(684 * 1024).Take(12 * 1024), c => c.R > 200 && c.G > 200 && c.B > 200);
                // The third argument to Assert.Equal is the number of decimal places compared, so
                // 30 paused frames must leave y at -3.
                game.Player.Position = new Vector2(575, -3);
                d.Frames(30);
                Assert.Equal(-3f, game.Player.Position.Y, 3);

                // A second P closes the pause screen, so the game is on top and Active again.
                d.Tap(Keys.P);
                Assert.Same(game, d.Top);
                Assert.Equal(Screen.ScreenState.Active, game.State);
                d.Frames(30);
                // After unpausing, y must rise from -3 by more than 0.5 within 30 frames.
                Assert.True(game.Player.Position.Y > -2.5f);

                // The middle button opens it too.
                d.Mouse(512, 409, middle: true);
                // One frame lets the game read the middle button.
                d.Frames(1);
                Assert.Equal("PauseScreen", d.Top.GetType().Name);
            }
        }

        /// <summary>
        /// Holds the right button at a save point until it has taken its bubbles.
        /// </summary>
        static void Fill(GameDriver d, SavePoint point)
        {
            d.Place(point.Position);
            // The buttons are released and 20 frames pass before the right press, so that press
            // starts from a released state.
            d.Mouse(512, 409);
            d.Frames(20);
            d.Mouse(512, 409, right: true);
            // The test fails if the point is not active within 60 frames.
            Assert.True(d.FramesUntil(() => point.Active, 60));
            // Releasing and stepping a frame leaves later clicks starting from no buttons held.
            d.Mouse(512, 409);
            d.Frames(1);
        }

        [Fact]
        public void AFullSavePointTeleportsToAnotherFullOne()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                // Single throws unless exactly one point has that x.
                SavePoint tutorial = game.SavePoints.Single(s => s.Position.X == 570);
                SavePoint cage = game.SavePoints.Single(s => s.Position.X == 110);
                // Sets the bubble count that both fills draw from.
                game.Player.bubbleAmount = 20;

                Fill(d, tutorial);
                Assert.Equal("saveptfull", Main.audio.LastSFX);
                // A right click at a full point opens TeleportScreen over the now Inactive game,
                // and another right click closes it.
                d.Click(512, 409, right: true);
                Assert.Equal("TeleportScreen", d.Top.GetType().Name);
                Assert.Equal(Screen.ScreenState.Inactive, game.State);
                d.Click(512, 409, right: true);
                Assert.Same(game, d.Top);
                Assert.Equal(Screen.ScreenState.Active, game.State);

                Fill(d, cage);
                // Standing at x 110 puts the player in the Rococo section.
                Assert.Equal("Rococo", Main.audio.Song);
                d.Click(512, 409, right: true);
                // The ring of a full point stands at the map's bottom-left corner plus its position.
                d.Frames(1);
                // x is 166 + 570 + 8 = 744, and y is (int)719.43 = 719, plus 8, which gives 727.
                d.Click(166 + 570 + 8, (int)(720 - 0.57f) + 8);
                Assert.True(d.FramesUntil(() => d.Top == game, 20));
                Assert.Equal(Screen.ScreenState.TransitionOn, game.State);
                // The teleport lands the player at the first point's x of 570, back in the Octopus
                // section.
                Assert.Equal(570f, game.Player.Position.X, 1);
                Assert.Equal("Octopus", Main.audio.Song);
                Assert.True(d.FramesUntil(() => game.State == Screen.ScreenState.Active, 70));
            }
        }

        [Fact]
        public void EscapeFadesBackToTheTitleMenuAndItsSong()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                Assert.Equal("Octopus", Main.audio.Song);
                d.Tap(Keys.Escape);
                // Escape starts the game screen's fade off rather than removing it at once.
                Assert.Equal(Screen.ScreenState.TransitionOff, game.State);
                Assert.True(d.FramesUntil(() => d.Top is MainMenu, 70));
                Assert.Single(d.Manager.Screens);
                Assert.Equal("Title", Main.audio.Song);
            }
        }

        [Fact]
        public void EnteringASectionSwapsToItsSongAndABufferKeepsIt()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                // The player is moved to x 110, 380 and 470, with two frames after each move. At
                // 380 the song is still Rococo, so the section's buffer holds it, and at 470 the
                // player is past it.
                game.Player.Position = new Vector2(110, -0.6f);
                d.Frames(2);
                Assert.Equal("Rococo", Main.audio.Song);
                game.Player.Position = new Vector2(380, -0.6f);
                d.Frames(2);
                Assert.Equal("Rococo", Main.audio.Song);
                game.Player.Position = new Vector2(470, -0.6f);
                d.Frames(2);
                Assert.Equal("Octopus", Main.audio.Song);
            }
        }
    }
}
