/*
 * Polls the current player's gamepad and the keyboard once per Update and turns them into game
 * intents: a one-update pause edge, a movement direction, held rotation flags and a gravity
 * direction. Results are stored in fields and read through properties until the next Update
 * overwrites them. The selected player is static and shared, and setting it also redirects storage
 * prompts to that player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PuzzleGame
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class PGameInput : GameComponent
    {
        #region Player Selection

        private static PlayerIndex curPlayer = PlayerIndex.One;

        public static PlayerIndex CurrentPlayer {
            get
            {
                return curPlayer;
            }
            set
            {
                curPlayer = value;
                // Storage prompts follow the player who controls the game.
                PuzzleGame.StorageMgr.PlayerToPrompt = value;
            }
        }
        #endregion

        #region Selection Pausing

        /// <summary>
        /// Checks whether the player desired to pause the game's logic
        /// </summary>
        public bool Paused { get; private set; }

        /// <summary>
        /// Used to ensure any other component doesn't call it
        /// </summary>
        public bool LockPause { get; set; }

        #endregion

        #region Properties

        public GamePadState State {
            get
            {
                return state;
            }
        }

        private GamePadState state;

        private Vector2 move = Vector2.Zero;
        private CompassDirections? gravity = null;

        private bool pRotLeft = false, pRotRight = false;
        private bool instLeftRot = false, instRightRot = false;

        public CompassDirections? MoveDirection
        {
            get
            {
                // A combined input shorter than 0.4 counts as no movement. Otherwise the larger
                // axis wins and equal axes fall to vertical, so (0.3, 0.3), with length 0.42,
                // yields Up.
                if (move.Length() < 0.4f)
                    return null;

                if (Math.Abs(move.X) > Math.Abs(move.Y))
                    return move.X > 0 ? CompassDirections.Right : CompassDirections.Left;

                return move.Y > 0 ? CompassDirections.Up : CompassDirections.Down;
            }
        }

        public CompassDirections? GravityChange
        {
            get
            {
                return gravity;
            }
        }

        public bool PieceRotLeft
        {
            get
            {
                return pRotLeft;
            }
        }

        public bool PieceRotRight
        {
            get
            {
                return pRotRight;
            }
        }

        #endregion

        public PGameInput(Game game)
            : base(game)
        {
            
        }

        #region Methods
        public void UnsetPause()
        {
            Paused = false;
        }
        #endregion

        public override void Update(GameTime gameTime)
        {
            GamePadState thisState = GamePad.GetState(CurrentPlayer);

            // Paused is true only on the update where Start goes from down to up, compared against
            // the previous frame's state, which is why state is replaced only after this line.
            // LockPause suppresses it entirely.
            Paused = !LockPause && (state.IsButtonDown(Buttons.Start) && !thisState.IsButtonDown(Buttons.Start));

            state = thisState;
            // Arrow keys add to the stick value, so stick X 0.5 plus the Right key gives 1.5, and
            // opposite keys cancel.
            move = thisState.ThumbSticks.Left;

            if (Keyboard.GetState().IsKeyDown(Keys.Left))
                move.X -= 1.0f;

            if (Keyboard.GetState().IsKeyDown(Keys.Right))
                move.X += 1.0f;

            if (Keyboard.GetState().IsKeyDown(Keys.Down))
                move.Y -= 1.0f;

            if (Keyboard.GetState().IsKeyDown(Keys.Up))
                move.Y += 1.0f;

            // Rotation flags report held state. Left comes from the left trigger past 0.1, A or
            // Space; right comes from the right trigger past 0.1 or B only.
            if (thisState.Triggers.Left > 0.1f || thisState.Buttons.A == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Space))
                pRotLeft = true;
            else
            {
                instLeftRot = pRotLeft; //For instantaneous rotations (on the change from unpressed to pressed)
                pRotLeft = false;
            }

            if (thisState.Triggers.Right > 0.1f || thisState.Buttons.B == ButtonState.Pressed)
                pRotRight = true;
            else
            {
                instRightRot = pRotRight;
                pRotRight = false;
            }

            // Gravity is cleared each update and set to at most one direction, checked in the
            // order Up, Down, Left, Right, from the D-pad or W, S, A, D.
            gravity = null;
            if (thisState.DPad.Up == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.W))
                gravity = CompassDirections.Up;
            else if (thisState.DPad.Down == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.S))
                gravity = CompassDirections.Down;
            else if (thisState.DPad.Left == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.A))
                gravity = CompassDirections.Left;
            else if (thisState.DPad.Right == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.D))
                gravity = CompassDirections.Right;

            base.Update(gameTime);
        }
    }
}
