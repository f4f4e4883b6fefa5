using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
    /// <summary>
    /// This is a base class for various special effects that appear over
    /// the screen.  They may animate, they may fade - this class is the given framework
    /// that is meant to aid.  It tracks a clock, and when the clock ticks, calls NextDrawFrame.
    /// Also provided are a location and size.  NextDrawFrame determines next clip source rectangle,
    /// changes the texture (if animated - different fonts), whatever.  The location and size are
    /// used as the destination draw rectangle.  This makes a textured rectangle on in the screen.
    /// 
    /// The size and location may be manipulated after draw call to make special things occur, like
    /// rotate, stretch or shrink, slow down / speed up, change the clock tick time, etc, etc.
    /// </summary>
    public abstract class SpecEffect : DrawableGameComponent
    {
        /// <summary>
        /// One SpriteBatch is shared by every effect; the first constructed effect creates it, so a
        /// graphics device must exist before any effect is built.
        /// </summary>
        private static SpriteBatch spb = null;
        private Clock clock;

        private Vector2 location;
        private Vector2 size;
        protected abstract Texture2D DrawTex { get; }
        protected abstract Rectangle DrawRect { get; }
        public abstract void NextDrawFrame();


        /// <summary>
        /// The tick clock is registered as its own game component, so it keeps advancing even while
        /// this effect is disabled.
        /// </summary>
        public SpecEffect(Game game, TimeSpan tickTime) : base(game)
        {
            clock = new Clock(game, tickTime);
            game.Components.Add(clock);
            if (spb == null) spb = new SpriteBatch(Game.GraphicsDevice);
            this.EnabledChanged += new EventHandler<EventArgs>(SpecEffect_EnabledChanged);
        }

        /// <summary>
        /// Hiding follows disabling, so a disabled effect neither advances frames nor draws.
        /// </summary>
        void SpecEffect_EnabledChanged(object sender, EventArgs e)
        {
            Visible = Enabled;
        }

        public Vector2 Location
        {
            get { return location; }
            set { location = value; }
        }

        public Vector2 Size
        {
            get { return size; }
            set { size = value; }
        }

        public virtual float DrawAng { get { return 0.0f; } }
        public virtual Vector2 DrawOrigin { get { return Vector2.Zero; } }
        public virtual SpriteEffects DrawEffects { get { return SpriteEffects.None; } }

        public override void Update(GameTime gameTime)
        {
            // Frames advance only on clock ticks, not once per Update, so the animation speed is
            // set by tickTime and not by the frame rate.
            if (clock.Check()) NextDrawFrame();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Each effect runs its own Begin/End pair, so effects are never batched together and
            // draw in component order.
            spb.Begin();
            spb.Draw(
                DrawTex, 
                new Rectangle((int)location.X, (int)location.Y, (int)size.X, (int)size.Y),
                DrawRect,
                Color.White,
                DrawAng, DrawOrigin,
                DrawEffects, 0f);
            spb.End();

            base.Draw(gameTime);
        }
    }
}
