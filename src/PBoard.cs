/*
 * Keeps a grid of colored blocks, indexed by column then row, where an empty cell holds a block
 * with value -1; the same class also serves as the 2x2 falling piece. Each gravity step stamps the
 * piece into the grid as flagged blocks, shifts each column or row one cell toward the gravity
 * wall, and then either keeps the piece's blocks as settled ones or erases them again. Separately,
 * every solid one-color rectangle of at least the minimum clear size is collected, so that a later
 * call can empty those cells.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    public class PBoard
    {
        private PBlock[,] board;

        private CompassDirections grav = CompassDirections.Down;

        public PBoard(int width, int height)
        {
            // Every cell starts empty. A default PBlock has value 0 and would count as an existing
            // block, which is why each cell is replaced with value -1.
            board = new PBlock[width, height];
            for (int i = 0; i < board.GetLength(0); i++)
            {
                for(int j = 0; j < board.GetLength(1); j++)
                {
                    board[i, j] = new PBlock(-1);
                }
            }
        }

        public CompassDirections Gravity
        {
            get { return grav; }
            set { grav = value; }
        }

        /// <summary>
        /// Returns the live array, so writes through it change this board directly.
        /// </summary>
        public PBlock[,] Blocks { get { return board; } }
        public PBlock this[int column, int row] { get { return Blocks[column, row]; } set { Blocks[column, row] = value; } }
        public int Width { get { return board.GetLength(0); } }
        public int Height { get { return board.GetLength(1); } }

        /// <summary>
        /// Places the piece for good: its blocks are copied in, and their piece flag is dropped at
        /// once while their values are kept.
        /// </summary>
        public void AddPiece(PBoard piece, Point location)
        {
            addPiece(piece, location);
            clearPiece(true);
        }

        /// <summary>
        /// Returns the empty share of the board, from 0 to 1; with 22 empty cells on an 11 by 11
        /// board that is 22 / 121, about 0.18.
        /// </summary>
        public float GetFreeSpace()
        {
            float freeSpace = 0;
            for (int i = 0; i < this.Width; i++)
            {
                for (int j = 0; j < this.Height; j++)
                    if (!board[i, j].Exists) freeSpace++;
            }

            return freeSpace / (this.Width * this.Height);
        }

        /// <summary>
        /// Steps the gravity down one row/column.  Returns true if the gravity step resulted in the tip setting in.
        /// </summary>
        public bool StepGravity(PBoard curPiece, Point pieceLoc, bool canClearPiece)
        {
            // The piece is stamped in before compaction so that its flagged blocks fall together
            // with the settled ones; a null piece stamps nothing.
            addPiece(curPiece, pieceLoc);
            // The number of lines to compact is Width when gravity is Down and Height otherwise.
            int l = grav == CompassDirections.Down ? Width : Height;
            for (int i = 0; i < l; i++)
            {
                if (grav == CompassDirections.Down || grav == CompassDirections.Up)
                    compactColumn(i, curPiece, pieceLoc);
                else compactRow(i, curPiece, pieceLoc);
            }
            if (curPiece == null) return false;

            // True when every block of the piece is found one cell further along gravity, still
            // flagged and with the same value, meaning the whole piece fell this step.
            bool pieceCannotMove = checkForPiece(curPiece, PGame.Move(pieceLoc, Gravity));
            // True when the piece still sits unchanged at its old spot, meaning nothing under it
            // gave way.
            bool pieceCollides = checkForPiece(curPiece, pieceLoc);

            // The piece sets when it did not fall as a whole and either part of it moved away from
            // its spot or the lock flag lets a resting piece set. A piece that fell whole gives
            // false, so the caller advances its location and stamps it again on the next step.
            bool pieceSet = !pieceCannotMove && (!pieceCollides || canClearPiece);

            // If the piece set, the stamped blocks become ordinary blocks; otherwise they are
            // erased. Either way the board holds no piece blocks between steps, so Collision only
            // sees settled blocks.
            clearPiece(pieceSet);

            return pieceSet;
        }
        
        public Rectangle[] FindClearedRectangles()
        {
            List<Rectangle> list = new List<Rectangle>();

            List<Rectangle> localList = null;

            // Every cell is tried as a top-left corner, so overlapping rectangles and rectangles
            // nested in larger ones are all returned; the result can be empty but is not null.
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                    if ((localList = findRectangles(i, j)) != null) /* this will quicken processing by ignoring white spaces on the board, since they should only be matched once*/
                        list.AddRange(localList);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Clears blocks from the board that are found in the clear list.  Board is linear search indexed 
        /// from optimizedBounds or from (0, 0) if null, to (width, height)
        /// </summary>
        public void ClearBlocks(Rectangle[] clearList, Rectangle? optimizedBounds)
        {
            Rectangle bounds;
            // Without bounds the whole board is scanned. Given bounds are not clipped, so they
            // must lie on the board.
            if (optimizedBounds.HasValue) bounds = optimizedBounds.Value;
            else bounds = new Rectangle(0, 0, this.Width, this.Height);

            for (int i = bounds.Left; i < bounds.Right; i++)
            {
                for (int j = bounds.Top; j < bounds.Bottom; j++)
                {
                    for (int k = 0; k < clearList.Length; k++)
                        if (rectangleContains(i, j, clearList[k]))
                        {
                            board[i, j] = new PBlock(-1);
                            // One containing rectangle is enough, so the rest of the list is
                            // skipped for this cell.
                            break;
                        }
                }
            }
        }

        private void addPiece(PBoard piece, Point location)
        {
            if (piece == null) return;
            // The loop bounds cut piece cells past the right or bottom edge, and the check below
            // skips cells at negative positions, so a piece partly off the board copies only its
            // overlap. Empty piece cells are copied too and overwrite what lies beneath them.
            for (int i = 0; i < piece.Width && i + location.X < Width; i++)
            {
                for (int j = 0; j < piece.Height && j + location.Y < Height; j++)
                {
                    if (!IsPointOnBoard(i + location.X, j + location.Y)) continue;
                    board[i + location.X, j + location.Y] = piece[i, j];
                }
            }
        }

        /// <summary>
        /// With addToBoard true, the flagged blocks keep their values and become settled; with
        /// false, they are emptied. In both cases no cell stays flagged.
        /// </summary>
        private void clearPiece(bool addToBoard)
        {
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                    if (board[i, j].IsPiece)
                    {
                        if (!addToBoard) board[i, j].Value = -1;
                        board[i, j].IsPiece = false;
                    }
            }
        }

        /// <summary>
        /// For gravity right or left only
        /// </summary>
        private void compactRow(int rowIx, PBoard piece, Point pLoc)
        {
            // For Left gravity the wall is column 0 and the scan runs from it toward the last
            // column; for Right gravity it runs the other way. The far end itself is never tested.
            int exitPt = grav == CompassDirections.Left ? 0 : board.GetLength(0) - 1;
            for (int i = grav == CompassDirections.Left ? board.GetLength(0) - 1 : 0, i_off = grav == CompassDirections.Left ? 1 : -1, j = exitPt; j != i; j += i_off)
            {
                // At the first gap from the wall, every cell from the gap to the far end shifts
                // one cell toward the wall. The far-end cell then takes the piece cell entering
                // from beyond the edge, or is emptied. The return means at most one gap is closed
                // per row per step, so blocks move one cell per tick.
                if (!board[j, rowIx].Exists)
                {
                    int k;
                    for (k = j; k != i; k += i_off)
                        board[k, rowIx] = board[k + i_off, rowIx];

                    // This is the piece column lying one cell past the far edge. For Left gravity
                    // with the piece at X 9 on an 11-wide board, it is 11 - 9 = 2, which is off
                    // the 2-wide piece, so the cell is emptied.
                    Point pieceRowColToUse = new Point(grav == CompassDirections.Left ? Width - pLoc.X : -1 - pLoc.X, rowIx - pLoc.Y);
                    if (piece != null && piece.IsPointOnBoard(pieceRowColToUse.X, pieceRowColToUse.Y))
                        board[k, rowIx] = piece[pieceRowColToUse.X, pieceRowColToUse.Y];
                    else board[k, rowIx] = new PBlock(-1);

                    return;
                }
            }
        }

        /// <summary>
        /// Works like compactRow, but along a column. For Down gravity, the cells above the first
        /// gap from the bottom shift down by one and row 0 is refilled. For example, rows 3 to 0
        /// holding A, gap, B, C become A, B, C, empty.
        /// </summary>
        private void compactColumn(int colIx, PBoard piece, Point pLoc)
        {
            int exitPt = grav == CompassDirections.Up ? 0 : board.GetLength(1) - 1;
            for (int i = grav == CompassDirections.Up ? board.GetLength(1) - 1 : 0, i_off = grav == CompassDirections.Up ? 1 : -1, j = exitPt; j != i; j += i_off)
            {
                if (!board[colIx, j].Exists)
                {
                    int k;
                    for (k = j; k != i; k += i_off)
                        board[colIx, k] = board[colIx, k + i_off];

                    Point pieceColRowToUse = new Point(colIx - pLoc.X, grav == CompassDirections.Up ? Height - pLoc.Y : -1 - pLoc.Y);
                    if (piece != null && piece.IsPointOnBoard(pieceColRowToUse.X, pieceColRowToUse.Y))
                        board[colIx, k] = piece[pieceColRowToUse.X, pieceColRowToUse.Y];
                    else board[colIx, k] = new PBlock(-1);

                    return;
                }
            }
        }

        /// <summary>
        /// Returns true if curPiece is supporting against a crash.. this is used for gravity only (because the piece can slipped if only an edge was grazed)
        /// </summary>
        private bool checkForPiece(PBoard curPiece, Point pieceLoc)
        {
            // The result is false if any piece cell, empty or not, lies off the board, or if a
            // piece block's value or flag differs from the board cell beneath it.
            for (int i = 0; i < curPiece.Width; i++)
            {
                for (int j = 0; j < curPiece.Height; j++)
                {
                    if (!IsPointOnBoard(i + pieceLoc.X, j + pieceLoc.Y)) return false;
                    if (!curPiece[i, j].Exists) continue;
                    PBlock b = board[i + pieceLoc.X, j + pieceLoc.Y];
                    if (b.Value != curPiece[i, j].Value || !b.IsPiece) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null if no rectangles intersect with origin point found, else returns list of rects
        /// </summary>
        private List<Rectangle> findRectangles(int originX, int originY)
        {
            // For each width, starting at the minimum, the height grows from the minimum while the
            // rectangle stays one color. The first failing height moves on to the next width, and
            // widths keep growing until the right edge. A 3 by 2 one-color block at the origin
            // gives 2x2 and 3x2, because every height of 3 fails and width 4 fails.
            if (!board[originX, originY].Exists) return null;
            List<Rectangle> lst = null;
            Rectangle r = new Rectangle();
            r.X = originX;
            r.Y = originY;
            r.Width = PGame.MinimumClearSize.X;
            while (r.Right <= Width)
            {
                r.Height = PGame.MinimumClearSize.Y;
                while (r.Bottom <= Height)
                {
                    if (isClearable(r))
                    {
                        if (lst == null) lst = new List<Rectangle>();
                        lst.Add(r);
                        r.Height++;
                    }
                    else break;
                }
                r.Width++;
            }
            return lst;
        }

        private bool rectangleContains(int x, int y, Rectangle bounds)
        {
            return x < bounds.X + bounds.Width && x >= bounds.X &&
                          y < bounds.Y + bounds.Height && y >= bounds.Y;
        }

        private bool isClearable(Rectangle rect)
        {
            // The color comes from the top-left cell, so an empty origin never forms a rectangle.
            // Piece flags are ignored.
            int value = board[rect.X, rect.Y].Value;
            if (value < PBlock.MinValue) return false;

            for (int i = 0; i < rect.Width; i++)
            {
                for (int j = 0; j < rect.Height; j++)
                    if (board[i + rect.X, j + rect.Y].Value != value) return false;
            }
            return true;
        }

        public bool IsPointOnBoard(int x, int y)
        {
            return x >= 0 && x < Width && y >= 0 && y < Height;
        }

        /// <summary>
        /// For debugging purposes - to print tothe console the visual board.
        /// </summary>
        public string PrintBoard(string rowDelim)
        {
            string result = "";
            for (int i = 0; i < board.GetLength(1); i++)
            {
                for (int j = 0; j < board.GetLength(0); j++)
                    if (!board[j, i].Exists) result += " ";
                    else result += board[j, i].Value % 10; //to print bigger vals in small space on console panel. Also this number represents the col values of the blocks (so uses less images temp)
                result += rowDelim;
            }
            return result;
        }

        /// <summary>
        /// True when an existing piece block would land on an existing board block at the given
        /// spot. Piece cells off the board are skipped, so leaving the board is not reported here.
        /// </summary>
        public static bool Collision(PBoard board, PBoard piece, Point pieceLoc)
        {
            for (int i = 0; i < piece.Width; i++)
            {
                for (int j = 0; j < piece.Height; j++)
                {
                    if (!board.IsPointOnBoard(pieceLoc.X + i, pieceLoc.Y + j)) continue;
                    if (piece[i, j].Exists && board[pieceLoc.X + i, pieceLoc.Y + j].Exists) return true;
                }
            }
            return false;
        }
    }
}
