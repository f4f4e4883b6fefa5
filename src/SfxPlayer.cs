/*
 * Loads the game's songs and sound effects, plays effects on demand, and runs music as shuffled
 * playlists that refill when used up. Song and effect collections are static, and the constructor
 * hooks the media player's state change event and creates the InfoDraw overlay. Each song entry is
 * an asset name under "sfx/" whose fields are separated by '0'. When a song starts, its name is
 * split on those separators into lines shown through InfoDraw, and when playback stops the next
 * song plays. In trial mode only songs flagged free enter a playlist.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
    //Only one instance of this class should be created
    public class SfxPlayer
    {
        #region Properties

        //Track Credits

        //Free
        private static readonly string[] FreeSongs = new string[]
        {
            "Cadence0Tam Oriel0Songs for Snap",
            "Green Fields0Rin Halvey0Meloncholy",
            "Final Fight0Vel Arden0Legends Lost",
            "Trip0Tam Oriel0Memories of Highs Cool",
            "Two For One0Vel Arden0Legends Lost",
        };

        //Pay
        private static readonly string[] PaySongs = new string[]
        {
            "Conqueror's End0Vel Arden0Legends Lost",
            "Obsolite0Lumen Drift0This One",
        };

        //Sounds
        private static readonly string[] Sounds = new string[]
        {
            "clearblock",
            "menutick",
            "rotate",
            "blockmove",
            "ohsnap",
            "ohno"
        };

        //Stores sound sources
        private static List<PSong> songs = new List<PSong>();

        //Stores sound effects
        private static Dictionary<string, SoundEffect> sfx = new Dictionary<string, SoundEffect>();

        //Temporary playlist (this will be like a game deck)
        private static Song[] playlist;

        //Saves currently-playing SoundEffectInstances
        private static List<SoundEffectInstance> effects = new List<SoundEffectInstance>();
        #endregion

        #region Construction and Loading

        //Track what song we're currently playing
        private int songIx = 0;

        public SfxPlayer(Game game)
        {
            // Repeat is off so the end of each song produces a Stopped state change, which the
            // handler uses to advance.
            MediaPlayer.IsRepeating = false;
            MediaPlayer.MediaStateChanged += MediaPlayer_MediaStateChanged;

            // The overlay is created here, so the music handler's PrintText calls have a Drawer to
            // use.
            InfoDraw.InitInfoDraw(game);
        }

        /// <summary>
        /// Pay songs are added before free ones, so songs holds every track and IsFree lets
        /// createPlaylist filter them. Sound effects are keyed by name, and a second call throws
        /// from sfx.Add on the repeated keys.
        /// </summary>
        public void LoadContent(Game game)
        {
            //Load music
            foreach (string paySong in PaySongs)
                songs.Add(new PSong(game.Content.Load<Song>("sfx/" + paySong), false));

            foreach (string freeSong in FreeSongs)
                songs.Add(new PSong(game.Content.Load<Song>("sfx/" + freeSong), true));

            foreach (string sound in Sounds)
                sfx.Add(sound, game.Content.Load<SoundEffect>("sfx/" + sound));

            createPlaylist();
            // createPlaylist leaves the index at 0, so it is set to -1 here for nextSong to step
            // onto index 0.
            songIx = -1;
            nextSong();
        }

        #endregion

        #region SFX

        public void PlaySound(string name)
        {
            PlaySound(name, 0f);
        }

        public void PlaySound(string name, float pitch)
        {
            try
            {
                // An unknown name makes the dictionary lookup throw; that and any other exception
                // here is caught and the sound is skipped.
                SoundEffectInstance sndInst = sfx[name].CreateInstance();
                sndInst.Pitch = pitch;
                // Instances stay in effects until DisposeEffects removes the stopped ones.
                sndInst.Play();
                effects.Add(sndInst);   //If left uncleaned, XNA freaks out and crashes
            }
            catch
            {
                //fuck it
            }
        }

        #endregion

        #region Music

        private void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
        {
            // State changes are ignored while the game doesn't control the media player.
            if (!MediaPlayer.GameHasControl)
                return;

            if (MediaPlayer.State == MediaState.Playing)
            {
                // The queue's first song is taken as the one now playing.
                string[] name = parseText(MediaPlayer.Queue[0].Name);
                InfoDraw.Drawer.PrintText(name);
            }
            else if (MediaPlayer.State == MediaState.Stopped)
            {
                nextSong();
            }
            else if (MediaPlayer.State == MediaState.Paused)
                this.ToString();
        }

        private string[] parseText(string songasset)
        {
            // Everything after the first backslash is kept, or the whole name if there is none,
            // and then split on '0'. For example, "dir\X0Y0Z" becomes ["X", "Y", "Z"].
            string name = songasset.Substring(songasset.IndexOf('\\') + 1);

            return name.Split('0');
        }

        //Randomizes a playlist
        private void createPlaylist()
        {
            // The trial flag is read once so the array size and the filter below agree.
            bool isGuideInTrial = Guide.IsTrialMode;

            //Size of list
            playlist = new Song[FreeSongs.Length + (isGuideInTrial ? 0 : PaySongs.Length)];

            //Fill list
            int len = 0;
            for (int i = 0; i < songs.Count; i++)
            {
                // Songs keep their load order here, and the shuffle below reorders them.
                if (!isGuideInTrial || songs[i].IsFree)
                    playlist[len++] = songs[i].Song;
            }

            //Randomize list
            for (int i = 0; i < playlist.Length; i++) {
                // Each slot swaps with a randomly chosen different slot, so every position is
                // visited once, though a given song may move several times.
                int swap = PuzzleGame.Random.Next(playlist.Length);
                while (swap == i) swap = PuzzleGame.Random.Next(playlist.Length);

                //swappy swappy
                Song tmp = playlist[swap];
                playlist[swap] = playlist[i];
                playlist[i] = tmp;
            }

            songIx = 0;
        }

        private void nextSong()
        {
            // When the index runs past the end, a fresh shuffled playlist replaces the old one,
            // and createPlaylist's index of 0 plays its first song.
            songIx++;
            if (songIx >= playlist.Length)
                createPlaylist();

            MediaPlayer.Play(playlist[songIx]);
        }

        internal void Reset()
        {
            // This is the same sequence as the end of LoadContent: reshuffle, then start from the
            // first song.
            createPlaylist();
            songIx = -1;
            nextSong();
        }
        #endregion

        #region XNA Midget
        //Call when you suspect there might be dead sounds
        public void DisposeEffects()
        {
            // Stopped instances are disposed and removed, and i is stepped back so the element
            // shifted into the freed slot is still checked.
            for (int i = 0; i < effects.Count; i++)
                if (effects[i].State == SoundState.Stopped)
                {
                    effects[i].Dispose();
                    effects.RemoveAt(i);
                    i--;
                }
        }
        #endregion
    }
}
