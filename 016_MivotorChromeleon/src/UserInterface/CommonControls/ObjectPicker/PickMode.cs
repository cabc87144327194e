namespace Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker
{
    /// <summary>
    /// What the object picker lets the user pick: items of the filtered types (several where
    /// multi-select is on), one signal, one value, or one existing item to open.
    /// </summary>
    public enum PickMode
    {
        Pick,
        Signal,
        SingleValue,
        OpenItem,
        /// <summary>Picks a container and a name there (to save an item as).</summary>
        PickLocation,
        /// <summary>Picks one container: the folder (or vault) selected in the list or, without one, in the tree.</summary>
        FolderOnly
    }
}
