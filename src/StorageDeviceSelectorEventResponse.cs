/*
 * Enumerates three responses as values: None, Prompt and Force.
 */
namespace PuzzleGame
{
    public enum StorageDeviceSelectorEventResponse
    {
        None,
        Prompt,
        Force
    }
}
