/*
 * Walks the screen flow as a player would, through the fixture's pad presses and stick pushes, and
 * reads the current screen from the enabled state component. Tests leave the game on other screens
 * or with the exit flag set, so each one first goes to the menu or clears the flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PuzzleGame.StateManagement;
using Xunit;

namespace PuzzleGame.Tests
{
    [Collection("game")]
    public class ScreenTests
    {
        private readonly GameFixture fx;

        public ScreenTests(GameFixture fixture)
        {
            fx = fixture;
        }

        private void toTitle()
        {
            fx.ToMainMenu();
            fx.Press(Buttons.B);
            Assert.Equal("TitleComponent", fx.State);
        }

        [Fact]
        public void ATrialPlayerGoesFromTheTitleToTheTutorialAndABuyerToTheMenu()
        {
            toTitle();
            fx.Press(Buttons.A);
            Assert.Equal("Tutorial", fx.State);

            toTitle();
            // With the trial flag off, A on the title skips the tutorial. The finally restores the
            // flag because every later test shares it.
            Guide.IsTrialMode = false;
            try
            {
                fx.Press(Buttons.A);
                Assert.Equal("MainMenuComponent", fx.State);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void TheTutorialEndsAtTheMenuForwardPastItsLastPageOrBackFromItsFirst()
        {
            fx.Choose(2);
            Assert.Equal("Tutorial", fx.State);
            // The tutorial is still open after A and Start, and the next A reaches the menu.
            fx.Press(Buttons.A);
            fx.Press(Buttons.Start);
            Assert.Equal("Tutorial", fx.State);
            fx.Press(Buttons.A);
            Assert.Equal("MainMenuComponent", fx.State);

            fx.Choose(2);
            // One page forward, one back with B, then Back on the first page returns to the menu.
            fx.Press(Buttons.A);
            fx.Press(Buttons.B);
            Assert.Equal("Tutorial", fx.State);
            fx.Press(Buttons.Back);
            Assert.Equal("MainMenuComponent", fx.State);
            // Clears the exit flag in case the Back press also set it, so later tests don't see
            // it.
            fx.TakeExit();
        }

        [Fact]
        public void TheMenuSelectionWrapsAndEachOptionOpensItsScreen()
        {
            fx.ToMainMenu();
            MainMenuComponent menu = fx.Active<MainMenuComponent>();
            // Stick up moves the selection back and stick down moves it on, wrapping between 3 and
            // 0.
            while (menu.Selected != 0)
                fx.Stick(-1);
            fx.Stick(1);
            Assert.Equal(3, menu.Selected);
            fx.Stick(-1);
            Assert.Equal(0, menu.Selected);
            fx.Stick(-1);
            Assert.Equal(1, menu.Selected);

            string[] screens = { "PGameManager", "HSDisplay", "Tutorial" };
            for (int option = 0; option < screens.Length; option++)
            {
                fx.Choose(option);
                Assert.Equal(screens[option], fx.State);
            }

            fx.ToMainMenu();
            fx.Press(Buttons.B);
            Assert.Equal("TitleComponent", fx.State);
        }

        [Fact]
        public void PauseStopsTheGameAndResumesTheSameOneOrAbortsToTheMenu()
        {
            PGame game = fx.NewGame();
            PGameManager manager = fx.Active<PGameManager>();
            fx.Press(Buttons.Start);
            Assert.Equal("PauseComponent", fx.State);
            Assert.False(game.Enabled);
            // Pausing disables both the PGame and its main clock, so the piece stays put through 2
            // s of game time.
            Assert.False(((Clock)GameFixture.Field(game, "mainClock")).Enabled);
            Point paused = game.PieceLocation;
            fx.Wait(System.TimeSpan.FromSeconds(2));
            Assert.Equal(paused, game.PieceLocation);

            fx.Press(Buttons.A);
            // Resuming keeps the same PGameManager instead of starting a new game.
            Assert.Same(manager, fx.Active<PGameManager>());
            Assert.True(game.Enabled);

            fx.Press(Buttons.Start);
            // The second pause option aborts to the menu.
            fx.Stick(-1);
            fx.Press(Buttons.A);
            Assert.Equal("MainMenuComponent", fx.State);
        }

        [Fact]
        public void TheHighScoreScreenGoesBackToTheMenuOnAOrBOrStart()
        {
            fx.ToMainMenu();
            int components = fx.Game.Components.Count;
            foreach (Buttons button in new[] { Buttons.A, Buttons.B, Buttons.Start })
            {
                fx.Choose(1);
                Assert.Equal("HSDisplay", fx.State);
                fx.Press(button);
                Assert.Equal("MainMenuComponent", fx.State);
                // Each round trip leaves the component count unchanged.
                Assert.Equal(components, fx.Game.Components.Count);
            }
        }

        [Fact]
        public void TheLastMenuOptionAndBackOrEscapeEndTheGameButEnterDoesNot()
        {
            // Clears any exit request left by earlier tests.
            fx.TakeExit();
            fx.ToMainMenu();
            fx.Key(Keys.Enter);
            Assert.False(fx.TakeExit());
            // The fixture adds no KeyboardGamePad, so Escape reaches the game as a key, not as
            // Back.
            fx.Key(Keys.Escape);
            Assert.True(fx.TakeExit());

            fx.Choose(3);
            Assert.True(fx.TakeExit());
            // After the exit option no screen state is enabled; ToMainMenu then starts over from a
            // new TitleScreen.
            Assert.Null(fx.State);

            fx.ToMainMenu();
            fx.Press(Buttons.Back);
            Assert.True(fx.TakeExit());
        }
    }
}
