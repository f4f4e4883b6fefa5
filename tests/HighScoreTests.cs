/*
 * Checks HSManager's high score table against the score file in the fixture's storage container.
 * It covers the table read at start from the file the fixture wrote, where a new score ranks and
 * how the file is rewritten. The second test replaces the shared table's entries in place.
 */
using System.IO;
using System.Linq;
using PuzzleGame.HighScores;
using Xunit;

namespace PuzzleGame.Tests
{
    [Collection("game")]
    public class HighScoreTests
    {
        private readonly GameFixture fx;

        public HighScoreTests(GameFixture fixture)
        {
            fx = fixture;
        }

        private string[] fileLines()
        {
            return File.ReadAllLines(Path.Combine(fx.ContainerPath, HSManager.HSFile));
        }

        [Fact]
        public void TheSavedTableIsReadAtStart()
        {
            Assert.Equal("Ann|900000", fx.ScoresAtStart[0].ToString());
            Assert.Equal("Bob|800000", fx.ScoresAtStart[1].ToString());
            // The empty line after the last entry keeps the placeholder in its place.
            Assert.Equal("Pat Puzzler|5000", fx.ScoresAtStart[2].ToString());
        }

        [Fact]
        public void ANewScoreTakesItsRankBelowEqualScoresAndIsSaved()
        {
            HighScore[] scores = HSManager.HighScores.Scores;
            // Fills entries 0 to 2 with 9000, 8000 and 8000, and entries 3 to 19 with 5000 - i, so
            // 4997 down to 4981.
            for (int i = 0; i < scores.Length; i++)
                scores[i] = new HighScore("P" + i, i < 3 ? 9000 - (i + 1) / 2 * 1000 : 5000 - i);

            // The returned rank 4 is one-based: the new 8000 goes after both earlier 8000s, and
            // the 4981 entry drops off the end.
            Assert.Equal(4, HSManager.HighScores.AddNewScore("New", 8000));
            string[] expected = { "P0|9000", "P1|8000", "P2|8000", "New|8000", "P3|4997" };
            Assert.Equal(expected, scores.Take(5).Select(s => s.ToString()));
            Assert.Equal("P18|4982", scores[19].ToString());
            Assert.Equal(scores.Select(s => s.ToString()), fileLines());

            // A score equal to the lowest entry doesn't get in: the result is -1 and the file is
            // left without it.
            Assert.Equal(-1, HSManager.HighScores.AddNewScore("Low", 4982));
            Assert.DoesNotContain("Low|4982", fileLines());
        }
    }
}
