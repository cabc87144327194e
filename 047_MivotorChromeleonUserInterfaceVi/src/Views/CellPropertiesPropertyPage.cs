/*
 * Shows and edits one report cell's formula, number format, fixed channel and fixed component in
 * the report designer's properties window. A host sets Environment and ChangeCommandTarget;
 * setting the target fills the format and channel lists, loads the cell's current values through
 * QueryStatus keys and sets which controls are enabled or visible. Edits in the controls raise the
 * four public events, which the control subscribes to itself, and each handler builds one change
 * command holding the new and old values and runs it on the target when MayExecute returns Ok. A
 * "UpdatePropertyPage" status from the target reloads the values, and the report context is
 * fetched once on first use and then cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.CustomFormulaWizard;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Custom control adding the cell properties information panel to the report designer properties window.
    /// </summary>
    public partial class CellPropertiesPropertyPage : UserControl
    {
        /// <summary>
        /// Filled on the first read of ReportContext and kept while non-null; a null result is
        /// queried again on the next read, and no shown code clears it when the target changes.
        /// </summary>
        private IReportObject m_ReportContext;
        private IChangeCommandTarget m_ChangeCommandTarget;
        private IDataPresentationEnvironment m_Environment;

        /// <summary>
        /// Invariant format last stored by the Format setter with a non-empty value;
        /// HasFormulaChanged compares the target's format against it, and an empty or null value
        /// leaves it unchanged.
        /// </summary>
        private string m_CompareFormat;
        /// <summary>
        /// Names of custom formulas added through the wizard from this page, handed to the wizard
        /// as forbidden names so a later wizard run cannot reuse them.
        /// </summary>
        private List<string> AddedFormulaNames { get; set; }

        /// <summary>
        /// Maps the channel combo box to an invariant channel name: index 0 is the selected-channel
        /// special entry and reads as null, and text equal to the MS quantitation display name,
        /// ignoring case, reads as "MS_Quantitation"; any other text is returned as shown.
        /// </summary>
        private string Channel
        {
            get
            {
                if (m_ComboBoxChannel.SelectedIndex == 0) // 'SELECTED_CHANNEL'
                    return null;
                else if (string.Equals(m_ComboBoxChannel.Text, Mivotor.Chromeleon.Data.ProcessingMethod.MsQuanChannelDisplayName, StringComparison.CurrentCultureIgnoreCase))
                    return "MS_Quantitation";
                else
                    return m_ComboBoxChannel.Text;
            }
            // Inverse of the getter: null shows the selected-channel entry and "MS_Quantitation"
            // shows its display name.
            set
            {
                if (value == null)
                    m_ComboBoxChannel.Text = Resources.SELECTED_CHANNEL;
                else if (string.Equals(value, "MS_Quantitation", StringComparison.OrdinalIgnoreCase))
                    m_ComboBoxChannel.Text = Mivotor.Chromeleon.Data.ProcessingMethod.MsQuanChannelDisplayName;
                else
                    m_ComboBoxChannel.Text = value;
                // The component list is built from the channel combo's value, so it is rebuilt
                // after every channel assignment.
                InitComponentControl();
            }
        }

        /// <summary>
        /// Index 0 is the selected-component entry added by InitComponentControl and reads as null;
        /// otherwise the shown text is the component name.
        /// </summary>
        private string Component
        {
            get
            {
                if (m_ComboBoxComponent.SelectedIndex == 0) // 'SELECTED_COMPONENT'
                    return null;
                return m_ComboBoxComponent.Text;
            }
            set
            {
                if (value == null)
                    m_ComboBoxComponent.Text = Resources.SELECTED_COMPONENT;
                else
                    m_ComboBoxComponent.Text = value;
            }
        }

        /// <summary>
        /// False when there is no report definition target, which also disables the format combo
        /// box and formula customization.
        /// </summary>
        private bool HasAllowFormulaCustomizationPrivilege
        {
            get
            {
                if (CellFormatTarget == null)
                    return false;
                return CellFormatTarget.QueryStatusBoolean("ReportDefinitionAllowFormulaCustomization");
            }
        }

        /// <summary>
        /// Declares a delegate named EventHandler that hides System.EventHandler inside this class
        /// while keeping the same signature.
        /// </summary>
        public delegate void EventHandler(object sender, EventArgs e);

        // Event triggered when the user has selected an autocomplete suggestion in the
        // formula editor and has pressed enter. This indicates a final user decision about the formula.
        public event EventHandler FormulaChanged;

        // Event triggered when the format has changed.
        public event EventHandler FormatChanged;

        // Event triggered when the channel has changed.
        public event EventHandler ChannelChanged;

        // Event triggered when the component has changed.
        public event EventHandler ComponentChanged;

        /// <summary>
        /// InitializeComponent must run first because every following step uses the controls it
        /// creates.
        /// </summary>
        public CellPropertiesPropertyPage()
        {
            InitializeComponent();

            AddedFormulaNames = new List<string>();
            
            // Parse formulas with the current thread's culture.
            m_TextBoxFormula.Model.ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();
            // Adds the expression panel, which holds the parameter, help and custom formula
            // buttons, to the formula box's focus controls, in the same way the parameter dialog
            // is added for the time it is shown.
            m_TextBoxFormula.AddFocusControl(m_PanelExpression);

            // The page subscribes to its own change events, so each raised change becomes a
            // command; because these handlers are added first, they run before any handler a host
            // adds later.
            SubscribeEvents();
        }

        /// <summary>
        /// Looks the context up only while the cache is null.
        /// </summary>
        private IReportObject ReportContext
        {
            get
            {
                if (m_ReportContext == null)
                    m_ReportContext = GetCurrentReportContext();
                return m_ReportContext;
            }
        }

        /// <summary>
        /// Acts only when the reference changes, so assigning the same environment again does
        /// nothing.
        /// </summary>
        public IDataPresentationEnvironment Environment
        {
            get
            {
                return m_Environment;
            }
            set
            {
                if (m_Environment != value)
                {
                    // Moves the channel-change subscription from the old context to the new one,
                    // so only one context notifies this page.
                    if ((m_Environment != null) && (m_Environment.Context != null))
                        m_Environment.Context.OnChannelChanged -= OnContextChannelChanged;

                    m_Environment = value;

                    if ((m_Environment != null) && (m_Environment.Context != null))
                        m_Environment.Context.OnChannelChanged += OnContextChannelChanged;

                    // Runs even when the new environment is null; then only the component list is
                    // rebuilt.
                    InitChannelControl();

                    if (m_Environment != null)
                    {
                        DataPresentationContextHelper dataPresentationContextHelper = new DataPresentationContextHelper(Environment.Context);

                        m_TextBoxFormula.CustomFormulaSource = GetCustomFormulaSource();
                        m_TextBoxFormula.CustomFormulaSourceManager = dataPresentationContextHelper.CurrentCustomFormulaSourceManager;

                        // Disables the custom formula button when the current sequence is signed
                        // or contains a modified electronic report.
                        m_ButtonCustomFormula.Enabled = CanEditFormulas;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputed on each read; null when there is no target or when the
        /// "CurrentReportDefinition" status is not a change command target.
        /// </summary>
        private IChangeCommandTarget CellFormatTarget
        {
            get
            {
                if (ChangeCommandTarget != null)
                    return ChangeCommandTarget.QueryStatus("CurrentReportDefinition") as IChangeCommandTarget;
                return null;
            }
        }

        /// <summary>
        /// Unlike Environment, runs in full even for the same value; unsubscribing first keeps at
        /// most one StatusChanged handler on a target.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_ChangeCommandTarget;
            }
            set
            {
                if (m_ChangeCommandTarget != null)
                    m_ChangeCommandTarget.StatusChanged -= OnChangeCommandTargetStatusChanged;

                m_ChangeCommandTarget = value;

                if (m_ChangeCommandTarget != null)
                    m_ChangeCommandTarget.StatusChanged += OnChangeCommandTargetStatusChanged;

                // Lists are filled before UpdateValues writes the loaded values into them, and
                // availability is set last from the loaded formula.
                InitControls();
                UpdateValues();
                UpdateControlsAvailability();
            }
        }

        /// <summary>
        /// Works on culture-invariant text; the setter refreshes button and panel states because
        /// they depend on the formula text.
        /// </summary>
        private string Formula
        {
            get
            {
                return m_TextBoxFormula.Model.CultureInvariantText;
            }
            set
            {
                m_TextBoxFormula.Model.CultureInvariantText = value;
                UpdateControlsAvailability();
            }
        }

        /// <summary>
        /// The combo box shows the localized form, while the getter returns the invariant form used
        /// in commands.
        /// </summary>
        private string Format
        {
            get
            {
                return ((string)(m_ComboBoxFormat.Text)).ToInvariantFormat();
            }
            set
            {
                // An empty value shows the general format but keeps the previous m_CompareFormat.
                if (string.IsNullOrEmpty(value))
                    m_ComboBoxFormat.Text = Constants.GeneralFormat.ToLocalizedFormat();
                else
                {
                    m_ComboBoxFormat.Text = value.ToLocalizedFormat();
                    m_CompareFormat = value;
                }
            }
        }

        /// <summary>
        /// The formula box gets a null context when no report definition target is available yet.
        /// </summary>
        private void InitControls()
        {
            m_TextBoxFormula.Context = ReportContext;

            InitFormatControl();
            InitChannelControl();
        }

        private void InitFormatControl()
        {
            // Clearing first keeps repeated calls from duplicating the standard formats.
            m_ComboBoxFormat.Items.Clear();
            m_ComboBoxFormat.Items.AddRange(FormulaColumnViewModel.GetStandardFormats(allowLocaleFormats: true).ToArray());
        }

        /// <summary>
        /// Without an environment the channel list is left as it is, but the component list is
        /// still rebuilt.
        /// </summary>
        private void InitChannelControl()
        {
            if (Environment != null)
            {
                IEnumerable<string> items = ChannelHelper.GetAvailableInvariantChannelNames(Environment);

                // Create a list of special case items.
                IList<SpecialCaseComboBox.SpecialCase> specialCases = new List<SpecialCaseComboBox.SpecialCase>();
                // This special entry has an empty value and sits at index 0, which the Channel
                // getter reads as null.
                specialCases.Add(new SpecialCaseComboBox.SpecialCase(Resources.SELECTED_CHANNEL, string.Empty));

                m_ComboBoxChannel.PopulateWithChannels(specialCases, items);
            }
            InitComponentControl();
        }

        /// <summary>
        /// An empty channel value lists every component of the report context; a channel value
        /// limits the list to that channel.
        /// </summary>
        private void InitComponentControl()
        {
            IEnumerable<Mivotor.Chromeleon.Data.IComponent> components;
            if (string.IsNullOrEmpty(m_ComboBoxChannel.TextValue))
            {
                components = ParameterEditorControlUtilities.GetComponents(ReportContext);
            }
            else
            {
                components = ParameterEditorControlUtilities.GetComponents(ReportContext, m_ComboBoxChannel.TextValue);
            }

            IList<string> items = new List<string>();
            foreach (Mivotor.Chromeleon.Data.IComponent component in components)
            {
                items.Add(component.Name.ToString());
            }

            // The selected-component entry goes first, matching index 0 in the Component getter.
            m_ComboBoxComponent.Populate(Resources.SELECTED_COMPONENT, items);
        }

        /// <summary>
        /// Asks the report definition target for its current report context; null without such a
        /// target or when the answer is not a report object.
        /// </summary>
        private IReportObject GetCurrentReportContext()
        {
            if (CellFormatTarget == null)
                return null;
            return CellFormatTarget.QueryStatus("ReportDefinitionCurrentReportContext", null) as IReportObject;
        }

        /// <summary>
        /// Resets the format combo box to the default format of the variable under the cursor, or
        /// to the general format when there is no variable or it has no default; m_CompareFormat is
        /// not touched.
        /// </summary>
        private void UpdateControls()
        {
            if (m_TextBoxFormula.Model.CurrentVariableDescription == null)
            {
                m_ComboBoxFormat.Text = Constants.GeneralFormat.ToLocalizedFormat();
            }
            else
            {
                string fmt;
                if (string.IsNullOrEmpty(m_TextBoxFormula.Model.CurrentVariableDescription.DefaultFormat))
                {
                    fmt = Constants.GeneralFormat.ToLocalizedFormat();
                }
                else
                {
                    fmt = m_TextBoxFormula.Model.CurrentVariableDescription.DefaultFormat.ToLocalizedFormat();
                }

                m_ComboBoxFormat.Text = fmt;
            }
            UpdateControlsAvailability();
        }

        /// <summary>
        /// The parameter button needs an editor type for the current variable and text that does
        /// not end in a dot, so typing "Component." disables it until a member follows.
        /// </summary>
        private void UpdateControlsAvailability()
        {
            m_ButtonParameter.Enabled = ParameterEditorWrapperDialog.GetEditorControlType(m_TextBoxFormula.Model.CurrentVariableDescription) != null &&
                                        !m_TextBoxFormula.Model.Text.EndsWith(".");

            // Parses the displayed text; the channel and component panels appear only when that
            // formula needs them, checked against the custom formula source, which is null without
            // an environment.
            ReportFormula reportFormula = new ReportFormula(m_TextBoxFormula.Model.Text);
            ICustomFormulaSource customFormulaSource = GetCustomFormulaSource();
            m_PanelChannel.Visible = reportFormula.RequiresChannel(customFormulaSource);
            m_PanelComponent.Visible = reportFormula.RequiresComponent(customFormulaSource);

            EvaluateFormulaCustomizationPrivilege();
        }


        /// <summary>
        /// Null without an environment or when the current report definition is not a custom
        /// formula source.
        /// </summary>
        private ICustomFormulaSource GetCustomFormulaSource()
        {
            if (Environment == null)
                return null;

            DataPresentationContextHelper dataPresentationContextHelper = new DataPresentationContextHelper(Environment.Context);

            return dataPresentationContextHelper.CurrentReportDefinition as ICustomFormulaSource;
        }

        /// <summary>
        /// Called at the end of every availability update, so the formula box and the format combo
        /// box follow the privilege whenever the target or its status changes.
        /// </summary>
        private void EvaluateFormulaCustomizationPrivilege()
        {
            // Custom formula functionality should only be available if the user has the policy privilege to do so
            bool isFormulaCustomAllowed = HasAllowFormulaCustomizationPrivilege;

            // Allow or disallow aggregate formula customizations based on the policy privilege to override "Default" 
            // (historical) format overriding to "Format"
            m_TextBoxFormula.Model.AllowFormulaCustomization = isFormulaCustomAllowed;

            // Enable Format dropdown based on the same policy privilege
            m_ComboBoxFormat.Enabled = isFormulaCustomAllowed;
        }


        /// <summary>
        /// The same lookup the availability check uses; null means the current variable has no
        /// parameter editor.
        /// </summary>
        private Type GetParameterEditorType()
        {
            return ParameterEditorWrapperDialog.GetEditorControlType(m_TextBoxFormula.Model.CurrentVariableDescription);
        }

        /// <summary>
        /// Obtains the formula node that is triggering a call to the parameter editor. If the trigger
        /// formula is in the form Component.TotalArea/Height, the node representing TotalArea/Height will
        /// be returned.
        /// </summary>
        /// <param name="identifiers">Identifiers as selected by the user.</param>
        /// <returns>Returns the trigger formula node.</returns>
        private IFormulaTreeNode GetTriggerFormulaNode(DotSeparatedIdentifierList identifiers)
        {
            IFormulaTreeNode triggerFormulaNode = null;

            // Only the matched text of the last identifier in the list is parsed.
            string triggerFormula = identifiers.GetMatchedString(identifiers.Count - 1);
            ReportFormula reportFormula = new ReportFormula(m_TextBoxFormula.Model.ParserLocalization, triggerFormula);
            IFormulaTreeNode node = reportFormula.FormulaRootNode;
            // A root that is not a qualified identifier, such as a bare "Height", returns null;
            // "Component.Height" returns the node for Height.
            if ((node != null) && (node.Type == FormulaNodeType.QualifiedIdentifier))
            {
                triggerFormulaNode = node.RightNode;
            }

            return triggerFormulaNode;
        }

        /// <summary>
        /// Adjusts the widths of the panels and their controls to the flow layout panel.
        /// </summary>
        private void UpdateLayout()
        {
            // Every panel, editor, combo box and separator gets the flow panel's inner width; a
            // 300-pixel panel with 5 pixels of padding on each side gives 290.
            int width = m_FlowLayoutPanel.Width - m_FlowLayoutPanel.Padding.Horizontal;

            m_PanelExpression.Width = width;
            m_PanelComponent.Width = width;
            m_PanelChannel.Width = width;
            m_PanelFormat.Width = width;

            m_TextBoxFormula.Width = width;
            m_ComboBoxFormat.Width = width;
            m_ComboBoxComponent.Width = width;
            m_ComboBoxChannel.Width = width;

            m_SeparatorLineExpression.Width = width;
            m_SeparatorLineChannel.Width = width;
            m_SeparatorLineComponent.Width = width;
            m_SeparatorLineFormat.Width = width;

            // The expression panel ends at the bottom edge of the help button.
            m_PanelExpression.Height = m_ButtonHelp.Location.Y + m_ButtonHelp.Size.Height;
        }

        /// <summary>
        /// Nothing is loaded unless both the target and its report definition exist.
        /// </summary>
        private void UpdateValues()
        {
            if (ChangeCommandTarget == null || CellFormatTarget == null)
                return;

            ReportFormula reportFormula = ChangeCommandTarget.QueryStatusObject<ReportFormula>("CurrentFormula");

            // A cell without a current formula shows empty text.
            string formula = reportFormula != null ? reportFormula.Formula : string.Empty;
            Formula = formula;

            Channel = ChangeCommandTarget.QueryStatusObject<string>("FixedChannel");
            // Set after Channel, whose setter rebuilds the component list this value is written
            // into.
            Component = ChangeCommandTarget.QueryStatusObject<string>("FixedComponent");
            
            // An empty format from the target shows the general format and keeps the last
            // non-empty value in m_CompareFormat.
            Format = CellFormatTarget.QueryStatusObject<string>("FormatNumberFormat");
        }

        /// <summary>
        /// Formula model events drive UpdateControls and the change checks; the page's own events
        /// turn changes into commands.
        /// </summary>
        private void SubscribeEvents()
        {
            m_TextBoxFormula.Model.FormulaCommitted += OnTextBoxFormulaModelFormulaCommitted;
            m_TextBoxFormula.Model.VariableSelected += OnTextBoxFormulaModelVariableSelected;
            m_TextBoxFormula.Model.PropertyChanged += OnTextBoxFormulaModelPropertyChanged;

            FormulaChanged += OnCellPropertiesPageFormulaChanged;
            FormatChanged += OnCellPropertiesPageFormatChanged;
            ChannelChanged += OnCellPropertiesPageChannelChanged;
            ComponentChanged += OnCellPropertiesPageComponentChanged;
        }

        /// <summary>
        /// Returns null without both targets or without a current formula on the target, so no
        /// command is built for such a cell.
        /// </summary>
        private IChangeCommand CreateFormulaCommand(string undoRedoTooltip)
        {
            if (ChangeCommandTarget == null || CellFormatTarget == null)
                return null;

            ReportFormula reportFormula = ChangeCommandTarget.QueryStatusObject<ReportFormula>("CurrentFormula");

            if (reportFormula == null)
                return null;

            string channel = ChangeCommandTarget.QueryStatusObject<string>("FixedChannel");
            string component = ChangeCommandTarget.QueryStatusObject<string>("FixedComponent");

            string oldFormat = CellFormatTarget.QueryStatusObject<string>("FormatNumberFormat");

            // The new value comes from the controls and the old value from the target's present
            // state; both hold formula, format, channel and component, so every command records
            // all four fields whichever one changed.
            ReportFormulaCommandValue newValue = new ReportFormulaCommandValue(Formula, Format, Channel, Component);
            ReportFormulaCommandValue oldValue = new ReportFormulaCommandValue(reportFormula.Formula, oldFormat, channel, component);

            ChangeCommand<ReportFormulaCommandValue> command = new ChangeCommand<ReportFormulaCommandValue>("Formula", "Formula", undoRedoTooltip, undoRedoTooltip, newValue, oldValue);
            return command;
        }

        /// <summary>
        /// A null command is ignored, and any MayExecute result other than Ok drops the command
        /// without a message.
        /// </summary>
        private void TryExecuteCommand(IChangeCommandTarget target, IChangeCommand command)
        {
            if (command == null)
                return;

            MayExecuteResult result = target.MayExecute(command);
            if (result == (MayExecuteResult.Ok))
                target.Execute(command);
        }

        /// <summary>
        /// True when there is no current sequence; reads Environment.Context, so it expects
        /// Environment to be set.
        /// </summary>
        private bool CanEditFormulas
        {
            get
            {
                bool canEdit = true;

                DataPresentationContextHelper dataPresentationContextHelper = new DataPresentationContextHelper(Environment.Context);

                ISequence currentSequence = dataPresentationContextHelper.CurrentSequence;
                if (currentSequence != null)
                {
                    canEdit = !currentSequence.IsSigned() && !currentSequence.ContainsModifiedElectronicReport();
                }
                return canEdit;
            }
        }

        /// <summary>
        /// The four handlers below differ only in the undo and redo tooltip resource passed to the
        /// command.
        /// </summary>
        private void OnCellPropertiesPageComponentChanged(object sender, EventArgs e)
        {
            IChangeCommand command = CreateFormulaCommand(Resources.FixedComponentCommandName);
            TryExecuteCommand(ChangeCommandTarget, command);
        }

        private void OnCellPropertiesPageChannelChanged(object sender, EventArgs e)
        {
            IChangeCommand command = CreateFormulaCommand(Resources.FixedChannelCommandName);
            TryExecuteCommand(ChangeCommandTarget, command);
        }

        private void OnCellPropertiesPageFormulaChanged(object sender, EventArgs e)
        {
            IChangeCommand command = CreateFormulaCommand(Resources.EditFormulaCommandName);
            TryExecuteCommand(ChangeCommandTarget, command);
        }

        private void OnCellPropertiesPageFormatChanged(object sender, EventArgs e)
        {
            IChangeCommand command = CreateFormulaCommand(Resources.NumberFormatCommandName);
            TryExecuteCommand(ChangeCommandTarget, command);
        }

        /// <summary>
        /// Only the "UpdatePropertyPage" status reloads the values and availability; other status
        /// changes are ignored.
        /// </summary>
        private void OnChangeCommandTargetStatusChanged(object sender, StatusChangedEventArgs statusChangedEventArgs)
        {
            if (statusChangedEventArgs.StatusId == "UpdatePropertyPage")
            {
                UpdateValues();
                UpdateControlsAvailability();
            }
        }

        /// <summary>
        /// Rebuilds the component list from the combo box's channel value and the report context.
        /// </summary>
        private void OnContextChannelChanged(object sender, ChannelContextData.EventArgs eventArgs)
        {
            InitComponentControl();
        }

        /// <summary>
        /// UpdateControls resets the format to the variable's default before the event is raised,
        /// so the resulting command carries that default format.
        /// </summary>
        private void OnTextBoxFormulaModelVariableSelected(object sender, EventArgs e)
        {
            // fill new valid values into other windows pages if formula has changed
            if (HasFormulaChanged())
            {
                UpdateControls();
                OnFormulaChanged();
            }
        }

        /// <summary>
        /// Refreshes the format and availability while text is being edited, only for the two
        /// listed properties; no event is raised here.
        /// </summary>
        private void OnTextBoxFormulaModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Update the controls while the user edits the formula text.
            if (m_TextBoxFormula.Model.IsTextChanged)
            {
                if (e.PropertyName == "CurrentVariableDescription" ||
                    e.PropertyName == "HasAutocompleteSuggestions")
                {
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Raises FormulaChanged only when the controls differ from the target, so committing
        /// unchanged text creates no command.
        /// </summary>
        private void OnTextBoxFormulaModelFormulaCommitted(object sender, EventArgs e)
        {
            // Only synchronize the document if the formula has changed.
            if (HasFormulaChanged())
                OnFormulaChanged();
        }

        /// <summary>
        /// Compares the new Formula, channel and component values against our current incoming target values
        /// </summary>
        /// <returns></returns>
        private bool HasFormulaChanged()
        {
            // Checks formula, channel, component and format in turn and returns true at the first
            // difference; without both targets nothing counts as changed.
            if (ChangeCommandTarget == null || CellFormatTarget == null)
                return false;
            ReportFormula reportFormula = ChangeCommandTarget.QueryStatusObject<ReportFormula>("CurrentFormula");

            // If the current formula is null (empty formula) and there are values in the textbox, return true
            if (reportFormula == null && !string.IsNullOrEmpty(m_TextBoxFormula.Model.CultureInvariantText))
                return true;

            // Compares case-sensitively against the target's invariant formula; an empty target
            // formula with text "Area" already returned true above.
            if (reportFormula != null && !string.Equals(reportFormula.InvariantFormula, Formula, StringComparison.Ordinal))
                return true;

            string channel = ChangeCommandTarget.QueryStatusObject<string>("FixedChannel");
            // Channel and component compare ignoring case, and two nulls count as equal.
            if (!string.Equals(channel, Channel, StringComparison.OrdinalIgnoreCase))
                return true;

            string component = ChangeCommandTarget.QueryStatusObject<string>("FixedComponent");
            if (!string.Equals(component, Component, StringComparison.OrdinalIgnoreCase))
                return true;

            string format = CellFormatTarget.QueryStatusObject<string>("FormatNumberFormat");
            // The target's format is compared with the last value loaded through the Format
            // setter, not with the combo box text.
            if(!string.Equals(format, m_CompareFormat, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Nothing happens when the current variable has no parameter editor.
        /// </summary>
        private void OnButtonParameterClick(object sender, EventArgs e)
        {
            Type editorControlType = GetParameterEditorType();
            if (editorControlType != null)
            {
                Mivotor.Common.ReportFormula.Categories.VariableCall variableCall = m_TextBoxFormula.Model.GetVariableCall();
                // Starts from the variable's default parameters for the call under the cursor.
                IParameterContainer editedParameters = m_TextBoxFormula.Model.CurrentVariableDescription.ParameterDescription.GetDefaults(variableCall);

                using (ParameterEditorWrapperDialog parameterDialog = ParameterEditorWrapperDialog.Create(variableCall, editedParameters))
                {
                    try
                    {
                        // The dialog is going to show up its own focus controls.
                        m_TextBoxFormula.AddFocusControl(parameterDialog);

                        // Retrieve the name used to trigger the parameter dialog.
                        DotSeparatedIdentifierList identifiers = m_TextBoxFormula.Model.GetIdentifierAtTextPosition();
                        // The argument texts already written at the cursor are parsed into the
                        // defaults, so the dialog opens with the formula's present values.
                        editedParameters.Parse(identifiers.Arguments.Select(a => a.Text).ToArray(), m_TextBoxFormula.Model.ParserLocalization);

                        IFormulaTreeNode filterTriggerFormulaNode = GetTriggerFormulaNode(identifiers);

                        // The dialog gets the node after the qualifier, or null when the
                        // identifier is not qualified.
                        parameterDialog.SetContext(variableCall, filterTriggerFormulaNode);
                        parameterDialog.AllowFormulaCustomization = HasAllowFormulaCustomizationPrivilege;
                        parameterDialog.EditedParameters = editedParameters;

                        // model the dialog and handle changed parameters, if ok clicked
                        if (parameterDialog.ShowDialog() == DialogResult.OK)
                        {
                            // On OK the edited parameters are written back as argument text for
                            // the current variable; Cancel leaves the formula text as it was.
                            string arguments = parameterDialog.EditedParameters.GetArguments(m_TextBoxFormula.Model.ParserLocalization);
                            m_TextBoxFormula.Model.ReplaceArgumentsOfCurrentVariable(arguments);
                        }
                    }
                    finally
                    {
                        // Runs even when parsing or the dialog throws, so the dialog never stays
                        // registered as a focus control.
                        m_TextBoxFormula.RemoveFocusControl(parameterDialog);
                    }
                }
            }
        }

        private void OnButtonHelpClick(object sender, EventArgs e)
        {
            m_TextBoxFormula.Model.RequestHelpForCurrentVariable();
        }

        /// <summary>
        /// The wizard is built from the current sequence if there is one, else from the current
        /// injection query, else from the sources of the custom formula broker stored under
        /// "customFormulaData".
        /// </summary>
        private void OnButtonCustomFormulaClick(object sender, EventArgs e)
        {
            DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(Environment.Context);
            CustomFormulaCreationWizard formulaCreationDialog;
            if (contextHelper.CurrentSequence != null)
            {
                formulaCreationDialog = new CustomFormulaCreationWizard(ReportContext, contextHelper.CurrentSequence);
            }
            else if (contextHelper.CurrentInjectionQuery != null)
            {
                formulaCreationDialog = new CustomFormulaCreationWizard(ReportContext, contextHelper.CurrentInjectionQuery);
            }
            else
            {
                OtherContextData otherContextData = Environment.Context.GetOtherData("customFormulaData");
                CustomFormulaBroker cfBroker = otherContextData.DataObject as CustomFormulaBroker;

                formulaCreationDialog = new CustomFormulaCreationWizard(ReportContext, ((CustomFormulaSourceManager)cfBroker).GetSources());
            }

            // The wizard starts with the displayed formula text and the localized format text.
            formulaCreationDialog.Formula = m_TextBoxFormula.Model.Text;
            formulaCreationDialog.Format = m_ComboBoxFormat.Text;

            formulaCreationDialog.StartPosition = FormStartPosition.CenterParent;
            formulaCreationDialog.ForbiddenNames = AddedFormulaNames;

            if (formulaCreationDialog.ShowDialog(this) == DialogResult.OK)
            {
                ICustomFormula newCustomFormula = formulaCreationDialog.CustomFormula;
                // A wizard that returns OK without a formula adds nothing.
                if (newCustomFormula == null)
                    return;

                ICustomFormulaSource customFormulaSource = contextHelper.CurrentReportDefinition as ICustomFormulaSource;

                // The new formula is added to the current report definition and its name is
                // remembered, so later wizard runs reject the same name.
                customFormulaSource.AddCustomFormula(newCustomFormula);
                AddedFormulaNames.Add(newCustomFormula.Name);
            }
            formulaCreationDialog.Dispose();
        }

        /// <summary>
        /// Raises FormatChanged on every validation with no change check, so a command is built
        /// whenever the target has a current formula.
        /// </summary>
        private void OnComboBoxFormatValidated(object sender, EventArgs e)
        {
            OnFormatChanged();
        }

        private void OnComboBoxChannelValidated(object sender, System.EventArgs e)
        {
            // The command is built before the component list is rebuilt, so it carries the
            // component selected at that moment.
            OnChannelChanged();
            InitComponentControl();
        }

        private void OnComboBoxComponentValidated(object sender, EventArgs e)
        {
            OnComponentChanged();
        }


        /// <summary>
        /// The null check skips raising when there are no subscribers; the constructor has already
        /// subscribed the page's own handler.
        /// </summary>
        protected virtual void OnFormulaChanged()
        {
            if (FormulaChanged != null)
                FormulaChanged(this, EventArgs.Empty);
        }

        protected virtual void OnFormatChanged()
        {
            if (FormatChanged != null)
                FormatChanged(this, EventArgs.Empty);
        }

        protected virtual void OnChannelChanged()
        {
            if (ChannelChanged != null)
                ChannelChanged(this, EventArgs.Empty);
        }

        protected virtual void OnComponentChanged()
        {
            if (ComponentChanged != null)
                ComponentChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The base layout runs first, then the panels and their controls are resized to the flow
        /// panel's new width.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
            UpdateLayout();
		}
    }
}
