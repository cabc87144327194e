/*
 * A scheduler task action that carries a DiagnosticTaskInfo and reports fixed capabilities. It can
 * start without source items and supports query items, but it supports neither redirect nor copy
 * items and has an empty parameter description. Clone goes through the private copy constructor,
 * so the base class also carries over ActionId and ExtensionData.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
    using Mivotor.Common.Serialization;

    /// <summary>
    /// Description of DiagnosticTest.
    /// </summary>
    [CmDataContract]
    public class DiagnosticTest : TaskAction
    {
        #region Constructors
        public DiagnosticTest()
        {
        }

        /// <summary>
        /// Because the base copy constructor copies ActionId, the clone keeps the source's ActionId
        /// instead of getting a new GUID.
        /// </summary>
        private DiagnosticTest(DiagnosticTest other)
            : base(other)
        {
            this.DiagnosticTaskInfo = other.DiagnosticTaskInfo;
        }
        #endregion Constructors

        #region Public Properties

        public override ActionType ActionType
        {
            get
            {
                return ActionType.DiagnosticTest;
            }
        }

        [CmDataMember(MemberName = "DiagnosticTaskInfo")]
        public DiagnosticTaskInfo DiagnosticTaskInfo
        {
            get;
            set;
        }
        #endregion Public Properties

        #region Public Methods

        public override object Clone()
        {
            return new DiagnosticTest(this);
        }

        public override string GetParameterDescription()
        {
            return string.Empty;
        }

        public override bool CanStartWithoutSourceItems()
        {
            return true;
        }

        public override bool SupportsRedirectItems()
        {
            return false;
        }

        public override bool SupportsCopyItems()
        {
            return false;
        }

        public override bool SupportsQueryItems()
        {
            return true;
        }
        #endregion Public Methods
    }
}
