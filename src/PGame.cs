/*
 * Runs one game. Each frame it fills a gravity-change charge and tracks the piece lock timer. On
 * each main clock tick it removes and scores the rectangles found on the previous tick, handles
 * level-ups and the combo multiplier, steps board gravity, spawns or advances the piece, then
 * finds new clears and publishes a PGameUpdate snapshot. Player input reaches the tick loop
 * through MovePiece, the rotations and the Gravity setter, which share the piece, its location and
 * the lock flag. A level-up shortens the tick and, after a delay, empties a two-line strip against
 * the gravity wall.
 */
using System;
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    public class PGame: GameComponent
    {
        public const int LevelUpScore = 1000000;
        public const int LevelUpClearRows = 2;
        public event EventHandler LevelUp;

        private PBoard board = new PBoard(BoardSize.X, BoardSize.Y);
        private PBoard piece = null;
        private Point pLoc = Point.Zero;
        private bool isGameOver = false;
        private bool piecesEnabled = true;
        private int blockTypes = 2;
        private TimeSpan lastMove = TimeSpan.Zero;
        private bool moved = false;
        /// <summary>
        /// When true, a piece resting in place may set. Any successful move clears it, and it comes
        /// back after PieceLockTimeout passes without a move.
        /// </summary>
        private bool canClearPiece = true;
        /// <summary>
        /// Rectangles found at the end of one tick. They are removed and scored only on the next
        /// tick, so LastUpdate reports them first.
        /// </summary>
        private Rectangle[] lastClear = null;
        private PGameUpdate latestUpdate = null;
        private PGameScorer scorer = new PGameScorer();

        private TimeSpan gravChargeTime = DefaultGravCharge;
        /// <summary>
        /// Starts full, so the first gravity change is allowed at once.
        /// </summary>
        private float gravCharge = 1.0f;
        /// <summary>
        /// Counts ticks until a new piece spawns: 1 right after a piece sets, 0 on the spawn tick,
        /// and -1 while a piece is falling.
        /// </summary>
        private int gravTickWait = 0;

        private Clock mainClock;
        private Clock lvlUpClock;
        private Clock comboClock;
        private int multiplier;

        /// <summary>
        /// A strip waiting to be emptied once the level-up clock reports a tick.
        /// </summary>
        private Rectangle? levelupclear = null;

        public PGame(Game game) : this(game, true){}

        public int Multiplier
        {
            get => multiplier;
            private set => multiplier = value;
        }

        public PGame(Game game, bool generatePieces): base(game)
        {
            this.EnabledChanged += new EventHandler<EventArgs>(PGame_EnabledChanged);
            // Assigns piecesEnabled and spawns the first piece only when generation is on.
            if (piecesEnabled = generatePieces) generateNewPiece();

            mainClock = new Clock(game,BeginningTickSpeed);
            lvlUpClock = new Clock(game, LevelUpClearDelay);
            comboClock = new Clock(game, ComboWaitTime);

            game.Components.Add(mainClock);
            game.Components.Add(lvlUpClock);
            game.Components.Add(comboClock);
        }

        void PGame_EnabledChanged(object sender, EventArgs e)
        {
            // Pauses and resumes the three clocks together with this component.
            comboClock.Enabled = lvlUpClock.Enabled = mainClock.Enabled = Enabled;
        }

        public CompassDirections Gravity {
            get
            {
                return board.Gravity;
            }
            set
            {
                if (board.Gravity == value) return;
                // A change is accepted only with a full charge, and it spends that charge;
                // otherwise the request is silently ignored.
                if (gravCharge >= 1.0f)
                {
                    board.Gravity = value;
                    gravCharge = 0.0f;
                    // During the wait after a piece sets, a change lengthens that wait by one
                    // tick.
                    if(gravTickWait >= 1) gravTickWait = 2;
                }
            }
        }

        public PBoard Board { get { return board; } }
        public PBoard Piece { get { return piece; } }
        public Point PieceLocation { get { return pLoc; } }
        public PGameUpdate LastUpdate { get { return latestUpdate; } }
        public float GravityCharge { get { return gravCharge; } }
        /// <summary>
        /// The number of block types to generate.
        /// </summary>
        public int BlockTypes { get { return blockTypes; } set { blockTypes = value; } }
        public TimeSpan GravityChargeTime { get { return gravChargeTime; } }

        public override void Update(GameTime gameTime)
        {
            updateGravity(gameTime.ElapsedGameTime);
            updateUserMovement(gameTime);

            if (mainClock.Check())
            {
                // The count stops at -1, so a falling piece keeps being advanced.
                if (gravTickWait >= 0) gravTickWait--;

                if (lastClear != null && lastClear.Length > 0)
                {
                    board.ClearBlocks(lastClear, null);
                    // The level is the score divided by LevelUpScore in integer math; for example,
                    // 2,300,000 is level 2.
                    int oldLevel = scorer.Score / PGame.LevelUpScore;
                    scorer.ScoreCleared(lastClear, Multiplier);
                    if(scorer.Score / PGame.LevelUpScore > oldLevel)
                    {
                        lvlUpClock.Reset();

                        levelupclear = GetLevelUpClear();

                        SnapTransition.Snap.OhSnap();

                        // Each level-up shortens the tick by 6 percent, for example from 500 ms to
                        // 470 ms.
                        this.mainClock.TickTime = TimeSpan.FromSeconds(this.mainClock.TickTime.TotalSeconds * 0.94);

                        LevelUp(this, new EventArgs());
                    }

                    // Clears on consecutive ticks raise the multiplier, up to 3, and restart the
                    // combo clock.
                    if (Multiplier < 3) Multiplier++;
                    
                    comboClock.Reset();
                }
                else
                {
                    if (comboClock.Check())
                    {
                        // No clear is pending and the combo clock reported a tick, so the
                        // multiplier drops back to 1.
                        Multiplier = 1;
                    }
                }
                if (levelupclear.HasValue &&  lvlUpClock.Check())
                {
                    // The strip serves as its own bounds, so only its cells are scanned.
                    board.ClearBlocks(new Rectangle[] { levelupclear.Value }, levelupclear);
                    levelupclear = null;
                }

                // The piece is passed even when it is null; StepGravity then only compacts.
                bool pSet = board.StepGravity(piece, pLoc, canClearPiece);

                if (pSet)
                {
                    piece = null;
                    // The next tick lowers the wait to 0, which spawns a new piece.
                    gravTickWait = 1;
                }

                // A new piece that overlaps a settled block ends the game. With a negative wait,
                // the falling piece's location follows the step it just took.
                if (gravTickWait == 0)
                {
                    if (piecesEnabled) generateNewPiece();
                    if (PBoard.Collision(board, piece, PieceLocation)) isGameOver = true;
                }
                else if (gravTickWait < 0) MovePiece(Gravity);
                //else, we are waiting for a new piece to spawn

                lastClear = board.FindClearedRectangles();
                if(lastClear!=null && lastClear.Length > 0)
                    PuzzleGame.Player.PlaySound("clearblock", Multiplier * 0.3f);

                latestUpdate = new PGameUpdate(this, lastClear, pSet, scorer.Score, isGameOver, gameTime.TotalGameTime);


            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This finds the last two rows/columns based on the gravity in board, and returns the rectangle that corresponds
        /// </summary>
        private Rectangle GetLevelUpClear()
        {
            // With Down gravity on the 11 by 11 board this gives X 0, Y 9, width 11 and height 2,
            // which are the two rows at the wall. With Left gravity it gives columns 0 and 1.
            Rectangle r = Rectangle.Empty;
            if (this.Gravity == CompassDirections.Down || this.Gravity == CompassDirections.Up)
            {
                r.X = 0;
                r.Width = PGame.BoardSize.X;
                r.Height = LevelUpClearRows;
                r.Y = board.Gravity == CompassDirections.Up ? 0 : PGame.BoardSize.Y - LevelUpClearRows;
            }
            else
            {
                r.Y = 0;
                r.Height = PGame.BoardSize.Y;
                r.Width = LevelUpClearRows;
                r.X = board.Gravity == CompassDirections.Left ? 0 : PGame.BoardSize.X - LevelUpClearRows;
            }

            return r;
        }

        private void updateGravity(TimeSpan timePassed)
        {
            if (gravCharge >= 1.0f) return;
            // The charge fills linearly over gravChargeTime. At 4000 ms, a 16 ms frame adds 0.004,
            // and the charge may slightly pass 1.
            gravCharge += (float)(timePassed.TotalMilliseconds / gravChargeTime.TotalMilliseconds);

        }

        public bool MovePiece(CompassDirections direction)
        {
            if (piece == null) return false;
            else if (!canMove(direction)) return false;
            else
            {
                pLoc = Move(pLoc, direction);
                // This is also set when Update moves the piece along gravity, so automatic falls
                // reset the lock timer too.
                moved = true;
                return true;
            }
        }

        /**
         * [a, b]
         * [c, d]
         * 
         * copy a
         * set a to be b
         * set b to be d
         * set d to be c
         * set c to be a
         * 
         * **/
        public void RotateCCW()
        {
            if (piece == null) return;
            // The indexer takes the column first, so [1,0] is the top-right b and [0,1] is the
            // bottom-left c. The piece keeps its 2x2 cells, so no collision check is made.
            PBlock temp = piece[0, 0];
            piece[0, 0] = piece[1, 0];
            piece[1, 0] = piece[1, 1];
            piece[1, 1] = piece[0, 1];
            piece[0, 1] = temp;
            PuzzleGame.Player.PlaySound("rotate");
        }

        /**
         * [a, b]
         * [c, d]
         * 
         * copy a
         * set a to be c
         * set c to be d
         * set d to be b
         * set b to be a
         * */
        public void RotateCW()
        {
            if (piece == null) return;
            PBlock temp = piece[0, 0];
            piece[0, 0] = piece[0, 1];
            piece[0, 1] = piece[1, 1];
            piece[1, 1] = piece[1, 0];
            piece[1, 0] = temp;
            PuzzleGame.Player.PlaySound("rotate");
        }

        /// <summary>
        /// After a move, locking stays off until PieceLockTimeout, 700 ms, passes without another
        /// move.
        /// </summary>
        private void updateUserMovement(GameTime gameTime)
        {
            if (moved)
            {
                canClearPiece = moved = false;
                lastMove = gameTime.TotalGameTime;
            }
            else
            {
                if ((gameTime.TotalGameTime - lastMove) > PieceLockTimeout)
                    canClearPiece = true;
            }
        }

        private void generateNewPiece()
        {
            piece = new PBoard(2, 2);
            for(int i  = 0; i < piece.Width; i++)
            {
                for (int j = 0; j < piece.Height; j++)
                    piece[i, j] = new PBlock(Random.Next(BlockTypes), true);
            }

            // The piece spawns at the wall opposite gravity, centered across. On the 11-wide
            // board, Down gives X 11 / 2 - 1 = 4 and Y 0, Left gives X 11 - 2 = 9 and Y 4, and Up
            // puts Y at 9.
            int pX = Gravity == CompassDirections.Down || Gravity == CompassDirections.Up ? board.Width / 2 - 1 : Gravity == CompassDirections.Left ? board.Width - piece.Width : 0;
            int pY = Gravity == CompassDirections.Left || Gravity == CompassDirections.Right ? board.Height / 2 - 1 : Gravity == CompassDirections.Down ? 0 : board.Height - piece.Height;

            pLoc = new Point(pX, pY);
        }

        private bool canMove(CompassDirections direction)
        {
            if (piece == null) return false;
            // Moving against gravity is never allowed.
            if (direction == OppositeDirection(Gravity)) return false;
            if (direction == CompassDirections.Up && pLoc.Y < 1) return false;
            // A move down is allowed only while the moved piece stays on the board: with height 11
            // and a 2-tall piece, Y can be at most 8, so the piece reaches row 10. Up and Left
            // need a coordinate of at least 1.
            if (direction == CompassDirections.Down && pLoc.Y + piece.Height > board.Height - 1) return false;
            if (direction == CompassDirections.Left && pLoc.X < 1) return false;
            if (direction == CompassDirections.Right && pLoc.X + piece.Width > board.Width - 1) return false;
            Point pIfMoved = Move(pLoc, direction);
            if (PBoard.Collision(board, piece, pIfMoved)) return false;
            return true;
        }

        public static Point Move(Point p, CompassDirections direction)
        {
            // Any other direction value leaves the point unchanged.
            Point result = new Point(p.X, p.Y);

            if (direction == CompassDirections.Up) result.Y = result.Y - 1;
            else if (direction == CompassDirections.Down) result.Y = result.Y + 1;
            else if (direction == CompassDirections.Left) result.X = result.X - 1;
            else if (direction == CompassDirections.Right) result.X = result.X + 1;

            return result;
        }

        public static CompassDirections OppositeDirection(CompassDirections direction)
        {
            switch (direction)
            {
                case CompassDirections.Up: return CompassDirections.Down;
                case CompassDirections.Down: return CompassDirections.Up;
                case CompassDirections.Left: return CompassDirections.Right;
                case CompassDirections.Right: return CompassDirections.Left;
                // Any other value throws.
                default: throw new NotImplementedException();
            }
        }

        public static readonly Point MinimumClearSize = new Point(2, 2);
        private static readonly Point BoardSize = new Point(11, 11);
        private static readonly Random Random = new Random();
        public static readonly TimeSpan PieceLockTimeout = TimeSpan.FromMilliseconds(700);
        private static readonly TimeSpan BeginningTickSpeed = TimeSpan.FromMilliseconds(500);
        private static readonly TimeSpan DefaultGravCharge = TimeSpan.FromMilliseconds(4000);
        private static readonly TimeSpan LevelUpClearDelay = TimeSpan.FromMilliseconds(500);
        private static readonly TimeSpan ComboWaitTime = TimeSpan.FromMilliseconds(1500);
    }
}
