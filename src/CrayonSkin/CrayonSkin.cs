/*
 * Animates a BasicSkin by cycling a frame index through 0, 1 and 2, advancing it on each update
 * where its own 70 ms Clock reports ready. The frame picks a horizontal slice of the block
 * texture. The clock is added as a separate game component, and its Enabled state follows the
 * skin's.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame.CrayonSkin
{
    public class CrayonSkin : BasicSkin
    {
        Clock clock;
        readonly TimeSpan frameTime = TimeSpan.FromMilliseconds(70.0d);
        int frame = 0;

        public CrayonSkin(Game game) : base(game, "CrayonSkin",
            new Vector2(160, 170), Vector2.One * 40)
        {
            clock = new Clock(game, frameTime);
            game.Components.Add(clock);

            EnabledChanged += new EventHandler<EventArgs>(CrayonSkin_EnabledChanged);
        }

        void CrayonSkin_EnabledChanged(object sender, EventArgs e)
        {
            clock.Enabled = Enabled;
        }

        /// <summary>
        /// Ignores the cell coordinates, so every block shows the same frame; with a 40 by 40 block
        /// size, frame 2 gives the source rectangle at x = 80, width 40.
        /// </summary>
        protected override Rectangle? GetBlockSource(int x, int y)
        {
            return new Rectangle((int)(frame * BlockSize.X), 0,
                (int)BlockSize.X, (int)BlockSize.Y);
        }

        /// <summary>
        /// Wraps after frame 2, so the sequence is 0, 1, 2, 0.
        /// </summary>
        private void incrementFrame()
        {
            frame++;
            if (frame > 2)
                frame = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // No Reset follows the Check here, unlike the clocks in PGameManager.
            if (clock.Check())
                incrementFrame();
            base.Update(gameTime);
        }
    }
}
