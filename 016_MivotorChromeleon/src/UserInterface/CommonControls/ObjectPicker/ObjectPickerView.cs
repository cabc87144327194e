namespace Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker
{
    /// <summary>
    /// How the object picker shows what it offers: the items of the chosen folder as a list, or
    /// the folder tree of every data vault opened out.
    /// </summary>
    public enum ObjectPickerView
    {
        List,
        AllFolders,
        /// <summary>The list with its details.</summary>
        Details,
        /// <summary>The items as tiles (large icon, name beside it).</summary>
        Tiles,
        /// <summary>The items as large icons.</summary>
        BigIcon
    }
}
