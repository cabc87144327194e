using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Defines data used to describe a task used by the Task Scheduler.
    /// </summary>
#endif
    [CmDataContractAttribute]
    public class TaskRegistrationInfo : ICloneable, ICmExtensibleDataObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TaskRegistrationInfo()
        {
            Name = DataResources.NewTask;
            Description = string.Empty;
            Author = string.Empty;
            LastChangedBy = string.Empty;
        }

#if !DP3332
        /// <summary>
        /// Gets or sets the name of the task.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "Name", IsRequired = true)]
        public string Name
        {
            get;
            set;
        }

#if !DP3332
        /// <summary>
        /// Gets or sets the description of the task.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "Description", IsRequired = true)]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the author of the task.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "Author", IsRequired = true)]
        public string Author
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the user who last changed the task.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "LastChangedBy")]
        public string LastChangedBy
        {
            get;
            set;
        }

        #region ICloneable Members
        public object Clone()
        {
            var newInstance = new TaskRegistrationInfo()
            {
                Name = Name,
                Description = Description,
                Author = Author,
                LastChangedBy = LastChangedBy
            };
            return newInstance;
        }
        #endregion ICloneable Members


        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
