namespace PuzzleGame
{
    //structs are small, data only objects that require STACK memory. creations are more rare (already created on array creation for PBoard)
    public struct PBlock
    {
        /// <summary>
        /// A Value of MinValue or more is a colored block; anything below it, such as -1, is an
        /// empty cell.
        /// </summary>
        public const int MinValue = 0;
        //value is the color value of the block, which is enough to descibe the image numbers in the sheet.
        public int Value;
        /// <summary>
        /// IsPiece marks cells that belong to the falling piece and not yet to the settled board.
        /// </summary>
        public bool IsPiece;

        public bool CanClear;
        public PBlock(int value) : this(value, false) { }

        public PBlock(int value, bool isPiece)
        {
            Value = value;
            IsPiece = isPiece;
            CanClear = true;
        }

        /// <summary>
        /// Empty cells still hold a PBlock; this test, not a null check, tells empty from filled.
        /// </summary>
        public bool Exists { get { return Value >= PBlock.MinValue; } }

        public override string ToString()
        {
            return "[" + (Exists ? Value.ToString() : " ") + "]" + (IsPiece ? "*" : "");
        }
    }
}
