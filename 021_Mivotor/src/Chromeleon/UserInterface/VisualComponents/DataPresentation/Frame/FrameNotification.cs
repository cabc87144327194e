using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// Message passed to frames and their controls, made of a type, an optional data presentation
    /// object and an optional tag; every field can be changed after construction.
    /// </summary>
    public class FrameNotification
    {
        /// <summary>
        /// Nested name hides System.EventArgs inside this class, which is why the base type is
        /// written out in full.
        /// </summary>
        public class EventArgs : System.EventArgs
        {
            private FrameNotification m_Notification;
            public FrameNotification Notification { get { return m_Notification; } }
            public EventArgs(FrameNotification notification)
            {
                m_Notification = notification;
            }
            /// <summary>
            /// Shortcut that wraps a new notification holding only the type, with no object and no
            /// tag.
            /// </summary>
            public EventArgs(NotificationType type)
            {
                m_Notification = new FrameNotification(type);
            }
        }

        private NotificationType m_Type;
        private IDataPresentationObject m_DataPresentationObject;
        private object m_Tag;// Arbitrary user data

        /// <summary>
        /// Specifies the approach the notification will be sent to the target controls,
        /// for example the notification may be sent only to the child controls of the specified notification target
        /// </summary>
        public NotificationType Type
        {
            get { return m_Type;  }
            set { m_Type = value; }
        }
        /// <summary>
        /// Gets / sets the Data Presentation object associated with the notification
        /// </summary>
        public IDataPresentationObject DataPresentationObject
        {
            get { return m_DataPresentationObject; }
            set { m_DataPresentationObject = value;  }
        }
        /// <summary>
        /// Gets / sets an arbitrary user data
        /// </summary>
        public object Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }
        /// <summary>
        /// Format is "FrameNotification:Type", then "[ObjectTypeID]" when an object is set and "
        /// Tag[...]" when a tag is set, e.g. "FrameNotification:DataSaved[X] Tag[Y]".
        /// </summary>
        public override string ToString()
        {
            // Enum ToString gives the member name, or the plain number for a value outside the
            // enum.
            string result = "FrameNotification:" + Type.ToString();
            if (DataPresentationObject != null)
            {
                result += "[" + DataPresentationObject.ObjectTypeID + "]";
            }
            if (Tag != null)
            {
                result += " Tag[" + Tag.ToString() + "]";
            }
            return result;
        }
        /// <summary>
        /// Object and tag stay null; ToString then writes only the type.
        /// </summary>
        public FrameNotification(NotificationType type)
        {
            Type = type;
        }
        public FrameNotification(NotificationType type, IDataPresentationObject dataPresentationObject)
        {
            Type = type;
            DataPresentationObject = dataPresentationObject;
        }
        public FrameNotification(NotificationType type, IDataPresentationObject dataPresentationObject, object tag)
        {
            Type = type;
            DataPresentationObject = dataPresentationObject;
            Tag = tag;
        }
        /// <summary>
        /// Specifies the type of FrameNotification class object
        /// </summary>
        public enum NotificationType
        {
            /// <summary>
            /// Initialize
            /// </summary>
            Initialize,
            /// <summary>
            /// Indicates that an error has occoured
            /// </summary>
            Error,
            /// <summary>
            /// The active data presentation object has changed
            /// </summary>
            ActiveObjectChanged,
            /// <summary>
            /// The active category has change
            /// </summary>
            ActiveCategoryChanged,
            /// <summary>
            /// The visulization data hase been loded (for example the sample with its chromatograms)
            /// </summary>
            VisualizationDataLoaded,
            /// <summary>
            /// This notification is sent before doing a clean up so that the frames have the chance to store the visulization data
            /// which have been modified - for example the manual curve fitting data
            /// </summary>
            StoreVisualizationData,
            /// <summary>
            /// New object has been loaded for presentation
            /// </summary>
            NewObjectLoaded = 7,
            /// <summary>
            /// The item has been saved
            /// </summary>
            DataSaved,
            /// <summary>
            /// Indicates that the item is about to be saved
            /// </summary>
            SavingItem,

            /// <summary>
            /// Save the sequence under a different name
            /// </summary>
            SaveSequenceAs,

            /// <summary>
            /// Notification indicating that the active category is about to change
            /// </summary>
            ActiveCategoryChanging,

            /// <summary>
            /// Notification indicating that the item is about to be saved
            /// </summary>
            SavingItemAs,

            /// <summary>
            /// Notification indicating that the read only status of the sequence in Studio has changed
            /// </summary>
            SequenceReadOnlyStatusChanged,

            /// <summary>
            /// Notification indicating that the active object is about to change
            /// </summary>
            ActiveObjectChanging,

            /// <summary>
            /// Notification indicating that an external report template was modified and therefore to be reloaded
            /// </summary>
            ExternalReportTemplateModified,

            /// <summary>
            /// Notification indicating that an external data presentation layout was modified and therefore to be reloaded
            /// </summary>
            ExternalDataPresentationLayoutModified,

            /// <summary>
            /// The undo history of the active object is to be cleared.
            /// </summary>
            ResetUndoRedo,

            /// <summary>
            /// The other version's name of SaveSequenceAs, under which the sequence editor's view handles it.
            /// </summary>
            TraceControlClosing = SaveSequenceAs
        }
    }
}
