/*
 * Checks how the game starts. It looks at the screen it shows two frames after its first frame, at
 * its 1280×720 back buffer, and at whether the background music keeps going from one song to the
 * next.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace PuzzleGame.Tests
{
    [Collection("game")]
    public class StartTests
    {
        private readonly GameFixture fx;

        public StartTests(GameFixture fixture)
        {
            fx = fixture;
        }

        [Fact]
        public void TheGameStartsOnTheTitleScreen()
        {
            Assert.Equal("TitleComponent", fx.StateAtStart);
            Assert.Equal(1280, fx.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(720, fx.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
        }

        [Fact]
        public void ASongPlaysAndTheNextStartsWhenItStops()
        {
            string[] songs = {
                "Cadence0Tam Oriel0Songs for Snap", "Green Fields0Rin Halvey0Meloncholy", "Final Fight0Vel Arden0Legends Lost",
                "Trip0Tam Oriel0Memories of Highs Cool", "Two For One0Vel Arden0Legends Lost" };
            // A song from the list is already playing before any waiting.
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Contains(MediaPlayer.Queue.ActiveSong.Name, songs);

            // The song stops at its end, and SfxPlayer's handler plays the next one from within
            // that Stopped change, so a change seen in the Playing state is a new song starting.
            int starts = 0;
            EventHandler<EventArgs> count = (sender, e) =>
            {
                if (MediaPlayer.State == MediaState.Playing) Interlocked.Increment(ref starts);
            };
            MediaPlayer.MediaStateChanged += count;
            try
            {
                // Song playback runs in real time, not in the fixture's game time, so each frame
                // waits 100 ms, about 10 s at most in all, for a new song to start.
                for (int i = 0; i < 100 && starts == 0; i++)
                {
                    Thread.Sleep(100);
                    fx.Frames(1);
                }
            }
            finally
            {
                // The handler is removed even when the wait fails, so it counts nothing for later
                // tests.
                MediaPlayer.MediaStateChanged -= count;
            }
            Assert.NotEqual(0, starts);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Contains(MediaPlayer.Queue.ActiveSong.Name, songs);
        }
    }
}
