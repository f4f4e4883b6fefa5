/*
 * Shows the high score table until the player releases Start, A or B, then returns to the main
 * menu. HSDisplay is the state's component. It keeps the current and previous gamepad states to
 * detect releases and raises Finished, and the state answers with ChangeState, whose name
 * GetNextState ignores. Drawing shows a message instead of the table in trial mode or when no
 * storage device is connected.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PuzzleGame.StateManagement
{
    public class HighScoreState : GameState
    {
        public HighScoreState(Game game) : base(new HSDisplay(game)) 
        {
            (this.Component as HSDisplay).Finished += new EventHandler(HighScoreState_Finished);
        }

        void HighScoreState_Finished(object sender, EventArgs e)
        {
            ChangeState("any");
        }

        public override GameState GetNextState(string stateName)
        {
            return new MainMenu(this.Component.Game);
        }

        #region HSDisplay
        private class HSDisplay : DrawableGameComponent
        {
            EventHandler finished; public event EventHandler Finished { add { finished += value; } remove { finished -= value; } }

            private static SpriteFont font;
            private GamePadState state0, state1;
            /// <summary>
            /// Stays false until A and Start are both seen up, so a press still held from the
            /// previous screen cannot close this one at once.
            /// </summary>
            private bool isUp = false;

            public HSDisplay(Game game)
                : base(game)
            {
                this.EnabledChanged += new EventHandler<EventArgs>(HSDisplay_EnabledChanged);
            }

            private void HSDisplay_EnabledChanged(object sender, EventArgs e)
            {
                this.Visible = this.Enabled;
                // Also switches the shared theme background on and off with this screen.
                ThemeBG.BgInstance.Enabled = this.Enabled;
            }
            protected override void LoadContent()
            {
                font = Game.Content.Load<SpriteFont>("Kootenay");
            }
            public override void Draw(GameTime gameTime)
            {
                PuzzleGame.SpriteBatch.Begin();

                if (Guide.IsTrialMode)
                {
                    PuzzleGame.SpriteBatch.DrawString(font, "High scores cannot be saved in Trial Mode.", new Vector2(400, 350), Color.White);
                }
                else if (!HighScores.HSManager.HighScores.Storage.IsConnected)
                {
                    PuzzleGame.SpriteBatch.DrawString(font, "Please connect a storage device.", new Vector2(400, 350), Color.White);
                }
                else
                {
                    var nameOffset = new Vector2(250, 0);
                    var rightCol = new Vector2(600, 0);
                    var pos = new Vector2(80, 80);
                    // Splits the table into two columns. With 10 entries, length is 5: rows 1-5 go
                    // on the left and 6-10 sit 600 pixels to the right, each row 50 pixels lower,
                    // starting at y 80.
                    for (int i = 0, length = HighScores.HSManager.HighScores.Scores.Length / 2; i < length; i++, pos.Y += 50)
                    {
                        PuzzleGame.SpriteBatch.DrawString(font, "" + (i + 1) + ": " + HighScores.HSManager.HighScores.Scores[i].Score, pos, Color.White);
                        PuzzleGame.SpriteBatch.DrawString(font, HighScores.HSManager.HighScores.Scores[i].Name, pos + nameOffset, Color.White);

                        PuzzleGame.SpriteBatch.DrawString(font, "" + (i + 1 + length) + ": " + HighScores.HSManager.HighScores.Scores[i + length].Score, pos + rightCol, Color.White);
                        PuzzleGame.SpriteBatch.DrawString(font, HighScores.HSManager.HighScores.Scores[i + length].Name, pos + nameOffset + rightCol, Color.White);

                    }
                }

                PuzzleGame.SpriteBatch.End();

                base.Draw(gameTime);
            }
            public override void Update(GameTime gameTime)
            {
                // state1 keeps last frame's pad so checkForPress can tell a release; on the first
                // frame the comparison is against default states.
                state1 = state0;
                state0 = GamePad.GetState(PGameInput.CurrentPlayer);

                // finished is called without a null check; HighScoreState's constructor subscribes
                // before any update.
                if ((checkForPress(Buttons.Start) || checkForPress(Buttons.A) || checkForPress(Buttons.B)) && isUp)
                    finished(this, new EventArgs());

                if (state0.IsButtonUp(Buttons.A) && state0.IsButtonUp(Buttons.Start))
                    isUp = true;

                base.Update(gameTime);
            }

            /// <summary>
            /// True only on the frame the button goes up after being down, so a press fires once,
            /// on release.
            /// </summary>
            private bool checkForPress(Buttons btn) { return state0.IsButtonUp(btn) && state1.IsButtonDown(btn); }
        }
        #endregion
    }
}
