using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles
{
    /// <summary>
    /// Redirected folder item object handle
    /// </summary>
    [CmDataContract]
    public class RedirectedFolderItem : TaskObjectHandle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RedirectedFolderItem"/> class.
        /// </summary>
        public RedirectedFolderItem() { }

        /// <summary>
        /// Used only by Clone. The base copy constructor copies the shared handle state, and this
        /// constructor adds the item type.
        /// </summary>
        private RedirectedFolderItem(RedirectedFolderItem other)
            : base(other)
        {
            ItemTypeId = other.ItemTypeId;
        }

        /// <summary>
        /// Gets the type of the object handle.
        /// </summary>
        /// <returns>The type of object handle</returns>
        public override ObjectHandleType Type
        {
            get
            {
                // The fixed type value tells handle kinds apart. Each subclass must return its own
                // value.
                return ObjectHandleType.RedirectedFolderItem;
            }
        }

        /// <summary>
        /// Gets or sets the type of the item.
        /// </summary>
        /// <value>
        /// The type of the item.
        /// </value>
        [CmDataMember]
        public string ItemTypeId { get; set; }

        /// <summary>
        /// Returns a cloned object.
        /// </summary>
        /// <returns>
        /// A copy of this instance.
        /// </returns>        
        public override object Clone()
        {
            // ItemTypeId is a string, so sharing the reference still gives an independent copy.
            return new RedirectedFolderItem(this);
        }
    }

    /// <summary>
    /// Redirected folder item result object handle
    /// </summary>
    [CmDataContract]
    public class RedirectedFolderItemResult : TaskObjectHandle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RedirectedFolderItemResult"/> class.
        /// </summary>
        public RedirectedFolderItemResult() { }

        /// <summary>
        /// Used only by Clone. The base part is copied by the base constructor, and Url is copied
        /// here.
        /// </summary>
        private RedirectedFolderItemResult(RedirectedFolderItemResult other)
            : base(other)
        {
            Url = other.Url;
        }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        [CmDataMember]
        public string Url { get; set; }

        /// <summary>
        /// Gets the type of the object handle.
        /// </summary>
        /// <returns>The type of object handle</returns>
        public override ObjectHandleType Type
        {
            get
            {
                // Must differ from RedirectedFolderItem's type even though both classes derive
                // from the same base.
                return ObjectHandleType.RedirectedFolderItemResult;
            }
        }

        /// <summary>
        /// Returns a cloned object.
        /// </summary>
        /// <returns>
        /// A copy of this instance.
        /// </returns>        
        public override object Clone()
        {
            return new RedirectedFolderItemResult(this);
        }
    }
}
