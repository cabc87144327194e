namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// Chooses how validation is triggered: from stored state, or when an event is raised.
    /// </summary>
    internal enum ValidationMode
    {
        /// <summary>
        /// Validation follows the state that is kept for the items.
        /// </summary>
        StateBased, 
        /// <summary>
        /// Validation runs when an event is raised.
        /// </summary>
        EventBased
    }

    /// <summary>
    /// Defines the coloring option of the item which is displayed in viewer.
    /// </summary>
    public enum TreeNodeVisualizationState
    {
        /// <summary>
        /// Defines an serverity level without validation errors
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Defines an serverity level with warnings
        /// </summary>
        Warning,
    }

    /// <summary>
    /// Defines the list of modification types of data items.
    /// </summary>
    public enum DataItemListModificationType
    {
        /// <summary>
        /// Specifies, that these items were reverted.
        /// </summary>
        Removed,

        /// <summary>
        /// Specifies, that these items were modified.
        /// </summary>
        Added
    }

    /// <summary>
    /// Definies the affected attributes of a data item within a interface operation.
    /// </summary>
    public enum DataItemOperationType
    {
        /// <summary>
        /// The DataInterface component does not exist or it returned all attributes were changed.
        /// </summary>
        Unknown = 7,

        /// <summary>
        /// The operation modified only the item itself but not the children.
        /// </summary>
        Modified = 0,

        /// <summary>
        /// The operation modified only the item itself's children but not the item itself.
        /// </summary>
        ChildrenChanged = 3,

        /// <summary>
        /// The operation modified the item itself's and its children.
        /// </summary>
        ModifiedAndChildrenChanged = 4,

        /// <summary>
        /// The operation created the item.
        /// </summary>
        Created = 1, 

        /// <summary>
        /// The operation removed the item.
        /// </summary>
        Deleted = 2,
        
        /// <summary>
        /// The operation copied the item.
        /// </summary>
        Copied = 5,

        /// <summary>
        /// The operation renamed the item.
        /// </summary>
        Renamed = 6,
    }
}
