namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Command value for move sheet change commands
    /// </summary>
    public class MoveSheetCommandValue
    {
        /// <summary>
        /// Constructs the command value
        /// </summary>
        /// <param name="index">Move target index</param>
        /// <param name="makeCopy">Indicates whether the move is combined with a copy action</param>
        public MoveSheetCommandValue(int index, bool makeCopy)
        {
            // Index and MakeCopy are stored unchecked. The code does not bound Index to the number
            // of sheets.
            Index = index;
            MakeCopy = makeCopy;
        }

        /// <summary>
        /// Move target index
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Indicates whether the move is combined with a copy action
        /// </summary>
        public bool MakeCopy { get; private set; }
    }
}
