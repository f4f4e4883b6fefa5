/*
 * Runs a paged tutorial and goes back to the main menu when the player pages past either end.
 * Tutorial is the state's component. Each page is a list of screen numbers that a one-second clock
 * cycles through as an animation. Forward and back buttons, detected on release, change the page
 * and restart the cycle. TutorialState listens for Finished and calls ChangeState, whose name
 * GetNextState ignores.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame.StateManagement
{
    public class TutorialState : GameState
    {
        /// <summary>
        /// The new component is stored in the static tut inside the base call, so the constructor
        /// body can subscribe to it.
        /// </summary>
        public TutorialState(Game game) : base(tut = new Tutorial(game)) 
        {
            tut.Finished += new EventHandler(tut_Finished);
        }

        void tut_Finished(object sender, EventArgs e)
        {
            ChangeState("...");
        }
        public override GameState GetNextState(string stateName)
        {
            return new MainMenu(this.Component.Game);
        }

        private static Tutorial tut;
    }

    class Tutorial : DrawableGameComponent
    {
        #region Constants
        /// <summary>
        /// Number of screen textures, loaded as Tutorial/1 through Tutorial/39; it is also the last
        /// entry of the third page.
        /// </summary>
        private const int TOTAL_SCREENS = 39;

        private static readonly Buttons[] ForwardButtons = new Buttons[] { Buttons.A, Buttons.Start };
        private static readonly Buttons[] BackButtons = new Buttons[] { Buttons.B, Buttons.Back };

        private static readonly Vector2 ScreenOffset = Vector2.One * 100;
        private static readonly Vector2 PgLoc = new Vector2(500, 600);

        private static readonly TimeSpan FrameTime = TimeSpan.FromMilliseconds(1000);
        #endregion
        #region Content
        private static Texture2D[] screenTex = new Texture2D[TOTAL_SCREENS];
        /// <summary>
        /// One page indicator per page, indexed by curScreen, so its length has to match
        /// screens.Length.
        /// </summary>
        private static Texture2D[] pgTex = new Texture2D[3];
	#endregion 

        EventHandler finished; public event EventHandler Finished { add { finished += value; } remove { finished -= value; } }
        private static Clock clock;

        #region Button states
        private GamePadState state0, state1;
        #endregion

        #region Screen order definitions
        /// <summary>
        /// Screen numbers are 1-based, and Draw subtracts 1 to index screenTex. A number may repeat
        /// within a page, as screen 1 does on the first.
        /// </summary>
        private static int[][] screens = new int[][]{ new int[]{1, 2, 3, 4, 1, 2, 5, 6, 1, 7, 8, 1, 9, 10}, 
                            new int[]{1, 7, 8, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 },
                            new int[]{ 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, TOTAL_SCREENS} };
        
        private int curIx = 0;
        private int curScreen = 0;

        #endregion
        private bool isUp = false;
        #region Constructor
        public Tutorial(Game game) : base(game)
        {
            // The clock is static, so the previous tutorial's clock is removed from the components
            // before a new one replaces it.
            game.Components.Remove(clock);
            clock = new Clock(game, FrameTime);
            this.EnabledChanged += new EventHandler<EventArgs>(Tutorial_EnabledChanged);
            base.Game.Components.Add(clock);
        }

        private void Tutorial_EnabledChanged(object sender, EventArgs e)
        {
            clock.Enabled = ThemeBG.BgInstance.Enabled = this.Enabled;
            this.Visible = this.Enabled;
        }
        #endregion

        protected override void LoadContent()
        {
            for (int i = 0; i < TOTAL_SCREENS; i++)
            {
                screenTex[i] = Game.Content.Load<Texture2D>("Tutorial/" + (i + 1));
            }
            for (int i = 0; i < pgTex.Length; i++)
            {
                pgTex[i] = Game.Content.Load<Texture2D>("Tutorial/pg" + (i + 1));
            }
            base.LoadContent();
        }
        #region Update methods
        public bool IsForwardPressed()
        {
            foreach (Buttons b in ForwardButtons)
                if (state0.IsButtonUp(b) && state1.IsButtonDown(b)) return true;
            return false;
        }
        public bool IsBackPressed()
        {
            foreach (Buttons b in BackButtons)
                if (state0.IsButtonUp(b) && state1.IsButtonDown(b)) return true;
            return false;
        }
        #endregion
        public override void Draw(GameTime gameTime)
        {
            PuzzleGame.SpriteBatch.Begin();
            // On page 0 at curIx 4, screens gives 1, so screenTex[0] is drawn.
            PuzzleGame.SpriteBatch.Draw(screenTex[screens[curScreen][curIx] -1], ScreenOffset, Color.White);
            PuzzleGame.SpriteBatch.Draw(pgTex[curScreen], PgLoc, Color.White);
            PuzzleGame.SpriteBatch.End();

            base.Draw(gameTime);
        }
        public override void Update(GameTime gameTime)
        {
            state1 = state0;
            state0 = GamePad.GetState(PGameInput.CurrentPlayer);

            if (clock.Check())
            {
                // Steps to the page's next screen each second, wrapping back to the first.
                curIx++;
                if (curIx >= screens[curScreen].Length)
                    curIx = 0;
            }

            // Moving past the last page or before the first ends the tutorial, and return skips
            // the rest of the update. finished has no null check; TutorialState subscribes in its
            // constructor.
            if (IsForwardPressed() && isUp)
            {
                curScreen++;
                if (curScreen >= screens.Length)
                {
                    finished(this, new EventArgs());
                    return;
                }

                // A new page starts at its first screen, and the reset gives that screen a full
                // second.
                curIx = 0;
                clock.Reset();
            }
            else if (IsBackPressed() && isUp)
            {
                curScreen--;
                if (curScreen < 0)
                {
                    finished(this, new EventArgs());
                    return;
                }

                curIx = 0;
                clock.Reset();
            }

            // Presses only count once A and Start are seen released, so the button that opened the
            // tutorial does not also turn its page.
            if (state0.Buttons.A == ButtonState.Released && state0.Buttons.Start == ButtonState.Released)
                isUp = true;

            base.Update(gameTime);
        }
    }
}
