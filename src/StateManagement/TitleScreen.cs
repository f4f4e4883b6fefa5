/*
 * Wraps TitleComponent as a game state, resetting it on StateBegin. When a player is selected, it
 * asks for "tutorial" in trial mode and "menu" otherwise. GetNextState builds a fresh
 * TutorialState for "tutorial".
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PuzzleGame.StateManagement
{
    public class TitleScreen : GameState
    {
        GameState mainMenu;

        public TitleScreen(Game game) : base(new TitleComponent(game))
        {
            
            ((TitleComponent)Component).PlayerSelected += new EventHandler(TitleScreen_PlayerSelected);

            // Built once and reused each time the title screen leaves for the menu.
            mainMenu = new MainMenu(game);
        }

        private void TitleScreen_PlayerSelected(object sender, EventArgs e)
        {
            ChangeState(
                Guide.IsTrialMode ? 
                "tutorial" : "menu");
        }

        public override void StateBegin()
        {
            ((TitleComponent)Component).Reset();
            base.StateBegin();
        }

        public override GameState GetNextState(string stateName)
        {
            // Any name other than "tutorial" returns the stored main menu.
            if (stateName.Equals("tutorial"))
                return new TutorialState(PuzzleGame.GameInstance);
            else
                return mainMenu;
        }
    }
}
