/*
 * Holds one tick's results as read-only values: the rectangles found for clearing, whether the
 * piece set, the score, the game-over state and the game time, along with the game that produced
 * them.
 */
using System;
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    public class PGameUpdate
    {
        private Rectangle[] clearRects;
        private bool pieceSet;
        private bool gameOver;
        private TimeSpan ts;
        private PGame game;
        private int score;

        public PGameUpdate(PGame game, Rectangle[] clearedRects, bool pieceWasSet, int score, bool gameIsOver, TimeSpan timestamp)
        {
            clearRects = clearedRects;
            pieceSet = pieceWasSet;
            gameOver = gameIsOver;
            ts = timestamp;
            this.game = game;

            this.score = score;
        }

        public Rectangle[] Cleared { get { return clearRects; } }
        public bool PieceWasSet { get { return pieceSet; } }
        public bool IsGameOver { get { return gameOver; } }
        public PGame PGame { get { return game; } }
        public int Score { get { return score; } }
        public TimeSpan TimeStamp { get { return ts; } }

        /// <summary>
        /// The level is derived from the score; for example, 2,300,000 gives level 2.
        /// </summary>
        public int Level { get { return score / PGame.LevelUpScore; } }
    }
}
