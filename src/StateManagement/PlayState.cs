/*
 * Runs the in-game state around a PGameManager: game over and trial end both lead to the game-over
 * state, while a pause request or the game being deactivated leads to the paused state.
 * GetNextState turns the names passed to ChangeState into the next state objects.
 */
using System;

namespace PuzzleGame.StateManagement
{
    /// <summary>
    /// PlayState is the game state that play screens are in.
    /// </summary>
    public class PlayState : GameState
    {
        private static readonly string PauseString = "pause";

        public PlayState(Microsoft.Xna.Framework.Game game)
            : base(new PGameManager(game))
        {
            ((PGameManager)this.Component).GameOver += new EventHandler(this.PlayState_GameOver);
            ((PGameManager)this.Component).PauseGame += new EventHandler(this.PlayState_PauseGame);
            PuzzleGame.GameInstance.Deactivated += new EventHandler<EventArgs>(PlayState_PauseGame);
            ((PGameManager)this.Component).TrialEnded += new EventHandler(PlayState_TrialEnded);
        }

        void PlayState_TrialEnded(object sender, EventArgs e)
        {
            PlayState_GameOver(sender, e);
        }

        public override void StateBegin()
        {
            PuzzleGame.Input.UnsetPause();
            PuzzleGame.Input.LockPause = false;
            base.StateBegin();
        }

        void PlayState_PauseGame(object sender, EventArgs e)
        {
            // Only while the manager is enabled, so a deactivation while it is already disabled
            // does not pause a second time.
            if (this.Component.Enabled)
                base.ChangeState(PauseString);
        }

        void PlayState_GameOver(object sender, EventArgs e)
        {
            base.ChangeState("gameover");
        }

        /// <summary>
        /// These names must match the ones passed to ChangeState above; any other name returns to
        /// the main menu.
        /// </summary>
        public override GameState GetNextState(string stateName)
        {
            if (stateName.Equals(PauseString))
                return new PausedGame(this);
            else if (stateName.Equals("gameover"))
                return new GameOverState(PuzzleGame.GameInstance, ((PGameManager)Component).LastUpdate);
            
            return new MainMenu(this.Component.Game);
        }
    }
}
