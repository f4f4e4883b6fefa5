/*
 * Draws a tree-themed board: a background with five clouds drifting left to right, board cells and
 * the falling piece as 50-pixel tiles offset by (63, 93), and a tree picture with six spinning
 * flowers drawn over the grid. Textures are static and load on the first LoadContent, shared by
 * later instances. Update steps the block animation frame when tileClock ticks, moves and recycles
 * the clouds and turns the shared flower angle, all of which the render methods read. The score,
 * level, multiplier and gravity displays are all shifted by one offset from their default spots.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace PuzzleGame
{
    class TreeSkin : Skin
    {
        private static readonly TimeSpan TileAnimTime = TimeSpan.FromMilliseconds(400);
        /// <summary>
        /// Set so that DefaultScoreboardLocation + Offset is exactly (617, 350); adding it to the
        /// other default spots moves them by the same amount and keeps their layout. If the default
        /// scoreboard were at (900, 100), Offset would be (-283, 250).
        /// </summary>
        private static readonly Vector2 Offset = new Vector2(617, 350) - DefaultScoreboardLocation;
        private static readonly Vector2 BoardOffset = new Vector2(63, 93);

        private const int TileSize = 50;
        /// <summary>
        /// Used as turns per second, since Update scales elapsed seconds by 2π first: one full turn
        /// takes about 9.1 seconds.
        /// </summary>
        private const float RPS = 0.11f; //radians per second to spin

        public static ThemeBG background;
        public static Texture2D playField;
        public static Texture2D objTree;
        public static Texture2D cloud;
        public static Texture2D[] blocks;
        public static Texture2D[] pieces;


        public Clock tileClock;

        private static Texture2D obj1;
        private static Texture2D obj2;
        private static Texture2D obj3;
        private static Texture2D obj4;
        private static Texture2D obj5;
        private static Texture2D obj6;

        private Rectangle tileframe = new Rectangle(0, 0, TileSize, TileSize);

        private readonly Vector2 ObjectTreeLocation = new Vector2(570, 0);
        private readonly Vector2 Object1Location = new Vector2(59, 645);
        private readonly Vector2 Object2Location = new Vector2(640, 80);
        private readonly Vector2 Object3Location = new Vector2(759, 220);
        private readonly Vector2 Object4Location = new Vector2(1046, 92);
        private readonly Vector2 Object5Location = new Vector2(1200, 117);
        private readonly Vector2 Object6Location = new Vector2(895, 119);
        private readonly Vector2 Object1Origin = new Vector2(60, 60);
        private readonly Vector2 Object2Origin = new Vector2(35, 35);

        /// <summary>
        /// Five clouds; the arrays are built by field initializers, which run before the
        /// constructor calls resetCloud on each slot.
        /// </summary>
        private Vector2[] ObjectCloudLocation = new Vector2[5];
        private float[] ObjectCloudSpeed = new float[5];

        private float objAng = 0;


        public TreeSkin(Game game) : base(game, (int)BoardOffset.X, (int)BoardOffset.Y, TileSize, TileSize)
        {
            //register update/draw objects
            background = ThemeBG.BgInstance;

            tileClock = new Clock(game, TileAnimTime);
            Game.Components.Add(tileClock);

            // Every cloud gets a random start before the first Update, so they do not all begin at
            // the same spot.
            for (int i = 0; i < ObjectCloudLocation.Length; i++)
            {
                resetCloud(i);
            }

            EnabledChanged += new EventHandler<EventArgs>(TreeSkin_EnabledChanged);
        }

        void TreeSkin_EnabledChanged(object sender, EventArgs e)
        {
            tileClock.Enabled = Enabled;
        }


        /// <summary>
        /// Puts one cloud back off the left edge with x from -1200 to -600, y from -150 to 0 and a
        /// speed from 128 to 350 pixels per second. A cloud at -900 moving 200 pixels per second
        /// reaches x = 0 after 4.5 seconds.
        /// </summary>
        private void resetCloud(int index)
        {
            float speed = PuzzleGame.Random.Next(128, 350);
            Vector2 pos = new Vector2(PuzzleGame.Random.Next(-1200, -600), PuzzleGame.Random.Next(-150, 0));
            ObjectCloudLocation[index] = pos;
            ObjectCloudSpeed[index] = speed;
        }



        public override void RenderBackground(SpriteBatch spb)
        {
            spb.Draw(playField, Vector2.Zero, Color.White);
            // Clouds are drawn after the play field so they appear over it.
            for (int i = 0; i < ObjectCloudLocation.Length; i++)
            {
                spb.Draw(cloud, ObjectCloudLocation[i], Color.White);
            }
        }

        public override void RenderPiece(SpriteBatch spb, PBoard piece, Point pieceLoc)
        {
            Vector2 renderLoc = new Vector2(0, 0);

            for (int i = 0; i < piece.Width; i++)
                for (int j = 0; j < piece.Height; j++)
                {
                    // Negative values are empty cells; any other value indexes pieces and must be
                    // 0 or 1.
                    if (piece[i, j].Value < 0)
                        continue;

                    // Example: i = 2 with pieceLoc.X = 1 gives (2 + 1) * 50 + 63 = 213. Pieces are
                    // drawn whole at this point, without a source rectangle.
                    renderLoc.X = (i + pieceLoc.X) * TileSize;
                    renderLoc.Y = (j + pieceLoc.Y) * TileSize;

                    renderLoc.X += (int)BoardOffset.X;
                    renderLoc.Y += (int)BoardOffset.Y;

                    Texture2D tex = pieces[piece[i, j].Value];

                    spb.Draw(tex, renderLoc, Color.White);
                }
            
            //draw tree object on top
            spb.Draw(objTree, ObjectTreeLocation, Color.White);

            // Drawn after the piece so the tree and flowers cover it; RenderBlocks repeats the
            // same pass. Flowers 3 and 4 use -objAng, so they turn the other way.
            spb.Draw(obj1, Object1Location, null, Color.White, objAng, Object1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj2, Object2Location, null, Color.White, objAng, Object1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj3, Object3Location, null, Color.White, -objAng, Object2Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj4, Object4Location, null, Color.White, -objAng, Object2Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj5, Object5Location, null, Color.White, objAng, Object1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj6, Object6Location, null, Color.White, objAng, Object1Origin, 1.0f, SpriteEffects.None, 0.0f);
        }


        public override void RenderBlocks(SpriteBatch spb, PBoard board)
        {
            Rectangle destRect = new Rectangle(0, 0, TileSize, TileSize);

            for (int i = 0; i < board.Width; i++)
                for (int j = 0; j < board.Height; j++)
                {
                    if (board[i, j].Value < 0)
                        continue;

                    // Board cell (1, 4) lands at (1 * 50 + 63, 4 * 50 + 93) = (113, 293).
                    destRect.X = i * TileSize;
                    destRect.Y = j * TileSize;

                    destRect.X += (int)BoardOffset.X;
                    destRect.Y += (int)BoardOffset.Y;

                    Texture2D tex = blocks[board[i, j].Value];

                    // Blocks draw through tileframe, so they animate, unlike the pieces drawn
                    // whole in RenderPiece.
                    spb.Draw(tex, destRect, tileframe, Color.White);
                }
            //draw tree object on top
            spb.Draw(objTree, ObjectTreeLocation, Color.White);
            spb.Draw(obj1, Object1Location, null, Color.White, objAng, Object1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj2, Object2Location, null, Color.White, objAng, Object1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj3, Object3Location, null, Color.White, -objAng, Object2Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj4, Object4Location, null, Color.White, -objAng, Object2Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj5, Object5Location, null, Color.White, objAng, Object1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spb.Draw(obj6, Object6Location, null, Color.White, objAng, Object1Origin, 1.0f, SpriteEffects.None, 0.0f);
        }


        protected override void LoadContent()
        {
            if (playField == null)
                playField = Game.Content.Load<Texture2D>("TreeSkin/background");

            if (objTree == null)
                objTree = Game.Content.Load<Texture2D>("TreeSkin/Tree");

            if (cloud == null)
                cloud = Game.Content.Load<Texture2D>("TreeSkin/cloud");

            if (blocks == null)
            {
                blocks = new Texture2D[2];
                blocks[0] = Game.Content.Load<Texture2D>("TreeSkin/block0");
                blocks[1] = Game.Content.Load<Texture2D>("TreeSkin/block1");
            }
            if (pieces == null)
            {
                pieces = new Texture2D[2];
                pieces[0] = Game.Content.Load<Texture2D>("TreeSkin/falling0");
                pieces[1] = Game.Content.Load<Texture2D>("TreeSkin/falling1");
            }
            // If any flower slot is empty, all six are reloaded; the slots alternate between two
            // flower textures.
            if (obj1 == null || obj2 == null || obj3 == null || obj4 == null || obj5 == null || obj6 == null)
            {
                obj1 = Game.Content.Load<Texture2D>("TreeSkin/flower0");
                obj2 = Game.Content.Load<Texture2D>("TreeSkin/flower1");
                obj3 = Game.Content.Load<Texture2D>("TreeSkin/flower0");
                obj4 = Game.Content.Load<Texture2D>("TreeSkin/flower1");
                obj5 = Game.Content.Load<Texture2D>("TreeSkin/flower0");
                obj6 = Game.Content.Load<Texture2D>("TreeSkin/flower1");
            }

            base.LoadContent();
        }


        /// <summary>
        /// Each tileClock tick steps the block frame 50 pixels right, wrapping to 0 at the width of
        /// blocks[0]: a 150-pixel sheet cycles 0, 50, 100, then 0. blocks[1] is read with the same
        /// frame, so it needs the same layout.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //rotate shit for shit that wants to rotate
            if (tileClock.Check())
                if ((tileframe.X += TileSize) >= blocks[0].Width)
                    tileframe.X = 0;

            for (int i = 0; i < ObjectCloudLocation.Length; i++)
            {
                // Clouds move right by speed times elapsed seconds and are sent back to the left
                // once they pass PuzzleGame.Resolution.X.
                ObjectCloudLocation[i].X += (float)(ObjectCloudSpeed[i] * gameTime.ElapsedGameTime.TotalSeconds);

                if (ObjectCloudLocation[i].X > PuzzleGame.Resolution.X)
                {
                    resetCloud(i);
                }
            }


            //far-out animations for object and such
            float dt = (float)(gameTime.ElapsedGameTime.TotalSeconds * MathHelper.TwoPi);
            objAng += dt * RPS;
            
            // Subtracting one full turn past 2π keeps the angle small and leaves the drawn
            // rotation unchanged.
            if (objAng > MathHelper.TwoPi)
                objAng -= MathHelper.TwoPi;

            base.Update(gameTime);
        }

        public override void RenderGravity(SpriteBatch spb, CompassDirections grav, float chargeAmt)
        {
            // Each display keeps the base class drawing and only moves its spot by Offset.
            base.RenderGravity(spb, grav, chargeAmt, GravLocation+Offset);
        }

        public override void RenderLevel(SpriteBatch spb, int level)
        {
            base.RenderLevel(spb, level, DefaultLevelDispLocation + Offset);
        }

        public override void RenderMultiplier(SpriteBatch spb, int multiplier)
        {
            base.RenderMultiplier(spb, multiplier, DefaultMultiplierLocation+Offset);
        }

        public override void RenderScore(SpriteBatch spb, int score)
        {
            base.RenderScore(spb, score, DefaultScoreboardLocation + Offset);
        }
    }
}
