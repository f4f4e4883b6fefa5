/*
 * Draws short-lived frames over board regions given in block units. AddRectangle stamps each
 * region with the game time of the last Update and a small random pixel jitter, Update drops a
 * region once more than 500 ms have passed since then, and Draw tiles every live region with
 * corner, edge and middle textures. Nine tile positions share four textures through mirroring, so
 * texIndexForPosition and effectsForPosition must stay in step. BlockSize and BoardOffset turn
 * block coordinates into pixels, and LoadContent must fill the static textures before Draw runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PuzzleGame
{
    public class ClearRectangleManager : DrawableGameComponent
    {
        /// <summary>
        /// Shared by all instances; index 0 is the corner tile, 1 the top edge, 2 the left edge and
        /// 3 the middle, as chosen by texIndexForPosition.
        /// </summary>
        public static Texture2D[] textures = new Texture2D[4];

        static readonly TimeSpan RectLifeSpan = TimeSpan.FromMilliseconds(500);
        List<ClearRect> rects = new List<ClearRect>();
        /// <summary>
        /// Gives AddRectangle the current total game time to stamp new regions with; before the
        /// first Update it is a freshly constructed GameTime.
        /// </summary>
        GameTime lastUpdate;

        public Point BoardOffset { get; set; }
        public Point BlockSize { get; set; }

        public ClearRectangleManager(Game game, Int32 offsetX, Int32 offsetY, Point blockSize) : base(game) 
        {
            // A high DrawOrder draws late in the frame, so the frames land over the board, though
            // below SnapTransition, which uses Int32.MaxValue - 100.
            DrawOrder = Int32.MaxValue - 10000;
            BlockSize = blockSize;
            BoardOffset = new Point(offsetX, offsetY);
            lastUpdate = new GameTime();
        }

        public void AddRectangle(Rectangle rect)
        {
            AddRectangle(rect.X, rect.Y, rect.Width, rect.Height);
        }
        public void AddRectangle(Int32 x, Int32 y, Int32 width, Int32 height)
        {
            // The jitter length is a sixth of the smaller block side: a 48 by 30 block gives 30 /
            // 6 = 5 pixels; with BlockSize left at Point.Zero there is no jitter.
            ClearRect addee = new ClearRect(x, y, width, height, RectLifeSpan, lastUpdate.TotalGameTime, Math.Min(BlockSize.X, BlockSize.Y) / 6.0f);
            // A region matching a live one in position and size is dropped, so its timer is not
            // restarted and it is not drawn twice.
            foreach (ClearRect c in rects)
            {
                if (c.Rectangle == addee.Rectangle)
                    return;
            }
            rects.Add(addee);
            // Sorts by ascending area through ClearRect.CompareTo, so Draw paints small regions
            // first and larger ones over them.
            rects.Sort();
        }


        #region Load & Update
        protected override void LoadContent()
        {            
            textures[0] = Game.Content.Load<Texture2D>("ScreenItems/crTL");
            textures[1] = Game.Content.Load<Texture2D>("ScreenItems/crTC");
            textures[2] = Game.Content.Load<Texture2D>("ScreenItems/crML");
            textures[3] = Game.Content.Load<Texture2D>("ScreenItems/crMid");
            base.LoadContent();
        }    
        public override void Update(GameTime gameTime)
        {
            lastUpdate = gameTime;
            // After a Remove the next element shifts into slot i, so i-- makes the loop examine
            // that slot again instead of skipping it.
            for (int i = 0; i < rects.Count; i++)
                if (rects[i].IsDead(gameTime.TotalGameTime))
                {
                    rects.Remove(rects[i]);
                    i--;
                }
            base.Update(gameTime);
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            PuzzleGame.SpriteBatch.Begin();
            foreach (ClearRect r in rects)
            {
                Rectangle blockRect = new Rectangle(0, 0, BlockSize.X, BlockSize.Y);
                for (Int32 i = 0; i < r.Rectangle.Width; i++)
                {
                    // Pixel column is offset plus cell index times block width plus truncated
                    // jitter: offset 100, block 32, region X 2, i 1, jitter 3.7 gives 100 + 3 * 32
                    // + 3 = 199.
                    blockRect.X = BoardOffset.X + (r.Rectangle.X + i) * BlockSize.X + (int)r.RandomOffset.X;
                    for (Int32 j = 0; j < r.Rectangle.Height; j++)
                    {
                        blockRect.Y = BoardOffset.Y + (r.Rectangle.Y + j) * BlockSize.Y + (int)r.RandomOffset.Y;
                        // The region's indexer names the cell's place in the frame, which picks
                        // both the texture and the mirroring.
                        PuzzleGame.SpriteBatch.Draw(textures[texIndexForPosition(r[i, j])], blockRect, null, Color.White, 0, Vector2.Zero, effectsForPosition(r[i, j]), 0);
                    }
                }
            }
            PuzzleGame.SpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// The four stored tiles are drawn as they are; right-side positions mirror horizontally
        /// and bottom positions mirror vertically, so BotRight gets both flags.
        /// </summary>
        private SpriteEffects effectsForPosition(ClearRectPositions position)
        {
            SpriteEffects ret = SpriteEffects.None;
            if (position == ClearRectPositions.TopLeft || position == ClearRectPositions.TopCent
                || position == ClearRectPositions.MidLeft || position == ClearRectPositions.Middle)
                return ret;
            if (position == ClearRectPositions.TopRight || position == ClearRectPositions.BotRight
                || position == ClearRectPositions.MidRight)
                ret = SpriteEffects.FlipHorizontally;
            if (position == ClearRectPositions.BotLeft || position == ClearRectPositions.BotRight
                || position == ClearRectPositions.TopCent || position == ClearRectPositions.BotCent)
                ret |= SpriteEffects.FlipVertically;

            return ret;
        }
        /// <summary>
        /// Maps the nine positions onto four textures: corners 0, top and bottom edges 1, left and
        /// right edges 2, and Middle 3.
        /// </summary>
        private Int32 texIndexForPosition(ClearRectPositions position)
        {
            if (position == ClearRectPositions.TopLeft || position == ClearRectPositions.TopRight
                || position == ClearRectPositions.BotLeft || position == ClearRectPositions.BotRight)
                return 0;
            else if (position == ClearRectPositions.TopCent || position == ClearRectPositions.BotCent)
                return 1;
            else if (position == ClearRectPositions.MidLeft || position == ClearRectPositions.MidRight)
                return 2;
            else
                return 3;
        }
        #endregion

        #region Enums & Structs
        /// <summary>
        /// One live region in block units with its start time, lifetime and fixed jitter; as a
        /// struct, each element read from the list is a copy.
        /// </summary>
        private struct ClearRect : IComparable
        {
            public Rectangle Rectangle;
            private TimeSpan beginTime;
            private TimeSpan lifeTime;
            private Vector2 randOff;

            public Vector2 RandomOffset
            {
                get { return randOff; }
            }

            public ClearRect(Int32 x, Int32 y, Int32 width, Int32 height, TimeSpan lifetime, TimeSpan curTime, Single offsetLimit)
            {
                Rectangle = new Rectangle(x, y, width, height);
                beginTime = curTime;
                lifeTime = lifetime;
                // A random angle in [0, 2π) turned into a unit vector, so the jitter always has
                // length offsetLimit and only its direction varies: angle π/2 with limit 8 gives
                // (0, 8).
                Single radians = MathHelper.Lerp(0, (Single)Math.PI * 2, (Single)PuzzleGame.Random.NextDouble());
                Vector2 offset = new Vector2((Single)Math.Cos(radians), (Single)Math.Sin(radians));
                randOff = offset * offsetLimit;
            }
            public Boolean IsDead(TimeSpan curTime)
            {
                // The test is strict, so a region exactly 500 ms old still draws.
                return (curTime - beginTime) > lifeTime;
            }

            /// <summary>
            /// Column checks come before row checks and first column before last, so a one-wide
            /// region gives only left positions; in a 3 by 3 region (2, 0) is TopRight and (1, 1)
            /// Middle.
            /// </summary>
            public ClearRectPositions this[Int32 col, Int32 row]
            {
                get
                {
                    if (col <= 0)
                    {
                        if (row <= 0)
                            return ClearRectPositions.TopLeft;
                        else if (row >= Rectangle.Height - 1)
                            return ClearRectPositions.BotLeft;
                        else
                            return ClearRectPositions.MidLeft;
                    }
                    else if (col >= Rectangle.Width - 1)
                    {
                        if (row <= 0)
                            return ClearRectPositions.TopRight;
                        else if (row >= Rectangle.Height - 1)
                            return ClearRectPositions.BotRight;
                        else
                            return ClearRectPositions.MidRight;
                    }
                    else if (row <= 0)
                        return ClearRectPositions.TopCent;
                    else if (row >= Rectangle.Height - 1)
                        return ClearRectPositions.BotCent;
                    else
                        return ClearRectPositions.Middle;
                }
            }

            public Int32 CompareTo(object obj)
            {
                // Unboxing cast; anything other than a boxed ClearRect throws here.
                ClearRect o = (ClearRect)obj;
                Int32 l = Rectangle.Width * Rectangle.Height;
                Int32 r = o.Rectangle.Width * o.Rectangle.Height;
                if (l > r)
                    return 1;
                else if (l < r)
                    return -1;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Cell positions within a frame, in row order of a 3 by 3 grid.
        /// </summary>
        private enum ClearRectPositions
        {
            TopLeft, TopCent, TopRight,
            MidLeft, Middle, MidRight,
            BotLeft, BotCent, BotRight
        }
        #endregion
    }
}
