namespace PuzzleGame
{
    /// <summary>
    /// ColumnsToRows is the default value because it is zero.
    /// </summary>
    public enum TileLayout
    {
        ColumnsToRows,
        RowsToColumns
    }
}
