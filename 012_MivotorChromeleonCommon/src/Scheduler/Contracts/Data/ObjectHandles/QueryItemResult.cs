using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles
{
    /// <summary>
    /// Query item result object handle
    /// </summary>
    [CmDataContract]
    public class QueryItemResult : TaskObjectHandle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryItemResult"/> class.
        /// </summary>
        public QueryItemResult() { }

        /// <summary>
        /// Used only by Clone. Only Url is copied here, so any new field must be added here too or
        /// clones will lose it.
        /// </summary>
        private QueryItemResult(QueryItemResult other)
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
                // The returned value identifies the handle as a query result.
                return ObjectHandleType.QueryItemResult;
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
            return new QueryItemResult(this);
        }
    }
}
