using System;
using System.ComponentModel;
using Syncfusion.Windows.Forms.Tools;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Base class for a <see cref="TreeNodeAdv"/> in the import UI.
    /// This allows for easier settings and getting of all the image keys as if they were a single type of image,
    /// this also implements <see cref="INotifyPropertyChanged"/> to allow easier data binding etc
    /// </summary>
    internal abstract class ImportFormKeyedTreeNodeAdv : TreeNodeAdv, INotifyPropertyChanged
    {
        #region Constants..

        /// <summary>
        /// The name of the Source property for data binding
        /// </summary>
        public const string PropertyNameSource = "Source";

        /// <summary>
        /// The name of the Destination property for data binding
        /// </summary>
        public const string PropertyNameDestination = "Destination";

        /// <summary>
        /// The name of the Name property for data binding
        /// </summary>
        public const string PropertyNameName = "Name";

        /// <summary>
        /// The name of the Plugin property for data binding
        /// </summary>
        public const string PropertyNamePlugin = "Plugin";

        /// <summary>
        /// The name of the SearchSubfolders property for data binding
        /// </summary>
        public const string PropertyNameSearchSubfolders = "SearchSubfolders";

        /// <summary>
        /// The caption for the Destination property for display purposes
        /// </summary>
        public const string DisplayNameDestination = "Destination Parent";

        /// <summary>
        /// The caption for the Name property for display purposes when the <see cref="ImportFormKeyedTreeNodeAdv"/> is a sequence
        /// </summary>
        public const string DisplayNameSequenceName = "Sequence Name";

        /// <summary>
        /// The caption for the Name property for display purposes when the <see cref="ImportFormKeyedTreeNodeAdv"/> is an item or a FolderItem
        /// </summary>
        public const string DisplayNameItemName = "Item Name";

        /// <summary>
        /// The caption for the Source property for display purposes
        /// </summary>
        public const string DisplayNameSource = "Source Path";

        /// <summary>
        /// The caption for the Plugin property for display purposes
        /// </summary>
        public const string DisplayNameType = "Import Type";

        /// <summary>
        /// The caption for the SearchSubfolders property for display purposes
        /// </summary>
        public const string DisplayNameSearchSubfolders = "Search Subfolders";

        /// <summary>
        /// The caption for the MethodFolder property for display purposes
        /// </summary>
        public const string DisplayNameMethodFolder = "Method Folder";

        /// <summary>
        /// Captions for the eWorkflow Type and Tags properties for display purposes.
        /// </summary>
        public const string DisplayNameEWorkflowType = "eWorkflow Type";
        public const string DisplayNameEWorkflowTags = "eWorkflow Tags";

        /// <summary>
        /// The description of the Destination property for display purposes
        /// </summary>
        public const string DescriptionDestination = "The location to which the new sequence(s) should be imported to.";

        /// <summary>
        /// The description of the Name property for display purposes
        /// </summary>
        public const string DescriptionSequenceName = "The preferred name for the new sequence. This may get changed automatically if there is already a sequence with that name. e.g. NewSequence " +
            "may get changed to NewSequence_1. Any changes to sequence names will be reported as errors during import.";

        /// <summary>
        /// The description of the Name property for display purposes when the <see cref="ImportFormKeyedTreeNodeAdv"/> is an item or a FolderItem
        /// </summary>
        public const string DescriptionItemName = "The name of this particular item in the sequence.";

        /// <summary>
        /// The description of the Source property for display purposes
        /// </summary>
        public const string DescriptionSource = "The source path of the file that will be used.";

        /// <summary>
        /// The description of the Plugin property for display purposes when the <see cref="ImportFormKeyedTreeNodeAdv"/> is an item.
        /// </summary>
        public const string DescriptionType = "The type of file that will be imported.";

        /// <summary>
        /// The description of the Plugin property for display purposes when the <see cref="ImportFormKeyedTreeNodeAdv"/> is a source folder.
        /// </summary>
        public const string DescriptionTypeFolder = "The type of file that will be imported. If this is set to 'All Types' the folder will be searched for all possible files that can be imported.";

        /// <summary>
        /// The description of the SearchSubfolders property for display purposes
        /// </summary>
        public const string DescriptionSearchSubfolders = "If set to false only the specified folder will be searched. If set to true then any subfolders will also be searched for items to import.";

        /// <summary>
        /// The description of the MethodFolder property for display purposes
        /// </summary>
        public const string DescriptionMethodFolder = "For importing ChemStation batch or sequence files, specify the processing method folder.";

        /// <summary>
        /// Descriptions of the eWorkflow Type and Tags properties for display purposes.
        /// </summary>
        public const string DescriptionEWorkflowType = "The Type that will be assigned to imported eWorkflows.";
        public const string DescriptionEWorkflowTags = "The Tags that will be assigned to imported eWorkflows.";

        /// <summary>
        /// The name of the category for all the import settings
        /// </summary>
        public const string CategoryImport = "Import Settings";

        #endregion // Constants

        /// <summary>
        /// The underlying event that is raised when one of the properties are changed
        /// </summary>
        private PropertyChangedEventHandler m_PropertyChangedEvent;

        /// <summary>
        /// A null key falls back to "File". The key must have at least one character because its
        /// first character is read.
        /// </summary>
        protected ImportFormKeyedTreeNodeAdv(string key)
        {
            if (key == null)
            {
                key = "File";
            }

            // need the key to be in uppercase so dictionary's will find it if it is an extension
            if (key[0] == '.')
            {
                // Only keys starting with '.' are treated as extensions and uppercased, e.g.
                // ".txt" becomes ".TXT". Any other key is used exactly as given.
                key = key.ToUpperInvariant();
            }
            // All five image slots start out on the same key. Use the individual key properties to
            // give a node different images per state.
            SetAll(key);
        }

        /// <summary>
        /// Gets or sets the key that identifies what the image should be when the <see cref="TreeNodeAdv"/> is closed.
        /// </summary>
        public string ClosedImgKey
        {
            // The key is looked up from the stored index each time, so it reflects whatever key
            // sits at that position in the shared image list.
            get { return GetKey(ClosedImgIndex); }
            // Only the index is stored. IndexOfKey returns -1 for a key that is not in the shared
            // image list, so that is what gets stored then.
            set { ClosedImgIndex = GetIndex(value); }
        }

        /// <summary>
        /// Gets or sets the key that identifies what the image should be when the <see cref="TreeNodeAdv"/> is collapsed.
        /// </summary>
        public string CollapseImageKey
        {
            get { return GetKey(CollapseImageIndex); }
            set { CollapseImageIndex = GetIndex(value); }
        }

        /// <summary>
        /// Gets or sets the key that identifies what the image should be when the <see cref="TreeNodeAdv"/> is expanded.
        /// </summary>
        public string ExpandImageKey
        {
            get { return GetKey(ExpandImageIndex); }
            set { ExpandImageIndex = GetIndex(value); }
        }

        /// <summary>
        /// Gets or sets the key that identifies what the image should be when the <see cref="TreeNodeAdv"/> has no children.
        /// </summary>
        public string NoChildrenImgKey
        {
            get { return GetKey(NoChildrenImgIndex); }
            set { NoChildrenImgIndex = GetIndex(value); }
        }

        /// <summary>
        /// Gets or sets the key that identifies what the image should be when the <see cref="TreeNodeAdv"/> is expanded.
        /// </summary>
        public string OpenImgKey
        {
            get { return GetKey(OpenImgIndex); }
            set { OpenImgIndex = GetIndex(value); }
        }

        /// <summary>
        /// Gets a value indicating if this item should be draggable
        /// </summary>
        public abstract bool IsDraggable { get; }

        /// <summary>
        /// Raised when one of the properties of this object changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Adds the handler without a lock. If another thread replaces the delegate between the
            // read and the swap, CompareExchange fails and the loop retries, so no subscription is
            // lost.
            add
            {
                while (true)
                {
                    var lastValue = m_PropertyChangedEvent;
                    var newValue = (PropertyChangedEventHandler)Delegate.Combine(lastValue, value);
                    if (lastValue == System.Threading.Interlocked.CompareExchange(ref m_PropertyChangedEvent, newValue, lastValue))
                    {
                        break;
                    }
                }
            }
            // Removes the handler using the same retry-until-swapped pattern as add. Removing a
            // handler that was never added leaves the list unchanged.
            remove
            {
                while (true)
                {
                    var lastValue = m_PropertyChangedEvent;
                    var newValue = (PropertyChangedEventHandler)Delegate.Remove(lastValue, value);
                    if (lastValue == System.Threading.Interlocked.CompareExchange(ref m_PropertyChangedEvent, newValue, lastValue))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the key for <see cref="ClosedImgKey"/>, <see cref="CollapseImageKey"/>, <see cref="ExpandImageKey"/>, <see cref="NoChildrenImgKey"/> and <see cref="OpenImgKey"/>
        /// to the <paramref name="key"/>
        /// </summary>
        public void SetAll(string key)
        {
            ClosedImgKey = key;
            CollapseImageKey = key;
            ExpandImageKey = key;
            NoChildrenImgKey = key;
            OpenImgKey = key;
        }

        /// <summary>
        /// Raises PropertyChanged with the given name. Callers should pass one of the PropertyName
        /// constants so bindings match.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying to a local first means an unsubscribe on another thread between the null
            // check and the call cannot leave a null delegate to invoke.
            var events = m_PropertyChangedEvent;
            if (events != null)
            {
                events(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets the key in the <see cref="ImportControlImageList.Images"/> for the given index
        /// </summary>
        private static string GetKey(int index)
        {
            // The image list is a single shared instance, so every node resolves indices and keys
            // against the same list.
            return ImportControlImageList.Instance.Images.Keys[index];
        }

        /// <summary>
        /// Gets the <see cref="ImportControlImageList.Images"/>  index for the given key
        /// </summary>
        private static int GetIndex(string key)
        {
            return ImportControlImageList.Instance.Images.IndexOfKey(key);
        }
    }
}
