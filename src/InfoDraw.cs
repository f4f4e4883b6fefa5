/*
 * Shows a short block of text lines in the lower right of the screen, holds it for a clock
 * interval, then fades it out. InitInfoDraw creates the single instance reachable through Drawer
 * and registers it, and callers such as the music player hand it lines through PrintText.
 * PrintText restores full opacity and restarts holdClock. Update waits for that clock and then
 * lowers the alpha each frame, and Draw skips all work once alpha reaches zero. PSong pairs a
 * loaded song with a flag marking it as free.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace PuzzleGame
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class InfoDraw : DrawableGameComponent
    {

        #region Properties
        public static InfoDraw Drawer;

        private readonly Vector2 DrawPos = new Vector2(1200, 600);
        private static SpriteFont font;

        private Color drawClr = Color.White;

        private string[] drawStr = new string[0];
        #endregion

        #region Fading

        private Clock holdClock;
        private bool fade = false;

        #endregion

        #region Initialization
        public static void InitInfoDraw(Game game)
        {
            Drawer = new InfoDraw(game);
            game.Components.Add(Drawer);
            // A DrawOrder of int.MaxValue puts the text above every other drawable component.
            Drawer.DrawOrder = int.MaxValue;
        }

        private InfoDraw(Game game)
            : base(game)
        {
            this.EnabledChanged += InfoDraw_EnabledChanged;
            // The hold clock is its own component, so it must be added to the game to be updated
            // alongside this one.
            this.holdClock = new Clock(game, TimeSpan.FromMilliseconds(2000));
            game.Components.Add(holdClock);
        }

        private void InfoDraw_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the hold clock and drawing in step with Enabled, so disabling the drawer also
            // hides it and halts the countdown.
            holdClock.Enabled = Visible = Enabled;
        }

        protected override void LoadContent()
        {
            font = Game.Content.Load<SpriteFont>("Lindsey");
            base.LoadContent();
        }
        #endregion

        #region Interface

        public void PrintText(string[] text)
        {
            if (text == null)
                throw new ArgumentNullException();

            // Alpha 255 and fade false restart a fully opaque display, even if a previous message
            // was mid-fade.
            drawClr.A = 255;
            fade = false;
            holdClock.Reset();

            drawStr = text;
            holdClock.Enabled = true;
        }

        #endregion

        #region Drawing

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (drawClr.A < 1) return;

            if (fade)
            {
                // The decrement is elapsed seconds times 255, truncated to a byte, so a fade lasts
                // about one second; at 60 frames a second each step removes 4 (0.0167 × 255 ≈
                // 4.25).
                byte dec = (byte)(gameTime.ElapsedGameTime.TotalSeconds * 255);
                // Clamping to zero keeps the byte subtraction from wrapping the alpha back to a
                // high value.
                if (dec > drawClr.A)
                    drawClr.A = 0;
                else
                    drawClr.A -= dec;
            }
            else if (holdClock.Check()) {
                // Fading starts once and the clock is stopped, so it doesn't trigger again until
                // PrintText re-enables it.
                fade = true;
                holdClock.Reset();
                holdClock.Enabled = false;
            }
        }


        public override void Draw(GameTime gameTime)
        {
            if (drawClr.A < 1)
                return;

            int yOffset = 0;
            PuzzleGame.SpriteBatch.Begin();

            foreach (string str in drawStr) {
                // Each line is right-aligned on DrawPos.X by subtracting its measured width, so a
                // 300-pixel line starts at x 900. Lines stack 25 pixels apart from y 600 downward.
                Vector2 sz = font.MeasureString(str);
                PuzzleGame.SpriteBatch.DrawString(font, str, new Vector2(DrawPos.X - sz.X, DrawPos.Y + yOffset), drawClr);
                yOffset += 25;
            }

            PuzzleGame.SpriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion
    }

    internal class PSong
    {
        public Song Song { get; private set; }
        public bool IsFree { get; private set; }

        public PSong(Song song, bool isFreeSong)
        {
            Song = song;    
            IsFree = isFreeSong;
        }
    }
}
