using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon
{
    /// <summary>
    /// Represents the ribbon of a item of the data presentation.
    /// </summary>
    public interface IRibbonPresence
    {
        /// <summary>
        /// Gets the ID of the owner presence of this ribbon presence.
        /// </summary>
        /// <remarks>
        /// If the ribbon presence belongs to the framework level, <code>OwnerTypeId</code> is null.
        /// </remarks>
        string OwnerTypeId { get; }

        /// <summary>
        /// Gets the level of this ribbon presence.
        /// </summary>
        RibbonLevel RibbonLevel { get; }

        /// <summary>
        /// Gets the items of the ribbon of this ribbon presence.
        /// </summary>
        IEnumerable<IRibbonItem> RibbonItems { get; }

        /// <summary>
        /// Gets or sets the object controlled by this ribbon presence.
        /// </summary>
        object ControlledObject { get; set; }
    }
}
