// Written from the callers in 023 (the data navigator's drag and drop) and 005 (the preferences form).
namespace Mivotor.Chromeleon.Common.UserProfiles
{
    /// <summary>What dragging data items onto a folder does when no key chooses it.</summary>
    public enum DragDropOption
    {
        /// <summary>The drop decides: a move within the data vault, a copy into another.</summary>
        AllowAll,
        /// <summary>A move within the data vault, a copy into another.</summary>
        MoveInSameDataVault,
        AlwaysCopy,
    }
}
