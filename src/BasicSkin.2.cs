using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace PuzzleGame
{
    public class BasicSkin : Skin
    {
        private BlockSprite[] blocks;

        private Texture2D bg, font;
        private TileFont fontDraw;

        private string skinName;
        private Vector2 gravLoc, mulLoc, scoreLoc, lvlLoc;

        public BasicSkin(Game game, string skinName, Vector2 scoreLoc, Vector2 levelLoc)
            : base(game, 186, 139, 34, 34)
        {
            // The gravity indicator sits horizontally centred, 81 pixels above the bottom of the
            // screen.
            this.gravLoc = new Vector2(PuzzleGame.Resolution.X / 2, PuzzleGame.Resolution.Y - 81) + BasicOffset;
            // The multiplier shares gravity's x but sits 1.5 block heights from the top. The base
            // offset is added here on top of the one already in gravLoc.
            this.mulLoc = new Vector2(gravLoc.X, 3 * BlockSize.Y / 2) + BasicOffset;

            // Locations from the caller are shifted by BasicOffset, like the built-in ones.
            this.scoreLoc = scoreLoc + BasicOffset;
            this.lvlLoc = levelLoc + BasicOffset;
            this.skinName = skinName;
        }

        protected override void LoadContent()
        {
            // Expects a content folder named after skinName containing background, font, and
            // block0/1, cleared0/1 and faded0/1.
            bg = Game.Content.Load<Texture2D>(skinName + "/background");
            font = Game.Content.Load<Texture2D>(skinName + "/font");

            blocks = new BlockSprite[]
            {
                new BlockSprite(Game.Content.Load<Texture2D>(skinName + "/block0"),
                    Game.Content.Load<Texture2D>(skinName + "/cleared0"),
                    Game.Content.Load<Texture2D>(skinName + "/faded0"), new ClearedBlockDraw(4, 5)),
                new BlockSprite(Game.Content.Load<Texture2D>(skinName + "/block1"),
                    Game.Content.Load<Texture2D>(skinName + "/cleared1"),
                    Game.Content.Load<Texture2D>(skinName + "/faded1"), new ClearedBlockDraw(4, 5)),
            };

            fontDraw = new TileFont(font, new Vector2(40, 60));

            base.LoadContent();
        }

        public override void RenderBackground(SpriteBatch spb)
        {
            spb.Draw(bg, Vector2.Zero, Color.White);
        }

        public override void RenderPiece(SpriteBatch spb, PBoard piece, Point pieceLoc)
        {
            for (int x = 0; x < piece.Width; x++)
            {
                for (int y = 0; y < piece.Height; y++)
                {
                    if (piece[x, y].Value < 0)
                        continue;

                    // The block value chooses a sprite by modulo. Falling pieces are never drawn
                    // as cleared.
                    blocks[piece[x, y].Value % blocks.Length].Draw(spb,
                        new Point(pieceLoc.X + x, pieceLoc.Y + y), false);
                }
            }
        }

        public override void RenderBlocks(SpriteBatch spb, PBoard board)
        {
            for (int x = 0; x < board.Width; x++)
            {
                for (int y = 0; y < board.Height; y++)
                {
                    if (board[x, y].Value < 0)
                        continue;

                    // A board cell with Checked above 0 is drawn as cleared.
                    blocks[board[x, y].Value % blocks.Length].Draw(spb, new Point(x, y),
                        board[x, y].Checked > 0);
                }
            }
        }

        public override void RenderGravity(SpriteBatch spb, CompassDirections grav, float chargeAmt)
        {
            RenderGravity(spb, grav, chargeAmt, gravLoc);
        }

        public override void RenderMultiplier(SpriteBatch spb, int multiplier)
        {
            RenderMultiplier(spb, multiplier, mulLoc);
        }

        public override void RenderLevel(SpriteBatch spb, int level)
        {
            fontDraw.DrawNumber(spb, lvlLoc, level);
        }

        public override void RenderScore(SpriteBatch spb, int score)
        {
            fontDraw.DrawNumber(spb, scoreLoc, score);
        }
    }
}
