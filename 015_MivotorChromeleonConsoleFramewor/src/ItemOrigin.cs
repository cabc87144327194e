namespace Mivotor.Chromeleon.ConsoleFramework
{
	/// <summary>Identifies the source of a URI collection.</summary>
	public enum ItemOrigin
    {
        /// <summary>
        /// Data Tree
        /// </summary>
        DataTree,

		/// <summary>Items retrieved from the folder files.</summary>
		FolderFiles,

		/// <summary>Items retrieved from the sequence files.</summary>
		SequenceFiles,

		/// <summary>Items retrieved from the sequence samples.</summary>
		SequenceSamples
	}
}
