/*
 * Draws a board skin from a background image, two alternating block textures and a tile font for
 * level and score. Textures and font are static and are filled by LoadContent before the base
 * class loads, and visibility follows Enabled. Board cells and piece cells share one block routine
 * that places each cell on the block grid, offset by BoardOffset. Gravity and multiplier displays
 * reuse the base class drawing at this skin's fixed screen positions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
    public class TetSkin : Skin
    {
        #region Statics and Constants

        private static Texture2D[] blocks = new Texture2D[2];

        private static Texture2D bg;
        private static TileFont font;

        private static readonly Vector2 GravLoc = new Vector2(1100, 225);
        private static readonly Vector2 MulLoc = new Vector2(1000, 250);
        private static readonly Vector2 ScoreLoc = new Vector2(984, 253);
        private static readonly Vector2 LevelLoc = new Vector2(980, 425);
        #endregion

        #region Construction and Loading

        public TetSkin(Game game)
            : base(game, 233, 178, 33, 33)
        {
            EnabledChanged += TetSkin_EnabledChanged;
        }

        private void TetSkin_EnabledChanged(object sender, EventArgs e)
        {
            Visible = Enabled;
        }

        protected override void LoadContent()
        {
            bg = Game.Content.Load<Texture2D>("TetSkin/background");
            blocks[0] = Game.Content.Load<Texture2D>("TetSkin/block0");
            blocks[1] = Game.Content.Load<Texture2D>("TetSkin/block1");

            // The tile font is built from the font sheet and a 30×45 size vector.
            font = new TileFont(Game.Content.Load<Texture2D>("TetSkin/font"), new Vector2(30, 45));

            base.LoadContent();
        }

        #endregion

        #region Rendering

        public override void RenderBackground(SpriteBatch spb)
        {
            // The background is drawn at the origin without calling the base version.
            spb.Draw(bg, Vector2.Zero, Color.White);
        }

        public override void RenderPiece(SpriteBatch spb, PBoard piece, Point pieceLoc)
        {
            for (int x = 0; x < piece.Width; x++)
            {
                for (int y = 0; y < piece.Height; y++)
                {
                    // Negative values mark empty cells and are skipped.
                    if (piece[x, y].Value < 0)
                        continue;

                    // Piece cells are placed relative to pieceLoc, so cell (1,0) of a piece at
                    // (4,2) draws at board cell (5,2).
                    drawBlock(spb, new Point(pieceLoc.X + x, pieceLoc.Y + y),
                        piece[x, y].Value);
                }
            }
        }

        public override void RenderBlocks(SpriteBatch spb, PBoard board)
        {
            for (int x = 0; x < board.Width; x++)
            {
                for (int y = 0; y < board.Height; y++)
                {
                    if (board[x, y].Value < 0)
                        continue;

                    drawBlock(spb, new Point(x, y),
                        board[x, y].Value);
                }
            }
        }


        /// <summary>
        /// The value's parity selects one of the two block textures. The pixel position is the cell
        /// times BlockSize plus BoardOffset, so cell (2,3) with a 33×33 block size lands 66, 99
        /// pixels past the offset.
        /// </summary>
        private void drawBlock(SpriteBatch spb, Point location, int value)
        {
            spb.Draw(blocks[value % 2], new Vector2(
                location.X * BlockSize.X, location.Y * BlockSize.Y) + BoardOffset, Color.White);
        }

        public override void RenderGravity(SpriteBatch spb, CompassDirections grav, float chargeAmt)
        {
            RenderGravity(spb, grav, chargeAmt, GravLoc);
        }

        public override void RenderMultiplier(SpriteBatch spb, int multiplier)
        {
            RenderMultiplier(spb, multiplier, MulLoc);
        }

        public override void RenderLevel(SpriteBatch spb, int level)
        {
            font.DrawNumber(spb, LevelLoc, level);
        }

        public override void RenderScore(SpriteBatch spb, int score)
        {
            font.DrawNumber(spb, ScoreLoc, score);
        }
        #endregion
    }
}
