/*
 * Runs one PGame and picks which of nine shared skins shows it. Each level-up moves to the next
 * skin and wraps after the last. Each Update reads the shared input and raises PauseGame when
 * paused. It applies gravity changes and spaces rotations and moves with two clocks. It hands any
 * newer PGameUpdate to the active skin and raises GameOver once the latest update reports the game
 * is over. Setting UpdateOrder also sets pGame's order one below and the skins' one above.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using PuzzleGame.BeginSkin;
using PuzzleGame.MinSkin;
using PuzzleGame.CrayonSkin;

namespace PuzzleGame
{
    public class PGameManager : DrawableGameComponent
    {

        public event EventHandler GameOver;
        public event EventHandler PauseGame;
        public event EventHandler TrialEnded;

        /// <summary>
        /// Minimum spacing between accepted piece moves, enforced through moveClock.
        /// </summary>
        public static readonly TimeSpan MoveTimeDelay = TimeSpan.FromMilliseconds(150.0d);
        /// <summary>
        /// Minimum spacing between accepted rotations, enforced through rotateClock.
        /// </summary>
        public static readonly TimeSpan RotateDelay = TimeSpan.FromMilliseconds(260.0d);

        /// <summary>
        /// Static, so the skins are built and added to Components only by the first manager; later
        /// managers call Reset on the existing ones.
        /// </summary>
        private static Skin[] skins = null;
        private int skIx = 0;
        PGameUpdate update = null;
        PGame pGame;

        Clock moveClock, rotateClock;

        public PGameManager(Game game) : base(game)
        {
            pGame = new PGame(game);
            pGame.LevelUp += new EventHandler(pGame_LevelUp);

            if (skins == null)
            {
                // Slots are filled out of order, but all nine indices get a skin before the loop
                // adds them.
                skins = new Skin[9];
                skins[0] = new BeginSkin.BeginSkin(game);
                skins[6] = new TreeSkin(game);
                skins[2] = new BinarySkin(game);
                skins[3] = new TetSkin(game);
                skins[4] = new CrayonSkin.CrayonSkin(game);
                skins[5] = new BasicSkin(game, "BasicSkin",
                    Skin.DefaultBoardLocation, Skin.DefaultBlockSize);
                skins[1] = new MinSkin.MinSkin(game);
                skins[7] = new BasicSkin(game, "crabs",
                    new Vector2(200, 100), Skin.DefaultBlockSize);
                skins[8] = new BoatSkin(game);

                for(int i = 0; i < skins.Length; i++)
                    game.Components.Add(skins[i]);
            }
            else
            {
                foreach(Skin skin in skins)
                    skin.Reset();
            }

            moveClock = new Clock(game, MoveTimeDelay);
            rotateClock = new Clock(game, RotateDelay);

            game.Components.Add(pGame);
            game.Components.Add(moveClock);
            game.Components.Add(rotateClock);

            // Changing from the default order raises OnUpdateOrderChanged, giving pGame order 4
            // and the skins order 6, so pGame updates before this manager and the skins after it.
            UpdateOrder = 5;
            EnabledChanged += new EventHandler<EventArgs>(PGameManager_EnabledChanged);

            GameOver += new EventHandler(PGameManager_GameOver);
        }

        void PGameManager_GameOver(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Cycles the skin index; at 8 it goes to 9, which wraps to 0.
        /// </summary>
        void pGame_LevelUp(object sender, EventArgs e)
        {
            skIx++;
            if (skIx >= skins.Length)
                skIx = 0;
            setSkins();
        }

        /// <summary>
        /// pGame, both clocks and the active skin follow this component's Enabled value.
        /// </summary>
        void PGameManager_EnabledChanged(object sender, EventArgs e)
        {
            pGame.Enabled = Enabled;
            setSkins();
            
            moveClock.Enabled = Enabled;
            rotateClock.Enabled = Enabled;
        }

        /// <summary>
        /// Only the skin at skIx follows Enabled; every other skin is turned off.
        /// </summary>
        private void setSkins()
        {
            for (int i = 0; i < skins.Length; i++)
                if (skIx == i)
                    skins[i].Enabled = Enabled;
                else
                    skins[i].Enabled = false;
        }
        public PGameUpdate LastUpdate
        {
            get { return update; }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {

            if (PuzzleGame.Input.Paused)
            {                
                // Sets LockPause before raising PauseGame.
                PuzzleGame.Input.LockPause = true;
                PauseGame(this, new EventArgs());
            }

            if (PuzzleGame.Input.GravityChange != null)
                pGame.Gravity = PuzzleGame.Input.GravityChange.Value;

            // Left rotation wins if both rotate inputs are set.
            if (PuzzleGame.Input.PieceRotLeft)
            {
                if (rotateClock.Check())
                {
                    pGame.RotateCCW();
                    // Resetting after an accepted rotation starts the delay again.
                    rotateClock.Reset();
                }
            } else if (PuzzleGame.Input.PieceRotRight)
            {
                if (rotateClock.Check())
                {
                    pGame.RotateCW();
                    rotateClock.Reset();
                }
            }

            // The clock is reset even when MovePiece fails, so a blocked move also waits out the
            // delay; the sound plays only on success.
            if (PuzzleGame.Input.MoveDirection != null && moveClock.Check())
            {
                if (pGame.MovePiece(PuzzleGame.Input.MoveDirection.Value))
                    PuzzleGame.Player.PlaySound("blockmove");
                moveClock.Reset();
            }

            if (pGame.LastUpdate != null)
            {
                if (pGame.LastUpdate.IsGameOver)
                    pGame.Enabled = false;

                // Compares timestamps so the skin receives each update once instead of on every
                // frame.
                if (update == null || update.TimeStamp < pGame.LastUpdate.TimeStamp)
                {
                    update = pGame.LastUpdate;
                    skins[skIx].UpdateData(update);
                }
            }

            // Raised on every Update while the stored update reports game over.
            if (update != null && update.IsGameOver)
                GameOver(this, new EventArgs());

            base.Update(gameTime);
        }

        protected override void OnUpdateOrderChanged(object sender, EventArgs args)
        {

            pGame.UpdateOrder = UpdateOrder - 1;

            foreach (Skin s in skins)
                s.UpdateOrder = UpdateOrder + 1;
            base.OnUpdateOrderChanged(sender, args);
        }
    }
}
