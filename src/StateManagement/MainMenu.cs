/*
 * Wraps MainMenuComponent as a game state and maps the option it reports to the next state. "back"
 * returns to the title screen, and indices 0 to 3 start play, show high scores, start the
 * tutorial, or exit the game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace PuzzleGame.StateManagement
{
    public class MainMenu : GameState
    {
        public MainMenu(Game game)
            : base(new MainMenuComponent(game))
        {
            ((MainMenuComponent)Component).OptionChosen += MainMenu_OptionChosen;
        }

        /// <summary>
        /// The component's chosen option string is passed on unchanged to ChangeState.
        /// </summary>
        private void MainMenu_OptionChosen(object sender, string stateName)
        {
            ChangeState(stateName);
        }

        public override GameState GetNextState(string stateName)
        {
            if (stateName.Equals("back")) {
                return new TitleScreen(Component.Game);
            }

            // Any other non-numeric string makes int.Parse throw, and numbers outside 0 to 3 reach
            // the ArgumentOutOfRangeException below.
            int stateIx = int.Parse(stateName);

            if (stateIx == 0)
                return new PlayState(PuzzleGame.GameInstance);
            else if (stateIx == 1)
            {
                return new HighScoreState(PuzzleGame.GameInstance);
            }
            else if (stateIx == 2)
                return new TutorialState(PuzzleGame.GameInstance);
            else if (stateIx == 3)
            {
                // In trial mode the marketplace is offered before exiting, and any exception from
                // it is swallowed so the exit still happens. Returning null after Exit leaves no
                // state to switch to.
                if (Guide.IsTrialMode)
                {
                    try
                    {
                        Guide.ShowMarketplace(PGameInput.CurrentPlayer);
                    }
                    catch { }
                }
                PuzzleGame.GameInstance.Exit();
                return null;
            }

            throw new ArgumentOutOfRangeException("stateName");
        }
    }
}
