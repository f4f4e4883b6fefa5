/*
 * Keeps a running score and adds to it for cleared rectangles in proportion to their area and a
 * capped chain count.
 */
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    public class PGameScorer
    {
        private const int BaseClearScore = 5381;

        private int score = 0;

        public PGameScorer()
        {

        }

        public int Score
        {
            get
            {
                return score;
            }
            set
            {
                score = value;
            }
        }

        public void ScoreCleared(Rectangle[] rects, int chainCount)
        {
            // Null or empty input leaves the score unchanged.
            if (rects == null || rects.Length < 1)
                return;

            // Only the upper end is clamped. One 2×3 rectangle at chain 2 adds 6 × 5381 × 2 =
            // 64572, and chains above 4 score as 4.
            if (chainCount > 4)
                chainCount = 4;

            int clrScore = 0;
            foreach (Rectangle r in rects)
                clrScore += r.Width * r.Height * BaseClearScore * chainCount;

            Score += clrScore;
        }
    }
}
