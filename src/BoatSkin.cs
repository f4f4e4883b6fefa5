/*
 * Draws a boat-themed board: a sky picture, a boat rocking between a back and a front wave layer,
 * a board frame at (150, 125), and board cells and the falling piece as 50-pixel tiles. Textures
 * sit in static fields and load on the first LoadContent, shared by later instances. Update swings
 * the boat angle back and forth and RenderBackground reads it on each draw; enabling or disabling
 * the skin is passed on to AnimClock.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace PuzzleGame
{
    public class BoatSkin : Skin
    {
        private static readonly int TileSize = 50;
        private static readonly TimeSpan TileAnimTime = TimeSpan.FromMilliseconds(400);
        private static readonly Vector2 BoardOffset = new Vector2(150, 125);

        private const int TileFrames = 1;

        private Clock AnimClock;

        public static Texture2D[] tiles;


        public static Texture2D background;
        public static Texture2D boardTex;
        
        public static Texture2D boat;
        public static Texture2D wave_front; 

        //behind boat picture
        public static Texture2D wave_back;

        /// <summary>
        /// Boat tilt in radians, swung by Update between about -30 and 45 degrees; direction is +1
        /// or -1 and sets which way it moves.
        /// </summary>
        public float angle;
        public int direction = 1;

        public int frame_index = 0;
        Rectangle current_frame = new Rectangle(0, 0, 800, 643);

        /// <summary>
        /// Nothing in this class moves tileframe, so every tile draws its top-left 50 by 50 region.
        /// </summary>
        Rectangle tileframe = new Rectangle(0, 0, TileSize, TileSize);

        public BoatSkin(Game game) : base(game, (int)BoardOffset.X, (int)BoardOffset.Y, TileSize, TileSize)
        {
            this.EnabledChanged += new EventHandler<EventArgs>(this.BoatSkin_EnabledChanged);

            AnimClock = new Clock(game, TileAnimTime);
            Game.Components.Add(AnimClock);
        }

        protected override void LoadContent()
        {
            this.EnabledChanged += new EventHandler<EventArgs>(this.BoatSkin_EnabledChanged);
            
            if (background == null)
                background = Game.Content.Load<Texture2D>("BoatSkin/background_sky");
            if (boardTex == null)
                boardTex = Game.Content.Load<Texture2D>("BoatSkin/board");
            
            if (tiles == null)
            {
                tiles = new Texture2D[2];
                tiles[0] = Game.Content.Load<Texture2D>("BoatSkin/hull_block");
                tiles[1] = Game.Content.Load<Texture2D>("BoatSkin/bubble_block");
            }

            if (boat == null || wave_back == null || wave_front == null)
            {
                boat = Game.Content.Load<Texture2D>("BoatSkin/boat");
                wave_back = Game.Content.Load<Texture2D>("BoatSkin/wave");
                wave_front = Game.Content.Load<Texture2D>("BoatSkin/wave");
            }

            base.LoadContent();
        }

        void BoatSkin_EnabledChanged(object sender, EventArgs e)
        {
            AnimClock.Enabled = Enabled;
        }

        public override void RenderBackground(SpriteBatch spb)
        {
             
            spb.Draw(background, new Vector2(0, 0), Color.White);
            spb.Draw(BoatSkin.wave_back, new Vector2(0, 300), Color.White);
            // Drawn between the two wave layers so the front wave is drawn over it; texture point
            // (400, 600) is pinned at screen (500, 700) and the boat rotates about that point.
            spb.Draw(BoatSkin.boat, new Vector2(500, 700), null, Color.White,angle, new Vector2(400, 600), 1.0f, SpriteEffects.None, 0.0f);
            
            spb.Draw(BoatSkin.wave_front, new Vector2(0, 500), Color.White);
            // The board frame uses the same BoardOffset as the tiles in RenderPiece and
            // RenderBlocks, so the grid lines up with it.
            spb.Draw(boardTex, BoardOffset, Color.White);
            
        }

        public override void RenderPiece(SpriteBatch spb, PBoard piece, Point pieceLoc)
        {
            Rectangle renderLoc = new Rectangle(0, 0, TileSize, TileSize);

            for (int i = 0; i < piece.Width; i++)
                for (int j = 0; j < piece.Height; j++)
                {
                    // Negative values are empty cells; any other value indexes tiles and must be 0
                    // or 1.
                    if (piece[i, j].Value < 0)
                        continue;

                    // Example: i = 1 with pieceLoc.X = 2 gives (1 + 2) * 50 + 150 = 300.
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

                    // Board cell (3, 4) lands at (3 * 50 + 150, 4 * 50 + 125) = (300, 325).
                    destRect.X = i * TileSize;
                    destRect.Y = j * TileSize;

                    destRect.X += (int)BoardOffset.X;
                    destRect.Y += (int)BoardOffset.Y;

                    Texture2D tex = tiles[board[i, j].Value];

                    spb.Draw(tex, destRect, tileframe, Color.White);
                }
        }


        public override void Update(GameTime gameTime)
        {
            // Half a radian per second in the current direction; at 60 frames per second that is
            // about 0.0083 radians per frame.
            angle += (float)(gameTime.ElapsedGameTime.TotalSeconds*direction)*0.5f;
            // The swing turns back past 45 degrees and forward below -30, so one sweep of 75
            // degrees (about 1.31 radians) takes about 2.6 seconds; the angle can pass a limit by
            // one frame's step before it turns.
            if (angle >= MathHelper.ToRadians(45))
                direction = -1;
            if (angle <= MathHelper.ToRadians(-30))
                direction = 1;

            base.Update(gameTime);
        }
    }
}
