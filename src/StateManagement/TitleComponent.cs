/*
 * Draws the title background and watches all four gamepads for a press-and-release of A, Start, X
 * or Y. Each Update shifts the current pad states into a previous set before reading new ones. The
 * first pad to show a release, checked from player one to four, becomes PGameInput.CurrentPlayer,
 * and PlayerSelected is raised. Enabling or disabling the component does the same to the shared
 * theme background.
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
    public class TitleComponent : DrawableGameComponent
    {
        /// <summary>
        /// Static, so it is loaded once and shared by every instance.
        /// </summary>
        private static Texture2D BackgroundTex;

        public event EventHandler PlayerSelected;

        static readonly Buttons[] allowedButtons = {
                                          Buttons.A,
                                          Buttons.Start,
                                          Buttons.X,
                                          Buttons.Y,
                                      };

        /// <summary>
        /// state0 holds this frame's pad states and state1 the previous frame's, indexed 0 to 3 by
        /// player.
        /// </summary>
        GamePadState[] state0 = new GamePadState[4], state1 = new GamePadState[4];

        public TitleComponent(Game game) : base(game)
        {
            EnabledChanged += new EventHandler<EventArgs>(TitleComponent_EnabledChanged);
        }

        void TitleComponent_EnabledChanged(object sender, EventArgs e)
        {
            ThemeBG.BgInstance.Enabled = Enabled;
        }
        /// <summary>
        /// Reloading is cheap, since LoadContent only loads the texture when it is still null.
        /// </summary>
        public void Reset()
        {
            LoadContent();
        }

        protected override void LoadContent()
        {
            if (BackgroundTex == null)
                BackgroundTex = PuzzleGame.GameInstance.Content.Load<Texture2D>(
                    "menus/titlescreen");
            base.LoadContent();

        }
        public override void Update(GameTime gameTime)
        {

            updateStates();

            bool gamerSelect = false;

            // Each assignment records whether that pad released a button; a lower player number
            // takes priority when several release in the same frame.
            if (gamerSelect = pollController(PlayerIndex.One))
                PGameInput.CurrentPlayer = PlayerIndex.One;
            else if (gamerSelect = pollController(PlayerIndex.Two))
                PGameInput.CurrentPlayer = PlayerIndex.Two;
            else if (gamerSelect = pollController(PlayerIndex.Three))
                PGameInput.CurrentPlayer = PlayerIndex.Three;
            else if (gamerSelect = pollController(PlayerIndex.Four))
                PGameInput.CurrentPlayer = PlayerIndex.Four;

            if (gamerSelect)
                PlayerSelected(this, new EventArgs());            

            base.Update(gameTime);
        }


        private void updateStates()
        {
            // Copying before reading makes state1 the previous frame; on the first Update it holds
            // default states with no buttons down, so nothing is selected.
            for (int i = 0; i < 4; i++)
            {
                state1[i] = state0[i];
                state0[i] = GamePad.GetState(plIx(i));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            PuzzleGame.SpriteBatch.Begin();

            PuzzleGame.SpriteBatch.Draw(BackgroundTex, Vector2.Zero, Color.White);

            PuzzleGame.SpriteBatch.End();

            base.Draw(gameTime);
        }

        private bool pollController(PlayerIndex player)
        {
            // Detects a release, not a press: if A is down in one frame and up in the next, this
            // returns true only on that next frame.
            GamePadState last = state1[ixPl(player)], cur = state0[ixPl(player)];
            for (int i = 0; i < allowedButtons.Length; i++)
                if (last.IsButtonDown(allowedButtons[i])
                    && cur.IsButtonUp(allowedButtons[i]))
                    return true;
            return false;
        }

        PlayerIndex plIx(int index)
        {
            switch (index)
            {
                case 0:
                    return PlayerIndex.One;
                case 1:
                    return PlayerIndex.Two;
                case 2:
                    return PlayerIndex.Three;
                case 3:
                    return PlayerIndex.Four;
            }
            // Indexes outside 0 to 3 fall back to player one.
            return PlayerIndex.One;
        }

        int ixPl(PlayerIndex player)
        {
            switch(player)
            {
                case PlayerIndex.One:
                    return 0;
                case PlayerIndex.Two:
                    return 1;
                case PlayerIndex.Three:
                    return 2;
                case PlayerIndex.Four:
                    return 3;
            }
            // The inverse of plIx; unlisted values map to slot 0.
            return 0;
        }
    }
}
