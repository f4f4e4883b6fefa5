// The second start, for a machine with no gamepad: the real game with the stand-in pad
// (VirtualGamePad), which KeyboardGamePad sets from the keyboard.
using Microsoft.Xna.Framework;

static class PadStart
{
    static void Main()
    {
        using (PuzzleGame.PuzzleGame game = new PuzzleGame.PuzzleGame())
        {
            game.Components.Add(new KeyboardGamePad(game));
            game.Run();
        }
    }
}
