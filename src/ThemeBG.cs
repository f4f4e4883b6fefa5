/*
 * Draws a background image with electric sparks that travel along fixed polylines, through one
 * shared instance. InitThemeBG creates that instance, adds it to the game's components and gives
 * it a very low DrawOrder, so it draws before components with higher orders. Each Update moves
 * every spark by elapsed game time and replaces finished sparks with a new one on the same path at
 * a new random speed. It also steps a shared animation frame whenever the 200 ms Clock ticks.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PuzzleGame.StateManagement;

namespace PuzzleGame
{
    public class ThemeBG : DrawableGameComponent
    {
        /// <summary>
        /// Assigned by InitThemeBG and null until then.
        /// </summary>
        public static ThemeBG BgInstance = null;

        public static void InitThemeBG(Game game) {
            BgInstance = new ThemeBG(game);
            game.Components.Add(BgInstance);
            BgInstance.DrawOrder = Int32.MinValue + 1000;
        }

        /// <summary>
        /// Private, so instances come only from InitThemeBG. The Clock is added to the components
        /// so it receives Update calls and builds up time.
        /// </summary>
        private ThemeBG(Game game) : base(game) { 
            frameClock = new Clock(game, SparkAnimTime);
            game.Components.Add(frameClock);
            EnabledChanged += new EventHandler<EventArgs>(ThemeBG_EnabledChanged);
        }

        /// <summary>
        /// Disabling hides the background and disables its frame Clock, so no ticks build up while
        /// it is off.
        /// </summary>
        private void ThemeBG_EnabledChanged(object sender, EventArgs e) {
            Visible = Enabled;
            frameClock.Enabled = Enabled;
        }

        private static Texture2D themeBgTex = null;
        private static ElecSprite[] sprites = null;
        private static Texture2D sparkTex = null;
        /// <summary>
        /// Each array is one spark's route, walked from its first point to its last. Each route
        /// here has at least two points, as ElecSprite requires.
        /// </summary>
        public static readonly Vector2[][] Paths = new Vector2[][]{
            new Vector2[]{
                new Vector2(121, -450), new Vector2(121, 770)
            },
            new Vector2[]{
                new Vector2(465, -450), new Vector2(465, 770)
            },
            new Vector2[]{
                new Vector2(-450, 230), new Vector2(702, 230), new Vector2(702, 770)
            },
            new Vector2[]{
                new Vector2(-450, 515), new Vector2(613, 515), new Vector2(613, 37), new Vector2(1330, 37)
            },
            new Vector2[]{
                new Vector2(900, 1170), new Vector2(900, 260), new Vector2(1190, 260), new Vector2(1190, 770)
            },
            new Vector2[]{
                new Vector2(1730, 131), new Vector2(247, 131), new Vector2(247, 386), new Vector2(1330, 386)
            },
        };

        private static Clock frameClock = null;
        public static readonly Vector2 SparkFrameSize = Vector2.One * 40;
        private static TimeSpan SparkAnimTime = TimeSpan.FromMilliseconds(200);

        private Rectangle curFrame = new Rectangle(0, 0, (int)SparkFrameSize.X, (int)SparkFrameSize.Y);

        /// <summary>
        /// The null check loads the textures and builds the sparks once, even if LoadContent runs
        /// again.
        /// </summary>
        protected override void LoadContent() {
            if (themeBgTex == null) {
                themeBgTex = Game.Content.Load<Texture2D>("menus/mainmenu");
                sparkTex = Game.Content.Load<Texture2D>("menus/elecSprite");
                createSparks();
            }
            base.LoadContent();
        }

        private void createSparks() {
            sprites = new ElecSprite[Paths.Length];
            for (int i = 0; i < Paths.Length; i++)
                sprites[i] = new ElecSprite(Paths[i], RandomSpeed());
        }

        /// <summary>
        /// Speed in pixels per second, taken from PuzzleGame.Random with bounds 600 and 900.
        /// </summary>
        private int RandomSpeed() {
            return PuzzleGame.Random.Next(600, 900);
        }

        public override void Update(GameTime gameTime) {
            for (int i = 0; i < sprites.Length; i++) {
                sprites[i].Update(gameTime.ElapsedGameTime);
                if (sprites[i].IsFinished)
                    resetSprite(i);
            }

            // Check consumes one tick per call, so after a long frame the animation steps one
            // frame per Update until the backlog is used up. Frames are 40 wide, and X wraps to 0
            // once it reaches the texture width.
            if (frameClock.Check()) {
                curFrame.X += (int)SparkFrameSize.X;
                if (curFrame.X >= sparkTex.Width)
                    curFrame.X = 0;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// The new sprite starts again at the path's first point.
        /// </summary>
        private void resetSprite(int i) {
            sprites[i] = new ElecSprite(sprites[i].Path, RandomSpeed());
        }

        /// <summary>
        /// Uses the game's shared SpriteBatch. The background is drawn first so the sparks appear
        /// over it, and every spark shows the same frame.
        /// </summary>
        public override void Draw(GameTime gameTime) {
            PuzzleGame.SpriteBatch.Begin();
            PuzzleGame.SpriteBatch.Draw(themeBgTex, Vector2.Zero, Color.White);
            foreach (ElecSprite sprite in sprites)
                sprite.Draw(PuzzleGame.SpriteBatch, sparkTex, curFrame);
            PuzzleGame.SpriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Moves a point along a polyline at constant speed and marks itself finished once it
        /// reaches the last point.
        /// </summary>
        private class ElecSprite
        {
            private static readonly Vector2 Size = Vector2.One * 40;
            
            public Vector2 Center { get; private set; }
            public int PixelsPerSec { get; private set; }
            public bool IsFinished { get; private set; }
            public Vector2 DrawPosition {
                get {
                    return Center - Size/2;
                }
            }
            public Vector2[] Path { get; private set; }

            /// <summary>
            /// Index of the point being approached. It starts at 1 because Center begins on point
            /// 0.
            /// </summary>
            private int pathIx = 0;

            public ElecSprite(Vector2[] pathPoints, int speedPPS) {
                if (pathPoints == null || pathPoints.Length < 2)
                    throw new ArgumentException();

                Path = pathPoints;
                pathIx = 1;

                Center = pathPoints[0];
                PixelsPerSec = speedPPS;
            }

            public void Update(TimeSpan time) {
                if (IsFinished)
                    return;

                // Move the blob in the direction of the target the amount of pixels moved based on time pased and speed.
                float moveAmt = (float)(time.TotalSeconds * PixelsPerSec);

                // Get the distance between this and the target segment endpoint
                float segmentLength = Vector2.Distance(Center, Path[pathIx]);

                // If the distance between them is < amount we need to move, move there, adjust the amount appropriately and
                // continue to next segment.

                if (segmentLength < moveAmt) {
                    // At most one vertex is passed per call, and the leftover distance is spent
                    // toward the next point. With 5 px to a corner and 12 px to move, the spark
                    // snaps to the corner and goes 7 px along the next segment.
                    moveAmt -= segmentLength;
                    Center = Path[pathIx];
                    pathIx++;
                    if (pathIx >= Path.Length) {
                        IsFinished = true;
                        return;
                    }
                }

                // Atan2 followed by cos and sin gives a unit vector toward the target, so the step
                // is exactly moveAmt long.
                Vector2 direction = Path[pathIx] - Center;
                float angle = (float)Math.Atan2(direction.Y, direction.X);
                Vector2 newDir = new Vector2((float) Math.Cos(angle), (float) Math.Sin(angle));
                Vector2 distMoved = newDir * (moveAmt);
                Center += distMoved;
            }

            public void Draw(SpriteBatch spb, Texture2D sparkTex, Rectangle drawRect) {
               // DrawPosition subtracts half of the 40x40 size from the centre, so the frame is
               // centred on the path.
               Rectangle msDrawRect = new Rectangle((int)DrawPosition.X, (int)DrawPosition.Y, (int)SparkFrameSize.X, (int)SparkFrameSize.Y);
               spb.Draw(sparkTex, msDrawRect, drawRect, Color.White);
            }
        }
    }
}
