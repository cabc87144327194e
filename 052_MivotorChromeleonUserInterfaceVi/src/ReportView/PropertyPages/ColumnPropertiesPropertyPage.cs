/*
 * Edits the properties of the selected report table column. These are the formula, header, unit
 * and format, and, when the view model supports them, a fixed injection, channel or component plus
 * extra header rows. Assigning ViewModel builds a FormulaColumnViewModel mediator whose line
 * models back the formula text boxes. Mediator changes reach the view model through
 * ColumnViewModelUpdater, and view model status changes come back through UpdateAllControls.
 * m_DispatchDirection keeps the two directions from echoing into each other.
 * m_ColumnPropertiesHeight tracks the height of the visible rows, so the properties table can be
 * resized as optional panels and the collapsible advanced section appear or disappear.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.CustomFormulaWizard;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages
{
    public partial class ColumnPropertiesPropertyPage : UserControl, IObjectWithChangeCommandTarget
    {
        /// <summary>
        /// Extra pixels added once to the base height computed in InitControls.
        /// </summary>
        private const int Spacing = 3;

        /// <summary>
        /// Owns the formula, header, unit and extra-header line models. It is replaced on every
        /// ViewModel assignment.
        /// </summary>
        private FormulaColumnViewModel m_FormulaLinesMediator;

        /// <summary>
        /// Cached FormulaViewModel of the current mediator, kept so the FormulaLinesMediator setter
        /// can unsubscribe from the old one after the mediator field has been overwritten.
        /// </summary>
        private FormulaLineViewModel m_FormulaLineViewModel;

        private IColumnViewModel m_ViewModel;
        /// <summary>
        /// Reentrancy guard. None means no transfer is running; any other value blocks both
        /// UpdateAllControls' main body and DoDispatchTo.
        /// </summary>
        private EventDispatchingDirection m_DispatchDirection;
        /// <summary>
        /// Running height given to m_ColumnProperiesPanel: the visible fixed rows, plus the task
        /// bar, plus the advanced rows while expanded.
        /// </summary>
        private int m_ColumnPropertiesHeight;
        /// <summary>
        /// Sum of the heights of the advanced header-row panels the table offers. It is reset to
        /// zero in InitControls and filled once afterwards.
        /// </summary>
        private int m_AdvColumnPropertiesHeight;
        /// <summary>
        /// Cleared by InitControls so the next UpdateAdvancedPropertiesControlsVisibility
        /// recomputes the advanced heights for the new view model.
        /// </summary>
        private bool m_AdvColumnPropertiesInitialized;
        private readonly ColumnViewModelUpdater m_ColumnViewModelUpdater;

        public ColumnPropertiesPropertyPage()
        {
            // InitializeComponent must run before the mediator is assigned, because the
            // FormulaLinesMediator setter binds models to the designer-created text boxes.
            InitializeComponent();
            // A mediator with no default header provider gives the text boxes models before any
            // ViewModel exists. On this first assignment the setter skips unsubscription because
            // the field is still null.
            FormulaLinesMediator = new FormulaColumnViewModel((IDefaultHeaderProvider)null);
            AddedFormulaNames = new System.Collections.Generic.List<string>();
            // The LostFocus handler goes on the inner text box of the format combo, so typed text
            // is stored even if the combo raises no selection change.
            m_FormatComboBox.TextBox.LostFocus += OnFormatComboBoxLostFocus;
            m_TaskBarBoxAdvancedProperties.Collapsed = true;
            // This overrides the designer, which sets the open-dialog button visible on all three
            // advanced header-row boxes.
            m_AdvInjectionRowTextBox.OpenDialogButtonVisible = false;
            m_AdvChannelRowTextBox.OpenDialogButtonVisible = false;
            m_AdvComponentRowTextBox.OpenDialogButtonVisible = false;
            m_FormulaTextBox.AddFocusControl(m_ExpressionPanel);

            m_ColumnViewModelUpdater = new ColumnViewModelUpdater();
        }

        /// <summary>
        /// Only toggles the unit panel. InitControls adds the unit panel height to
        /// m_ColumnPropertiesHeight whether or not this is true.
        /// </summary>
        public bool IsUnitVisible
        {
            get
            {
                return m_UnitPanel.Visible;
            }
            set
            {
                m_UnitPanel.Visible = value;
            }
        }

        public IColumnViewModel ViewModel
        {
            get
            {
                return m_ViewModel;
            }
            set
            {
                // Reassigning the same instance returns early, so the mediator is not rebuilt and
                // the current edits stay in place.
                if (m_ViewModel == value)
                {
                    return;
                }

                if (m_ViewModel != null)
                {
                    m_ViewModel.StatusChanged -= OnViewModelStatusChanged;
                    m_ViewModel.CommandTargetChanged -= OnViewModelCommandTargetChanged;
                }

                m_ViewModel = value;

                if (m_ViewModel != null)
                {
                    m_ViewModel.StatusChanged += OnViewModelStatusChanged;
                    m_ViewModel.CommandTargetChanged += OnViewModelCommandTargetChanged;
                }

                // The new view model doubles as the default header provider when it implements
                // IDefaultHeaderProvider; otherwise the mediator gets null. Assigning a null view
                // model also produces a fresh mediator.
                IDefaultHeaderProvider defaultHeaderProvider = m_ViewModel as IDefaultHeaderProvider;
                FormulaLinesMediator = new FormulaColumnViewModel(defaultHeaderProvider);

                // InitControls must run before UpdateAllControls: it resets the height bookkeeping
                // and decides which optional panels are visible before values are loaded into
                // them.
                InitControls();

                UpdateAllControls();
            }
        }

        private FormulaColumnViewModel FormulaLinesMediator
        {
            get
            {
                return m_FormulaLinesMediator;
            }
            set
            {
                // The value must not be null, because it is dereferenced right after the field is
                // set.
                if (m_FormulaLinesMediator != null)
                {
                    m_FormulaLinesMediator.PropertyChanged -= OnFormulaLineMediatorPropertyChanged;
                    m_FormulaLineViewModel.PropertyChanged -= OnFormulaViewModelPropertyChanged;
                }

                m_FormulaLinesMediator = value;
                // Every new mediator gets a fresh parser localization from
                // ReportFormula.CreateCurrentThreadParserLocalization before any text box shows
                // its models.
                m_FormulaLinesMediator.ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();

                m_FormulaTextBox.Model = m_FormulaLinesMediator.FormulaViewModel;
                m_HeaderTextBox.Model = m_FormulaLinesMediator.HeaderViewModel;
                m_UnitTextBox.Model = m_FormulaLinesMediator.UnitViewModel;
                m_AdvInjectionRowTextBox.Model = m_FormulaLinesMediator.InjectionHeaderViewModel;
                m_AdvChannelRowTextBox.Model = m_FormulaLinesMediator.ChannelHeaderViewModel;
                m_AdvComponentRowTextBox.Model = m_FormulaLinesMediator.ComponentHeaderViewModel;

                m_FormulaLinesMediator.PropertyChanged += OnFormulaLineMediatorPropertyChanged;
                // Only the formula line model is watched directly. Its variable description and
                // help topic drive the parameter and help buttons.
                m_FormulaLineViewModel = m_FormulaLinesMediator.FormulaViewModel;
                m_FormulaLineViewModel.PropertyChanged += OnFormulaViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// Names of custom formulas added through the wizard on this control. It is created only in
        /// the constructor and survives ViewModel changes, and it is passed to the wizard as
        /// ForbiddenNames.
        /// </summary>
        private System.Collections.Generic.List<string> AddedFormulaNames { get; set; }

        /// <summary>
        /// Rebuilds the height bookkeeping for a new view model. Example with 30-pixel panels: 3 +
        /// 4×30 = 123 for the fixed rows; a visible channel panel adds 30, giving 153. Hidden
        /// optional panels add nothing.
        /// </summary>
        private void InitControls()
        {
            m_ColumnPropertiesHeight = Spacing
                + m_ExpressionPanel.Height
                + m_HeaderPanel.Height
                + m_UnitPanel.Height
                + m_FormatPanel.Height;

            // The advanced heights are cleared here and recomputed lazily by
            // UpdateAdvancedPropertiesControlsVisibility the first time a table is available.
            m_AdvColumnPropertiesHeight = 0;
            m_AdvColumnPropertiesInitialized = false;

            InitFormatComboBox();
            InitChannelComboBox();
            InitComponentComboBox();
            InitInjectionComboBox();
        }

        private void InitFormatComboBox()
        {
            // The standard format list does not depend on the view model, so it is filled once.
            // Later ViewModel assignments would otherwise append duplicate entries.
            if (m_FormatComboBox.Items.Count > 0)
            {
                return;
            }

            var items = FormulaColumnViewModel.GetStandardFormats(true).Cast<object>().ToArray();
            m_FormatComboBox.Items.AddRange(items);
        }

        private void InitInjectionComboBox()
        {
            // The injection row is shown only for view models that implement
            // IInjectionOfColumnViewModel. Its height counts toward the total only in that case.
            var fixedInjectionColumn = m_ViewModel as IInjectionOfColumnViewModel;
            if (fixedInjectionColumn != null)
            {
                // Only the special injections are listed, with an empty set of regular names. The
                // drop-down handler refills the combo with the same arguments.
                m_InjectionComboBox.Populate(ToSpecialCases(fixedInjectionColumn.GetSpecialInjections()), new string[] { });
                m_ColumnPropertiesHeight += m_InjectionPanel.Height;
            }

            m_InjectionPanel.Visible = fixedInjectionColumn != null;
        }

        private void InitChannelComboBox()
        {
            var fixedChannelColumn = m_ViewModel as IFixedChannelOfColumnViewModel;
            var pureIntegrationTableCommands = m_ViewModel as IntegrationReportTableCommands;
            // Tentative peaks are considered only for integration report tables. Any other view
            // model leaves the flag false.
            var includeTentativePeaks = false;
            if (pureIntegrationTableCommands != null)
            {
                includeTentativePeaks = pureIntegrationTableCommands.IncludeTentativePeaks;
            }
            // The channel row is hidden when the column has no fixed channel, and also when the
            // integration table includes tentative peaks.
            bool visible = fixedChannelColumn != null && !includeTentativePeaks;
            if (visible)
            {
                // Before the first drop-down the list holds only the special channels and
                // "MS_Quantitation". OnChannelComboBoxDropDown loads the available channels.
                m_ChannelComboBox.PopulateWithChannels(ToSpecialCases(fixedChannelColumn.GetSpecialChannels()), new[] {"MS_Quantitation"});
                m_ColumnPropertiesHeight += m_ChannelPanel.Height;
            }

            m_ChannelPanel.Visible = visible;
        }

        private System.Collections.Generic.IEnumerable<SpecialCaseComboBox.SpecialCase> ToSpecialCases(System.Collections.Generic.IEnumerable<SpecialItem> items)
        {
            // This is a lazy projection; each SpecialItem contributes its DisplayName and Value
            // and nothing else.
            return items.Select(s => new SpecialCaseComboBox.SpecialCase(s.DisplayName, s.Value));
        }

        private void InitComponentComboBox()
        {
            var fixedComponentColumn = m_ViewModel as IFixedComponentOfColumnViewModel;
            if (fixedComponentColumn != null)
            {
                // Starts with only the NAME_SELECTED_COMPONENT entry and no regular names.
                // OnComponentComboBoxDropDown loads the available components.
                m_ComponentComboBox.Populate(Resources.NAME_SELECTED_COMPONENT, new string[] { });
                m_ColumnPropertiesHeight += m_ComponentPanel.Height;
            }

            m_ComponentPanel.Visible = fixedComponentColumn != null;
        }

        private void OnFormulaLineMediatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Routed through DoDispatchTo, so mediator changes are not forwarded while
            // UpdateAllControls fills the controls, while another dispatch is running, or when
            // ViewModel does not implement IColumnViewModel.
            this.DoDispatchTo<IColumnViewModel>(model =>
            {
                m_ColumnViewModelUpdater.HandlePropertyChangedEvent(m_FormulaLinesMediator, e, model);
            });
        }

        private void OnFormulaViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // With no view model the buttons are left as they are. Only the three property names
            // below trigger a refresh; all others are ignored.
            if (ViewModel != null)
            {
                switch (e.PropertyName)
                {
                    case "CurrentVariableDescription":
                    case "HasAutocompleteSuggestions":
                        UpdateParameterEditorButtonState();
                        break;
                    case "CurrentHelpTopic":
                        UpdateHelpButtonState();
                        break;
                }
            }
        }

        private void OnViewModelCommandTargetChanged(object sender, EventArgs e)
        {
            UpdateAllControls();
        }

        private void OnViewModelStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Status changes are filtered by id in UpdateControls, so most notifications cause no
            // work.
            UpdateControls(e.StatusId);
        }

        private void OnParameterButtonClick(object sender, EventArgs e)
        {
            // A null editor type means the variable at the caret has no parameter editor, and the
            // click does nothing.
            Type parameterEditorType = GetParameterEditorType();
            if (parameterEditorType != null)
            {
                VariableCall call = m_FormulaLineViewModel.GetVariableCall();
                // The parameter defaults are derived from the variable call, and the same
                // container is both parsed into and handed to the dialog.
                var parameterContainer = m_FormulaLineViewModel.CurrentVariableDescription.ParameterDescription.GetDefaults(call);
                using (ParameterEditorWrapperDialog parameterEditor = ParameterEditorWrapperDialog.Create(call, parameterContainer))
                {
                    try
                    {
                        // The dialog is registered as a focus control of the formula box for its
                        // lifetime. The finally block removes it even when ShowDialog throws.
                        m_FormulaTextBox.AddFocusControl(parameterEditor);

                    DotSeparatedIdentifierList identifiers = m_FormulaLineViewModel.GetIdentifierAtTextPosition();
                    // The argument texts currently written after the identifier are parsed with
                    // the line's own localization. A failed parse still opens the dialog, but it
                    // first shows the invalid-arguments message.
                    ParameterParseResult result = parameterContainer.Parse(identifiers.Arguments.Select(a => a.Text).ToArray(), m_FormulaLineViewModel.ParserLocalization);

                    var rootFormulaNode = GetTriggerFormulaNode(identifiers);
                    parameterEditor.SetContext(call, rootFormulaNode);

                    if (m_ViewModel != null)
                    {
                        // Without a view model the dialog keeps its own default for
                        // AllowFormulaCustomization.
                        parameterEditor.AllowFormulaCustomization = m_ViewModel.AllowFormulaCustomization;
                    }
                    parameterEditor.EditedParameters = parameterContainer;

                    if (!result.IsSuccess)
                    {
                        parameterEditor.ShowInvalidArgumentsMessage();
                    }

                    if (parameterEditor.ShowDialog() == DialogResult.OK)
                    {
                        // On OK the edited parameters are serialized with the same parser
                        // localization and replace only the arguments of the current variable. The
                        // rest of the formula text is untouched.
                        string arguments = parameterEditor.EditedParameters.GetArguments(m_FormulaLineViewModel.ParserLocalization);
                            m_FormulaLineViewModel.ReplaceArgumentsOfCurrentVariable(arguments);
                    }
                    }
                    finally
                    {
                        m_FormulaTextBox.RemoveFocusControl(parameterEditor);
                    }
                }
            }
        }

        private void OnHelpButtonClick(object sender, EventArgs e)
        {
            m_FormulaLineViewModel.RequestHelpForCurrentVariable();
        }

        private void OnCustomFormulaButtonClick(object sender, EventArgs e)
        {
            // The wizard needs the editable table's environment context, which is reached through
            // this cast of ViewModel.
            var etables = ViewModel as EditableColumnsReportTableCommands;
            var helper = new DataPresentationContextHelper(etables.Environment.Context);

            CustomFormulaCreationWizard wizard;
            // The wizard's data comes from the first of these that exists: the current sequence,
            // the current injection query, or the sources of the CustomFormulaBroker stored as
            // other data under "customFormulaData".
            if (helper.CurrentSequence != null)
            {
                wizard = new CustomFormulaCreationWizard(ViewModel.ReportContext, helper.CurrentSequence);
            }
            else if (helper.CurrentInjectionQuery != null)
            {
                wizard = new CustomFormulaCreationWizard(ViewModel.ReportContext, helper.CurrentInjectionQuery);
            }
            else
            {
                var other = etables.Environment.Context.GetOtherData("customFormulaData");
                var broker = other.DataObject as CustomFormulaBroker;
                wizard = new CustomFormulaCreationWizard(ViewModel.ReportContext, broker.GetSources());
            }

            // The wizard starts from what is currently typed in the formula, header, unit and
            // format controls, not from the stored column values.
            wizard.Formula = m_FormulaTextBox.Model.Text;
            wizard.Header = m_HeaderTextBox.Model.Text;
            wizard.Unit = m_UnitTextBox.Model.Text;
            wizard.Format = m_FormatComboBox.Text;
            wizard.StartPosition = FormStartPosition.CenterParent;
            wizard.ForbiddenNames = AddedFormulaNames;
            if (wizard.ShowDialog(this) == DialogResult.OK)
            {
                ICustomFormula formula = wizard.CustomFormula;
                // A null formula after OK leaves everything unchanged, and its name is not
                // recorded.
                if (formula == null)
                {
                    return;
                }

                // The formula goes into the source picked by GetCustomFormulaSource. Its name is
                // recorded so a later wizard run on this control rejects it, and UpdateAllControls
                // then refreshes the controls.
                var source = GetCustomFormulaSource();
                source.AddCustomFormula(formula);
                AddedFormulaNames.Add(formula.Name);

                UpdateAllControls();
            }
            wizard.Dispose();
        }

        private ICustomFormulaSource GetCustomFormulaSource()
        {
            var etables = ViewModel as EditableColumnsReportTableCommands;
            var helper = new DataPresentationContextHelper(etables.Environment.Context);
            ICustomFormulaSource source;
            // In interactive mode custom formulas belong to the data presentation layout;
            // otherwise they belong to the report definition.
            if (etables.InteractiveMode)
            {
                source = helper.CurrentDataPresentationLayout as ICustomFormulaSource;
            }
            else
            {
                source = helper.CurrentReportDefinition as ICustomFormulaSource;
            }
            // If the preferred object is missing or does not implement ICustomFormulaSource, the
            // current sequence is tried, then the injection query. The result can still be null.
            if (source == null)
            {
                if (helper.CurrentSequence != null)
                {
                    source = helper.CurrentSequence as ICustomFormulaSource;
                }
                else if (helper.CurrentInjectionQuery != null)
                {
                    source = helper.CurrentInjectionQuery as ICustomFormulaSource;
                }
            }
            return source;
        }

        private DataPresentationContextHelper GetContextHelper()
        {
            var EditableReportTable = ViewModel as EditableColumnsReportTableCommands;
            if (EditableReportTable != null)
            {
                var environment = EditableReportTable.Environment;
                if (environment != null)
                {
                    return new DataPresentationContextHelper(environment.Context);
                }
            }
            // Null when ViewModel is not an editable columns table or that table has no
            // environment.
            return null;
        }

        private void OnTaskBarBoxAdvancedPropertiesCollapsedStateChanged(object sender, EventArgs e)
        {
            // Collapse subtracts the advanced rows' height and expand adds it back. Example: base
            // 153 with 50 pixels of advanced rows is 203 expanded and 153 again after collapsing.
            if (m_TaskBarBoxAdvancedProperties.Collapsed)
            {
                m_ColumnPropertiesHeight -= m_AdvColumnPropertiesHeight;
                m_ColumnProperiesPanel.Height = m_ColumnPropertiesHeight;
                m_AdvColPropsLayoutPanel.Visible = false;
            }
            else
            {
                m_ColumnPropertiesHeight += m_AdvColumnPropertiesHeight;
                m_ColumnProperiesPanel.Height = m_ColumnPropertiesHeight;
                m_AdvColPropsLayoutPanel.Visible = true;
            }
        }

        private void OnColumnPropertiesPropertyPageLayout(object sender, LayoutEventArgs e)
        {
            var property = e.AffectedProperty;

            // Only a change of the Visible property reselects the column; other layout passes are
            // ignored.
            if (property == "Visible")
            {
                SelectCurrentColumn();
            }
        }

        private void OnColumnPropertiesPropertyPageLoad(object sender, EventArgs e)
        {
            SelectCurrentColumn();
        }

        private void UpdateControls(string statusId)
        {
            switch (statusId)
            {
                // Only these three status ids trigger a full refresh; every other status change is
                // ignored.
                case "SelectedColumnIndexChanged":
                case "SelectedColumnSettingsChanged":
                case "CommandTargetListChanged":
                    UpdateAllControls();
                    break;
            }
        }

        private void UpdateAllControls()
        {
            // The helper is obtained once and shared by the text box updates and the tail steps
            // below. It is null when there is no editable table environment.
            var helper = GetContextHelper();
            // The main body is skipped while a dispatch is running, so a view model notification
            // caused by this control's own write does not reload the controls mid-write.
            if (m_DispatchDirection == EventDispatchingDirection.None)
            {
                try
                {
                    // While ToControls is set, DoDispatchTo and CopyFormatToModel ignore the
                    // mediator and combo changes caused by loading values.
                    m_DispatchDirection = EventDispatchingDirection.ToControls;

                    // A missing view model or an invalid selected column disables the whole page,
                    // including the column management buttons.
                    if (ViewModel == null || !ViewModel.SelectedColumnIsValid)
                    {
                        Enabled = false;
                    }
                    else
                    {
                        Enabled = true;

                        var dynamicObject = ViewModel.ReportContext as IDynamicReportObject;
                        if (dynamicObject != null)
                        {
                            // A dynamic report context refreshes its description before it becomes
                            // the mediator's Context for the text boxes below.
                            dynamicObject.UpdateDescription();
                        }

                        m_FormulaLinesMediator.Context = ViewModel.ReportContext;

                        UpdateTextBoxes(helper);
                        UpdateComboBoxes();

                        // Without a "Table" status object, the navigation buttons and the advanced
                        // section keep their previous state.
                        var table = ViewModel.ChangeCommandTarget.QueryStatusObject<EditableColumnsReportTable>("Table");
                        if (table != null)
                        {
                            UpdateNavigationButtonsEnabledStatus(table);

                            var additionalHeaderRows = table.GetAvailableAdditionalHeaderRows();
                            UpdateAdvancedPropertiesControlsVisibility(additionalHeaderRows);
                        }

                        UpdateColumnManagementButtonsEnabledStatus();
                    }
                }
                finally
                {
                    // The finally block guarantees the guard is released even when a step above
                    // throws.
                    m_DispatchDirection = EventDispatchingDirection.None;
                }
            }

            // These steps run on every call, even while a dispatch is in progress. So the combo
            // boxes are filled a second time after a full refresh.
            UpdateComboBoxesEnabledState();
            UpdateComboBoxes();
            UpdateAdvancedColumnPropertiesTextBoxes(helper);

            EvaluateFormulaCustomizationPrivilege();

            // The custom formula button follows the sequence's signing state. It is enabled when
            // there is no helper or no sequence.
            m_CustomFormulaButton.Enabled = CanEditFormulas(helper);
        }

        private void UpdateColumnManagementButtonsEnabledStatus()
        {
            // ViewModel must be non-null here; the method is called only from the valid-column
            // branch of UpdateAllControls.
            m_InsertColumnBtn.Enabled = ViewModel.CanInsertColumn;
            m_AppendColumnBtn.Enabled = ViewModel.CanAppendColumn;
            m_DeleteColumnBtn.Enabled = ViewModel.CanDeleteColumn;
        }

        private void EvaluateFormulaCustomizationPrivilege()
        {
            // Without a view model, customization is off and the format combo is disabled. This
            // runs after the Enabled decision made above.
            bool customizationIsPermitted = ViewModel != null && ViewModel.AllowFormulaCustomization;
            m_FormulaLinesMediator.AllowFormulaCustomization = customizationIsPermitted;
            m_FormatComboBox.Enabled = customizationIsPermitted;
        }

        private void UpdateNavigationButtonsEnabledStatus(EditableColumnsReportTable table)
        {
            SmartTableCellRange stableCellRange;
            try
            {
                // An InvalidOperationException from GetFormattableCellRange is treated the same as
                // having no cell range: both buttons get disabled.
                stableCellRange = table.GetFormattableCellRange() as SmartTableCellRange;
            }
            catch (InvalidOperationException)
            {
                stableCellRange = null;
            }

            int numCols = ViewModel.ChangeCommandTarget.QueryStatusInteger("NumberOfSelectedColumns");

            // Navigation is disabled without a cell range, and when more than one column is
            // selected and the range also spans more than one column description.
            if (stableCellRange == null || (numCols != 1
                && stableCellRange.SelectedColumnDescriptionIds.Count > 1))
            {
                m_NextColumnBtn.Enabled = false;
                m_PrevColumnBtn.Enabled = false;
            }
            else
            {
                // Example: a single selected column at index 0 checks index -1 for Previous and
                // index 1 for Next. Selected indices 2 and 3 check 1 and 4.
                m_PrevColumnBtn.Enabled = table.IsValidColumnIndex(table.SelectedColumnsIndices.First() - 1);
                m_NextColumnBtn.Enabled = table.IsValidColumnIndex(table.SelectedColumnsIndices.Last() + 1);
            }
        }

        private void UpdateTextBoxes(DataPresentationContextHelper contextHelper)
        {
            // View model values go into the mediator's culture-invariant properties rather than
            // into the boxes; the boxes show the mediator's line models.
            SetTextBox(m_FormulaTextBox, v => m_FormulaLinesMediator.CultureInvariantFormula = v, ViewModel.Formula);
            SetTextBox(m_HeaderTextBox, v => m_FormulaLinesMediator.CultureInvariantHeader = v, ViewModel.HeaderFormula);
            SetTextBox(m_UnitTextBox, v => m_FormulaLinesMediator.CultureInvariantUnit = v, ViewModel.UnitFormula);
            var source = GetCustomFormulaSource();
            // contextHelper is dereferenced here without a check, so this path relies on
            // UpdateAllControls having an editable table environment.
            var sourceManager = contextHelper.CurrentCustomFormulaSourceManager;
            m_UnitTextBox.CustomFormulaSource = source;
            m_UnitTextBox.CustomFormulaSourceManager = sourceManager;
            m_HeaderTextBox.CustomFormulaSource = source;
            m_HeaderTextBox.CustomFormulaSourceManager = sourceManager;
            m_FormulaTextBox.CustomFormulaSource = source;
            m_FormulaTextBox.CustomFormulaSourceManager = sourceManager;
            UpdateAdvancedColumnPropertiesTextBoxes(source, sourceManager);
        }

        private void UpdateAdvancedColumnPropertiesTextBoxes(DataPresentationContextHelper contextHelper)
        {
            // Without a helper the advanced boxes keep their previous custom formula source and
            // manager.
            if (contextHelper != null)
            {
                var source = GetCustomFormulaSource();
                var sourceManager = contextHelper.CurrentCustomFormulaSourceManager;
                UpdateAdvancedColumnPropertiesTextBoxes(source, sourceManager);
            }
        }

        private void UpdateAdvancedColumnPropertiesTextBoxes(ICustomFormulaSource source, CustomFormulaSourceManager customFormulaSourceManager)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Returns early with no view model or no table, leaving the advanced boxes untouched.
            var table = ViewModel.ChangeCommandTarget.QueryStatusObject<EditableColumnsReportTable>("Table");

            if (table == null)
            {
                return;
            }

            var additionalHeaderRows = table.GetAvailableAdditionalHeaderRows();
            // Only the header rows the table offers are reloaded from the view model. The custom
            // formula source and manager below are assigned to all three boxes regardless.
            if ((additionalHeaderRows & AdditionalHeaderRows.Injection) == AdditionalHeaderRows.Injection)
            {
                SetTextBox(m_AdvInjectionRowTextBox, v => m_FormulaLinesMediator.CultureInvariantInjectionHeader = v, ViewModel.InjectionHeader);
            }

            if ((additionalHeaderRows & AdditionalHeaderRows.Channel) == AdditionalHeaderRows.Channel)
            {
                SetTextBox(m_AdvChannelRowTextBox, v => m_FormulaLinesMediator.CultureInvariantChannelHeader = v, ViewModel.ChannelHeader);
            }

            if ((additionalHeaderRows & AdditionalHeaderRows.Component) == AdditionalHeaderRows.Component)
            {
                SetTextBox(m_AdvComponentRowTextBox, v => m_FormulaLinesMediator.CultureInvariantComponentHeader = v, ViewModel.ComponentHeader);
            }

            m_AdvInjectionRowTextBox.CustomFormulaSource = source;
            m_AdvInjectionRowTextBox.CustomFormulaSourceManager = customFormulaSourceManager;
            m_AdvChannelRowTextBox.CustomFormulaSource = source;
            m_AdvChannelRowTextBox.CustomFormulaSourceManager = customFormulaSourceManager;
            m_AdvComponentRowTextBox.CustomFormulaSource = source;
            m_AdvComponentRowTextBox.CustomFormulaSourceManager = customFormulaSourceManager;
        }

        private void UpdateComboBoxes()
        {
            UpdateFormatComboBox();
            SetComboBox<IFixedComponentOfColumnViewModel>(m_ComponentComboBox, c => c.FixedComponentOfColumn);
            SetComboBox<IFixedChannelOfColumnViewModel>(m_ChannelComboBox, c => c.FixedChannelOfColumn);
            SetComboBox<IInjectionOfColumnViewModel>(m_InjectionComboBox, c => c.InjectionOfColumn);
        }

        private void UpdateFormatComboBox()
        {
            if (ViewModel == null)
            {
                return;
            }

            // The stored format is passed through the mediator, so the combo shows the mediator's
            // Format rather than the raw culture-invariant string.
            MultiValue<string> format = ViewModel.Format;
            m_FormulaLinesMediator.CultureInvariantFormat = (string)format;
            string formatText = m_FormulaLinesMediator.Format;
            // The combo is written only when its text differs, so a value the user is typing is
            // not reset by an unrelated refresh.
            if (m_FormatComboBox.Text != formatText)
            {
                // The handlers are detached because this method also runs from the tail of
                // UpdateAllControls, where the dispatch guard is None. Without this,
                // CopyFormatToModel would write the loaded value straight back.
                m_FormatComboBox.SelectedValueChanged -= OnFormatComboBoxSelectedValueChanged;
                m_FormatComboBox.Validated -= OnFormatComboBoxValidated;
                try
                {
                    // Need to ensure that next assignment really sets value
                    m_FormatComboBox.Text = "";
                    m_FormatComboBox.SelectedText = formatText;
                }
                finally
                {
                    m_FormatComboBox.SelectedValueChanged += OnFormatComboBoxSelectedValueChanged;
                    m_FormatComboBox.Validated += OnFormatComboBoxValidated;
                }
            }
            // Uses the colour from MultiValue.GetTextBoxColor, based on whether the selected
            // columns share one distinct format.
            m_FormatComboBox.ForeColor = MultiValue.GetTextBoxColor(format.HasSingleDistinctValue);
        }

        private void SetComboBox<T>(SpecialCaseComboBox comboBox, Func<T, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses.MultiValue<string>> selectValue) where T : class
        {
            // For a view model without the interface, the combo is cleared to null and disabled.
            // Enabling happens only in SetComboBoxEnabledState.
            T fixedColumn = m_ViewModel as T;
            if (fixedColumn != null)
            {
                MultiValue<string> value = selectValue(fixedColumn);
                // A null display value is shown as an empty string.
                comboBox.TextValue = value.DisplayValue ?? string.Empty;
                comboBox.ForeColor = MultiValue.GetTextBoxColor(value.HasSingleDistinctValue);
            }
            else
            {
                comboBox.TextValue = null;
                comboBox.Enabled = false;
            }
        }

        private void UpdateComboBoxesEnabledState()
        {
            // The component and channel combos are enabled only when the column requires them. The
            // injection combo is enabled whenever its interface is implemented.
            SetComboBoxEnabledState<IFixedComponentOfColumnViewModel>(m_ComponentComboBox, c => c.ColumnRequiresComponent);
            SetComboBoxEnabledState<IFixedChannelOfColumnViewModel>(m_ChannelComboBox, c => c.ColumnRequiresChannel);
            SetComboBoxEnabledState<IInjectionOfColumnViewModel>(m_InjectionComboBox, c => true);
        }

        private void SetComboBoxEnabledState<T>(SpecialCaseComboBox comboBox, Func<T, bool> enabled) where T : class
        {
            T fixedColumn = m_ViewModel as T;
            comboBox.Enabled = fixedColumn != null && enabled(fixedColumn);
        }

        private void UpdateAdvancedPropertiesControlsVisibility(AdditionalHeaderRows rows)
        {
            // The height calculation runs once per view model. The visibility part below runs on
            // every call.
            if (!m_AdvColumnPropertiesInitialized)
            {
                if ((rows & AdditionalHeaderRows.Injection) == AdditionalHeaderRows.Injection)
                {
                    m_InjectionRowPanel.Visible = true;
                    m_AdvColumnPropertiesHeight += m_InjectionRowPanel.Height;
                }
                else
                {
                    m_InjectionRowPanel.Visible = false;
                }

                if ((rows & AdditionalHeaderRows.Channel) == AdditionalHeaderRows.Channel)
                {
                    m_ChannelRowPanel.Visible = true;
                    m_AdvColumnPropertiesHeight += m_ChannelRowPanel.Height;
                }
                else
                {
                    m_ChannelRowPanel.Visible = false;
                }

                if ((rows & AdditionalHeaderRows.Component) == AdditionalHeaderRows.Component)
                {
                    m_ComponentRowPanel.Visible = true;
                    m_AdvColumnPropertiesHeight += m_ComponentRowPanel.Height;
                }
                else
                {
                    m_ComponentRowPanel.Visible = false;
                }

                // The task bar height is always added, and the rows are added too. Example: base
                // 153, injection and component rows of 25 each and a task bar of 20 gives 50
                // advanced and 223 in total.
                m_ColumnPropertiesHeight += (m_AdvColumnPropertiesHeight + m_AdvColPropsTaskBar.Height);
                m_AdvColumnPropertiesInitialized = true;

                m_AdvColPropsLayoutPanel.Height = m_AdvColumnPropertiesHeight;
                m_ColumnProperiesPanel.Height = m_ColumnPropertiesHeight;

                // When collapsed, the rows are taken off again, leaving only the task bar. In the
                // example this leaves 173, and later toggles add or remove the 50.
                if (m_TaskBarBoxAdvancedProperties.Collapsed)
                {
                    m_ColumnPropertiesHeight -= m_AdvColumnPropertiesHeight;
                    m_ColumnProperiesPanel.Height = m_ColumnPropertiesHeight;
                }
            }

            // With no extra header rows the whole advanced panel is hidden. Otherwise the row
            // layout follows the task bar box's collapsed state.
            if (rows == AdditionalHeaderRows.None)
            {
                m_AdvColPropsPanel.Visible = false;
            }
            else
            {
                m_AdvColPropsPanel.Visible = true;
                m_AdvColPropsLayoutPanel.Visible = !m_TaskBarBoxAdvancedProperties.Collapsed;
            }
        }

        private static void SetTextBox(FormulaTextBox textBox, Action<string> setter, MultiValue<string> value)
        {
            // The value is written through the mediator's setter. A null display value becomes an
            // empty line.
            setter(value.DisplayValue ?? string.Empty);
            textBox.InnerControl.ForeColor = MultiValue.GetTextBoxColor(value.HasSingleDistinctValue);
            // Cleared after the programmatic load so the freshly loaded text is not flagged as
            // changed in the line model.
            textBox.Model.IsTextChanged = false;
        }

        private void UpdateHelpButtonState()
        {
            m_HelpButton.Enabled = m_FormulaLineViewModel.CanRequestHelp;
        }

        private void UpdateParameterEditorButtonState()
        {
            // Disabled when the current variable has no parameter editor, and also while the
            // formula text ends with a dot.
            m_ParameterButton.Enabled = GetParameterEditorType() != null && !m_FormulaLineViewModel.Text.EndsWith(".");
        }

        private IFormulaTreeNode GetTriggerFormulaNode(DotSeparatedIdentifierList identifiers)
        {
            // Re-parses the text matched by the whole identifier list, up to its last entry, using
            // the line's parser localization.
            string matchedString = identifiers.GetMatchedString(identifiers.Count - 1);

            var formula = new ReportFormula(m_FormulaLineViewModel.ParserLocalization, matchedString);
            IFormulaTreeNode rootFormulaNode = formula.FormulaRootNode;

            if (rootFormulaNode != null && rootFormulaNode.Type == FormulaNodeType.QualifiedIdentifier)
            {
                // the fun is always on the left, the args (comma separated) are built up the right side.
                return rootFormulaNode.RightNode;
            }

            // Any other root, or a parse without a root, gives the parameter dialog a null context
            // node.
            return null;
        }

        private Type GetParameterEditorType()
        {
            // Null means the current variable description has no parameter editor control.
            return ParameterEditorWrapperDialog.GetEditorControlType(m_FormulaLineViewModel.CurrentVariableDescription);
        }

        private void FocusFormulaTextBox()
        {
            // Selecting all the text lets the user type a new formula over it straight away after
            // inserting or appending a column.
            m_FormulaTextBox.Focus();
            m_FormulaTextBox.InnerControl.SelectAll();
        }

        private void SelectCurrentColumn()
        {
            // Dereferences ViewModel, so the Load and Visible layout paths rely on a view model
            // having been assigned.
            var etables = ViewModel.ChangeCommandTarget.QueryStatusObject<EditableColumnsReportTable>("Table");
            if (etables != null
                && etables.Environment != null
                && etables.Environment.PropertyWindow != null
                && etables.Environment.PropertyWindow.Content != null)
            {
                int activePage = etables.Environment.PropertyWindow.ActivePage;
                // An active page index outside the window's page range returns silently.
                if ((activePage < 0) ||
                    (activePage >= etables.Environment.PropertyWindow.Content.NumberOfPages))
                {
                    return;
                }

                Type pageType = etables.Environment.PropertyWindow.Content.GetPage(activePage).GetType();

                // An exact type comparison is used, so the column is reselected only when this
                // page type is the active page, not a subclass of it.
                if (pageType == typeof(ColumnPropertiesPropertyPage))
                {
                    etables.SelectCurrentColumn();
                }
            }
        }

        private static bool CanEditFormulas(DataPresentationContextHelper contextHelper)
        {
            // Editing is allowed when there is no helper or no current sequence.
            bool flag = true;
            ISequence sequence = contextHelper == null ? null : contextHelper.CurrentSequence;
            if (sequence != null)
            {
                // allow editing of table properties in case of no secure protection, and no signature existing
                flag = (!sequence.IsSigned() && !sequence.ContainsModifiedElectronicReport());
            }

            return flag;
        }

        private void OnFormatComboBoxSelectedValueChanged(object sender, EventArgs e)
        {
            // Selection change, validation and loss of focus of the inner text box all funnel into
            // the same copy.
            CopyFormatToModel();
        }

        private void OnFormatComboBoxValidated(object sender, EventArgs e)
        {
            CopyFormatToModel();
        }

        private void OnFormatComboBoxLostFocus(object sender, EventArgs e)
        {
            CopyFormatToModel();
        }

        private void CopyFormatToModel()
        {
            // Skipped while any dispatch is running. The text goes into the mediator, not straight
            // into the view model.
            if (m_DispatchDirection == EventDispatchingDirection.None)
            {
                m_FormulaLinesMediator.Format = m_FormatComboBox.Text;
            }
        }

        private void OnComponentComboBoxValueChangeCommitted(object sender, EventArgs e)
        {
            CopyComponentToModel();
        }

        private void CopyComponentToModel()
        {
            // Only editable column tables have an undo/redo environment; for other view models the
            // combo choice is not stored.
            var etables = ViewModel as EditableColumnsReportTableCommands;
            if (etables != null)
            {
                // The component change and the regenerated component header are grouped in one
                // undo/redo scope.
                using (var cmdScope = new UndoRedoCommandScope(etables.Environment.UndoRedo, Resources.COMMAND_NAME_CHANGE_COMPONENT, Resources.COMMAND_NAME_CHANGE_COMPONENT))
                {
                    this.DoDispatchTo<IFixedComponentOfColumnViewModel>((m =>
                    {
                        m.FixedComponentOfColumn = m_ComponentComboBox.TextValue;
                    }));

                    ReportFormula reportFormula = new ReportFormula(m_FormulaLinesMediator.Formula);
                    // The component header is reset to the provider's default for the current
                    // formula. It is assigned outside DoDispatchTo, so it does not wait for the
                    // dispatch guard.
                    ViewModel.ComponentHeader = m_FormulaLinesMediator.DefaultHeaderProvider.GetDefaultComponentHeader(reportFormula);
                }
            }
        }

        private void OnComponentComboBoxDropDown(object sender, EventArgs e)
        {
            var fixedComponentColumn = m_ViewModel as IFixedComponentOfColumnViewModel;
            if (fixedComponentColumn != null)
            {
                // The real component list is fetched only when the list opens, together with the
                // NAME_SELECTED_COMPONENT entry.
                m_ComponentComboBox.Populate(Resources.NAME_SELECTED_COMPONENT, fixedComponentColumn.GetAvailableComponents());
            }
        }

        private void OnChannelComboBoxValueChangeCommitted(object sender, EventArgs e)
        {
            CopyChannelToModel();
        }

        private void CopyChannelToModel()
        {
            var etables = ViewModel as EditableColumnsReportTableCommands;
            if (etables != null)
            {
                using (var cmdScope = new UndoRedoCommandScope(etables.Environment.UndoRedo, Resources.COMMAND_NAME_CHANGE_CHANNEL, Resources.COMMAND_NAME_CHANGE_CHANNEL))
                {
                    this.DoDispatchTo<IFixedChannelOfColumnViewModel>((m =>
                    {
                        m.FixedChannelOfColumn = m_ChannelComboBox.TextValue;
                    }));

                    ReportFormula reportFormula = new ReportFormula(m_FormulaLinesMediator.Formula);
                    // The same pattern as for components: the channel header is regenerated from
                    // the formula inside the same undo scope.
                    ViewModel.ChannelHeader = m_FormulaLinesMediator.DefaultHeaderProvider.GetDefaultChannelHeader(reportFormula);
                }
            }
        }

        private void DoDispatchTo<T>(Action<T> action) where T : class
        {
            var model = ViewModel as T;
            // Nothing happens when ViewModel does not implement T or a transfer in either
            // direction is already running, so nested or echoed writes are dropped.
            if (model != null && m_DispatchDirection == EventDispatchingDirection.None)
            {
                try
                {
                    // ToReport makes UpdateAllControls skip its main body if the view model
                    // notifies during the write. The finally block restores None even if the
                    // action throws.
                    m_DispatchDirection = EventDispatchingDirection.ToReport;
                    action(model);
                }
                finally
                {
                    m_DispatchDirection = EventDispatchingDirection.None;   
                }                
            }
        }

        private void OnChannelComboBoxDropDown(object sender, EventArgs e)
        {
            var fixedChannelColumn = m_ViewModel as IFixedChannelOfColumnViewModel;
            if (fixedChannelColumn != null)
            {
                // Opening the list loads the special channels plus every available channel;
                // InitChannelComboBox listed only a placeholder set.
                m_ChannelComboBox.PopulateWithChannels(ToSpecialCases(fixedChannelColumn.GetSpecialChannels()), fixedChannelColumn.GetAvailableChannels());
            }
        }

        private void OnInjectionComboBoxValueChangeCommitted(object sender, EventArgs e)
        {
            CopyInjectionToModel();
        }

        private void CopyInjectionToModel()
        {
            var etables = ViewModel as EditableColumnsReportTableCommands;
            if (etables != null)
            {
                using (var cmdScope = new UndoRedoCommandScope(etables.Environment.UndoRedo, Resources.COMMAND_NAME_CHANGE_INJECTION, Resources.COMMAND_NAME_CHANGE_INJECTION))
                {
                    this.DoDispatchTo<IInjectionOfColumnViewModel>((m =>
                    {
                        m.InjectionOfColumn = m_InjectionComboBox.TextValue;
                    }));

                    ReportFormula reportFormula = new ReportFormula(m_FormulaLinesMediator.Formula);
                    // The injection header is regenerated from the formula inside the same undo
                    // scope as the injection change.
                    ViewModel.InjectionHeader = m_FormulaLinesMediator.DefaultHeaderProvider.GetDefaultInjectionHeader(reportFormula);
                }
            }
        }

        private void OnInjectionComboBoxDropDown(object sender, EventArgs e)
        {
            var fixedInjectionColumn = m_ViewModel as IInjectionOfColumnViewModel;
            if (fixedInjectionColumn != null)
            {
                // Unlike channels and components, the injection list is rebuilt only from the
                // special injections, with no regular names.
                m_InjectionComboBox.Populate(ToSpecialCases(fixedInjectionColumn.GetSpecialInjections()), new string[] { });
            }
        }

        #region IObjectWithChangeCommandTarget Members

        IChangeCommandTarget IObjectWithChangeCommandTarget.ChangeCommandTarget
        {
            get
            {
                // Without a view model there is no command target: the getter returns null and the
                // setter ignores its value.
                if (ViewModel == null)
                {
                    return null;
                }

                return ViewModel.ChangeCommandTarget;
            }
            set
            {
                if (ViewModel != null)
                {
                    ViewModel.ChangeCommandTarget = value;
                }
            }
        }

        #endregion

        private void OnBtnInsertColumnClick(object sender, EventArgs e)
        {
            // Insert and append move focus to the formula box; delete does not.
            Do(model => model.InsertColumn());
            FocusFormulaTextBox();
        }

        private void OnBtnAppendColumnClick(object sender, EventArgs e)
        {
            Do(model => model.AppendColumn());
            FocusFormulaTextBox();
        }

        private void OnBtnDeleteColumnClick(object sender, EventArgs e)
        {
            Do(model => model.DeleteColumn());
        }

        private void OnBtnPreColumnClick(object sender, EventArgs e)
        {
            // Previous and next go through the table from the "Table" status, and do nothing when
            // there is none.
            var etables = ViewModel.ChangeCommandTarget.QueryStatusObject<EditableColumnsReportTable>("Table");
            if (etables != null)
            {
                etables.SelectPreviousColumn();
            }
        }

        private void OnBtnNextColumnClick(object sender, EventArgs e)
        {
            var etables = ViewModel.ChangeCommandTarget.QueryStatusObject<EditableColumnsReportTable>("Table");
            if (etables != null)
            {
                etables.SelectNextColumn();
            }
        }

        private void Do(Action<IColumnViewModel> action)
        {
            // Column actions are silently ignored when no view model is assigned.
            if (ViewModel != null)
            {
                action(ViewModel);
            }
        }

        /// <summary>
        /// Direction of the transfer in progress: ToReport while control edits are written into the
        /// view model, ToControls while view model values are loaded into the controls.
        /// </summary>
        private enum EventDispatchingDirection
        {
            None = 0,
            ToReport = 1,
            ToControls = 2
        }
    }
}
