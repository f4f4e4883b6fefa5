/*
 * Base class for board renderers. It draws the play field and the score, level, gravity and
 * multiplier panels from the newest game update it has been given. UpdateData keeps the latest
 * update by timestamp. Draw renders that update each frame: subclass hooks draw the background,
 * blocks and piece, then the fixed panels are drawn. Update copies the board offset and block size
 * to PuzzleGame.ClearManager, and Draw passes it the update's cleared rectangles. Panel textures
 * and the sprite batch are static, so all instances share the ones LoadContent loaded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PuzzleGame
{
    public abstract class Skin : DrawableGameComponent
    {
        /// <summary>
        /// Draws integers from a sprite sheet whose digit glyphs sit side by side, digit d starting
        /// at d times the glyph width.
        /// </summary>
        public class TileFont
        {
            private Texture2D font;
            private Vector2 charSize;
            public TileFont(Texture2D tilefont, Vector2 characterSize) {
                font = tilefont;
                charSize = characterSize;
            }
            /// <summary>
            /// Digits are drawn right to left, so the number ends at location.X. The do-while makes
            /// zero still draw a single 0. For 305 with 25x50 glyphs at X 1180, the 5 is cut from
            /// sheet x 125 and drawn at 1155, then the 0 at 1130, then the 3 at 1105.
            /// </summary>
            public void DrawNumber(SpriteBatch spb, Vector2 location, int value) {
                int toDrawPos = 0;
                Rectangle sourceRect, position;
                do {
                    sourceRect = new Rectangle(
                        value % 10 * (int)charSize.X, 0, (int)charSize.X, (int)charSize.Y);
                    position = new Rectangle(
                        (int)(location.X - ((toDrawPos + 1) * charSize.X)), (int)location.Y,
                        (int)charSize.X, (int)charSize.Y);
                    
                    spb.Draw(font, position, sourceRect, Color.White);
                    value /= 10;
                    toDrawPos++;
                } while (value > 0);
            }
        }

        private Vector2 boardOffset;
        protected Vector2 BoardOffset { get { return boardOffset; } set { boardOffset = value; } }
        private Vector2 blockSize;
        protected Vector2 BlockSize { get { return blockSize; } set { blockSize = value; } }
        public static readonly Vector2 DefaultBoardLocation = new Vector2(250, 100);
        public static readonly Vector2 DefaultBlockSize = new Vector2(50, 50);
        public static readonly string Tex_Background = "background";
        public static readonly string Tex_Block = "block{0}";

        /// <summary>
        /// Digits are right-aligned at the panel location plus its font offset, so score digits end
        /// at X 1180 and level digits at X 1075. The level panel sits at (900,130), the gravity
        /// meter at (1090,130) and the multiplier at (900,180).
        /// </summary>
        private static readonly string DefaultContentDir = "ScreenItems/";
        private static readonly string ScoreBgFile = "scoreboard";
        private static readonly string NumFontFile = "scoreboardfont";
        private static readonly Vector2 ScoreFontSize = new Vector2(25, 50);
        private static readonly Vector2 ScoreFontOffset = new Vector2(280, 0);
        public static readonly Vector2 DefaultScoreboardLocation = new Vector2(900, 80);

        private static readonly string LevelBgFile = "leveldisp";
        private static readonly Vector2 LevelFontOffset = new Vector2(175, 0);
        public static readonly Vector2 DefaultLevelDispLocation = DefaultScoreboardLocation + new Vector2(0, 50);

        private static readonly string GravityBgFile = "gravmeter";
        private static readonly string GravityArrowsFile = "gravarrows";
        private static readonly string GravityDisableFile = "gravdisable";
        private static readonly string GravityTickFile = "gravtick2";
        private static readonly Vector2 GravCenter = Vector2.One * 50;
        public static readonly Vector2 GravLocation = DefaultLevelDispLocation + new Vector2(190, 0);
        private static readonly Vector2 GravSize = new Vector2(100, 100);

        private static readonly int MultiplierFrameSize = 78;
        private static readonly string MultiplierFile = "multiplier";
        public static readonly Vector2 DefaultMultiplierLocation = DefaultLevelDispLocation + new Vector2(0, 50);

        
        /// <summary>
        /// Hooking EnabledChanged keeps Visible equal to Enabled, so disabling a skin also stops it
        /// drawing.
        /// </summary>
        public Skin(Game game, int boardOffsetX, int boardOffsetY, int blocksizeX, int blocksizeY) : base(game) {
            EnabledChanged += new EventHandler<EventArgs>(Skin_EnabledChanged);
            BoardOffset = new Vector2(boardOffsetX, boardOffsetY);
            BlockSize = new Vector2(blocksizeX, blocksizeY);
        }

        private void Skin_EnabledChanged(object sender, EventArgs e) {
            Visible = Enabled;
        }

        /// <summary>
        /// Static, so every Skin draws with the batch and textures set by whichever instance ran
        /// LoadContent last.
        /// </summary>
        private static SpriteBatch spb = null;
        private static Texture2D scoreBg;
        private static Texture2D scoreFontTex;
        private static TileFont numFont;
        private static Texture2D levelDisp;
        private static Texture2D gravBg, gravArrows, gravDisable;
        private static Texture2D gravTick;
        private static Texture2D multTex;


        /// <summary>
        /// Must run before Draw, because Draw and the render helpers use the static batch and
        /// textures assigned here.
        /// </summary>
        protected override void LoadContent() {
            spb = new SpriteBatch(Game.GraphicsDevice);
            loadInfoBoxes(DefaultContentDir);
            loadGravityTex(DefaultContentDir);
        }

        private PGameUpdate update = null, prevUpdate = null;

        public PGameUpdate LastUpdate {
            get { return update; }
        }

        public PGameUpdate PreviousUpdate {
            get { return prevUpdate; }
        }

        /// <summary>
        /// Accepts an update only when none is held or its TimeStamp is later. Null, older or
        /// equal-timestamp updates are dropped. If the held update is at 5, one at 7 replaces it
        /// and moves 5 into PreviousUpdate, and a later one at 6 is then ignored.
        /// </summary>
        public void UpdateData(PGameUpdate update) {
            if (update == null)
                return;

            if (this.update == null || update.TimeStamp > this.update.TimeStamp) {
                prevUpdate = this.update;
                this.update = update;
            }
        }

        /// <summary>
        /// Runs each frame so ClearManager works with the same board offset and block size this
        /// skin renders with.
        /// </summary>
        public override void Update(GameTime gameTime) {
            PuzzleGame.ClearManager.BoardOffset = new Point((int)BoardOffset.X, (int)BoardOffset.Y);
            PuzzleGame.ClearManager.BlockSize = new Point((int)BlockSize.X, (int)BlockSize.Y);
        }

        public abstract void RenderBackground(SpriteBatch spb);

        /// <summary>
        /// The background is always drawn, and everything else needs an accepted update. Level is
        /// score divided by PGame.LevelUpScore in integer division, plus one, so any score below
        /// LevelUpScore shows level 1. RenderTimer gets a fixed 1, and the base version draws
        /// nothing.
        /// </summary>
        public override void Draw(GameTime gameTime) {
            spb.Begin();
            RenderBackground(spb);
            if (update != null) {
                RenderBlocks(spb, update.PGame.Board);
                if (update.PGame.Piece != null)
                    RenderPiece(spb, update.PGame.Piece, update.PGame.PieceLocation);
                RenderScore(spb, update.Score);
                RenderLevel(spb, update.Score / PGame.LevelUpScore + 1);
                RenderGravity(spb, update.PGame.Gravity, update.PGame.GravityCharge);
                RenderTimer(spb, 1);
                RenderMultiplier(spb, update.PGame.Multiplier);
                if (update.Cleared != null && update.Cleared.Length > 0) {
                    foreach (Rectangle r in update.Cleared)
                        PuzzleGame.ClearManager.AddRectangle(r);
                }
            }
            spb.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// The virtual overloads let a subclass move a panel. The non-virtual ones take an explicit
        /// location.
        /// </summary>
        public virtual void RenderScore(SpriteBatch spb, int score) {
            RenderScore(spb, score, DefaultScoreboardLocation);
        }

        public void RenderScore(SpriteBatch spb, int score, Vector2 scoreboardLocation) {
            spb.Draw(scoreBg, scoreboardLocation, Color.White);
            numFont.DrawNumber(spb, scoreboardLocation + ScoreFontOffset, score);
        }

        public virtual void RenderLevel(SpriteBatch spb, int level) {
            RenderLevel(spb, level, DefaultLevelDispLocation);
        }

        public void RenderLevel(SpriteBatch spb, int level, Vector2 levelDispLocation) {
            spb.Draw(levelDisp, levelDispLocation, Color.White);
            numFont.DrawNumber(spb, levelDispLocation + LevelFontOffset, level);
        }

        public virtual void RenderMultiplier(SpriteBatch spb, int multiplier) {
            RenderMultiplier(spb, multiplier, DefaultMultiplierLocation);
        }

        public void RenderMultiplier(SpriteBatch spb, int multiplier, Vector2 multDispLoc) {
            renderMultiplier(spb, multiplier, multDispLoc);
        }

        public virtual void RenderGravity(SpriteBatch spb, CompassDirections grav, float chargeAmt) {
            RenderGravity(spb, grav, chargeAmt, GravLocation);
        }

        /// <summary>
        /// Below full charge the meter shows charging ticks. At 1 or more it shows the arrow for
        /// the current gravity.
        /// </summary>
        public void RenderGravity(SpriteBatch spb, CompassDirections grav, float chargeAmt, Vector2 gravLocation) {
            if (chargeAmt < 1f) {
                renderGravTimer(spb, chargeAmt, gravLocation);
            } else {
                // Arrow frames are 100 wide and sit side by side: Up is 0, Right 1, Down 2, and
                // any other direction 3. Down gives source rectangle (200,0,100,100).
                int row = (grav == CompassDirections.Up ? 0 : grav == CompassDirections.Right ? 1 : grav == CompassDirections.Down ? 2 : 3);
                int x = (int)(GravSize.X * row);
                Rectangle gravArrow = new Rectangle(x, 0, (int)GravSize.X, (int)GravSize.Y);

                spb.Draw(gravBg, gravLocation, Color.White);
                spb.Draw(gravArrows, gravLocation, gravArrow, Color.White);
            }
        }

        public virtual void RenderTimer(SpriteBatch spb, float amount) { }

        /// <summary>
        /// Converts a board cell to screen pixels. Cell (2,3) with 50x50 blocks on a board at
        /// (250,100) gives (350,250,50,50).
        /// </summary>
        protected static Rectangle GetBlockDest(int x, int y, Vector2 blockSize, Vector2 boardLoc) {
            return new Rectangle(
                        (int)(boardLoc.X + x * blockSize.X),
                        (int)(boardLoc.Y + y * blockSize.Y),
                        (int)blockSize.X, (int)blockSize.Y);
        }

        public abstract void RenderPiece(SpriteBatch spb, PBoard piece, Point pieceLoc);
        public abstract void RenderBlocks(SpriteBatch spb, PBoard board);

        /// <summary>
        /// Only the current update is cleared, so the next UpdateData is accepted whatever its
        /// timestamp, while PreviousUpdate keeps its value.
        /// </summary>
        internal void Reset() {
            update = null;
        }

        /// <summary>
        /// Asset names are the directory prefix plus the file name, for example
        /// ScreenItems/scoreboard.
        /// </summary>
        private void loadInfoBoxes(string directory) {
            scoreBg = base.Game.Content.Load<Texture2D>(directory + ScoreBgFile);
            scoreFontTex = base.Game.Content.Load<Texture2D>(directory + NumFontFile);
            numFont = new TileFont(scoreFontTex, ScoreFontSize);
            levelDisp = base.Game.Content.Load<Texture2D>(directory + LevelBgFile);
            multTex = base.Game.Content.Load<Texture2D>(directory + MultiplierFile);
        }

        private void loadGravityTex(string directory) {
            gravBg = base.Game.Content.Load<Texture2D>(directory + GravityBgFile);
            gravArrows = base.Game.Content.Load<Texture2D>(directory + GravityArrowsFile);
            gravDisable = base.Game.Content.Load<Texture2D>(directory + GravityDisableFile);
            gravTick = base.Game.Content.Load<Texture2D>(directory + GravityTickFile);
        }

        /// <summary>
        /// Draws the disabled dial, then one tick for each 1/53 of a turn. Each tick rotates about
        /// GravCenter, which serves both as the draw origin and as the offset from location, so the
        /// ticks pivot on the dial's centre. The loop runs while i is below chargeAmt*53, so 0.5
        /// draws 27 ticks and 0 draws none.
        /// </summary>
        private void renderGravTimer(SpriteBatch spb, float chargeAmt, Vector2 location) {
            spb.Draw(gravBg, location, Color.White);
            spb.Draw(gravDisable, location, Color.White);

            float rotation = 360 / 53f;
            for (int i = 0; i < chargeAmt * 53; i++)
                spb.Draw(gravTick, location + GravCenter, null, Color.White, i * MathHelper.ToRadians(rotation), GravCenter, 1, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Multiplier 1 selects frame 0, and 0 or less draws nothing. Multiplier 3 cuts x 156, 78
        /// wide, at full texture height.
        /// </summary>
        private void renderMultiplier(SpriteBatch spb, int multiplier, Vector2 multLocation) {
            multiplier--;
            if (multiplier < 0)
                return;
            Rectangle multRect = new Rectangle(multiplier * MultiplierFrameSize, 0, MultiplierFrameSize, multTex.Height);
            spb.Draw(multTex, multLocation, multRect, Color.White);
        }
    }
}
