/*
 * Extends BasicSkin by loading a dot texture and drawing it at four fixed points over the
 * inherited background. The dot must be loaded before RenderBackground runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame.MinSkin
{
    public class MinSkin : BasicSkin
    {
        private static readonly Vector2[] DotLocs = new Vector2[]
        {
            new Vector2(100, 100),
            new Vector2(660, 100),
            new Vector2(660, 660),
            new Vector2(100, 660)
        };

        private static Texture2D dot;

        public MinSkin(Game game)
            : base(game, "MinSkin", Vector2.One * 110, Skin.DefaultBlockSize)
        {
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            dot = Game.Content.Load<Texture2D>("MinSkin/dot");
        }

        public override void RenderBackground(SpriteBatch spb)
        {
            base.RenderBackground(spb);
            // The base background is drawn first so the dots sit on top of it.
            for (int i = 0; i < DotLocs.Length; i++)
                spb.Draw(dot, DotLocs[i], Color.White);
        }
    }
}
