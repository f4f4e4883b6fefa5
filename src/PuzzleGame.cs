using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PuzzleGame.StateManagement;
using PuzzleGame.HighScores;

namespace PuzzleGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class PuzzleGame : Microsoft.Xna.Framework.Game
    {
        public static readonly String GameTitle = "Oh Snap!";
        private static Game thisGame = null;
        public static Game GameInstance
        {
            get
            {
                return thisGame;
            }           
        }
        public static readonly Random Random = new Random();
        /// <summary>
        /// Fixed back-buffer size; the burst positions are drawn from this range as well.
        /// </summary>
        public static readonly Point Resolution = new Point(1280, 720);
        public static SfxPlayer Player;

        public static PGameInput Input = null;
        public static ClearRectangleManager ClearManager = null;
        /// <summary>
        /// Declared readonly, but the high-score table itself is reached through the static
        /// HSManager calls.
        /// </summary>
        public static readonly HSManager HSMgr;
        public static StorageDeviceManager StorageMgr;


        GraphicsDeviceManager graphics;
        public static SpriteBatch SpriteBatch;

        StateManagement.TitleScreen intro;
        Boolean wasActive = true;

        static Texture2D nostor;
        Single alpha = 0f;
        Int32 mult = 1;
        Boolean mediaControl = true;

        #region Initialization
        public PuzzleGame()
        {
            // Gamer services are registered first so that later code reading signed-in gamers and
            // the Guide has the service available.
            Components.Add(new GamerServicesComponent(this));
            thisGame = this;
            IsMouseVisible = true;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferFormat = SurfaceFormat.Color;
            graphics.PreferredBackBufferWidth = Resolution.X;
            graphics.PreferredBackBufferHeight = Resolution.Y;

            // These Init calls register their own components, in this order, before the storage,
            // input and clear-rectangle components are added.
            ThemeBG.InitThemeBG(this);
            SnapTransition.InitSnapTrans(this);
            InfoDraw.InitInfoDraw(this);

            StorageMgr = new StorageDeviceManager(this);
            Player = new SfxPlayer(this);
            Input = new PGameInput(this);
            // Starts with zero offset and zero block size; BoardOffset and BlockSize are settable
            // and are read on every draw.
            ClearManager = new ClearRectangleManager(this, 0, 0, Point.Zero);
            intro = new StateManagement.TitleScreen(this);

            Components.Add(StorageMgr);
            Components.Add(Input);
            Components.Add(ClearManager);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Components are initialised and their content loaded first; the high-score set-up and
            // the first state begin only after that.
            base.Initialize();
            HSManager.InitHSManager();
            intro.StateBegin();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            Player.LoadContent(this);
            // Called both here and in Initialize; LoadContent runs inside base.Initialize, so this
            // call comes first.
            HSManager.InitHSManager();
            nostor = Content.Load<Texture2D>("ScreenItems/nostor");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }
        #endregion

        #region Update & Draw

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed
                || Keyboard.GetState().IsKeyDown(Keys.Escape))
                this.Exit();

            // When control of the media player returns to the game after being held elsewhere, the
            // sound player is reset once, on that frame only.
            if (MediaPlayer.GameHasControl && !mediaControl)
                Player.Reset();
            mediaControl = MediaPlayer.GameHasControl;

            // Runs every frame, before the components update.
            Player.DisposeEffects();
            base.Update(gameTime);
            
            // Alpha rises by one per second, then falls, reversing at the ends, for a pulse of
            // about two seconds. It can overshoot 0 or 1 a little, so the draw clamps it.
            alpha += (Single)gameTime.ElapsedGameTime.TotalSeconds * mult;
            if (alpha > 1.0f && mult > 0 || alpha < 0 && mult < 0)
                mult *= -1;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            base.Draw(gameTime);
            // The no-storage icon is drawn only when a storage device has been chosen and is now
            // disconnected; it is not drawn when there is no device at all.
            if (HSManager.HighScores.Storage == null)
                return;
            if (HSManager.HighScores.Storage.IsConnected)
                return;

            // Clamped alpha scaled to a byte, e.g. alpha 0.5 gives 127.
            Color iconColor = new Color(Color.White, (Byte)(MathHelper.Clamp(alpha, 0f, 1f) * 255));
            SpriteBatch.Begin();
            SpriteBatch.Draw(nostor, new Vector2(600, 20), iconColor);
            SpriteBatch.End();
        }

        #endregion
    }
}
