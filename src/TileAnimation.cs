/*
 * Plays a sprite-sheet animation. Each clock tick from SpecEffect moves the source rectangle to
 * the next equally sized frame in the texture, in the order set by TileLayout, and after the last
 * frame that fits it starts over at the top-left frame. The frame size is also the default drawn
 * size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
    /// <summary>
    /// Sets the order in which frames are read from the sheet.
    /// </summary>
    public enum TileLayout
    {
        /// <summary>
        /// Source tile is arranges where each grid point is stacked as
        /// [a1 a2 a3 a4]
        /// [ a5 a6 a7 a8]
        /// [a9 ...]
        /// </summary>
        ColumnsToRows,

        /// <summary>
        /// Source tile is arranged as
        /// [a1 a6]
        /// [a2 a7]
        /// [a3 a8]
        /// [a4  ...]
        /// [a5]
        /// </summary>
        RowsToColumns
    }

    public class TileAnimation : SpecEffect
    {
        private Texture2D tex;
        private Rectangle drawRect;
        private TileLayout layout;

        /// <summary>
        /// The width and height of one frame in the texture.
        /// </summary>
        private readonly Vector2 FrameSize; 

        public TileAnimation(Game game, TimeSpan frameDelay, Vector2 frameSize, TileLayout tileLayout, Texture2D tex): base(game, frameDelay)
        {
            if (tex == null) throw new ArgumentNullException("tex");
            this.tex = tex;
            this.drawRect = new Rectangle(0, 0, (int)frameSize.X, (int)frameSize.Y);
            layout = tileLayout;

            this.FrameSize = frameSize;

            this.Size = FrameSize;
        }

        protected override Texture2D DrawTex
        {
            get { return tex; }
        }

        protected override Rectangle DrawRect
        {
            get { return drawRect; }
        }

        /// <summary>
        /// A frame is used only if it fits entirely. For ColumnsToRows with a 256 by 128 texture
        /// and 64 by 64 frames, X runs 0, 64, 128 and 192, then wraps to Y 64; after that row, Y
        /// 128 no longer fits, so the frame resets to 0,0, giving 8 frames.
        /// </summary>
        public override void NextDrawFrame()
        {
            if (layout == TileLayout.ColumnsToRows)
            {
                drawRect.X += (int)FrameSize.X;
                if (drawRect.X + FrameSize.X > tex.Width)
                {
                    drawRect.X = 0;
                    drawRect.Y += (int)FrameSize.Y;
                    if (drawRect.Y + FrameSize.Y > tex.Height) resetFrames();
                }
            }
            else
            {
                drawRect.Y += (int)FrameSize.Y;
                if (drawRect.Y + FrameSize.Y > tex.Height)
                {
                    drawRect.Y = 0;
                    drawRect.X += (int)FrameSize.X;
                    if (drawRect.X + FrameSize.X > tex.Width) resetFrames();
                }
            }
        }

        private void resetFrames()
        {
            // Keeps the frame size and returns to the first frame.
            drawRect = new Rectangle(0, 0, drawRect.Width, drawRect.Height);
        }
    }
}
