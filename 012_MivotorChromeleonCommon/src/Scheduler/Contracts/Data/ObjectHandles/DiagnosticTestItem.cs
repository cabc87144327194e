/*
 * A scheduler object handle tagged as ObjectHandleType.DiagnosticTestItem that carries a
 * DiagnosticTaskInfo. Clone builds a new handle through the private copy constructor, which copies
 * DiagnosticTaskInfo and lets the base class copy ExtensionData.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles
{
    using System.Xml.Serialization;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// Description of DiagnosticTestItem.
    /// </summary>
    [CmDataContract]
    public class DiagnosticTestItem : TaskObjectHandle
    {

        #region Constructors

        public DiagnosticTestItem() { }

        private DiagnosticTestItem(DiagnosticTestItem other)
            : base(other)
        {
            this.DiagnosticTaskInfo = other.DiagnosticTaskInfo;
        }

        #endregion Constructors

        #region Public Methods

        [CmDataMember]
        public DiagnosticTaskInfo DiagnosticTaskInfo
        {
            get;
            set;
        }



        public override ObjectHandleType Type { get { return ObjectHandleType.DiagnosticTestItem; } }

        public override object Clone() { return new DiagnosticTestItem(this); }

        #endregion Public Methods
    }
}
