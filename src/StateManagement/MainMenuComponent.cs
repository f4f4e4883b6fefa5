/*
 * Draws the main menu as four horizontal bands, each with an option image that drifts and bounces
 * inside its band. The player moves the selection with either thumbstick and confirms or goes back
 * with buttons. Selection moves are rate-limited by selClock, which is added to the game and
 * follows this component's Enabled state, as does the shared themed background. Choices are
 * reported through OptionChosen as the selected index in text or as "back". The option images are
 * static and loaded only on the first LoadContent, so later instances reuse them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PuzzleGame.StateManagement
{
    public class MainMenuComponent : DrawableGameComponent
    {
        #region Properties and Initialization

        private const int OptionCount = 4;
        private const float MinimumForce = 0.2f;
        private static MenuOption[] options = null;

        private MenuOptionChosenEventHandler optionChosen;

        public static readonly TimeSpan SelWait = TimeSpan.FromMilliseconds(300);
        private Clock selClock;

        private static ThemeBG background = null;

        public event MenuOptionChosenEventHandler OptionChosen {
            add {
                this.optionChosen += value;
            }
            remove {
                this.optionChosen -= value;
            }
        }

        public int Selected { get; private set; }

        public MainMenuComponent(Game game)
            : base(game)
        {
            Selected = 0;
            selClock = new Clock(game, SelWait);

            background = ThemeBG.BgInstance;

            game.Components.Add(selClock);
            EnabledChanged += MainMenuComponent_EnabledChanged;
            DrawOrderChanged += MainMenuComponent_DrawOrderChanged;

            // Setting DrawOrder after subscribing fires the handler, which places the background
            // at 2 − 10 = −8, beneath the menu.
            DrawOrder = 2;
        }

        private void MainMenuComponent_DrawOrderChanged(object sender, EventArgs e)
        {
            // The background order follows the menu's, so the background always draws ten steps
            // earlier.
            background.DrawOrder = DrawOrder - 10;
        }

        void MainMenuComponent_EnabledChanged(object sender, EventArgs e)
        {
            selClock.Enabled = Enabled;
            // The clock is taken out of the component list when disabled and put back when
            // enabled, alongside toggling its Enabled flag.
            if (Enabled) Game.Components.Add(selClock); else Game.Components.Remove(selClock);
            background.Enabled = Enabled;
        }
        protected override void LoadContent()
        {
            if (options == null) {
                // Each band is the screen height divided by four and spans the full width, with
                // option i at y = i × height.
                int height = PuzzleGame.Resolution.Y / OptionCount;

                options = new MenuOption[OptionCount];
                for (int i = 0; i < OptionCount; i++)
                    options[i] = new MenuOption(Game.Content.Load<Texture2D>("menus/opt" + i),
                        Game.Content.Load<Texture2D>("menus/optSel" + i),
                        new Rectangle(0, i * height, PuzzleGame.Resolution.X, height));
            }

            base.LoadContent();
        }

        #endregion

        #region Updating / Drawing

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < options.Length; i++)
            {
                // Selection flags are refreshed before each option moves, so Draw shows the
                // current choice.
                options[i].IsSelected = (i == Selected);
                options[i].Update(gameTime.ElapsedGameTime);
            }

            GamePadState state = GamePad.GetState(PGameInput.CurrentPlayer);

            float max = MathHelper.Max(state.ThumbSticks.Left.Y, state.ThumbSticks.Right.Y);
            float min = MathHelper.Min(state.ThumbSticks.Left.Y, state.ThumbSticks.Right.Y);

            // Of both sticks' Y values, the one farthest from zero is used, so left 0.1 and right
            // −0.6 give −0.6.
            float force = Math.Abs(max) > Math.Abs(min) ? max : min;
            if (Math.Abs(force) > MinimumForce && selClock.Check())
            {
                PuzzleGame.Player.PlaySound("menutick");
                // Pushing down (negative Y) moves the selection down the list. The index wraps at
                // both ends, so up from 0 goes to 3.
                Selected += (force < 0 ? 1 : -1);

                if (Selected < 0)
                    Selected = OptionCount - 1;

                if (Selected >= OptionCount)
                    Selected = 0;

                // Resetting the clock makes a held stick step once per SelWait rather than every
                // frame.
                selClock.Reset();
            }

            // The event fires on every update while A is held, not only on the press, and A takes
            // priority over B and Back.
            if (state.IsButtonDown(Buttons.A))
                optionChosen(this, Selected + "");
            else if (state.IsButtonDown(Buttons.B) || state.IsButtonDown(Buttons.Back))
                optionChosen(this, "back");

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            PuzzleGame.SpriteBatch.Begin();
            for(int i = 0; i < options.Length; i++)
                options[i].Draw(PuzzleGame.SpriteBatch);
            PuzzleGame.SpriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion

        /// <summary>
        /// An option image that moves in a fixed random direction at a random speed inside its
        /// band, drawing the selected or the plain texture.
        /// </summary>
        public class MenuOption
        {
            private const float SpeedFactor = 10;
            private readonly Texture2D noSel, sel;
            private readonly Rectangle bounds;
            private readonly TimeSpan moveSpeed;

            private Vector2 location, velocity;

            public MenuOption(Texture2D item, Texture2D itemSel, Rectangle bounds)
            {
                noSel = item;
                sel = itemSel;
                this.bounds = bounds;

                // Each component starts in [−0.5, 0.5). An X nearer zero than 0.25 is pushed 0.25
                // further out, and a zero X becomes −0.25. A Y farther from zero than 0.25 is
                // pulled 0.25 inward, so (0.1, 0.4) becomes (0.35, 0.15) before normalizing to
                // unit length.
                velocity = new Vector2((float)PuzzleGame.Random.NextDouble() - 0.5f, (float)PuzzleGame.Random.NextDouble() - 0.5f);

                const float minimumSpeed = 0.25f;
                if (Math.Abs(velocity.X) < minimumSpeed)
                    velocity.X += (velocity.X > 0 ? minimumSpeed : -minimumSpeed);

                if (Math.Abs(velocity.Y) > minimumSpeed)
                    velocity.Y += (velocity.Y > 0 ? -minimumSpeed : minimumSpeed);

                velocity.Normalize();
                // Random.Next's upper bound is exclusive, so the period is 80 to 99 ms.
                moveSpeed = TimeSpan.FromMilliseconds(PuzzleGame.Random.Next(80, 100));
                
                setInitialLocation();
            }

            public bool IsSelected { get; set; }

            private void setInitialLocation() {
                Vector2 selBounds = new Vector2(sel.Width, sel.Height);
                // The option starts centered in its band using the selected texture's size, so a
                // 400-wide image in a 1280-wide band at x 0 starts at x 440.
                location = new Vector2(bounds.X + (bounds.Width / 2 - selBounds.X / 2), bounds.Y + (bounds.Height / 2 - selBounds.Y / 2));
            }

            public void Update(TimeSpan timePassed)
            {
                // Distance per update is 10 pixels per moveSpeed period, so 16.7 ms elapsed
                // against a 90 ms period moves about 1.85 pixels.
                float moveFactor = SpeedFactor * (float)(timePassed.TotalMilliseconds / moveSpeed.TotalMilliseconds);
                location += velocity * moveFactor;

                // Edges set the velocity sign rather than flipping it, so an image past a wall
                // turns back once instead of jittering. All edge tests use the selected texture's
                // size.
                if (location.X <= bounds.X)
                    velocity.X = Math.Abs(velocity.X);

                if (location.X + sel.Width >= bounds.X + bounds.Width)
                    velocity.X = -Math.Abs(velocity.X);

                if (location.Y <= bounds.Y)
                    velocity.Y = Math.Abs(velocity.Y);

                if (location.Y + sel.Height >= bounds.Y + bounds.Height)
                    velocity.Y = -Math.Abs(velocity.Y);
            }

            public void Draw(SpriteBatch spb)
            { 
                
                spb.Draw(IsSelected ? sel : noSel, location, Color.White);
            }
        }
    }
}
