/*
 * Shows a modal dialog where the user picks an MS trace type (total ion, mass range or base peak),
 * an optional auto filter, mass ranges and smoothing, and accepts or edits a channel name built
 * from those choices. The constructors store the incoming extraction and smoothing parameters in
 * private fields. The Load handler then pushes them into the controls, and each change handler
 * rebuilds the proposed name until the user types a name of their own. When the dialog closes with
 * OK, the controls are read back into a new parameter object, the mass ranges and channel name are
 * validated, and any failure cancels the close. The controls are filled only when Injection is set
 * and holds at least one MS raw item.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using Syncfusion.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.CommonControls.ExtractChannel
{
    /// <summary> Implements the Extract MS Channels dialog window.</summary>
    public class ExtractMSChannel : Office2007Form
    {
        #region Constructors

        /// <summary> Default constructor</summary>
        public ExtractMSChannel()
            : this(new MSSignalExtractionParameters(MSTraceType.TotalIon),
                   new SmoothingParameters(SmoothingAlgorithm.NoSmoothing, 3),
                   1, false, true)
        {
        }

        /// <summary>
        /// Used by both the title-bar help button handler and the F1 handler, so the two routes
        /// show the same HelpId topic.
        /// </summary>
        readonly Help.HelpManager m_HelpManager = new Help.HelpManager();
        /// <summary>
        /// Help topic that is associated with this dialog
        /// </summary>
        public Help.HelpTopicId HelpId { get; set; } = Help.HelpTopicId.MSChannelExtract_Dialog;

        /// <summary>
        /// Set to false after the user modifies the channel name
        /// </summary>
        bool m_AutoGenerateChannelName = true;

        /// <summary>
        /// Supplies the raw items, auto filters and processing method. It is read when the form
        /// loads, whenever a name is proposed, and when the dialog closes with OK, so assign it
        /// before the dialog is shown.
        /// </summary>
        public IInjection Injection { get; set; }

        /// <summary>
        /// Retrieves the MS signal extraction parameters
        /// </summary>
        public IMSSignalExtractionParameters MSSignalExtractionParameters => m_MSSignalParameters;

        /// <summary>
        /// Holds the constructor's value (at least 3 smoothing points) until an OK close replaces
        /// it with the smoothing control's current parameters.
        /// </summary>
        public ISmoothingParameters SmoothingParameters => m_SmoothingParameters;

        /// <summary> Constructor</summary>
        public ExtractMSChannel(
            IMSSignalExtractionParameters msSignalExtractionParameters,
            ISmoothingParameters smoothingParameters,
            int precision,
            bool isPermanent,
            bool showMakePermanentOption)
        {
            // The designer controls must exist before their border style can be set, so
            // InitializeComponent comes first.
            InitializeComponent();
            // Set the border style of the text box to standard: according to spec, these text boxes should have a border
            textBoxAdvMassRanges.BorderStyle = BorderStyle.FixedSingle;
            textBoxAdvChannelName.BorderStyle = BorderStyle.FixedSingle;

            // Builds the dialog's own parameter object from the caller's. An OK close later
            // replaces this field with a fresh instance rather than editing it.
            m_MSSignalParameters = new MSSignalExtractionParameters(msSignalExtractionParameters);
            // Raises the smoothing point count to at least 3. For example, a caller passing 1
            // point gets 3, while 7 stays 7.
            m_SmoothingParameters = new SmoothingParameters(smoothingParameters.SmoothingAlgorithm,
                                                            Math.Max(smoothingParameters.SmoothingPoints, 3));
            // Goes through the MassPrecision setter, which also drops any cached helper, so the
            // first parse or format uses this precision.
            MassPrecision = precision;
            IsPermanentChannel = isPermanent;
            ShowMakeChannelPermanentOption = showMakePermanentOption;
        }

        /// <summary> Constructor</summary>
        public ExtractMSChannel(
            IMSSignalExtractionParameters msSignalExtractionParameters,
            ISmoothingParameters smoothingParameters,
            bool isPermanent,
            bool showMakePermanentOption)
            : this(msSignalExtractionParameters, smoothingParameters, 1, isPermanent, showMakePermanentOption)
        {
        }

        /// <summary> Constructor</summary>
        public ExtractMSChannel(MassRange massRange, bool isPermanent, bool showMakePermanentOption)
            : this(massRange,
                   new SmoothingParameters(SmoothingAlgorithm.NoSmoothing, 3),
                   1, isPermanent, showMakePermanentOption)
        {
        }

        /// <summary> Constructor</summary>
        public ExtractMSChannel(MassRange massRange, ISmoothingParameters smoothingParameters, bool isPermanent, bool showMakePermanentOption)
            : this(massRange, smoothingParameters, 1, isPermanent, showMakePermanentOption)
        {
        }

        /// <summary> Constructor</summary>
        public ExtractMSChannel(MassRange massRange, ISmoothingParameters smoothingParameters, int precision, bool isPermanent, bool showMakePermanentOption)
        {
            InitializeComponent();
            // Set the border style of the text box to standard: according to spec, these text boxes should have a border
            textBoxAdvMassRanges.BorderStyle = BorderStyle.FixedSingle;
            textBoxAdvChannelName.BorderStyle = BorderStyle.FixedSingle;
            // This path always starts as a MultiMass trace with one range copied from the given
            // low and high, so the trace combo opens on the mass range entry.
            m_MSSignalParameters = new MSSignalExtractionParameters(MSTraceType.MultiMass);
            m_MSSignalParameters.WriteableMassRanges = new List<MassRange>(new[] { new MassRange(massRange.Low, massRange.High) });
            m_SmoothingParameters = new SmoothingParameters(smoothingParameters.SmoothingAlgorithm,
                                                            Math.Max(smoothingParameters.SmoothingPoints, 3));
            MassPrecision = precision;
            IsPermanentChannel = isPermanent;
            ShowMakeChannelPermanentOption = showMakePermanentOption;
        }

        #endregion

        #region Public interface
        
        /// <summary>
        /// Gets or sets the proposed channel name
        /// </summary>
        public string ChannelName
        {
            // Holds the name last set by the caller, last typed by the user, or taken from the box
            // on an OK close.
            get { return m_ChannelName; }
            set
            {
                // Assigning a name turns auto naming off, so later trace, filter, mass or
                // smoothing changes no longer overwrite the name box. A null or empty value leaves
                // the box unchanged.
                m_ChannelName = value;
                m_AutoGenerateChannelName = false;
                UpdateChannelName();
            }
        }

        /// <summary>
        /// Determines if the proposed channel should be permanent
        /// </summary>
        public bool IsPermanentChannel { get; private set; }

        /// <summary>
        /// Gets or set the mass precision
        /// </summary>
        public int MassPrecision
        {
            get { return m_MassPrecision; }
            set
            {
                // Clearing the cached helper makes the MassRangeHelper getter rebuild it with the
                // new precision the next time it is used.
                m_MassPrecision = value;
                m_MassRangeHelper = null;
            }
        }

        /// <summary>
        /// If flag is true, the user can check the MS extraction parameters, but not change them
        /// </summary>
        public bool ExtractionParametersReadOnly
        {
            get { return m_ExtractionParametersReadOnly; }
            set
            {
                // The setter only stores the flag. It takes effect when SetDialogFields runs on
                // load, and again each time a trace change re-applies it to the mass range box.
                m_ExtractionParametersReadOnly = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ChannelNameValidator"/>.
        /// If no validator is set, the dialog will create one and use the current instrument and
        /// the injection set to validate channel names
        /// </summary>
        public ChannelNameValidator ChannelNameValidator
        {
            get
            {
                // Built lazily from whatever Injection holds at the first read. A later change to
                // Injection does not replace a validator that already exists.
                if (m_ChannelNameValidator == null)
                {
                    m_ChannelNameValidator = new ChannelNameValidator(Injection);
                }

                return m_ChannelNameValidator;
            }

            set
            {
                m_ChannelNameValidator = value;
            }
        }

        /// <summary>
        /// Determines if the caller wants to display the option to make the channel permanent.
        /// Only useful if the IsPermanentChannel flag is false.
        /// </summary>
        bool ShowMakeChannelPermanentOption { get; set; }

        /// <summary> Gets or sets the default-constructed mass range helper instance.</summary>
        MassRangeHelper MassRangeHelper
        {
            get
            {
                // Cached until MassPrecision changes, so parsing and formatting share one helper
                // with the same precision.
                if (m_MassRangeHelper == null)
                {
                    m_MassRangeHelper = new MassRangeHelper(MassPrecision);
                }

                return m_MassRangeHelper;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Displays the associated help topic
        /// </summary>
        void DisplayHelpTopic()
        {
            // Both help handlers call this and then mark their event as handled themselves.
            m_HelpManager.DisplayTopicId(this, HelpId);
        }

        /// <summary>
        /// Sets the current state of the dialog fields
        /// based on the given mass spectrometer properties.
        /// </summary>
        void SetDialogFields()
        {
            // Without an injection the controls keep their designer defaults: the permanent box is
            // checked and visible, and both combos and the name box are empty.
            if (Injection == null)
            {
                return;
            }

            // An injection with no MS raw items is treated like a missing one, and no name is
            // proposed.
            if (Injection.MSRawItems.Count <= 0)
            {
                // Looks like we had no MS data in this injection.... :(
                return;
            }

            // Set the checkbox value about whether it's a permanent channel.
            m_CheckBoxMakeChannelPermanent.Visible = ShowMakeChannelPermanentOption;
            // The box is visible only when the caller asked for the option, but its checked state
            // is always read back on an OK close.
            m_CheckBoxMakeChannelPermanent.Checked = IsPermanentChannel;

            // Suppress reentrant first
            comboBoxAdvTrace.SelectedIndexChanged -= OnTraceTypeChanged;
            comboBoxAdvFilter.TextChanged -= OnFilterChanged;

            // Get the first one to read filter and mass range that should be the same in both raw data items.
            // Then fill a combo box with the existing filters
            IMSRawItem item = Injection.MSRawItems.FirstOrDefault();
            // Index 0 is always the None entry, followed by the header's auto filters in order. So
            // index n (n > 0) is the nth filter, and that index becomes the _Fn tag in the
            // proposed name.
            comboBoxAdvFilter.Items.Clear();
            if (item != null)
            {
                comboBoxAdvFilter.Items.Add(CommonControls.Properties.Resources.None);

                var filters = item.FileHeader.AutoFilters;

                foreach (var filter in filters)
                {
                    comboBoxAdvFilter.Items.Add(filter);
                }
            }

            // Fill in the property values
            TraceType = MSSignalExtractionParameters.TraceType;
            // An empty filter selects the None entry. Otherwise the text itself is set, so a
            // filter that is not in the header's list still appears and later reads as index -1 in
            // GetSelectedIndex.
            if (string.IsNullOrEmpty(MSSignalExtractionParameters.AutoFilter))
            {
                // Enforce displaying the first item as there seems to a bug in the
                // combo box where the first item is not displayed, even though
                // it should be selected (index 0)
                comboBoxAdvFilter.SelectedIndex = 0;
            }
            else
            {
                comboBoxAdvFilter.Text = MSSignalExtractionParameters.AutoFilter;
            }

            // The trace and filter combos always share the same read-only state.
            comboBoxAdvTrace.ReadOnly = comboBoxAdvFilter.ReadOnly = ExtractionParametersReadOnly;
            // Formats the stored ranges through the helper, so they appear with the current
            // culture and the dialog's mass precision. This text change already fires
            // OnMassRangeChanged, which is still attached.
            textBoxAdvMassRanges.Text = MassRangeHelper.ToLocalizedString(MSSignalExtractionParameters.MassRanges);
            // The mass range entry is enabled only for MultiMass and BasePeak. For a total ion
            // trace the box is disabled but keeps its text.
            EnableMassRangeUI((MSSignalExtractionParameters.TraceType == MSTraceType.MultiMass ||
                               MSSignalExtractionParameters.TraceType == MSTraceType.BasePeak),
                               ExtractionParametersReadOnly);

            // The handlers are re-attached only after the trace and filter values are in place, so
            // filling those two combos does not trigger name updates part-way through.
            comboBoxAdvTrace.SelectedIndexChanged += OnTraceTypeChanged;
            comboBoxAdvFilter.TextChanged += OnFilterChanged;

            if (m_SmoothingParameters != null)
            {
                m_SmoothingParametersControl.SmoothingParameters = m_SmoothingParameters;
            }

            m_SmoothingParametersControl.ReadOnly = ExtractionParametersReadOnly;
            // Changes in the smoothing control also rebuild the proposed name.
            m_SmoothingParametersControl.PropertyChanged += OnSmoothingPropertyChanged;

            // Proposes a name from the fully loaded state, or shows the caller's name if one was
            // set.
            UpdateChannelName();
        }

        /// <summary>
        /// Enables/Disables the mass range user interface
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="readOnly"></param>
        void EnableMassRangeUI(bool enable, bool readOnly)
        {
            // Enable controls the label, the box and the unit label together. Read-only applies to
            // the box alone, so in read-only mode the ranges can still be seen and selected but
            // not edited.
            labelMassRange.Enabled = enable;
            textBoxAdvMassRanges.Enabled = enable;
            textBoxAdvMassRanges.ReadOnly = readOnly;
            labelMassRangeUnit.Enabled = enable;
        }

        /// <summary>
        /// Gets or sets the trace type selection from the UI
        /// </summary>
        MSTraceType TraceType
        {
            // The existing mapping sends both index 2 and index 3 to BasePeak, and any other
            // index, including -1 when nothing is selected, to MultiMass.
            get
            {
                // The combo index maps as 0 TIC, 1 mass range, 2 (and 3) base peak within the mass
                // ranges. Any other index reads as mass range. The setter must keep the same mapping.
                switch (comboBoxAdvTrace.SelectedIndex)
                {
                    case 1:
                        return MSTraceType.MultiMass;
                    case 0:
                        return MSTraceType.TotalIon;
                    case 2:
                        return MSTraceType.BasePeak;
                    case 3:
                        return MSTraceType.BasePeak;
                    default:
                        return MSTraceType.MultiMass;
                }
            }
            // Works as the inverse of the getter: MultiMass gives 1, TotalIon gives 0, BasePeak
            // gives 2, and any other value falls back to 0. Setting SelectedIndex raises
            // OnTraceTypeChanged unless the handler is detached, as it is in SetDialogFields.
            set
            {
                switch (value)
                {
                    case MSTraceType.MultiMass:
                        comboBoxAdvTrace.SelectedIndex = 1;
                        break;
                    case MSTraceType.TotalIon:
                        comboBoxAdvTrace.SelectedIndex = 0;
                        break;
                    case MSTraceType.BasePeak:
                        comboBoxAdvTrace.SelectedIndex = 2;
                        break;
                    default:
                        comboBoxAdvTrace.SelectedIndex = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Validates the current mass range text box for valid mass ranges.
        /// If not valid, displays an error info to the user.
        /// </summary>
        /// <param name="massRanges">If the mass range is valid, this method returns a list of mass ranges
        /// </param>
        /// <returns>If the mass range is valid, the method returns true</returns>
        bool ValidateMassRanges(out List<MassRange> massRanges)
        {
            // Parses with the dialog's precision. On success the out list is filled and every
            // error the provider shows is cleared, including one on the name box.
            Mivotor.Chromeleon.Common.DataTypes.ParseResult result = MassRangeHelper.TryParse(textBoxAdvMassRanges.Text, out massRanges);
            if (result.Success)
            {
                errorProvider.Clear();
                return true;
            }

            // The message is an optional line specific to the error, followed by a format hint
            // that is always added. A NoMassRange error gets only the hint, and errors not listed
            // here show the parser's own message.
            StringBuilder builder = new StringBuilder();

            if (result.Error == Common.DataTypes.ParseError.InvalidMassPrecision)
            {
                builder.AppendLine(CommonControls.Properties.Resources.ErrorMassRangeTooManyDigits);
                builder.AppendLine(string.Format(CommonControls.Properties.Resources.HintAllowedMassDecimalPlaces, MassPrecision));
            }
            else if (result.Error == Common.DataTypes.ParseError.NotANumber || result.Error == Common.DataTypes.ParseError.InvalidMassRange)
            {
                builder.AppendLine(CommonControls.Properties.Resources.ErrorInvalidMassRange);
            }
            else if (result.Error != Common.DataTypes.ParseError.NoMassRange)
            {
                builder.AppendLine(result.Message);
            }

            // The sample in the hint is formatted by the same helper as the real input, so its
            // separators and decimals match what the parser accepts.
            builder.AppendFormat(CommonControls.Properties.Resources.HintCorrectMassRangeFormat,
                                 MassRangeHelper.ToLocalizedString(new[] { new MassRange(413, 487) }));
            // Shows the message beside the mass box. Returning false tells both callers to cancel,
            // either the focus change or the close.
            errorProvider.SetError(textBoxAdvMassRanges, builder.ToString());
            return false;
        }

        /// <summary>
        /// Tries to silently get the mass ranges from the textbox content.
        /// </summary>
        List<MassRange> TryGetSilentMassRanges()
        {
            // Parses without touching the error provider, so partial input typed while the name
            // updates does not show errors. The caller receives null on failure.
            List<MassRange> massRanges = new List<MassRange>();
            bool result = MassRangeHelper.TryParse(textBoxAdvMassRanges.Text, out massRanges).Success;
            if (result)
            {
                return massRanges;
            }

            return null;
        }

        /// <summary>
        /// Detaching first means that setting the text in code is not treated as a user edit, which
        /// would otherwise switch auto naming off and fix the generated name. With auto naming off
        /// and no stored name, the box is left as it is.
        /// </summary>
        void UpdateChannelName()
        {
            textBoxAdvChannelName.TextChanged -= textBoxAdvChannelName_TextChanged;

            // Only update channel name if the user hasn't modified it
            if (m_AutoGenerateChannelName)
            {
                textBoxAdvChannelName.Text = ProposedChannelName;
            }
            else if (!string.IsNullOrEmpty(m_ChannelName))
            {
                textBoxAdvChannelName.Text = m_ChannelName;
            }

            textBoxAdvChannelName.TextChanged += textBoxAdvChannelName_TextChanged;
        }

        /// <summary>
        /// Builds a default channel name based on the current dialog settings
        /// </summary>
        string ProposedChannelName
        {
            get
            {
                // Builds the name from parts in a fixed order: trace, filter, base peak tag,
                // masses, smoothing. For example, a BasePeak trace with the third auto filter
                // selected, a mass text that does not parse, and Savitzky-Golay with 7 points
                // gives "MS_F3_BP_SG7".
                StringBuilder builder = new StringBuilder();

                // Trace Type
                MSTraceType traceType = TraceType;
                switch (traceType)
                {
                    case MSTraceType.TotalIon:
                        builder.Append("TIC");
                        break;
                    case MSTraceType.MultiMass:
                    case MSTraceType.BasePeak:
                    default:
                        builder.Append("MS");
                        break;
                }

                // Filter Index
                int filterIndex = GetSelectedIndex(comboBoxAdvFilter);
                // if filter index = 0 dont add the filter tag
                if (filterIndex > 0)
                {
                    builder.AppendFormat("_F{0}", filterIndex.ToString());
                }
                //if filter index is less than 0 add the filter name
                else if (filterIndex < 0)
                {
                    builder.AppendFormat("_{0}", comboBoxAdvFilter.Text);
                }

                // Base Peak
                if (traceType == MSTraceType.BasePeak)
                {
                    builder.Append("_BP");
                }

                // Mass Ranges
                if (traceType == MSTraceType.MultiMass || traceType == MSTraceType.BasePeak)
                {
                    // The mass part is added only when the text parses to at least one range. Text
                    // that does not parse, or parses to nothing, leaves the name without brackets.
                    List<MassRange> massRanges = TryGetSilentMassRanges();
                    
                    if (massRanges != null && massRanges.Count > 0)
                    {
                        // With an injection, single-mass ranges are widened by the processing
                        // method's tolerance before formatting, matching the ranges stored on an
                        // OK close. Invariant formatting keeps the name independent of culture.
                        var tolerantMasses = massRanges.Select(range => Injection == null ?
                                        range : GetTolerantMassRange(range)).ToList();
                        string masses = this.MassRangeHelper.ToInvariantString(tolerantMasses);
                        builder.AppendFormat(CultureInfo.InvariantCulture, "_[{0}", masses);
                        if (Injection != null && Injection.ProcessingMethod != null)
                        {
                            // When any entered range is a single mass, the tolerance with its unit
                            // is added inside the brackets after the masses.
                            if (massRanges.Any(item => item.Low == item.High))
                            {
                                builder.AppendFormat(CultureInfo.InvariantCulture, ", {0}", ChannelHelpers.GetTolerantMassWithUnitString(Injection.ProcessingMethod.MsSettings.MassTolerance));
                            }
                        }
                        builder.Append("]");
                    }
                }

                // Smoothing
                if (m_SmoothingParametersControl.SmoothingParameters.SmoothingAlgorithm != SmoothingAlgorithm.NoSmoothing)
                {
                    // MovingAverage3, Savitsky3,...
                    string smoothing = string.Empty;

                    // An algorithm without a code here leaves the prefix empty, so only the point
                    // count follows the underscore.
                    switch (m_SmoothingParametersControl.SmoothingParameters.SmoothingAlgorithm)
                    {
                        case SmoothingAlgorithm.MovingAverage:
                            smoothing = "MA";
                            break;
                        case SmoothingAlgorithm.Olympic:
                            smoothing = "O";
                            break;
                        case SmoothingAlgorithm.Gaussian:
                            smoothing = "G";
                            break;
                        case SmoothingAlgorithm.SavitzkyGolay:
                            smoothing = "SG";
                            break;
                    }

                    // add the number of smooth points
                    smoothing += m_SmoothingParametersControl.SmoothingParameters.SmoothingPoints.ToString(CultureInfo.InvariantCulture);

                    builder.AppendFormat(CultureInfo.InvariantCulture, "_{0}", smoothing);
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// - If the combobox is empty, return 0
        /// - If the content matches an entry in the combobox collection,
        ///   return the index of the match. Otherwise return -1.
        /// </summary>
        static int GetSelectedIndex(Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxAdv)
        {
            // The position counter starts at 0 and moves in step with the foreach over the items,
            // so a match returns that item's index.
            int index = 0;
            string text = comboBoxAdv.Text;

            // If the content is empty, return 0
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }

            // Try to find an entry that matches the content
            foreach (string item in comboBoxAdv.Items)
            {
                // Matching uses the current culture and ignores case, so typing "none" matches the
                // None entry at index 0.
                if (string.Equals(text, item, StringComparison.CurrentCultureIgnoreCase))
                {
                    return index;
                }

                ++index;
            }

            return -1;
        }

        MassRange GetTolerantMassRange(MassRange range)
        {
            // Only single masses are widened: the difference between high and low must be below
            // double.Epsilon, which in practice means they are equal. A real range such as 100 to
            // 200 is returned unchanged.
            if (Injection != null && Math.Abs(range.High - range.Low) < double.Epsilon)
            {
                IProcessingMethod method = Injection.TryGetProcessingMethod();

                // Every link in the chain is checked, so a missing method, settings, a disabled
                // tolerance or a tolerance with no value all leave the range as it is.
                if (method != null &&
                    method.MsSettings != null &&
                    method.MsSettings.MassTolerance != null &&
                    method.MsSettings.MassTolerance.IsEnabled &&
                    method.MsSettings.MassTolerance.Tolerance != null)
                {
                    if (method.MsSettings.MassTolerance.Tolerance.Value.HasValue)
                    {
                        // The processing method works out the widened bounds around the low mass,
                        // and they are copied into a new MassRange.
                        IMsMassRange massRange = method.MsSettings.MassTolerance.GetTolerantMassRange(range.Low);
                        return new MassRange(massRange.Low, massRange.High);
                    }
                }
            }

            return range;
        }
        #endregion

        #region Event handlers...

        /// <summary>
        /// Filling the controls on Load rather than in the constructor means Injection,
        /// ExtractionParametersReadOnly and ChannelName set after construction are all taken into
        /// account.
        /// </summary>
        void OnCreateMSChannelFormLoad(object sender, EventArgs e)
        {
            SetDialogFields();
        }

        /// <summary>
        /// Event handler that displays the help topic
        /// when the help button is clicked
        /// </summary>
        void OnHelpButtonClicked(object sender, CancelEventArgs e)
        {
            DisplayHelpTopic();

            // Cancelling stops the form from entering its default help cursor mode once the topic
            // has been shown.
            e.Cancel = true;
        }

        /// <summary>
        /// Event handler that displays the help topic
        /// when F1 is pressed.
        /// </summary>
        void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            DisplayHelpTopic();

            // Marking the event handled stops it from being passed on to parent controls.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Switching to a total ion trace clears any mass range error, since the box becomes
        /// disabled and the error could no longer be corrected. Clear removes every error the
        /// provider shows.
        /// </summary>
        void OnTraceTypeChanged(object sender, EventArgs e)
        {
            // Update the UI based on the trace type
            var traceType = TraceType;
            switch (traceType)
            {
                case MSTraceType.MultiMass:
                case MSTraceType.BasePeak:
                    break;
                default:
                    if (!string.IsNullOrEmpty(errorProvider.GetError(textBoxAdvMassRanges)))
                    {
                        errorProvider.Clear();
                    }
                    break;
            }

            // Now enable/disable the UI
            EnableMassRangeUI(traceType == MSTraceType.MultiMass || traceType == MSTraceType.BasePeak,
                              ExtractionParametersReadOnly);

            UpdateChannelName();
        }

        void OnFilterChanged(object sender, EventArgs e)
        {
            UpdateChannelName();
        }

        /// <summary>
        /// Rebuilds the name while the user types, using the silent parse so that incomplete ranges
        /// just drop the mass part.
        /// </summary>
        void OnMassRangeChanged(object sender, EventArgs e)
        {
            UpdateChannelName();
        }

        /// <summary>
        /// Empty text and total ion traces pass without a check. A valid entry is rewritten in the
        /// helper's normalized localized form. An invalid one cancels validation and keeps focus in
        /// the box, while the Cancel button, which does not cause validation, can still close the
        /// dialog.
        /// </summary>
        void OnMassRangeValidating(object sender, CancelEventArgs e)
        {
            var traceType = TraceType;
            if (traceType == MSTraceType.MultiMass || traceType == MSTraceType.BasePeak)
            {
                if (!string.IsNullOrEmpty(textBoxAdvMassRanges.Text))
                {
                    List<MassRange> massRanges = null;
                    if (ValidateMassRanges(out massRanges))
                    {
                        textBoxAdvMassRanges.Text = MassRangeHelper.ToLocalizedString(massRanges);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        void OnSmoothingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateChannelName();
        }

        /// <summary>
        /// Because UpdateChannelName detaches this handler, only edits by the user reach it. The
        /// first edit turns auto naming off for the rest of the dialog's life.
        /// </summary>
        void textBoxAdvChannelName_TextChanged(object sender, EventArgs e)
        {
            // Clear the auto-generate flag, the user is now in charge
            m_ChannelName = textBoxAdvChannelName.Text;
            if (m_AutoGenerateChannelName)
            {
                m_AutoGenerateChannelName = false;
            }
        }

        /// <summary>
        /// Runs for every close, but only an OK result reads the controls back. Any validation
        /// failure sets Cancel so the dialog stays open with an error icon.
        /// </summary>
        void OnCreateMSChannelFormClosing(object sender, FormClosingEventArgs e)
        {
            // Here we check the extracton parameters for validity
            // if the user presses the OK button.
            // If an error is found, we stop the closing of the dialog
            // and display an error message

            if (DialogResult == DialogResult.OK)
            {
                var traceType = TraceType;
                foreach (IMSRawItem item in Injection.MSRawItems)
                {
                    int retentionTimeCount = item.FileHeader.RetentionTimes.Count;
                    break;
                }

                // A new parameter object is built from the trace combo, not from the values passed
                // to the constructor.
                MSSignalExtractionParameters parameters = new MSSignalExtractionParameters(traceType);

                // Index 0 leaves AutoFilter unset, an index above 0 stores that list entry's text,
                // and -1 stores the typed text as is.
                int filterIndex = GetSelectedIndex(comboBoxAdvFilter);

                // If filter index greater than 0
                if (filterIndex > 0)
                {
                    parameters.AutoFilter = comboBoxAdvFilter.Items[filterIndex] as string;
                }
                //if filter index is less than 0 add the filter name
                else if (filterIndex < 0)
                {
                    parameters.AutoFilter = comboBoxAdvFilter.Text;
                }

                if (parameters.TraceType == MSTraceType.MultiMass || parameters.TraceType == MSTraceType.BasePeak
                    && !string.IsNullOrEmpty(textBoxAdvMassRanges.Text))
                {
                    List<MassRange> massRanges = null;
                    // Stored ranges are widened by tolerance in the same way as the proposed name,
                    // so a single mass is saved as its tolerance window when the processing method
                    // defines one.
                    if (ValidateMassRanges(out massRanges))
                    {
                        parameters.WriteableMassRanges =
                                massRanges.Select(range => Injection == null ?
                                range : GetTolerantMassRange(range)).ToList();
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }

                // Now save the channel extraction parameters
                m_MSSignalParameters = parameters;
                m_SmoothingParameters = m_SmoothingParametersControl.SmoothingParameters;

                string message;
                // Uses the assigned validator, or one created on demand from Injection. A rejected
                // name shows the validator's message beside the name box.
                if (!ChannelNameValidator.Validate(textBoxAdvChannelName.Text, out message))
                {
                    // Display error message
                    errorProvider.SetError(textBoxAdvChannelName, message);
                    e.Cancel = true;
                }

                m_ChannelName = textBoxAdvChannelName.Text;

                // And save other user choices
                IsPermanentChannel = m_CheckBoxMakeChannelPermanent.Checked;
            }
        }

        #endregion

        #region Dispose Method
        /// <summary>
        /// Disposes the designer component container, which owns the error provider, then lets the
        /// base form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtractMSChannel));
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.textBoxAdvChannelName = new Mivotor.Common.Controls.TextBoxAdv();
            this.labelMassRangeUnit = new System.Windows.Forms.Label();
            this.textBoxAdvMassRanges = new Mivotor.Common.Controls.TextBoxAdv();
            this.m_CheckBoxMakeChannelPermanent = new System.Windows.Forms.CheckBox();
            this.m_SmoothingParametersControl = new Mivotor.Chromeleon.CommonControls.ExtractChannel.SmoothingParametersControl();
            this.labelChannel = new System.Windows.Forms.Label();
            this.labelMassRange = new System.Windows.Forms.Label();
            this.comboBoxAdvFilter = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.labelFilter = new System.Windows.Forms.Label();
            this.comboBoxAdvTrace = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.labelTrace = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.simpleBackgroundPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxAdvChannelName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxAdvMassRanges)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvFilter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvTrace)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // simpleBackgroundPanel
            // 
            this.simpleBackgroundPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.simpleBackgroundPanel.Controls.Add(this.textBoxAdvChannelName);
            this.simpleBackgroundPanel.Controls.Add(this.labelMassRangeUnit);
            this.simpleBackgroundPanel.Controls.Add(this.textBoxAdvMassRanges);
            this.simpleBackgroundPanel.Controls.Add(this.m_CheckBoxMakeChannelPermanent);
            this.simpleBackgroundPanel.Controls.Add(this.m_SmoothingParametersControl);
            this.simpleBackgroundPanel.Controls.Add(this.labelChannel);
            this.simpleBackgroundPanel.Controls.Add(this.labelMassRange);
            this.simpleBackgroundPanel.Controls.Add(this.comboBoxAdvFilter);
            this.simpleBackgroundPanel.Controls.Add(this.labelFilter);
            this.simpleBackgroundPanel.Controls.Add(this.comboBoxAdvTrace);
            this.simpleBackgroundPanel.Controls.Add(this.labelTrace);
            this.simpleBackgroundPanel.Controls.Add(this.buttonCancel);
            this.simpleBackgroundPanel.Controls.Add(this.buttonOk);
            resources.ApplyResources(this.simpleBackgroundPanel, "simpleBackgroundPanel");
            this.simpleBackgroundPanel.Name = "simpleBackgroundPanel";
            this.simpleBackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // textBoxAdvChannelName
            // 
            resources.ApplyResources(this.textBoxAdvChannelName, "textBoxAdvChannelName");
            this.textBoxAdvChannelName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(240)))), ((int)(((byte)(241)))));
            this.textBoxAdvChannelName.Border3DStyle = System.Windows.Forms.Border3DStyle.Flat;
            this.textBoxAdvChannelName.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(193)))), ((int)(((byte)(222)))));
            this.textBoxAdvChannelName.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.textBoxAdvChannelName.Metrocolor = System.Drawing.Color.Empty;
            this.textBoxAdvChannelName.Name = "textBoxAdvChannelName";
            this.textBoxAdvChannelName.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.textBoxAdvChannelName.Style = Syncfusion.Windows.Forms.Tools.TextBoxExt.theme.Default;
            this.textBoxAdvChannelName.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.textBoxAdvChannelName.TextChanged += new System.EventHandler(this.textBoxAdvChannelName_TextChanged);
            // 
            // labelMassRangeUnit
            // 
            resources.ApplyResources(this.labelMassRangeUnit, "labelMassRangeUnit");
            this.labelMassRangeUnit.Name = "labelMassRangeUnit";
            // 
            // textBoxAdvMassRanges
            // 
            resources.ApplyResources(this.textBoxAdvMassRanges, "textBoxAdvMassRanges");
            this.textBoxAdvMassRanges.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(240)))), ((int)(((byte)(241)))));
            this.textBoxAdvMassRanges.Border3DStyle = System.Windows.Forms.Border3DStyle.Flat;
            this.textBoxAdvMassRanges.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(193)))), ((int)(((byte)(222)))));
            this.textBoxAdvMassRanges.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.textBoxAdvMassRanges.Metrocolor = System.Drawing.Color.Empty;
            this.textBoxAdvMassRanges.Name = "textBoxAdvMassRanges";
            this.textBoxAdvMassRanges.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.textBoxAdvMassRanges.Style = Syncfusion.Windows.Forms.Tools.TextBoxExt.theme.Default;
            this.textBoxAdvMassRanges.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.textBoxAdvMassRanges.TextChanged += new System.EventHandler(this.OnMassRangeChanged);
            this.textBoxAdvMassRanges.Validating += new System.ComponentModel.CancelEventHandler(this.OnMassRangeValidating);
            // 
            // m_CheckBoxMakeChannelPermanent
            // 
            resources.ApplyResources(this.m_CheckBoxMakeChannelPermanent, "m_CheckBoxMakeChannelPermanent");
            this.m_CheckBoxMakeChannelPermanent.Checked = true;
            this.m_CheckBoxMakeChannelPermanent.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckBoxMakeChannelPermanent.Name = "m_CheckBoxMakeChannelPermanent";
            this.m_CheckBoxMakeChannelPermanent.UseVisualStyleBackColor = true;
            // 
            // m_SmoothingParametersControl
            // 
            resources.ApplyResources(this.m_SmoothingParametersControl, "m_SmoothingParametersControl");
            this.m_SmoothingParametersControl.BackColor = System.Drawing.Color.Transparent;
            this.m_SmoothingParametersControl.Name = "m_SmoothingParametersControl";
            // 
            // labelChannel
            // 
            resources.ApplyResources(this.labelChannel, "labelChannel");
            this.labelChannel.Name = "labelChannel";
            // 
            // labelMassRange
            // 
            resources.ApplyResources(this.labelMassRange, "labelMassRange");
            this.labelMassRange.Name = "labelMassRange";
            // 
            // comboBoxAdvFilter
            // 
            resources.ApplyResources(this.comboBoxAdvFilter, "comboBoxAdvFilter");
            this.comboBoxAdvFilter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.comboBoxAdvFilter.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.comboBoxAdvFilter.Name = "comboBoxAdvFilter";
            this.comboBoxAdvFilter.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.comboBoxAdvFilter.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.comboBoxAdvFilter.SelectedIndexChanged += new System.EventHandler(this.OnFilterChanged);
            // 
            // labelFilter
            // 
            resources.ApplyResources(this.labelFilter, "labelFilter");
            this.labelFilter.Name = "labelFilter";
            // 
            // comboBoxAdvTrace
            // 
            this.comboBoxAdvTrace.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.comboBoxAdvTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAdvTrace.Items.AddRange(new object[] {
            resources.GetString("comboBoxAdvTrace.Items"),
            resources.GetString("comboBoxAdvTrace.Items1"),
            resources.GetString("comboBoxAdvTrace.Items2")});
            this.comboBoxAdvTrace.ItemsImageIndexes.AddRange(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem[] {
            new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdvTrace, "TIC"),
            new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdvTrace, "Mass Range"),
            new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdvTrace, "Base Peak")});
            resources.ApplyResources(this.comboBoxAdvTrace, "comboBoxAdvTrace");
            this.comboBoxAdvTrace.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.comboBoxAdvTrace.Name = "comboBoxAdvTrace";
            this.comboBoxAdvTrace.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.comboBoxAdvTrace.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.comboBoxAdvTrace.SelectedIndexChanged += new System.EventHandler(this.OnTraceTypeChanged);
            // 
            // labelTrace
            // 
            resources.ApplyResources(this.labelTrace, "labelTrace");
            this.labelTrace.Name = "labelTrace";
            // 
            // ExtractMSChannel
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.simpleBackgroundPanel);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExtractMSChannel";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnCreateMSChannelFormClosing);
            this.Load += new System.EventHandler(this.OnCreateMSChannelFormLoad);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.simpleBackgroundPanel.ResumeLayout(false);
            this.simpleBackgroundPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxAdvChannelName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxAdvMassRanges)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvFilter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvTrace)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Fields
        
        /// <summary>
        /// The dialog's working extraction parameters. Loaded into the controls on load and
        /// replaced with a new object on an OK close.
        /// </summary>
        MSSignalExtractionParameters m_MSSignalParameters;
        ISmoothingParameters m_SmoothingParameters;
        /// <summary>
        /// Lazily built cache tied to m_MassPrecision. It is reset to null whenever the precision
        /// changes.
        /// </summary>
        MassRangeHelper m_MassRangeHelper;
        /// <summary>
        /// Only shown in the name box while auto naming is off and the value is not empty.
        /// </summary>
        string m_ChannelName;
        int m_MassPrecision;
        bool m_ExtractionParametersReadOnly = false;
        ChannelNameValidator m_ChannelNameValidator;
        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxAdvFilter;
        private System.Windows.Forms.Label labelFilter;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxAdvTrace;
        private System.Windows.Forms.Label labelTrace;
        private System.Windows.Forms.Label labelMassRange;
        private System.Windows.Forms.Label labelChannel;
        /// <summary>
        /// Its SmoothingParameters value feeds both the proposed name and the smoothing result
        /// returned after an OK close.
        /// </summary>
        SmoothingParametersControl m_SmoothingParametersControl;
        private System.Windows.Forms.CheckBox m_CheckBoxMakeChannelPermanent;
        private Mivotor.Common.Controls.TextBoxAdv textBoxAdvMassRanges;
        private System.Windows.Forms.Label labelMassRangeUnit;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private Mivotor.Common.Controls.TextBoxAdv textBoxAdvChannelName;

        #endregion

    }
}
