/*
 * Draws a puzzle board theme: a play-field picture with two slowly spinning decorations, plus
 * board cells and the falling piece as 40-pixel tiles offset by (150, 125). Textures live in
 * static fields and load from content on the first LoadContent, so later instances reuse them.
 * Update steps a shared sprite-sheet frame whenever tileClock ticks and turns the two decoration
 * angles, and the render methods read that state when drawing. Enabling or disabling the skin is
 * passed on to tileClock and the shared background, and a draw-order change keeps the background
 * 10 below the skin.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PuzzleGame.BeginSkin
{
    class BeginSkin : Skin
    {
        private static readonly TimeSpan TileAnimTime = TimeSpan.FromMilliseconds(400);
        private static readonly Vector2 MarqueeLocation = new Vector2(835, 415);
        private static readonly Vector2 BoardOffset = new Vector2(150, 125);

        private const int TileFrames = 5;
        private const int TileSize = 40;
        /// <summary>
        /// Used as turns per second, since Update scales elapsed seconds by 2π first: 0.11 gives
        /// one full turn in about 9.1 seconds, and RPS2 gives one in about 4.3.
        /// </summary>
        private const float RPS1 = 0.11f; //radians per second to spin
        private const float RPS2 = 0.23f; //radians per second to spin

        public static ThemeBG background;
        public static Texture2D playField;
        public static Texture2D[] tiles;


        public Clock tileClock;

        private static Texture2D obj1;
        private static Texture2D obj2;

        /// <summary>
        /// Source rectangle shared by every tile; Update slides its X in 40-pixel steps so all
        /// tiles show the same animation frame.
        /// </summary>
        private Rectangle tileframe = new Rectangle(0, 0, TileSize, TileSize);
        private readonly Vector2 Object1Location = new Vector2(940, 470);
        private readonly Vector2 Object2Location = new Vector2(1100, 370);
        private readonly Vector2 Object1Origin = new Vector2(137.5f, 137.5f);
        private readonly Vector2 Object2Origin = new Vector2(100, 100);

        private float objAng1 = 0;
		private float objAng2 = 0;


        public BeginSkin(Game game) : base(game, (int)BoardOffset.X, (int)BoardOffset.Y, TileSize, TileSize)
        {
            //register update/draw objects
            background = ThemeBG.BgInstance;

            tileClock = new Clock(game, TileAnimTime);
            Game.Components.Add(tileClock);
        }

        void BeginSkin_DrawOrderChanged(object sender, EventArgs e)
        {
            // Keeps the shared background 10 draw-order steps below the skin so it draws first;
            // this relies on background being set, which the constructor does.
            background.DrawOrder = DrawOrder - 10;
        }

        void BeginSkin_EnabledChanged(object sender, EventArgs e)
        {
            tileClock.Enabled = Enabled;
            if (background != null)
                background.Enabled = Enabled;
            tileClock.Reset();
        }

        protected override void LoadContent()
        {
            // Attached here rather than in the constructor, so enable and draw-order changes are
            // passed on only once content has loaded.
            this.EnabledChanged += new EventHandler<EventArgs>(BeginSkin_EnabledChanged);
            this.DrawOrderChanged += new EventHandler<EventArgs>(BeginSkin_DrawOrderChanged);

            // Null checks on static fields mean only the first instance loads these textures;
            // later instances share them.
            if (BeginSkin.playField == null)
                BeginSkin.playField = Game.Content.Load<Texture2D>("BeginSkin/beginskinbg");
            if (tiles == null)
            {
                tiles = new Texture2D[2];
                tiles[0] = Game.Content.Load<Texture2D>("BeginSkin/block0");
                tiles[1] = Game.Content.Load<Texture2D>("BeginSkin/block1");
            }
            if (obj1 == null || obj2 == null)
            {
                obj1 = Game.Content.Load<Texture2D>("BeginSkin/obj1");
                obj2 = Game.Content.Load<Texture2D>("BeginSkin/obj2");
            }

            base.LoadContent();
        }

        public override void RenderBackground(SpriteBatch spb)
        {
            spb.Draw(BeginSkin.playField,
                         Vector2.Zero,
                         Color.White);
            spb.Draw(obj1, Object1Location, null, Color.White, objAng1, Object1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj2, Object2Location, null, Color.White, objAng2, Object2Origin, 1.0f, SpriteEffects.None, 0.0f);
        }


        public override void RenderPiece(SpriteBatch spb, PBoard piece, Point pieceLoc)
        {
            Rectangle renderLoc = new Rectangle(0, 0, TileSize, TileSize);

            for (int i = 0; i < piece.Width; i++)
                for (int j = 0; j < piece.Height; j++)
                {
                    // Negative values mark empty cells; any other value indexes tiles, so it must
                    // be 0 or 1.
                    if (piece[i, j].Value < 0)
                        continue;

                    // Piece cells are placed relative to pieceLoc, then shifted by BoardOffset: i
                    // = 1 with pieceLoc.X = 3 gives (1 + 3) * 40 + 150 = 310.
                    renderLoc.X = (i + pieceLoc.X) * TileSize;
                    renderLoc.Y = (j + pieceLoc.Y) * TileSize;

                    renderLoc.X += (int)BoardOffset.X;
                    renderLoc.Y += (int)BoardOffset.Y;

                    Texture2D tex = tiles[piece[i, j].Value];
                    
                    spb.Draw(tex, renderLoc, tileframe, Color.White);
                     
                }
        }


        public override void RenderBlocks(SpriteBatch spb, PBoard board)
        {
            Rectangle destRect = new Rectangle(0, 0, TileSize, TileSize);

            for (int i = 0; i < board.Width; i++)
                for (int j = 0; j < board.Height; j++)
                {
                    if (board[i, j].Value < 0)
                        continue;

                    destRect.X = i * TileSize;
                    destRect.Y = j * TileSize;

                    destRect.X += (int)BoardOffset.X;
                    destRect.Y += (int)BoardOffset.Y;

                    Texture2D tex = tiles[board[i, j].Value];
                    
                    spb.Draw(tex, destRect, tileframe, Color.White);
                    

                }
        }

        /// <summary>
        /// Each tileClock tick steps the frame 40 pixels right, wrapping to 0 at the width of
        /// tiles[0]: a 200-pixel sheet cycles 0, 40, 80, 120, 160, then 0. tiles[1] is read with
        /// the same frame, so it needs the same layout.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //rotate shit for shit that wants to rotate
            if (tileClock.Check()) 
                if ((tileframe.X += TileSize) >= tiles[0].Width)
                    tileframe.X = 0;

			// At 60 frames per second dt is about 0.105, so objAng1 grows about 0.0115 radians per
			// frame.
			float dt = (float)(gameTime.ElapsedGameTime.TotalSeconds * MathHelper.TwoPi);
            objAng1 += dt * RPS1;
            objAng2 += dt * RPS2;
			
			if (objAng1 > MathHelper.TwoPi)
				objAng1 -= MathHelper.TwoPi;
            if (objAng2 > MathHelper.TwoPi)
                objAng2 -= MathHelper.TwoPi;

            base.Update(gameTime);
        }
    }
}
