/*
 * Defines two clock modes as enum values, GameTime and RealTime.
 */
namespace PuzzleGame
{
    public enum ClockType
    {
        GameTime,
        RealTime
    }
}
