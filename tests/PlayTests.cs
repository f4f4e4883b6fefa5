/*
 * Tests the play rules on the PGame of a game begun from the main menu on the shared fixture. A
 * main clock tick is counted by stepping frames until the game's LastUpdate is a new object. Each
 * test empties the board, places blocks by hand and reaches private state, such as the scorer,
 * main clock and skins, by reflection. tick repaints each newly spawned piece in a diagonal
 * two-colour pattern, so the only squares that clear are the ones a test placed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PuzzleGame.HighScores;
using Xunit;

namespace PuzzleGame.Tests
{
    /// <summary>
    /// The play rules, through the PGame of a game started from the menu, with its board set up by
    /// hand and each new piece given two colours that can't clear on their own.
    /// </summary>
    [Collection("game")]
    public class PlayTests
    {
        /// <summary>
        /// The expected score for one cleared 2x2 square at multiplier 1; each later clear adds it
        /// times the multiplier, capped at 3.
        /// </summary>
        private const int ClearScore = 4 * 5381;
        private readonly GameFixture fx;

        public PlayTests(GameFixture fixture)
        {
            fx = fixture;
        }

        private PGame newGame()
        {
            PGame game = fx.NewGame();
            // Value -1 empties a cell: later checks read such cells as not Exists.
            for (int x = 0; x < game.Board.Width; x++)
                for (int y = 0; y < game.Board.Height; y++)
                    game.Board[x, y] = new PBlock(-1);
            setPiece(game, 0, 1, 1, 0);
            return game;
        }

        private static void setPiece(PGame game, int topLeft, int topRight, int bottomLeft, int bottomRight)
        {
            game.Piece[0, 0] = new PBlock(topLeft, true);
            game.Piece[1, 0] = new PBlock(topRight, true);
            game.Piece[0, 1] = new PBlock(bottomLeft, true);
            game.Piece[1, 1] = new PBlock(bottomRight, true);
        }

        private static void square(PGame game, int x, int y, int value)
        {
            game.Board[x, y] = game.Board[x + 1, y] = game.Board[x, y + 1] = game.Board[x + 1, y + 1] = new PBlock(value);
        }

        /// <summary>
        /// Runs frames up to the next main clock tick.
        /// </summary>
        private PGameUpdate tick(PGame game)
        {
            PGameUpdate last = game.LastUpdate;
            PBoard piece = game.Piece;
            // Steps at most 40 frames of 16 ms, 640 ms of game time, waiting for the next update;
            // the assert fails the test if none came.
            for (int i = 0; i < 40 && game.LastUpdate == last; i++)
                fx.Frames(1);
            Assert.NotSame(last, game.LastUpdate);
            // A different Piece object means a new piece spawned, so it gets the same two-colour
            // pattern as the first.
            if (game.Piece != null && game.Piece != piece)
                setPiece(game, 0, 1, 1, 0);
            return game.LastUpdate;
        }

        private PGameUpdate tickUntil(PGame game, Func<PGameUpdate, bool> done)
        {
            for (int i = 0; i < 30; i++)
                if (done(tick(game)))
                    return game.LastUpdate;
            throw new Exception("never happened");
        }

        private static Skin[] skins()
        {
            return (Skin[])typeof(PGameManager).GetField("skins", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void APieceFallsOneCellATickSetsAtTheBottomAndTheNextSpawnsAtTheTop()
        {
            PGame game = newGame();
            Point before = tick(game).PGame.PieceLocation;
            Assert.Equal(new Point(before.X, before.Y + 1), tick(game).PGame.PieceLocation);

            tickUntil(game, u => u.PieceWasSet);
            // Once set, the piece's two columns hold blocks down at the bottom, in rows 9 and 10.
            Assert.True(game.Board[before.X, 10].Exists && game.Board[before.X + 1, 9].Exists);
            tickUntil(game, u => u.PGame.Piece != null);
            Assert.Equal(new Point(4, 0), game.PieceLocation);
        }

        [Fact]
        public void SquaresOfOneColourClearOnTheNextTickAndScoreWithARisingMultiplier()
        {
            PGame game = newGame();
            fx.Wait(TimeSpan.FromSeconds(1.6));
            Assert.Equal(1, game.Multiplier);

            int score = 0;
            // Each pass places one square at (0, 9): the first tick lists it in Cleared with its
            // cells still on the board, and the next tick scores it and empties it. With
            // ClearScore 21524 the score runs 21524, 64572, 129144 and 193716, as the multiplier
            // goes 1, 2, 3 and then stays at 3.
            for (int multiplier = 1; multiplier <= 4; multiplier++)
            {
                square(game, 0, 9, multiplier % 2);
                Assert.Contains(new Rectangle(0, 9, 2, 2), tick(game).Cleared);
                Assert.True(game.Board[0, 9].Exists);
                score += ClearScore * Math.Min(multiplier, 3);
                Assert.Equal(score, tick(game).Score);
                Assert.False(game.Board[0, 10].Exists);
                Assert.Equal(Math.Min(multiplier + 1, 3), game.Multiplier);
            }

            // 1.6 s with no clear, then one tick, bring the multiplier back to 1.
            fx.Wait(TimeSpan.FromSeconds(1.6));
            tick(game);
            Assert.Equal(1, game.Multiplier);
        }

        [Fact]
        public void ALevelUpSpeedsTheTicksClearsTheEdgeBandAndTurnsOnTheNextSkin()
        {
            PGame game = newGame();
            PGameManager manager = fx.Active<PGameManager>();
            int levelUps = 0;
            game.LevelUp += (sender, e) => levelUps++;
            fx.Wait(TimeSpan.FromSeconds(1.6));
            ((PGameScorer)GameFixture.Field(game, "scorer")).Score = PGame.LevelUpScore - 1;
            // Rows 9 and 10 alternate colours both across and down, so no square forms in them;
            // the square at (0, 7) is the only clear.
            for (int x = 0; x < game.Board.Width; x++)
            {
                game.Board[x, 9] = new PBlock(x % 2);
                game.Board[x, 10] = new PBlock((x + 1) % 2);
            }
            square(game, 0, 7, 0);

            // The first tick marks the clear, and the second scores it, which lifts the score from
            // one short of LevelUpScore past it.
            tick(game);
            tick(game);
            Assert.Equal(1, levelUps);
            // The expected tick time is 0.5 × 0.94 = 0.47 s.
            Assert.Equal(TimeSpan.FromSeconds(0.5 * 0.94), ((Clock)GameFixture.Field(game, "mainClock")).TickTime);
            Assert.True(SnapTransition.Snap.Enabled);
            // Skin 0 is turned off and skin 1 on.
            Assert.Equal(new[] { false, true, false }, skins().Take(3).Select(s => s.Enabled));
            // The bottom row stays for two more ticks and is empty after the fourth.
            Assert.True(game.Board[5, 10].Exists);
            tick(game);
            Assert.True(game.Board[5, 10].Exists);
            tick(game);
            Assert.All(Enumerable.Range(0, game.Board.Width), x => Assert.False(game.Board[x, 10].Exists));

            // From skin index 8, the next level-up wraps round: skin 0 is turned on and skin 8
            // off.
            GameFixture.SetField(manager, "skIx", 8);
            ((PGameScorer)GameFixture.Field(game, "scorer")).Score = 2 * PGame.LevelUpScore - 1;
            square(game, 0, 9, 0);
            tick(game);
            tick(game);
            Assert.Equal(2, levelUps);
            Assert.True(skins()[0].Enabled);
            Assert.False(skins()[8].Enabled);
        }

        [Fact]
        public void GravityNeedsAFullChargeAndMovesAgainstItOrOffTheBoardAreRefused()
        {
            PGame game = newGame();
            // Up goes against the downward gravity, so it is refused; Left works until column 0,
            // and a move off the board is then refused.
            Assert.False(game.MovePiece(CompassDirections.Up));
            while (game.PieceLocation.X > 0)
                Assert.True(game.MovePiece(CompassDirections.Left));
            Assert.False(game.MovePiece(CompassDirections.Left));

            // Only the bottom-right cell holds colour 1. One CCW turn moves it to top-right, and
            // two CW turns from there move it to bottom-left.
            setPiece(game, 0, 0, 0, 1);
            game.RotateCCW();
            Assert.Equal(1, game.Piece[1, 0].Value);
            game.RotateCW();
            game.RotateCW();
            Assert.Equal(1, game.Piece[0, 1].Value);

            // Changing gravity empties the charge, so a second change straight after is ignored,
            // and moving right against the new gravity is refused.
            game.Gravity = CompassDirections.Left;
            Assert.Equal(CompassDirections.Left, game.Board.Gravity);
            Assert.Equal(0f, game.GravityCharge);
            game.Gravity = CompassDirections.Up;
            Assert.Equal(CompassDirections.Left, game.Gravity);
            Assert.False(game.MovePiece(CompassDirections.Right));

            // After GravityChargeTime of frames the charge is full again, and the change to Up is
            // taken.
            fx.Wait(game.GravityChargeTime);
            game.Gravity = CompassDirections.Up;
            Assert.Equal(CompassDirections.Up, game.Gravity);
            tickUntil(game, u => u.PieceWasSet);
            tickUntil(game, u => u.PGame.Piece != null);
            // With gravity up, the next piece spawns at (4, 9) instead of (4, 0).
            Assert.Equal(new Point(4, 9), game.PieceLocation);
        }

        [Fact]
        public void APieceAtRestThatWasJustMovedWaitsOutTheLockDelay()
        {
            PGame game = newGame();
            // At Y 9 the two-row piece rests on the bottom row.
            tickUntil(game, u => u.PGame.PieceLocation.Y == 9);
            Assert.True(game.MovePiece(CompassDirections.Left));
            TimeSpan moved = fx.Now;

            // The move restarts the lock delay: the next tick leaves the piece loose, and the one
            // after sets it, more than PieceLockTimeout after the move.
            Assert.False(tick(game).PieceWasSet);
            Assert.NotNull(game.Piece);
            PGameUpdate set = tick(game);
            Assert.True(set.PieceWasSet);
            Assert.True(set.TimeStamp - moved > PGame.PieceLockTimeout);
        }

        [Fact]
        public void ANewPieceOnTopOfBlocksEndsTheGameAndTheScoreIsSavedForAGuest()
        {
            PGame game = newGame();
            HighScore[] scores = HSManager.HighScores.Scores;
            // A table of 5000s lets a single 21524 clear rank first.
            for (int i = 0; i < scores.Length; i++)
                scores[i] = new HighScore("Pat Puzzler", 5000);
            fx.Wait(TimeSpan.FromSeconds(1.6));
            // The (x + y) % 2 pattern allows no square except the one placed at (0, 9).
            for (int x = 0; x < game.Board.Width; x++)
                for (int y = 0; y < game.Board.Height; y++)
                    game.Board[x, y] = new PBlock((x + y) % 2);
            square(game, 0, 9, 0);

            PGameUpdate over = tickUntil(game, u => u.IsGameOver);
            Assert.Equal(ClearScore, over.Score);
            fx.Frames(2);
            Assert.Equal("GameOverComponent", fx.State);
            Assert.Same(over, GameFixture.Field(fx.Active("GameOverComponent"), "lastupdate"));
            // No gamer is signed in, so the score is saved under Guest, first in the file.
            Assert.Equal("Guest|" + ClearScore, File.ReadLines(Path.Combine(fx.ContainerPath, HSManager.HSFile)).First());

            fx.Press(Buttons.A);
            Assert.Equal("HSDisplay", fx.State);
        }
    }
}
