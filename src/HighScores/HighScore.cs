/*
 * Holds a name and score that are fixed at construction and formats them as one line of the high
 * score file.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;


namespace PuzzleGame.HighScores
{
    public class HighScore
    {

        public string Name
        {
            get;
            private set;
        }

        public int Score
        {
            get;
            private set;
        }

        public HighScore(string name, int score)
        {
            Name = name;
            Score = score;
        }

        public override string ToString()
        {
            // For example, "Pat Puzzler" with 5000 gives "Pat Puzzler|5000".
            return Name + "|" + Score;
        }
    }
}
