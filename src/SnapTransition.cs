/*
 * Plays a burst of 120 rotated copies of one texture at random screen points, each appearing at a
 * random moment in the first 500 ms and staying 1200 ms. InitSnapTrans creates the single instance
 * and adds it disabled; OhSnap plays a sound and enables it, the EnabledChanged handler then shows
 * it and rerolls every sprite, and Update disables it again after 1700 ms of accumulated time,
 * which also hides it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PuzzleGame
{
    public class SnapTransition : DrawableGameComponent
    {
        private static TimeSpan SnapTime = TimeSpan.FromMilliseconds(1200);
        private const Int32 SnapCount = 120;
        private const Int32 MaxAppearTimeMS = 500;

        Texture2D ohsnap;
        /// <summary>
        /// X and Y are the sprite's centre in pixels, Z its rotation in radians.
        /// </summary>
        Vector3[] vects = new Vector3[SnapCount];
        TimeSpan[] appearTimes = new TimeSpan[SnapCount];
        TimeSpan totalTime = TimeSpan.Zero;
        /// <summary>
        /// Centre of the texture by integer division, so sprites rotate about their middle: a
        /// 101-pixel width gives 50.
        /// </summary>
        Vector2 texOrigin;

        private static SnapTransition snap;
        public static void InitSnapTrans(Game game)
        {
            Snap = new SnapTransition(game);
            game.Components.Add(Snap);
            Snap.DrawOrder = Int32.MaxValue - 100;
            // Changing Enabled from its default true raises EnabledChanged, which also sets
            // Visible to false.
            Snap.Enabled = false;
        }
        public static SnapTransition Snap
        {
            get { return SnapTransition.snap; }
            private set { SnapTransition.snap = value; }
        }
        private SnapTransition(Game game)
            : base(game)
        {
            EnabledChanged += new EventHandler<EventArgs>(SnapTransition_EnabledChanged);
        }

        /// <summary>
        /// Visible follows Enabled so the burst draws only while it updates, and each enable
        /// restarts the clock at zero.
        /// </summary>
        void SnapTransition_EnabledChanged(object sender, EventArgs e)
        {
            Visible = Enabled;
            if(Enabled)
                Reset();
        }
        /// <summary>
        /// If the burst is already running, Enabled does not change, no reset happens and only the
        /// sound plays again.
        /// </summary>
        public void OhSnap()
        {
            PuzzleGame.Player.PlaySound("ohsnap");
            Enabled = true;
        }

        protected override void LoadContent()
        {
            ohsnap = Game.Content.Load<Texture2D>("ScreenItems/snaptransition");
            texOrigin = new Vector2(ohsnap.Width / 2, ohsnap.Height / 2);
            base.LoadContent();
        }
        public override void Draw(GameTime gameTime)
        {
            PuzzleGame.SpriteBatch.Begin();
            for (Int32 i = 0; i < SnapCount; i++)
            {
                // Both bounds are strict: a sprite appearing at 300 ms shows after 300 ms and
                // before 1500 ms.
                if (appearTimes[i] < totalTime && appearTimes[i] + SnapTime > totalTime)
                    PuzzleGame.SpriteBatch.Draw(ohsnap, new Vector2(vects[i].X, vects[i].Y), null, Color.White, vects[i].Z, texOrigin, 1.0f, SpriteEffects.None, 0);

            }
            PuzzleGame.SpriteBatch.End();
            base.Draw(gameTime);
        }
        public override void Update(GameTime gameTime)
        {
            // Accumulates only while enabled, since Update is not called otherwise.
            totalTime += gameTime.ElapsedGameTime;
            // By 500 + 1200 = 1700 ms every sprite, having appeared before 500 ms, has already
            // expired.
            if (totalTime > TimeSpan.FromMilliseconds(MaxAppearTimeMS) + SnapTime)
                Enabled = false;
            base.Update(gameTime);
        }
        public void Reset()
        {
            for (Int32 i = 0; i < SnapCount; i++)
            {

                vects[i] = RandomLocAng();
                appearTimes[i] = RandomTime();
            }
            totalTime = TimeSpan.Zero;
        }
        private TimeSpan RandomTime()
        {
            // NextDouble lies in [0, 1), so appear times fall in [0, 500) ms.
            Double ms = PuzzleGame.Random.NextDouble() * MaxAppearTimeMS;
            return TimeSpan.FromMilliseconds(ms);
        }
        private Vector3 RandomLocAng()
        {
            Vector3 ret = Vector3.Zero;
            // Next(n) returns 0 to n - 1, so centres cover the 1280 by 720 screen and sprites near
            // its edges are partly cut off.
            ret.X = PuzzleGame.Random.Next(PuzzleGame.Resolution.X);
            ret.Y = PuzzleGame.Random.Next(PuzzleGame.Resolution.Y);
            ret.Z = MathHelper.Lerp(0, (Single)Math.PI * 2, (Single)PuzzleGame.Random.NextDouble());
            return ret;
        }
    }
}
