/*
 * Renders blocks from animated sprite strips over a background of random 0 and 1 digits whose mix
 * reacts to cleared cells. Two clocks registered as game components drive it: frameClock steps
 * srcRect through the strip, and bitClock rerandomizes the bits grid. Both clocks follow the
 * skin's Enabled state. Textures and font are static, so every instance shares whatever the last
 * LoadContent loaded. After a clear, Update pushes zeroChance to 0 or 1, and updatebits eases it
 * back toward even odds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
    public class BinarySkin : Skin
    {
        private static readonly Point DefaultBoardOffset = new Point(50, 10);

        private const int FrameSize = 60;
        private const int DigitSize = 50;

        /// <summary>
        /// Indexed by cell value; each texture is a horizontal strip of FrameSize-wide frames
        /// stepped through by srcRect.
        /// </summary>
        private static Texture2D[] blockTex = new Texture2D[2];
        private static Texture2D bg;
        private static Texture2D board;
        private static SpriteFont lucidaFont;

        public Clock frameClock, bitClock;
        public Rectangle srcRect;
        /// <summary>
        /// Each entry is drawn as one digit at DigitSize spacing from the top-left, so the full
        /// grid spans 5000 pixels each way.
        /// </summary>
        public bool[,] bits = new bool[100, 100];
        /// <summary>
        /// Probability that a bit comes out 0, with .5 as the resting value.
        /// </summary>
        private float zeroChance = .5f;

        public BinarySkin(Game game) : base(game, DefaultBoardOffset.X, DefaultBoardOffset.Y, FrameSize, FrameSize)
        {
            this.EnabledChanged += new EventHandler<EventArgs>(BinarySkin_EnabledChanged);

            frameClock = new Clock(game, TimeSpan.FromMilliseconds(150));
            bitClock = new Clock(game, TimeSpan.FromMilliseconds(100));

            srcRect = new Rectangle(0, 0, FrameSize, FrameSize);

            game.Components.Add(frameClock);
            game.Components.Add(bitClock);
        }

        void BinarySkin_EnabledChanged(object sender, EventArgs e)
        {
            bitClock.Enabled = frameClock.Enabled = this.Enabled;
        }
        protected override void LoadContent()
        {
            for (int i = 0; i < blockTex.Length; i++)
                blockTex[i] = this.Game.Content.Load<Texture2D>("BinarySkin/block" + i);

            board = this.Game.Content.Load<Texture2D>("BinarySkin/board");

            // A 1x1 texture built from four bytes, stretched over the whole screen in
            // RenderBackground.
            bg = new Texture2D(Game.GraphicsDevice, 1, 1);
            bg.SetData<byte>(new byte[] { 0, 0, 0, 255 });

            lucidaFont = Game.Content.Load<SpriteFont>("lucida");

            base.LoadContent();
        }
        public override void RenderBackground(SpriteBatch spb)
        {
            spb.Draw(bg, new Rectangle(0, 0, PuzzleGame.Resolution.X, PuzzleGame.Resolution.Y), Color.White);
            drawBits(spb);
            // Order matters here: the digits draw over the fill, and the board image draws over
            // the digits.
            spb.Draw(board, new Vector2(BoardOffset.X, BoardOffset.Y), Color.White);
        }
        private void drawBits(SpriteBatch spb)
        {
            for (int x = 0; x < bits.GetLength(0); x++)
            {
                for (int y = 0; y < bits.GetLength(1); y++)
                {
                    string text = bits[x, y] ? "1" : "0";
                    spb.DrawString(lucidaFont, text, new Vector2(x * DigitSize, y * DigitSize), new Color(100, 100, 100));
                }
            }
        }
        public override void RenderPiece(SpriteBatch spb, PBoard piece, Point pieceLoc)
        {
            // Cells are offset by pieceLoc, and negative values count as empty.
            for (int y = 0; y < piece.Height; y++)
                for (int x = 0; x < piece.Width; x++)
                    if (piece[x, y].Value >= 0)
                        DrawSquareAtLocation(spb, new Point(pieceLoc.X + x, pieceLoc.Y + y), piece[x, y].Value);
        }

        public override void RenderBlocks(SpriteBatch spb, PBoard board)
        {
            for (int actY = 0; actY < board.Height; actY++)
            {
                for (int x = 0; x < board.Width; x++)
                {
                    if (board[x, actY].Value < 0)
                        continue;

                    DrawSquareAtLocation(spb, new Point(x, actY), board[x, actY].Value);
                }
            }
        }

        private void DrawSquareAtLocation(SpriteBatch spb, Point boardLoc, int value)
        {
            var dest = new Rectangle((int)(boardLoc.X * BlockSize.X + BoardOffset.X + 19), (int)(boardLoc.Y * BlockSize.Y + BoardOffset.Y - 6), FrameSize, FrameSize);
            // value indexes blockTex directly, so it must be 0 or 1; RenderBlocks and RenderPiece
            // skip negatives.
            spb.Draw(blockTex[value], dest, srcRect, Color.White);
        }

        public override void Update(GameTime gameTime)
        {
            if (frameClock.Check())
            {
                // Advances one frame per tick and wraps at the strip width; with a 240-pixel
                // strip, X goes 0, 60, 120, 180, 0. Every block shares this rectangle, so all
                // blocks animate in step.
                srcRect.X += FrameSize;
                if (srcRect.X >= blockTex[0].Width)
                    srcRect.X = 0;
            }

            if (bitClock.Check())
            {
                updatebits();
            }

            base.Update(gameTime);

            // After a clear, the first cleared cell decides the tint: a non-zero value sets
            // zeroChance to 0 (all ones), otherwise 1 (all zeros).
            if (LastUpdate != null)
            {
                var cleared = LastUpdate.Cleared;
                if (cleared != null && cleared.Length > 0)
                    this.zeroChance = LastUpdate.PGame.Board[cleared[0].X, cleared[0].Y].Value != 0 ? 0 : 1;
            }
        }

        private void updatebits()
        {
            for (int x = 0; x < bits.GetLength(0); x++)
                for (int y = 0; y < bits.GetLength(1); y++)
                    bits[x, y] = PuzzleGame.Random.NextDouble() >= zeroChance;

            // Eases back toward .5 by .02 per tick, which takes about 25 ticks, roughly 2.5
            // seconds, from either extreme.
            if (zeroChance > .5)
                zeroChance -= .02f;
            else if (zeroChance < .5)
                zeroChance += .02f;
        }
    }
}
