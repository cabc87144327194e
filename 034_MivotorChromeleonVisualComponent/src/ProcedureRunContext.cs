/*
 * Holds the choices a procedure wizard gathers before it creates a sequence: the instrument, the
 * inject device and its rack positions, the methods, report and layout choices, the spectral
 * libraries, and the sequence name, location and comment. The instrument and inject device setters
 * raise change events only when the selection actually changes. The inject device setter also
 * reloads the rack positions from ProcedureExtensions.GetSamplerPositions before it raises its
 * event. The constructor copies the save-link flags from the procedure's sequence definition. The
 * name and location validators each have an overload that passes a null report context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.ReportFormula;
using log4net;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal class ProcedureRunContext : IProcedureRunContext
    {
        #region Constants

        /// <summary>
        /// Minimum injection position value.
        /// </summary>
        public const double InjectPositionMinimum = 1;

        /// <summary>
        /// Maximum injection position value.
        /// </summary>
        public const double InjectPositionMaximum = 99999;

        /// <summary>
        /// Default injection position value.
        /// </summary>
        public const double InjectPositionDefault = 1;

        /// <summary>
        /// Number of digits when displaying injection position.
        /// </summary>
        public const int InjectPositionDigits = 0;

        /// <summary>
        /// Maximum sequence description length.
        /// </summary>
        public const int MaxSequenceDescriptionLength = 255;

        /// <summary>
        /// Matches an underscore followed by one or more digits at the very end of a name and
        /// captures the digits in the group "number"; for example "Run_12" yields "12", while
        /// "Run_12a" and "Run12" do not match.
        /// </summary>
        public const string SequenceNamePattern = @"_(?'number'\d+)$";

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the inject device selection is changed.
        /// </summary>
        public event EventHandler InjectDeviceChanged;

        protected virtual void OnInjectDeviceChanged(EventArgs e)
        {
            // Checking for null first means raising the event with no subscribers does not throw a
            // NullReferenceException.
            if (InjectDeviceChanged != null)
            {
                InjectDeviceChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when an instrument selection is changed.
        /// </summary>
        public event EventHandler InstrumentChanged;

        protected virtual void OnInstrumentChanged(EventArgs e)
        {
            if (InstrumentChanged != null) InstrumentChanged(this, e);
        }

        #endregion

        #region Fields

        private readonly IProcedure m_Procedure;

        /// <summary>
        /// The string fields start empty rather than null, so their getters return an empty string
        /// until a caller assigns something else.
        /// </summary>
        private string m_SequenceComment = string.Empty;

        private string m_SequenceName = string.Empty;

        private string m_SequenceLocation = string.Empty;

        private IInstrument m_SelectedInstrument;

        private readonly WizardControl m_WizardControl;

        /// <summary>
        /// A new context assumes one sample until the wizard sets another count.
        /// </summary>
        private int m_NumberOfSamples = 1;

        private IDevice m_InjectDevice;

        private List<ISpectraLibrary> m_SpectralLibraries;

        /// <summary>
        /// The logger is named after the ProcedureWizard type, and the Log property can replace it.
        /// </summary>
        private ILog m_Log = LogManager.GetLogger(typeof(ProcedureWizard));

        /// <summary>
        /// Starts as an empty list and is replaced with a new list from GetSamplerPositions each
        /// time the inject device setter runs its body.
        /// </summary>
        private IList<RackPosition> m_RackPositions = new List<RackPosition>();

        #endregion

        #region Constructors

        /// <summary>
        /// The procedure must be non-null and have a SequenceDefinition, because both are
        /// dereferenced here.
        /// </summary>
        public ProcedureRunContext(IProcedure procedure, WizardControl wizardControl)
        {
            m_Procedure = procedure;
            m_WizardControl = wizardControl;

            // A fresh context never starts the sequence after creating it unless a caller sets
            // this flag.
            RunSequenceAfterCreation = false;
            SaveLinkToReportDefinition = procedure.SequenceDefinition.SaveLinkToPreferredReportDefinition;
            SaveLinkToDataPresentationLayout = procedure.SequenceDefinition.SaveLinkToPreferredDataPresentationLayout;
        }

        #endregion

        #region Properties
        public bool RunSequenceAfterCreation { get; set; }

        public int NumberOfSamples
        {
            get { return m_NumberOfSamples; }
            set { m_NumberOfSamples = value; }
        }

        public ISymbolTable SymbolTableSnapshot { get; set; }

        public IProcedure Procedure
        {
            get { return m_Procedure; }
        }

        public IInstrument SelectedInstrument
        {
            get { return m_SelectedInstrument; }
            set
            {
                // For interface-typed operands, != compares references, so assigning the same
                // instrument object again raises no InstrumentChanged event.
                if (m_SelectedInstrument != value)
                {
                    m_SelectedInstrument = value;
                    OnInstrumentChanged(new EventArgs());
                }
            }
        }

        public WizardControl WizardControl
        {
            get { return m_WizardControl; }
        }

        #endregion

        public IDevice SelectedInjectDevice
        {
            get { return m_InjectDevice; }
            set
            {
                // The second condition lets a null assignment reload positions while the list is
                // empty. For example, on the first assignment of null, the field is already null
                // and the count is 0, so GetSamplerPositions(null) runs and the event fires. Once
                // the list holds entries, assigning null again while the device is already null
                // does nothing.
                if (m_InjectDevice != value || (m_RackPositions.Count <= 0 && value == null))
                {
                        m_InjectDevice = value;
                        // This empties the old list object before it is replaced, so any caller
                        // still holding the list earlier returned by RackPositions now sees it
                        // empty.
                        m_RackPositions.Clear();

                        // initialize rack positions for the selected sampler
                        m_RackPositions = ProcedureExtensions.GetSamplerPositions(m_InjectDevice);
                        // The event fires only after the new positions are in place, so handlers
                        // read the list for the new device.
                        OnInjectDeviceChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy; its reference changes whenever the inject
        /// device setter reloads positions.
        /// </summary>
        public IList<RackPosition> RackPositions
        {
            get { return m_RackPositions; }
        }

        #region IProcedureRunContext Members

        public IDataPresentationLayout DataPresentationLayout { get; set; }

        public bool SaveLinkToDataPresentationLayout { get; set; }

        public IReportDefinition ReportDefinition { get; set; }

        public bool SaveLinkToReportDefinition { get; set; }

        public IProcessingMethod ProcessingMethod { get; set; }

        public IInstrumentMethod InstrumentMethod { get; set; }

        public IList<ISpectraLibrary> SpectralLibraries
        {
            get
            {
                // The list is created on first access, so this property never returns null and
                // callers can add libraries to it directly.
                return m_SpectralLibraries ?? (m_SpectralLibraries = new List<ISpectraLibrary>());
            }
        }

        public string SampleStartPosition { get; set; }

        public string SequenceLocation
        {
            get { return m_SequenceLocation; }
            set { m_SequenceLocation = value; }
        }

        public string SequenceName
        {
            get { return m_SequenceName; }
            set { m_SequenceName = value; }
        }

        public string SequenceComment
        {
            get { return m_SequenceComment; }
            set { m_SequenceComment = value; }
        }

        public ILog Log
        {
            get { return m_Log; }
            set { m_Log = value; }
        }

        #endregion

        #region Methods

        public bool ValidateSequenceName(string sequenceName, out string errorMessage)
        {
            // Passing a null context skips formula resolution, so the name is checked exactly as
            // typed.
            return ValidateSequenceName(sequenceName, null, out errorMessage);
        }

        /// <summary>
        /// Validates the sequence name string against all possible criteria.
        /// </summary>
        /// <param name="sequenceName">The sequence name string.</param>
        /// <param name="reportContext">The report context. May be null.</param>
        /// <param name="errorMessage">The error message or <see cref="string.Empty"/> if validation succeeds.</param>
        public bool ValidateSequenceName(string sequenceName, ProcedureReportContext reportContext, out string errorMessage)
        {
            errorMessage = string.Empty;

            // The name must not be null, because Length is read here without a check; an empty
            // string fails with the EmptySequenceName message.
            if (sequenceName.Length == 0)
            {
                errorMessage = Resources.EmptySequenceName;
                return false;
            }

            // With a context, the name is resolved first and the item-name rules then check the
            // resolved text rather than the formula.
            if (reportContext != null)
            {
                // resolve formula only if we have a valid ProcedureReportContext to resolve it from 
                sequenceName = FormatFormulaInterpreter.InterpretFormula(sequenceName, reportContext, default(FormatFormulaOptions));
            }


            // The item-name rules for the Sequence type decide validity; on failure the message
            // has the form "<InvalidSequenceName>: <tester message>".
            ValidationResult testResult = DataItemArgumentTester.ValidateItemName(sequenceName, ItemTypeId.Sequence);
            if (!testResult.Successful)
            {
                errorMessage = string.Format("{0}: {1}", Resources.InvalidSequenceName, testResult.Message);
                return false;
            }

            return true;
        }

        public bool ValidateSequenceLocation(string sequenceLocation, out string errorMessage)
        {
            // Passes a null report context, as the name validator's overload does.
            return ValidateSequenceLocation(sequenceLocation, null, out errorMessage);
        }

        /// <summary>
        /// Check wether a sequence location is legal and can be accessed.
        /// </summary>
        /// <param name="sequenceLocation">The sequence location string.</param>
        /// <param name="reportContext">The report context. May be null.</param>
        /// <param name="errorMessage">The error message.</param>
        public bool ValidateSequenceLocation(string sequenceLocation, ProcedureReportContext reportContext, out string errorMessage)
        {
            // This collects the creation info that ProcedureExtensions.ValidateSequenceLocation
            // reports, and its first entry supplies the error text below.
            SequenceCreationResult message = new SequenceCreationResult();
            // sequenceLocation comes in as escaped uri - translation needed
            bool isValid = ProcedureExtensions.ValidateSequenceLocation(Uri.UnescapeDataString(sequenceLocation), message);
            // On success the message is empty; on failure it is the text of the first creation
            // info entry.
            errorMessage = isValid ? string.Empty : message.CreationInfo.FirstOrDefault().CreationInfo;
            return isValid;
        }

        #endregion
    }
}
