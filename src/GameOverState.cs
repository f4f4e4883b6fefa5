/*
 * Shows the game-over screen: the final board, the last active piece, marks where that piece
 * overlaps filled board cells, the score and a high-score rank. Building the component passes the
 * score to the high-score table once and keeps the returned rank. The state plays a sound on begin
 * and, when the component raises Finished after a button release, changes to "highscores", for
 * which GetNextState builds a HighScoreState.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PuzzleGame.StateManagement;

namespace PuzzleGame
{
    public class GameOverState : GameState
    {
        /// <summary>
        /// Finished is declared on the private nested type, so the handler is attached through a
        /// cast of the base Component.
        /// </summary>
        public GameOverState(Game game, PGameUpdate lastupdate)
            : base(new GameOverComponent(game, lastupdate))
        {
            ((GameOverComponent)this.Component).Finished +=new EventHandler(GameOverState_Finished);
        }

        void GameOverState_Finished(object sender, EventArgs e)
        {
            ChangeState("highscores");
        }

        public override void StateBegin()
        {
            PuzzleGame.Player.PlaySound("ohno");
            base.StateBegin();
        }

        /// <summary>
        /// The requested name is not checked; every call returns a new HighScoreState.
        /// </summary>
        public override GameState GetNextState(string stateName)
        {
            return new HighScoreState(Component.Game);
        }

        /// <summary>
        /// Holds the snapshot from the last game update and does all input and drawing for the
        /// screen.
        /// </summary>
        private class GameOverComponent : DrawableGameComponent
        {
            /// <summary>
            /// blocks is indexed directly by a cell's Value, so it covers values 0 and 1.
            /// </summary>
            private static Texture2D[] blocks = new Texture2D[2];
            private static Texture2D background;
            private static Texture2D collblock;
            private static SpriteFont font;

            public event EventHandler Finished;

            /// <summary>
            /// Pixel position of board cell (0, 0) on the background; the two text locations are
            /// screen pixels.
            /// </summary>
            readonly Vector2 Offset = new Vector2(131, 78);
            readonly Vector2 ScoreTextLoc = new Vector2(700, 400);
            readonly Vector2 RankTextLoc = new Vector2(700, 500);
            readonly PGameUpdate lastupdate;
            /// <summary>
            /// Board coordinates where a filled piece cell sits on a filled board cell, found once
            /// in the constructor.
            /// </summary>
            readonly List<Point> colls = new List<Point>(4);
            /// <summary>
            /// Stays -1 unless the constructor assigns it; Draw shows a rank only when it is 0 or
            /// more.
            /// </summary>
            readonly Int32 rank = -1;
            GamePadState state0, state1;
            /// <summary>
            /// False until a frame sees A, B and Start all released.
            /// </summary>
            bool isUp = false;

            public GameOverComponent(Game game, PGameUpdate lastupdate)
                : base(game)
            {
                this.lastupdate = lastupdate;
                PBoard p = lastupdate.PGame.Piece;
                Point pl = lastupdate.PGame.PieceLocation;
                PBoard b = lastupdate.PGame.Board;
                // A negative Value marks an empty cell, so a cell counts only when both piece and
                // board are filled there: piece at (3, 0) with cell (1, 0) filled over a filled
                // board cell (4, 0) adds (4, 0).
                if (p != null)
                    for (Int32 x = 0; x < p.Width; x++)
                        for (Int32 y = 0; y < p.Height; y++)
                            if (p[x, y].Value < 0)
                                continue;
                            else if (b[x + pl.X, y + pl.Y].Value < 0)
                                continue;
                            else
                                colls.Add(new Point(x + pl.X, y + pl.Y));

                // When no gamer is returned for the current player, the score is filed under
                // "Guest".
                Gamer g = Gamer.SignedInGamers[PGameInput.CurrentPlayer];

                rank = HighScores.HSManager.HighScores.AddNewScore(g == null ? "Guest" : g.Gamertag, lastupdate.Score);
            }

            protected override void LoadContent()
            {
                background = Game.Content.Load<Texture2D>("GameOver/background");
                collblock = Game.Content.Load<Texture2D>("GameOver/collblock");
                blocks[0] = Game.Content.Load<Texture2D>("GameOver/block0");
                blocks[1] = Game.Content.Load<Texture2D>("GameOver/block1");
                font = Game.Content.Load<SpriteFont>("Kootenay2");
                base.LoadContent();
            }
            public override void Update(GameTime gameTime)
            {
                // Keeps the previous pad state so a button counts only on release, and counts none
                // until A, B and Start have all been up, so a press still held from gameplay does
                // not skip this screen.
                state1 = state0;
                state0 = GamePad.GetState(PGameInput.CurrentPlayer);
                if (isUp && ((state1.IsButtonDown(Buttons.A) && state0.IsButtonUp(Buttons.A))
                    || (state1.IsButtonDown(Buttons.B) && state0.IsButtonUp(Buttons.B))
                    || (state1.IsButtonDown(Buttons.Start) && state0.IsButtonUp(Buttons.Start))))
                {
                    // The owning GameOverState subscribes in its constructor; each qualifying
                    // release after isUp raises the event again.
                    Finished(this, new EventArgs());
                }
                // Runs after the release check, so a release seen on the same frame that first
                // finds all buttons up does not count.
                if (state0.IsButtonUp(Buttons.A) && state0.IsButtonUp(Buttons.B) && state0.IsButtonUp(Buttons.Start))
                    isUp = true;
                base.Update(gameTime);
            }
            public override void Draw(GameTime gameTime)
            {
                // Cells are treated as square with the block texture's width: texSize 32 puts cell
                // (2, 5) at (131 + 64, 78 + 160) = (195, 238).
                Int32 texSize = blocks[0].Width;
                
                PuzzleGame.SpriteBatch.Begin();
                PuzzleGame.SpriteBatch.Draw(background, Vector2.Zero, Color.White);
                for(Int32 x = 0; x < lastupdate.PGame.Board.Width; x++)
                    for (Int32 y = 0; y < lastupdate.PGame.Board.Height; y++)
                    {
                        Int32 i = lastupdate.PGame.Board[x, y].Value;
                        if (i < 0)
                            continue;
                        Vector2 loc = new Vector2(x, y) * texSize + Offset;
                        PuzzleGame.SpriteBatch.Draw(blocks[i], loc, Color.White);
                    }
                // The piece is drawn over the board and the collision marks after both, so the
                // marks stay on top.
                if (lastupdate.PGame.Piece != null)
                    for (Int32 x = 0; x < lastupdate.PGame.Piece.Width; x++)
                        for (Int32 y = 0; y < lastupdate.PGame.Piece.Height; y++)
                        {
                            Int32 i = lastupdate.PGame.Piece[x, y].Value;
                            if (i < 0)
                                continue;
                            Vector2 loc = new Vector2(x + lastupdate.PGame.PieceLocation.X, y + lastupdate.PGame.PieceLocation.Y) * texSize + Offset;
                            PuzzleGame.SpriteBatch.Draw(blocks[i], loc, Color.White);
                        }

                foreach(Point p in colls)
                {
                    Vector2 loc = new Vector2(p.X, p.Y) * texSize + Offset;
                    PuzzleGame.SpriteBatch.Draw(collblock, loc, Color.White);
                }

                PuzzleGame.SpriteBatch.DrawString(font, "Score: " + lastupdate.Score, ScoreTextLoc, Color.White);
                // In trial mode the purchase message replaces the rank line, though the
                // constructor still passed the score to AddNewScore.
                if (Guide.IsTrialMode)
                {
                    PuzzleGame.SpriteBatch.DrawString(font, "Purchase the full game to\ntrack your best scores!", RankTextLoc, Color.White);
                }
                else if (rank >= 0)
                {
                    PuzzleGame.SpriteBatch.DrawString(font, "Rank: " + rank, RankTextLoc, Color.White);
                }
                PuzzleGame.SpriteBatch.End();
                base.Draw(gameTime);
            }
        }
    }
}
