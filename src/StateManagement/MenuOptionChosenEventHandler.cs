namespace PuzzleGame.StateManagement
{
    /// <summary>
    /// Signature for handlers given a sender and the chosen state's name.
    /// </summary>
    public delegate void MenuOptionChosenEventHandler(object sender, string stateName);
}
