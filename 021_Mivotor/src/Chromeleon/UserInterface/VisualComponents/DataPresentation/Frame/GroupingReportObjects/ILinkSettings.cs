using System;
using Mivotor.Common.Serialization;
using System.ComponentModel;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    // link settings of the link target
    public interface ILinkSettings : ICmSerializable, ICmExtensibleDataObject, INotifyPropertyChanged, ICloneable, IUpdatableLinkSettings
    {
        /// <summary>
        /// Returns true if linking is activated for the target.
        /// </summary>
        bool IsLinkingActivated { get; }

        /// <summary>
        /// Gets or sets the id of the linked source.
        /// </summary>
        string LinkedSourceId { get; set; }

        /// <summary>
        /// Gets the type of the linked source.
        /// </summary>
        LinkSourceType LinkSourceType { get; }
    }
}
