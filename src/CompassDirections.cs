/*
 * Enumerates the four directions Up, Down, Left and Right as values.
 */
namespace PuzzleGame
{
    public enum CompassDirections
    {
        Up,
        Down,
        Left,
        Right
    }
}
