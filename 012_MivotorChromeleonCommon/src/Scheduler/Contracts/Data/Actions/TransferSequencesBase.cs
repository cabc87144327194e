using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
    /// <summary>
    ///     Task action to define an operation for transferring sequences.
    /// </summary>
    [CmDataContract]
    public abstract class TransferSequencesBase : TaskAction
    {
        /// <summary>
        /// The enum is held in an adapter so it is serialized by name, not by number. The field is
        /// readonly and the property setters change the adapter's Value in place.
        /// </summary>
        [CmDataMember(MemberName = "FormulaFormatOption", IsRequired = true)]
        private readonly FormatFormulaOption m_EnumSerializationAdapterFormatFormulaOptions;

        [CmDataMember(MemberName = "TargetRule", IsRequired = true)]
        private readonly CopyOption m_EnumSerializationAdapterCopyOptions;

        #region  constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="TransferSequencesBase" /> class.
        /// </summary>
        protected TransferSequencesBase()
        {
            // The adapters must exist before any property setter runs, because the setters
            // dereference them.
            m_EnumSerializationAdapterFormatFormulaOptions = new FormatFormulaOption();
            m_EnumSerializationAdapterCopyOptions = new CopyOption();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TransferSequencesBase" /> class.
        /// </summary>
        protected TransferSequencesBase(TransferSequencesBase other) : base(other)
        {
            // The copy constructor gets its own fresh adapters before copying the values, so the
            // copy never shares adapter instances with the source.
            m_EnumSerializationAdapterFormatFormulaOptions = new FormatFormulaOption();
            m_EnumSerializationAdapterCopyOptions = new CopyOption();

            FormatFormulaOption = other.FormatFormulaOption;
            Formula = other.Formula;
            CopyOption = other.CopyOption;
            DataVaultUrl = other.DataVaultUrl;
        }

        #endregion constructor

        #region members

        /// <summary>
        /// Gets/Sets the transfer formula of the transfer action.
        /// </summary>
        [CmDataMember]
        public string Formula { get; set; }

        /// <summary>
        /// Gets/Sets the format formula of the transfer action.
        /// </summary>
        public FormatFormulaOptions FormatFormulaOption
        {
            get { return m_EnumSerializationAdapterFormatFormulaOptions.Value; }
            set { m_EnumSerializationAdapterFormatFormulaOptions.Value = value; }
        }

        /// <summary>
        /// Gets/Sets the copy option of the transfer action.
        /// </summary>
        public CopyOptions CopyOption
        {
            get { return m_EnumSerializationAdapterCopyOptions.Value; }
            set { m_EnumSerializationAdapterCopyOptions.Value = value; }
        }

        /// <summary>
        ///     Gets/Sets the DataVault URL of the transfer action.
        /// </summary>
        [CmDataMember]
        public string DataVaultUrl { get; set; }

        /// <summary>
        ///     Gets the short description of the task action.
        /// </summary>
        /// <returns>The short description of the task action.</returns>
        public override string GetParameterDescription()
        {
            // Argument 4 is placed between the URL and the formula. With a URL of "vault/x" and a
            // formula of "f", the result reads "<destination> vault/x / f [<copy option text>]".
            // With no formula, the separator is empty.
            const string sFormatString = "{0} {1} {4} {2} [{3}]";

            return string.Format(sFormatString,
                DataResources.ParamTransferDestination,
                DataVaultUrl,
                Formula,
                new CopyOptionItem(CopyOption),
                string.IsNullOrEmpty(Formula) ? string.Empty : "/" /* Folder seperator char*/);
        }

        /// <summary>
        /// Determinate if the action can be started with an empty group of source items,
        /// </summary>
        /// <returns>True indicated that the action can also be started with an empty group of source items.</returns>
        public override bool CanStartWithoutSourceItems()
        {
            // A transfer may run even when the group of source items is empty.
            return true;
        }

        /// <summary>
        /// Determinate if the action supports the reidrection of item objects
        /// </summary>
        /// <returns>True if the action supports the reidrection of item objects</returns>
        public override bool SupportsRedirectItems()
        {
            return false;
        }

        /// <summary>
        /// Determinate if the action supports the copy/download of item objects
        /// </summary>
        /// <returns>True if the action supports the copy/download of item objects</returns>
        public override bool SupportsCopyItems()
        {
            return false;
        }

        /// <summary>
        /// Determinate if the action supports the querying of item objects
        /// </summary>
        /// <returns>True if the action supports the querying of item objects</returns>
        public override bool SupportsQueryItems()
        {
            // Of the three item capabilities, only querying is supported. Redirecting and copying
            // are not.
            return true;
        }

        #endregion
    }
}
