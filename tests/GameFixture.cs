using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PuzzleGame.HighScores;
using Xunit;

namespace PuzzleGame.Tests
{
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// One real PuzzleGame for the whole run (its statics allow no second one), started as Program
    /// starts it, with the stand-in pad attached and frames stepped by hand in game time.
    /// </summary>
    public class GameFixture : IDisposable
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        public static readonly TimeSpan FrameTime = TimeSpan.FromMilliseconds(16);

        public readonly PuzzleGame Game;
        public readonly string ContainerPath;
        private readonly string dataHome;
        public readonly string StateAtStart;
        public readonly HighScore[] ScoresAtStart;
        private readonly object platform;
        private readonly MethodInfo pumpEvents, update, draw;
        private TimeSpan total = TimeSpan.Zero;

        public GameFixture()
        {
            dataHome = Path.Combine(Path.GetTempPath(), "puzzlegame-tests-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            ContainerPath = Path.Combine(dataHome, "StorageDevice", "Oh Snap!");
            Directory.CreateDirectory(ContainerPath);
            File.WriteAllText(Path.Combine(ContainerPath, HSManager.HSFile), "Ann|900000\nBob|800000\n");

            Game = new PuzzleGame();
            VirtualGamePad.Attach();
            Game.RunOneFrame();
            platform = typeof(Game).GetField("Platform", Hidden).GetValue(Game);
            pumpEvents = platform.GetType().GetMethod("SdlRunLoop", Hidden);
            update = typeof(PuzzleGame).GetMethod("Update", Hidden);
            draw = typeof(PuzzleGame).GetMethod("Draw", Hidden);
            Frames(2);
            StateAtStart = State;
            ScoresAtStart = (HighScore[])HSManager.HighScores.Scores.Clone();
        }

        public void Dispose()
        {
            Game.Dispose();
            Directory.Delete(dataHome, true);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                pumpEvents.Invoke(platform, null);
                total += FrameTime;
                GameTime time = new GameTime(total, FrameTime);
                update.Invoke(Game, new object[] { time });
                draw.Invoke(Game, new object[] { time });
            }
        }

        public TimeSpan Now { get { return total; } }

        public void Wait(TimeSpan time)
        {
            Frames((int)Math.Ceiling(time.TotalMilliseconds / FrameTime.TotalMilliseconds));
        }

        public void Press(Buttons button)
        {
            VirtualGamePad.SetButton(button, true);
            Frames(3);
            VirtualGamePad.SetButton(button, false);
            Frames(3);
        }

        /// <summary>
        /// One press of a key, put straight into MonoGame's list of keys held down.
        /// </summary>
        public void Key(Keys key)
        {
            var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            keys.Add(key);
            Frames(3);
            keys.Remove(key);
            Frames(3);
        }

        /// <summary>
        /// One push of the left stick, after the menus' repeat delay has run out.
        /// </summary>
        public void Stick(float y)
        {
            Frames(20);
            VirtualGamePad.SetLeftStick(new Vector2(0, y));
            Frames(2);
            VirtualGamePad.SetLeftStick(Vector2.Zero);
            Frames(2);
        }

        /// <summary>
        /// Whether the game has been told to exit; the flag is cleared again so the run goes on.
        /// </summary>
        public bool TakeExit()
        {
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", Hidden);
            bool exiting = (bool)shouldExit.GetValue(Game);
            shouldExit.SetValue(Game, false);
            return exiting;
        }

        public static readonly string[] StateComponents = {
            "TitleComponent", "Tutorial", "MainMenuComponent", "PGameManager", "PauseComponent", "HSDisplay", "GameOverComponent" };

        /// <summary>
        /// The type name of the one enabled component that stands for a screen state, or null
        /// when the game has left every state to exit.
        /// </summary>
        public string State
        {
            get { return Game.Components.OfType<GameComponent>().Where(c => c.Enabled).Select(c => c.GetType().Name).SingleOrDefault(StateComponents.Contains); }
        }

        public T Active<T>() where T : GameComponent
        {
            return Game.Components.OfType<T>().Single(c => c.Enabled);
        }

        public GameComponent Active(string typeName)
        {
            return Game.Components.OfType<GameComponent>().Single(c => c.Enabled && c.GetType().Name == typeName);
        }

        public static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, Hidden).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, Hidden).SetValue(owner, value);
        }

        /// <summary>
        /// Takes the game from whatever screen it is on to the main menu, as a player would.
        /// </summary>
        public void ToMainMenu()
        {
            for (int i = 0; i < 20 && State != "MainMenuComponent"; i++)
            {
                switch (State)
                {
                    case "PGameManager":
                        Press(Buttons.Start);
                        break;
                    case "PauseComponent":
                        Stick(-1);
                        Press(Buttons.A);
                        break;
                    case "Tutorial":
                        Press(Buttons.B);
                        break;
                    case null:
                        new StateManagement.TitleScreen(Game).StateBegin();
                        break;
                    default:
                        Press(Buttons.A);
                        break;
                }
            }
            Assert.Equal("MainMenuComponent", State);
        }

        /// <summary>
        /// Picks a main menu option with the stick and A.
        /// </summary>
        public void Choose(int option)
        {
            ToMainMenu();
            while (Active<StateManagement.MainMenuComponent>().Selected != option)
                Stick(-1);
            Press(Buttons.A);
        }

        /// <summary>
        /// Starts a new game from the main menu and hands back its PGame.
        /// </summary>
        public PGame NewGame()
        {
            Choose(0);
            Assert.Equal("PGameManager", State);
            return (PGame)Field(Active<PGameManager>(), "pGame");
        }
    }
}
