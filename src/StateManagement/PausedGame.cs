/*
 * Pauses play with a two-option menu, resume or abort, and hands control back to the paused state
 * or to the main menu. PausedGame holds the interrupted state as caller and locks the game's pause
 * input until the menu closes. PauseComponent reads the gamepad each frame and moves the highlight
 * with rate-limited stick or D-pad input. It raises PauseFinished with the chosen option string,
 * which comes back through ChangeState to GetNextState and is matched against StrOpts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PuzzleGame.StateManagement
{
    public class PausedGame : GameState
    {
        /// <summary>
        /// The interrupted state, returned as-is on resume so play continues where it stopped.
        /// </summary>
        private GameState caller;

        private class PauseComponent : DrawableGameComponent
        {
            private PauseEventHandler pauseFinished;
            public event PauseEventHandler PauseFinished { add { pauseFinished += value; } remove { pauseFinished -= value; } }

            private GamePadState state0, state1;

            /// <summary>
            /// One menu entry per StrOpts item, in the same order, so option index i stands for
            /// StrOpts[i]. The array is static, so all instances share the textures loaded last.
            /// </summary>
            private static MainMenuComponent.MenuOption[] options = new MainMenuComponent.MenuOption[StrOpts.Length];

            /// <summary>
            /// These clocks are static, so each new PauseComponent takes the previous pair out of the
            /// game's components and adds its own.
            /// </summary>
            private static Clock upClock, downClock;

            /// <summary>
            /// Wraps around for exactly two options: 1 + 1 becomes 0 and 0 - 1 becomes 1.
            /// </summary>
            private int sel; private int Selected { get { return sel; } set { sel = value; if (sel < 0) sel = 1; if (sel > 1) sel = 0; } }
            public PauseComponent(Game game) : base(game) 
            {
                game.Components.Remove(upClock);
                game.Components.Remove(downClock);
                upClock = new Clock(game, MainMenuComponent.SelWait);
                downClock = new Clock(game, MainMenuComponent.SelWait);

                game.Components.Add(upClock);
                game.Components.Add(downClock);

                this.EnabledChanged += new EventHandler<EventArgs>(PauseComponent_EnabledChanged);
            }
            protected override void LoadContent()
            {
                // Splits the screen height into equal bands, one per option; at a height of 720,
                // each band is 360 pixels.
                int optHeight = PuzzleGame.Resolution.Y / options.Length;
                for (int i = 0; i < options.Length; i++)
                {
                    options[i] = new MainMenuComponent.MenuOption(Game.Content.Load<Texture2D>("menus/pause" + i),
                        Game.Content.Load<Texture2D>("menus/pauseSel" + i),
                        new Rectangle(0, optHeight * i, PuzzleGame.Resolution.X, optHeight));
                }
                base.LoadContent();
            }

            void PauseComponent_EnabledChanged(object sender, EventArgs e)
            {
                Visible = Enabled;
                ThemeBG.BgInstance.Enabled = Enabled;
            }

            public override void Update(GameTime gameTime)
            {
                // Last frame's pad moves into state1 before the new read, so the checks below see
                // a press only on its release.
                state1 = state0;
                state0 = GamePad.GetState(PGameInput.CurrentPlayer);

                //unpause check
                if ((state0.Buttons.Start == ButtonState.Released && state1.Buttons.Start == ButtonState.Pressed)
                    || (state0.Buttons.B == ButtonState.Released && state1.Buttons.B == ButtonState.Pressed))
                    pauseFinished(this, new PauseEventArgs(StrOpts[0]));
                else if (state0.Buttons.A == ButtonState.Released && state1.Buttons.A == ButtonState.Pressed)
                    pauseFinished(this, new PauseEventArgs(StrOpts[Selected]));

                // Each clock limits how fast a held stick repeats its move.
                if (checkMoveDown() && downClock.Check())
                {
                    PuzzleGame.Player.PlaySound("menutick");
                    Selected++;
                    downClock.Reset();
                }
                if (checkMoveUp() && upClock.Check())
                {
                    PuzzleGame.Player.PlaySound("menutick");
                    Selected--;
                    upClock.Reset();
                }

                // Selection is reapplied every frame so only the entry at Selected is highlighted.
                for (int i = 0; i < options.Length; i++)
                {
                    options[i].Update(gameTime.ElapsedGameTime);
                    options[i].IsSelected = i == Selected;
                }

                base.Update(gameTime);
            }
            private bool checkMoveDown()
            {
                // Only stick deflection past .2 counts, so slight drift near the center does not
                // move the highlight.
                if (state0.ThumbSticks.Left.Y < -.2)
                    return true;
                else if (state0.ThumbSticks.Right.Y < -.2)
                    return true;
                else if (state0.DPad.Down == ButtonState.Pressed)
                    return true;

                return false;
            }
            private bool checkMoveUp()
            {
                if (state0.ThumbSticks.Left.Y > .2)
                    return true;
                else if (state0.ThumbSticks.Right.Y > .2)
                    return true;
                else if (state0.DPad.Up == ButtonState.Pressed)
                    return true;

                return false;
            }

            public override void Draw(GameTime gameTime)
            {
                PuzzleGame.SpriteBatch.Begin();
                foreach (var opt in options)
                    opt.Draw(PuzzleGame.SpriteBatch);
                PuzzleGame.SpriteBatch.End();
                base.Draw(gameTime);
            }
        }

        private class PauseEventArgs : EventArgs
        {
            private string selectedOption; public string SelectedOption { get { return selectedOption; } private set { selectedOption = value; } }
            public PauseEventArgs(string selection)
            {
                this.SelectedOption = selection;
            }
        }

        private delegate void PauseEventHandler(object sender, PauseEventArgs e);

        private static readonly string[] StrOpts = new string[] { "resume", "abort" };

        public PausedGame(GameState caller) : base(new PauseComponent(PuzzleGame.GameInstance)) 
        {
            // Stays locked until PausedGame_PauseFinished clears it.
            PuzzleGame.Input.LockPause = true;

            (Component as PauseComponent).PauseFinished += new PauseEventHandler(PausedGame_PauseFinished);

            this.caller = caller;
        }

        void PausedGame_PauseFinished(object sender, PauseEventArgs e)
        {
            PuzzleGame.Input.LockPause = false;
            ChangeState(e.SelectedOption);
        }

        public override GameState GetNextState(string stateName)
        {
            // Any name other than the two options also returns to caller.
            if (stateName.Equals(StrOpts[0]))
                return caller;
            else if (stateName.Equals(StrOpts[1]))
                return new MainMenu(this.Component.Game);

            return caller;
        }
    }
}
