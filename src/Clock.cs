using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    /// <summary>
    /// Fixed-interval ticker. Elapsed time adds up in Update, and each Check uses up one interval.
    /// </summary>
    public class Clock : GameComponent
    {
        /// <summary>
        /// By default the clock counts game time, so it follows the game's timing rather than
        /// wall-clock time.
        /// </summary>
        public Clock(Game game, TimeSpan tickTime) : this(game, tickTime, ClockType.GameTime) { }
        public Clock(Game game, TimeSpan tickTime, ClockType type) : base(game) {
            this.tickTime = tickTime;
            clock = TimeSpan.Zero;
            this.type = type;
        }

        private TimeSpan tickTime;
        public TimeSpan TickTime {
            get { return tickTime; }
            set { tickTime = value; }
        }

        private TimeSpan clock;
        private ClockType type;
        private Stopwatch realTime = Stopwatch.StartNew();

        /// <summary>
        /// Check to see if one tick has passed. If so, one tick passed will
        /// be subtracted from the clock.
        /// 
        /// Requires update has been called with the most recent game time.
        /// </summary>
        /// <returns>true if a tick has passed, false otherwise.</returns>
        public bool Check() {
            // Time left over after a tick is kept. With a 200 ms tick and 450 ms collected, two
            // Checks return true and 50 ms is kept for the next tick.
            if (clock < tickTime) {
                return false;
            } else {
                clock -= tickTime;
                return true;
            }
        }

        /// <summary>
        /// Resets the clock to start ticks from the current game time
        /// </summary>
        public void Reset() {
            clock = TimeSpan.Zero;
        }

        public override void Update(GameTime gameTime) {
            // Time is only added while this component is enabled and being updated, so a disabled
            // clock does not fall behind and then fire a burst of ticks.
            clock += (type == ClockType.GameTime ? gameTime.ElapsedGameTime : realTime.Elapsed);
            realTime.Restart();
            base.Update(gameTime);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args) {
            realTime.Restart();
            base.OnEnabledChanged(sender, args);
        }
    }
}
