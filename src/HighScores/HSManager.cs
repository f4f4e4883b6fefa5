/*
 * Keeps a table of 20 high scores, highest first, that starts filled with placeholder entries. The
 * table is replaced from a text file in the game's storage container once StorageMgr reports a
 * device. InitHSManager must run first to create the shared instance. The constructor hooks
 * DeviceSelected and then asks for a device. Each entry is stored as "name|score" on its own line.
 * Adding a score that ranks inserts it, drops the lowest entry and rewrites the whole file.
 */
using System;
using System.IO;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;


namespace PuzzleGame.HighScores
{
    public class HSManager
    {
        /// <summary>
        /// Null until InitHSManager runs.
        /// </summary>
        public static HSManager HighScores = null;

        /// <summary>
        /// Set while a load is running; LoadData returns at once if it is already set.
        /// </summary>
        static bool loadLock = false;

        public static void InitHSManager()
        {
            HighScores = new HSManager();
        }

        public static readonly string HSFile = "highscores.txt";
        public static readonly char[] EntryDelims = "\n".ToCharArray();
        public static readonly char[] ScoreDelims = "|".ToCharArray();

        StorageDevice storage
        {
            get { return PuzzleGame.StorageMgr.Device; }
        }

        public HighScore[] Scores
        {
            get { return scores; }
        }

        /// <summary>
        /// Every slot holds an entry, so comparisons in AddNewScore never meet null.
        /// </summary>
        HighScore[] scores = new HighScore[20];
        private HSManager()
        {
            for (int i = 0; i < scores.Length; i++)
                scores[i] = new HighScore("Pat Puzzler", 5000);
            // Subscribing before the prompt means LoadData runs whenever the selection is
            // reported.
            PuzzleGame.StorageMgr.DeviceSelected +=
                new EventHandler(StorageMgr_DeviceSelected);
            PuzzleGame.StorageMgr.PromptForDevice();
        }

        void StorageMgr_DeviceSelected(object sender, EventArgs e)
        {
            LoadData();
        }

        

        public StorageDevice Storage
        {
            get { return storage; }
        }

        /// <summary>
        /// Finds the first entry with a strictly lower score, so ties rank below existing entries.
        /// With all 20 entries at 5000, 6000 gives slot 0 and returns rank 1, while 5000 never
        /// breaks the loop and returns -1 without saving.
        /// </summary>
        public int AddNewScore(string name, int score)
        {
            int i = 0;
            for (i = 0; i < scores.Length; i++)
                if (scores[i].Score < score)
                    break;              

            if (i >= scores.Length)
                return -1;

            insertScore(i, name, score);
            SaveData();
            return i + 1;
        }

        /// <summary>
        /// Shifts entries at index i and below down one slot, which drops the last entry, then
        /// writes the new one at i.
        /// </summary>
        private void insertScore(int i, string name, int score)
        {
            for (int j = scores.Length - 1; j > i; j--)
                scores[j] = scores[j - 1];
            scores[i] = new HighScore(name, score);
        }

        private void LoadData()
        {
            if (loadLock)
                return;
            loadLock = true;

            StorageContainer container = Storage.OpenContainer(
                PuzzleGame.GameTitle);
            string path = Path.Combine(container.Path, HSFile);
            // With no saved file, the placeholder table stays in place.
            if (!File.Exists(path))
            {
                container.Dispose();
                loadLock = false;
                return;
            }

            Stream file = new FileStream(path, FileMode.Open);            
            if (file == null)
                return;

            StreamReader reader = new StreamReader(file);
            string data = reader.ReadToEnd();
            reader.Close();
            file.Close();

            container.Dispose();
            loadLock = false;

            readLoadedData(data);
        }
        private void readLoadedData(string data)
        {
            // Line i of the file fills slot i. Lines with fewer than two '|' fields are skipped
            // and leave their slot unchanged. The empty piece after the final newline falls past
            // slot 19. Int32.Parse throws if the second field is not a number.
            string[] entries = data.Split(EntryDelims);

            for (int i = 0;
                i < entries.Length && i < scores.Length; i++)
            {
                string[] pieces = entries[i].Split(ScoreDelims);
                if (pieces.Length < 2)
                    continue;
                scores[i] = new HighScore(pieces[0], Int32.Parse(pieces[1]));
            }
        }

        /// <summary>
        /// Produces 20 lines, each ending in "\n", which is the layout readLoadedData expects.
        /// </summary>
        private string saveDataString()
        {
            string data = "";

            for (int i = 0; i < scores.Length; i++)
                data += scores[i].ToString() + "\n";

            return data;
        }

        /// <summary>
        /// FileMode.Create replaces any existing file, so each save writes the complete table.
        /// </summary>
        private void SaveData()
        {
            string data = saveDataString();

            StorageContainer container = Storage.OpenContainer(
                PuzzleGame.GameTitle);
            string path = Path.Combine(container.Path, HSFile);

            StreamWriter writer = new StreamWriter(
                new FileStream(path, FileMode.Create));
            writer.Write(data);            
            writer.Close();
            container.Dispose();
        }
    }
}
