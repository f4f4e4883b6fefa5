/*
 * Draws the board background and blocks from textures loaded out of a content subfolder, for use
 * as a Skin. LoadContent fixes up the folder path, loads one background, and then loads numbered
 * block textures until a load fails. RenderBlocks and RenderPiece map each existing cell to a
 * block rectangle and pick a texture and tint from the cell's value. Values beyond the texture
 * count reuse textures by modulo and are drawn darker, so both render methods depend on
 * LoadContent having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    public class BasicSkin : Skin
    {
        private string subdir;

        public BasicSkin(Game game)
            : this(game, "BasicSkin/", Skin.DefaultBoardLocation, Skin.DefaultBlockSize)
        {
        }

        private Texture2D background = null;
        private Texture2D[] blocks = null;

        public BasicSkin(Game game, string contentDir, Vector2 boardLocation, Vector2 blockSize)
            : base(game, (int)boardLocation.X, (int)boardLocation.Y, (int)blockSize.X, (int)blockSize.Y)
        {
            subdir = contentDir;
        }

        /// <summary>
        /// Redeclared with new so the base offset can be read and set through a BasicSkin
        /// reference; both accessors just forward to the base property.
        /// </summary>
        public new Vector2 BoardOffset
        {
            get { return base.BoardOffset; }
            set { base.BoardOffset = value; }
        }
        public new Vector2 BlockSize
        {
            get { return base.BlockSize; }
            set { base.BlockSize = value; }
        }

        protected override void LoadContent()
        {
            if (subdir != null)
            {
                // Adds a trailing separator so the texture names append as file names; "MySkin"
                // becomes "MySkin/".
                if (!subdir.EndsWith("/") && !subdir.EndsWith("\\"))
                    subdir += "/";

                background = Game.Content.Load<Texture2D>(subdir + Tex_Background);
                List<Texture2D> list = new List<Texture2D>();
                // Loads block textures at index 0, 1, 2 and so on until a load throws, and the
                // count found becomes blocks.Length. If index 0 fails, the array is empty and no
                // blocks are drawn. A failure on the background load above is not caught here.
                for (int i = 0; true; i++)
                {
                    try
                    {
                        list.Add(Game.Content.Load<Texture2D>(subdir + String.Format(Tex_Block, i)));
                    }
                    catch
                    { break; }
                }
                blocks = list.ToArray();
            }

            base.LoadContent();
        }
        public override void RenderBackground(SpriteBatch spb)
        {
            if (background == null) return;
            var destination = new Rectangle(0, 0, PuzzleGame.Resolution.X, PuzzleGame.Resolution.Y);
            spb.Draw(background, destination, Color.White);
        }
        public override void RenderBlocks(SpriteBatch spb, PBoard board)
        {
            if (blocks == null || blocks.Length < 1) return;
            for (int x = 0; x < board.Width; x++)
            {
                for (int y = 0; y < board.Height; y++)
                {
                    if (!board[x, y].Exists) continue;
                    var dest = Skin.GetBlockDest(x, y, BlockSize, BoardOffset);
                    // The value picks the texture by modulo and the tint through getMaskColor;
                    // with 4 textures, value 6 uses blocks[2] at a darker tint.
                    spb.Draw(blocks[board[x, y].Value % blocks.Length], dest, GetBlockSource(x, y), getMaskColor(board[x, y].Value));
                }
            }
        }

        /// <summary>
        /// Null draws the whole texture; a subclass can return a sub-rectangle per cell.
        /// </summary>
        protected virtual Rectangle? GetBlockSource(int x, int y) { return null; }

        public override void RenderPiece(SpriteBatch spb, PBoard piece, Point pieceLoc)
        {
            if (blocks == null || blocks.Length < 1 || piece == null) return;
            for (int x = 0; x < piece.Width; x++)
            {
                for (int y = 0; y < piece.Height; y++)
                {
                    if (!piece[x, y].Exists) continue;
                    var dest = Skin.GetBlockDest(x + pieceLoc.X, y + pieceLoc.Y, BlockSize, BoardOffset);
                    spb.Draw(blocks[piece[x, y].Value % blocks.Length], dest, GetBlockSource(x, y), getMaskColor(piece[x, y].Value));
                }
            }
        }

        /// <summary>
        /// Values inside the texture range draw untinted, and each full multiple of the texture
        /// count above that darkens the tint by 25, clamped at 0. With 4 textures, value 9 gives
        /// 255 - 2*25 = 205 grey, and value 44 gives 255 - 275, which clamps to 0.
        /// </summary>
        private Color getMaskColor(int value)
        {
            if (value < blocks.Length)
                return Color.White;
            else
            {
                int value255 = 255 - value / blocks.Length * 25;
                if (value255 < 0)
                    value255 = 0;
                return new Color((byte)value255, (byte)value255, (byte)value255);
            }
        }
    }
}
