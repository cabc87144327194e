/*
 * Edits an auto-dilution post-acquisition action through a property grid plus a re-injection
 * spinner, an automatic-mode check box and a dilution-technique combo box. Two collections drive
 * the grid: m_localData holds one entry for every injection property the sequence offers, and
 * m_displayData, the grid's data source, holds only the rows the user sees. Setting Injection
 * builds both collections and the combo-box choice lists, so it must happen before the grid is
 * useful. Cell queries, saves, deletes and the add dialog all keep the two collections in step,
 * and edits and deletes hand m_localData back to Action.InjectionProperties.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.ReportFormula;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    public partial class AutoDilutionActionControl : ActionControl
    {
        #region Constructor

        public AutoDilutionActionControl(IRCAction baseAction)
            : base(baseAction, false)
        {
            // InitializeComponent has to run before SetUpControl, because SetUpControl reads and
            // writes the grid, spinner, check box and combo box that the designer code creates.
            InitializeComponent();

            SetUpControl();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The as-cast yields null when the base action is another type, so every use of Action in
        /// this class assumes the constructor was given an AutoDilutionAction.
        /// </summary>
        private AutoDilutionAction Action
        {
            get
            {
                return m_Action as AutoDilutionAction;
            }
        }

        /// <summary>
        /// Setting a non-null injection rebuilds the property rows and all four choice lists;
        /// setting null only updates the base value and leaves the grid as it was.
        /// </summary>
        public override IInjection Injection
        {
            get
            {
                return base.Injection;
            }

            set
            {
                base.Injection = value;

                // The Fill methods read Injection.Sequence, so they run only after the base setter
                // has stored a non-null injection.
                if (Injection != null)
                {
                    BuildPropertyList();
                    FillInstrumentMethodList();
                    FillProcessingMethodList();
                    FillTypeList();
                    FillLevelList();
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Both keys are registered as cell models in SetUpControl; FormulaCell is then assigned in
        /// OnQueryCellStyleInfo and compared against in OnTableControlPushButtonClick, so the three
        /// places must use the same string.
        /// </summary>
        private const string RowHeaderCellType = "GridRowHeader";
        private const string FormulaCell = "FormulaCell";

        /// <summary>
        /// Created in OnLoad outside design mode; the field keeps the autosizer referenced for the
        /// control's lifetime.
        /// </summary>
        private GridLastColumnAutosizer m_LastColumnAutoSizer;

        /// <summary>
        /// Choice lists for the exclusive combo-box cells chosen in OnQueryCellStyleInfo; each
        /// starts with a fixed token such as "injection.program" when it is filled, followed by the
        /// names read from the sequence.
        /// </summary>
        private readonly StringCollection m_IMList = new StringCollection();
        private readonly StringCollection m_PMList = new StringCollection();
        private readonly StringCollection m_TypeList = new StringCollection();
        private readonly StringCollection m_LevelList = new StringCollection();

        /// <summary>
        /// One entry per available property, whether shown or not; deleting a row resets its entry
        /// here to the default instead of removing it, and this collection is what the action
        /// receives.
        /// </summary>
        private InjectionPropertiesInfoCollection m_localData = new InjectionPropertiesInfoCollection();
        /// <summary>
        /// Rows shown in the grid. Entries added by BuildPropertyList are separate objects from
        /// those in m_localData, while entries added through OnAddFieldClick are the same objects,
        /// which is why OnGridSaveValue updates both sides.
        /// </summary>
        private InjectionPropertiesInfoCollection m_displayData = new InjectionPropertiesInfoCollection();

        /// <summary>
        /// Source of the standard and custom field definitions used to name rows, find defaults and
        /// validate values.
        /// </summary>
        private ISequence m_ParentSequence;

        #endregion

        #region Controls

        /// <summary>
        /// Both columns are unbound, so their cell text comes from OnGridQueryValue and edits go
        /// back through OnGridSaveValue by comparing against these names.
        /// </summary>
        private const string FieldColumnName = "Field";
        private const string ValueColumnName = "Value";

        #endregion

        #region Control Setup

        /// <summary>
        /// Copies the action's settings into the controls; grid cell models and columns are only
        /// set up when no designer host is present.
        /// </summary>
        private void SetUpControl()
        {
            if (GetService(typeof(IDesignerHost)) == null)
            {
                m_GridProperties.TableModel.CellModels.Add(RowHeaderCellType, new GridRowHeaderCellModel(m_GridProperties.TableModel));

                SetupGridColumns();

                m_GridProperties.TableModel.CellModels.Add(FormulaCell, new FormulaCellModel(m_GridProperties.TableModel));
            }

            // The designer limits the spinner to the range 1 to 9999.
            m_nudInjections.Value = Action.MaxReinjections;
            m_cbAutoModeSelected.Checked = Action.UseAutomaticMode;
            // The three items must stay in the same order as AutoDilutionAction.DilutionTechnique,
            // because the selected index is cast to and from that enum here and in
            // OnDilutionTechniqueChanged.
            m_cmbDilutionTechnique.Items.AddRange(
                new object[]
                {
                    Resources.LargeSmallLoopOptionText, Resources.PartialLoopOptionText, Resources.VialToVialOptionText
                });
            m_cmbDilutionTechnique.SelectedIndex = (int) Action.SelectedDilutionTechnique;
            // The technique only matters in automatic mode, matching the rule in
            // OnUseAutomaticModeChanged.
            m_cmbDilutionTechnique.Enabled = Action.UseAutomaticMode;
        }

        /// <summary>
        /// Fills m_localData with every property and m_displayData with the rows worth showing,
        /// then binds the grid. An empty saved list starts every property at its default with no
        /// visible rows; a saved list keeps its values but shows only those that differ from their
        /// default.
        /// </summary>
        private void BuildPropertyList()
        {
            // Only an existing but empty saved list takes this branch; a null list falls through
            // to the else branch.
            if (Action.InjectionProperties != null && Action.InjectionProperties.Count == 0)
            {
                if (m_ParentSequence != null)
                {
                    // Create an "empty" property set with the current fields in the sequence
                    foreach (var i in Action.DefaultPropertyList)
                    {
                        if (m_ParentSequence.Injections.Fields.Contains(i.Key))
                        {
                            var f = m_ParentSequence.Injections.Fields[i.Key];
                            m_localData.Add(new InjectionPropertiesInfoEntry(InjectionPropertiesInfoEntry.RecordType.StandardProperty, f.MappingName, new StringValue(new TypeString(255, Action.DefaultPropertyList[f.MappingName]))));
                        }
                    }

                    // Custom fields start at their type's default through AddValue.
                    foreach (var i in m_ParentSequence.Injections.CustomFields)
                    {
                        AddValue(i);
                    }
                }
            }
            else
            {
                // Create a property set with existing values from the current sequence, or defaults
                if (Action.InjectionProperties != null)
                {
                    // Worked example: if DefaultPropertyList maps a field to "1" and the saved
                    // entry holds "2", the entry goes into both collections and shows in the grid;
                    // a saved "1" goes into m_localData only.
                    foreach (var i in Action.InjectionProperties)
                    {
                        // Standard properties compare against DefaultPropertyList; custom ones
                        // compare against the default of their type definition below.
                        if (i.RecType == InjectionPropertiesInfoEntry.RecordType.StandardProperty)
                        {
                            m_localData.Add(new InjectionPropertiesInfoEntry(i.RecType, i.MappingName, new StringValue(new TypeString(255, i.FieldStringValue))));

                            // Only display record if value different from default
                            if (i.FieldStringValue != Action.DefaultPropertyList[i.MappingName])
                                m_displayData.Add(new InjectionPropertiesInfoEntry(i.RecType, i.MappingName, new StringValue(new TypeString(255, i.FieldStringValue))));
                        }
                        else
                        {
                            IField thisField = null;
                            try
                            {
                                // A saved custom property whose field no longer exists in the
                                // sequence leaves thisField null and is dropped from both
                                // collections.
                                thisField = m_ParentSequence.Injections.CustomFields[i.MappingName];
                            }
                            catch (KeyNotFoundException) {} // Exception not thrown on custom field collection, simply ignore and wait forthe null check

                            if (thisField != null)
                            {
                                m_localData.Add(new InjectionPropertiesInfoEntry(i.RecType, i.MappingName, new StringValue(new TypeString(255, i.FieldStringValue))));

                                // The three type checks are independent; a custom type that is
                                // none of string, numeric or date-time is kept in m_localData but
                                // never shown.
                                if (thisField.TypeDefinitionCollection[i.MappingName] is ITypeString)
                                {
                                    var t = thisField.TypeDefinitionCollection[i.MappingName] as ITypeString;
                                    // Only display record if value different from default
                                    if (t.Default != i.FieldStringValue)
                                        m_displayData.Add(new InjectionPropertiesInfoEntry(i.RecType, i.MappingName, new StringValue(new TypeString(255, i.FieldStringValue))));
                                }

                                if (thisField.TypeDefinitionCollection[i.MappingName] is ITypeNumeric)
                                {
                                    var t = thisField.TypeDefinitionCollection[i.MappingName] as ITypeNumeric;
                                    // Numeric fields with a choice list store a unit choice, so
                                    // their default is DefaultUnit; plain numeric fields compare
                                    // against the text form of Default.
                                    if (thisField.TypeDefinitionCollection[i.MappingName].UserInterfaceHelper.UseChoiceList)
                                    {
                                        if (t.DefaultUnit != i.FieldStringValue)
                                            m_displayData.Add(new InjectionPropertiesInfoEntry(i.RecType, i.MappingName, new StringValue(new TypeString(255, i.FieldStringValue))));
                                    }
                                    else
                                    {
                                        if (t.Default.ToString() != i.FieldStringValue)
                                            m_displayData.Add(new InjectionPropertiesInfoEntry(i.RecType, i.MappingName, new StringValue(new TypeString(255, i.FieldStringValue))));
                                    }
                                }

                                if (thisField.TypeDefinitionCollection[i.MappingName] is ITypeDateTime)
                                {
                                    var t = thisField.TypeDefinitionCollection[i.MappingName] as ITypeDateTime;
                                    // Only display record if value different from default
                                    if (t.Default.ToString() != i.FieldStringValue)
                                        m_displayData.Add(new InjectionPropertiesInfoEntry(i.RecType, i.MappingName, new StringValue(new TypeString(255, i.FieldStringValue))));
                                }
                            }
                        }
                    }
                }

                // Custom fields added to the sequence after the action was saved get a default
                // entry here, so they can still be offered by the add dialog.
                foreach (var field in m_ParentSequence.Injections.CustomFields)
                {
                    var entry = m_localData.Find(x => x.MappingName == field.MappingName);

                    if (entry == null)
                        AddValue(field);
                }
            }

            // Binding happens after both collections are complete, and ResizeControl then sizes
            // the grid to the rows it now holds.
            m_GridProperties.DataSource = m_displayData;

            ResizeControl();
        }

        /// <summary>
        /// Reload makes the grid re-read m_displayData after rows were added or removed, then the
        /// control is resized to the new row count and repainted.
        /// </summary>
        private void RefreshGrid()
        {
            m_GridProperties.Table.Reload();

            ResizeControl();
            m_GridProperties.Refresh();
        }

        /// <summary>
        /// Stacks the other controls under the grid at fixed offsets. Worked example: rows
        /// totalling 120 pixels give a grid height of 121, the spinner and its label at y 161, the
        /// check box and combo box at y 191, and a control height of 221.
        /// </summary>
        private void ResizeControl()
        {
            // Sums the heights of rows 0 through RowCount, so the grid grows with every row
            // instead of scrolling.
            var gridHeight = m_GridProperties.TableControl.Model.RowHeights.GetTotal(0, m_GridProperties.TableControl.Model.RowCount);
            m_GridProperties.Height = gridHeight + 1;

            m_nudInjections.Location = new Point(m_nudInjections.Location.X, m_GridProperties.Height + 40);
            m_lblMaxReInj.Location = new Point(m_lblMaxReInj.Location.X,    m_GridProperties.Height + 40);
            m_cbAutoModeSelected.Location = new Point(m_cbAutoModeSelected.Location.X, m_GridProperties.Height + 70);
            m_cmbDilutionTechnique.Location = new Point(m_cmbDilutionTechnique.Location.X, m_GridProperties.Height + 70);
            
            Height = m_GridProperties.Height + 100;
            // The new height is passed on through OnHeightChanged so whatever hosts this control
            // can follow the size change.
            OnHeightChanged(new EventArgs());
            Refresh();
        }

        /// <summary>
        /// Defines the Field and Value columns as unbound and subscribes to push-button clicks that
        /// open the formula editor.
        /// </summary>
        private void SetupGridColumns()
        {
            m_GridProperties.TableDescriptor.ForceEmptyColumns = true;
            m_GridProperties.TableDescriptor.Appearance.RowHeaderCell.CellType = RowHeaderCellType;

            GridColumnDescriptor column = new GridColumnDescriptor(FieldColumnName, FieldColumnName, Resources.AD_InjProps_Variable_Title);
            // The Field column takes four tenths of the grid width; for a 300-pixel grid that is
            // 120 pixels, and the Value column keeps its own width.
            column.Width = (m_GridProperties.Width * 4) / 10;
            // Static cells show the field name as text that cannot be edited.
            column.Appearance.AnyRecordFieldCell.CellType = "Static";
            m_GridProperties.TableDescriptor.Fields.Add(FieldColumnName);
            m_GridProperties.TableDescriptor.Columns.Add(column);
            // Registering both names as unbound fields makes the grid ask OnGridQueryValue for the
            // cell values instead of reading properties from InjectionPropertiesInfoEntry.
            m_GridProperties.TableDescriptor.UnboundFields.Add(column.Name);

            GridColumnDescriptor column2 = new GridColumnDescriptor(ValueColumnName, ValueColumnName, Resources.AD_InjProps_Variable_Value);
            m_GridProperties.TableDescriptor.Fields.Add(ValueColumnName);
            m_GridProperties.TableDescriptor.Columns.Add(column2);
            m_GridProperties.TableDescriptor.UnboundFields.Add(column2.Name);

            ((GridControlBase)m_GridProperties.TableControl).PushButtonClick += OnTableControlPushButtonClick;
        }

        /// <summary>
        /// Choices for the InstrumentMethodName row: the fixed token followed by every instrument
        /// method name in the sequence.
        /// </summary>
        private void FillInstrumentMethodList()
        {
            //In case instrumenbt method list is link to sample, only process if the reference point is not null
            if (Injection != null)
            {
                // A sequence without instrument methods leaves the list empty, so
                // OnGridPropertiesValidating then rejects any InstrumentMethodName row, including
                // the token.
                if (Injection.Sequence.InstrumentMethods.Count > 0)
                {
                    m_IMList.Add("injection.program");
                    foreach (var method in Injection.Sequence.InstrumentMethods)
                    {
                        m_IMList.Add(method.Name);
                    }
                }
            }
        }

        private void FillProcessingMethodList()
        {
            //In case processing method list is link to sample, only process if the reference point is not null
            if (Injection != null)
            {
                if (Injection.Sequence.ProcessingMethods.Count > 0)
                {
                    m_PMList.Add("injection.method");
                    foreach (var method in Injection.Sequence.ProcessingMethods)
                    {
                        m_PMList.Add(method.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Choices for the Type row: the fixed token, then the localized name of every SampleType
        /// value except Unknown.
        /// </summary>
        private void FillTypeList()
        {
            m_TypeList.Add("injection.type");
            var values = Enum.GetValues(typeof(SampleType));
            foreach (var value in values.Cast<SampleType>().Where(value => value != SampleType.Unknown))
            {
                m_TypeList.Add(value.ToLocalizedString());
            }
        }

        /// <summary>
        /// Choices for the ConcentrationLevel row: the fixed token, then each distinct level short
        /// name over all processing methods of the sequence.
        /// </summary>
        private void FillLevelList()
        {
            m_LevelList.Add("injection.calLevel");
            foreach (var method in Injection.Sequence.ProcessingMethods)
            {
                var levels = method.Components.ConcentrationLevelCollection;
                // The Contains test runs for each level as it is reached, so a short name repeated
                // within one method or across methods is added only once.
                foreach (var level in levels.Where(level => !m_LevelList.Contains(level.ShortName)))
                {
                    m_LevelList.Add(level.ShortName);
                }
            }
        }
        #endregion

        #region Control

        /// <summary>
        /// Adds a default entry for one custom field to m_localData only; the field's type is
        /// looked up under its own mapping name, and if no type is found nothing is added and no
        /// resize happens.
        /// </summary>
        private void AddValue(IField field)
        {
            ITypeString typeString = null;
            ITypeNumeric numericString = null;
            ITypeDateTime dateString = null;
            IType thisType;
            // TryGetValue leaves thisType null when the key is missing, which skips the whole
            // block below.
            field.TypeDefinitionCollection.TryGetValue(field.MappingName, out thisType);

            if (thisType != null)
            {
                if (thisType is ITypeString)
                {
                    typeString = thisType as ITypeString;
                    var defaultString = typeString.Default;
                    m_localData.Add(new InjectionPropertiesInfoEntry(InjectionPropertiesInfoEntry.RecordType.UserDefinedSingleValue, field.MappingName, new StringValue(new TypeString(255, defaultString))));
                }

                if (thisType is ITypeNumeric)
                {
                    numericString = thisType as ITypeNumeric;
                    // A numeric field with a choice list becomes a UserDefinedList record holding
                    // its default unit, which OnQueryCellStyleInfo shows as a combo box; without a
                    // choice list it is a single value holding its default number as text.
                    if (thisType.UserInterfaceHelper.UseChoiceList)
                    {
                        m_localData.Add(new InjectionPropertiesInfoEntry(InjectionPropertiesInfoEntry.RecordType.UserDefinedList, field.MappingName, new StringValue(new TypeString(255, numericString.DefaultUnit))));
                    }
                    else
                    {
                        m_localData.Add(new InjectionPropertiesInfoEntry(InjectionPropertiesInfoEntry.RecordType.UserDefinedSingleValue, field.MappingName, new StringValue(new TypeString(255, numericString.Default.ToString()))));
                    }
                }

                if (thisType is ITypeDateTime)
                {
                    dateString = thisType as ITypeDateTime;
                    var temp = dateString.Default;
                    m_localData.Add(new InjectionPropertiesInfoEntry(InjectionPropertiesInfoEntry.RecordType.UserDefinedSingleValue, field.MappingName, new StringValue(new TypeString(255, temp.ToString()))));
                }

                // Runs even for a type that matched none of the three checks and so added no
                // entry.
                ResizeControl();
            }
        }

        /// <summary>
        /// Builds the text shown in the Field column and in the add dialog: a standard property
        /// shows the field's LongName, a custom one shows "*" followed by its ShortName, and
        /// without a parent sequence the name is empty.
        /// </summary>
        private string GetDisplayNameForField(InjectionPropertiesInfoEntry info)
        {
            if (m_ParentSequence != null)
            {
                if (info.RecType == InjectionPropertiesInfoEntry.RecordType.StandardProperty)
                {
                    return m_ParentSequence.Injections.Fields[info.MappingName].LongName;
                }

                // The leading asterisk is the marker OnAddFieldClick uses to tell a custom field
                // from a standard one, so the two methods must keep the same prefix.
                return $"*{m_ParentSequence.Injections.CustomFields[info.MappingName].ShortName}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Removes each selected row from the grid and resets the matching m_localData entry to its
        /// default, so the property still exists for the action but with its default value.
        /// </summary>
        private void DeleteSelectedItem()
        {
            // With no rows there is nothing to delete, and the action is left untouched.
            if (m_GridProperties.Table.GetRecordCount() > 0)
            {
                m_GridProperties.BeginUpdate();

                foreach (SelectedRecord record in m_GridProperties.Table.SelectedRecords)
                {
                    // The entry is removed from the displayed rows only; its partner in
                    // m_localData is found by mapping name and overwritten below.
                    var rec = record.Record.GetData() as InjectionPropertiesInfoEntry;
                    m_displayData.Remove(rec);

                    if (rec != null && rec.RecType == InjectionPropertiesInfoEntry.RecordType.StandardProperty)
                    {
                        var entry = m_localData.Find(x => x.MappingName == rec.MappingName);
                        // Standard properties return to the value in DefaultPropertyList.
                        entry.FieldStringValue = new StringValue(new TypeString(255, Action.DefaultPropertyList[rec.MappingName]));
                    }
                    else
                    {
                        IField thisField = null;
                        try
                        {
                            thisField = m_ParentSequence.Injections.CustomFields[rec.MappingName];
                        }
                        catch (KeyNotFoundException) { } // Exception not thrown on custom field collection, simply ignore and wait forthe null check

                        // A custom field no longer found in the sequence is removed from the grid
                        // but its local value is not reset.
                        if (thisField != null)
                        {
                            if (thisField.TypeDefinitionCollection[rec.MappingName] is ITypeString)
                            {
                                var t = thisField.TypeDefinitionCollection[rec.MappingName] as ITypeString;
                                var entry = m_localData.Find(x => x.MappingName == rec.MappingName);

                                entry.FieldStringValue = new StringValue(new TypeString(255, t.Default));
                            }

                            if (thisField.TypeDefinitionCollection[rec.MappingName] is ITypeNumeric)
                            {
                                var t = thisField.TypeDefinitionCollection[rec.MappingName] as ITypeNumeric;
                                var entry = m_localData.Find(x => x.MappingName == rec.MappingName);

                                // Uses the same default rule as BuildPropertyList and AddValue:
                                // DefaultUnit for numeric fields with a choice list, otherwise the
                                // text form of Default.
                                entry.FieldStringValue = new StringValue(new TypeString(255, thisField.TypeDefinitionCollection[rec.MappingName].UserInterfaceHelper.UseChoiceList ? t.DefaultUnit : t.Default.ToString()));
                            }

                            if (thisField.TypeDefinitionCollection[rec.MappingName] is ITypeDateTime)
                            {
                                var t = thisField.TypeDefinitionCollection[rec.MappingName] as ITypeDateTime;
                                var entry = m_localData.Find(x => x.MappingName == rec.MappingName);

                                entry.FieldStringValue = new StringValue(new TypeString(255, t.Default.ToString()));
                            }
                        }
                    }
                }

                // Ending the update without repainting leaves the redraw to RefreshGrid, which
                // reloads the rows and resizes the control.
                m_GridProperties.EndUpdate(false);
                RefreshGrid();

                // The action receives the whole m_localData collection, including the reset
                // defaults.
                Action.InjectionProperties = m_localData;
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Inherited events. 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Grid event wiring and the last-column autosizer are skipped in the designer.
            if (!DesignMode)
            {
                m_GridProperties.TableControlDrawCell += OnGridDrawCell;
                m_LastColumnAutoSizer = new GridLastColumnAutosizer(m_GridProperties);
            }
        }

        /// <summary>
        /// Clears the top border of push-button cells when they are drawn.
        /// </summary>
        private void OnGridDrawCell(object sender, GridTableControlDrawCellEventArgs e)
        {
            var gtsi = e.Inner.Style as GridTableCellStyleInfo;

            if (gtsi != null)
            {
                if (gtsi.TableCellIdentity != null && gtsi.TableCellIdentity.TableCellType == GridTableCellType.PushButton)
                {
                    gtsi.Borders.Top = GridBorder.Empty;
                }
            }
        }

        /// <summary>
        /// Grid/GridCell events
        /// </summary>
        private void OnGridQueryValue(object sender, FieldValueEventArgs e)
        {
            // Supplies the text of the two unbound columns; rows that are not
            // InjectionPropertiesInfoEntry objects or have an empty mapping name keep whatever
            // value the grid already had.
            var rec = e.Record.GetData() as InjectionPropertiesInfoEntry;

            if (rec != null && rec.MappingName != string.Empty)
            {
                if (e.Field.Name == FieldColumnName)
                {
                    e.Value = GetDisplayNameForField(rec);
                }

                if (e.Field.Name == ValueColumnName)
                {
                    e.Value = rec.FieldStringValue;
                }
            }
        }

        /// <summary>
        /// Applies an edit to the displayed row and to its m_localData partner, then hands
        /// m_localData to the action; a null value changes nothing.
        /// </summary>
        private void OnGridSaveValue(object sender, FieldValueEventArgs e)
        {
            if (e.Value != null)
            {
                var rec = e.Record.GetData() as InjectionPropertiesInfoEntry;

                if (rec != null)
                {
                    if (e.Field.Name == ValueColumnName)
                    {
                        // Only the Value column changes the displayed record's value.
                        rec.FieldStringValue.Value = e.Value.ToString();
                    }

                    // The local entry is updated for any column, because a displayed entry built
                    // by BuildPropertyList is a separate object from its local partner and the
                    // action only receives m_localData.
                    var entry = m_localData.Find(x => x.MappingName == rec.MappingName);
                    entry.FieldStringValue.Value = e.Value.ToString();
                }
                Action.InjectionProperties = m_localData;
            }
        }

        /// <summary>
        /// Opens the formula editor for a formula cell that is not read-only and writes the result
        /// back into both the current cell and the record.
        /// </summary>
        private void OnTableControlPushButtonClick(object sender, GridCellPushButtonClickEventArgs e)
        {
            var cc = m_GridProperties.TableControl.CurrentCell;
            var curStyle = m_GridProperties.TableControl.GetTableViewStyleInfo(e.RowIndex, e.ColIndex);
            var rec = curStyle.TableCellIdentity.DisplayElement.GetRecord();

            // Only want to launch the quant formula editor when we the read only flag is off.
            if (rec != null && !curStyle.ReadOnly)
            {
                // Only cells that OnQueryCellStyleInfo set to the formula cell type, that is
                // standard properties outside the four choice-list fields, open the editor.
                if (curStyle.CellType.Equals(FormulaCell))
                {
                    var oldValue = cc.Renderer.ControlText;
                    var fieldName = curStyle.TableCellIdentity.Column.MappingName;
                    // The dialog works with the injection's processing method and parent sequence,
                    // starts with the cell's current text, and evaluates against a report context
                    // built from the injection.
                    using (var dlg = new ReducedFormulaEditorDialog(Injection.ProcessingMethod as ICustomFormulaSource, Injection.Parent as ISequence))
                    {
                        dlg.Editor.LocalizedFormula = oldValue;
                        dlg.Editor.Context = new InjectionReportContext(Injection, null, null);
                        dlg.Editor.AllowCustomizedFormula = true;
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            this.Update();

                            // The record has to be in edit mode before SetValue, and EndEdit below
                            // closes that edit.
                            if (!rec.IsEditing)
                                rec.BeginEdit();

                            cc.IsModified = true;
                            cc.Renderer.ControlText = dlg.Editor.LocalizedFormula;

                            // The value is stored in the record only if the grid accepts the cell
                            // change; the cell is invalidated either way so its new text is
                            // painted.
                            if (cc.ConfirmChanges())
                            {
                                rec.SetValue(fieldName, dlg.Editor.LocalizedFormula);
                                cc.Renderer.ControlValue = dlg.Editor.LocalizedFormula;
                                rec.EndEdit();
                            }

                            m_GridProperties.TableControl.InvalidateRange(GridRangeInfo.Cell(e.RowIndex, e.ColIndex));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the editor for each Value cell from the row's mapping name and record type; rows
        /// that fall through every case keep the grid's default text cell.
        /// </summary>
        private void OnQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            if (e.TableCellIdentity.TableCellType == GridTableCellType.IndentBody ||
                e.TableCellIdentity.TableCellType == GridTableCellType.Cells)
            {
                if (e.TableCellIdentity.Column != null && e.TableCellIdentity.RowIndex != -1 &&
                    e.TableCellIdentity.Column.Name == ValueColumnName)
                {
                    var tbl = m_GridProperties.TableControl.Table;
                    var de = tbl.DisplayElements[e.TableCellIdentity.RowIndex];
                    var record = de.ParentRecord;

                    // The position in UnsortedRecords is used as an index into m_displayData,
                    // which holds only while the grid's records follow the data source order; the
                    // designer turns column sorting off.
                    var index = tbl.UnsortedRecords.IndexOf(record);

                    //Choice Lists
                    if (m_displayData[index].MappingName == "ProcessingMethodName")
                    {
                        // Exclusive drop-downs only allow entries from the choice list to be
                        // picked.
                        e.Style.CellType = "ComboBox";
                        e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                        e.Style.ChoiceList = m_PMList;
                    }
                    else if (m_displayData[index].MappingName == "InstrumentMethodName")
                    {
                        e.Style.CellType = "ComboBox";
                        e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                        e.Style.ChoiceList = m_IMList;
                    }
                    else if (m_displayData[index].MappingName == "Type")
                    {
                        e.Style.CellType = "ComboBox";
                        e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                        e.Style.ChoiceList = m_TypeList;
                    }
                    else if (m_displayData[index].MappingName == "ConcentrationLevel")
                    {
                        e.Style.CellType = "ComboBox";
                        e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                        e.Style.ChoiceList = m_LevelList;
                    }
                    // UserDefined List
                    else if (m_displayData[index].RecType == InjectionPropertiesInfoEntry.RecordType.UserDefinedList)
                    {
                        e.Style.CellType = "ComboBox";
                        e.Style.DropDownStyle = GridDropDownStyle.Exclusive;

                        // User-defined list rows get their choices from the custom field's type
                        // definition formatted with the default format.
                        var def = m_ParentSequence.Injections.CustomFields[m_displayData[index].MappingName];

                        IType theTypeString;
                        def.TypeDefinitionCollection.TryGetValue(m_displayData[index].MappingName, out theTypeString);

                        if (theTypeString != null)
                        {
                            // The returned choices are copied into a StringCollection because the
                            // cell's ChoiceList takes that type.
                            var choices = theTypeString.UserInterfaceHelper.GetChoiceList(FormatInfo.DefaultFormat);
                            var unitChoices = new StringCollection();
                            foreach (string o in choices)
                            {
                                unitChoices.Add(o);
                            }

                            e.Style.ChoiceList = unitChoices;
                        }
                    }
                    //Formula Cell
                    else if (m_displayData[index].RecType == InjectionPropertiesInfoEntry.RecordType.StandardProperty)
                    {
                        // Standard properties outside the four choice-list fields are edited as
                        // formulas through the push button.
                        e.Style.CellType = FormulaCell;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the text being committed in the current cell: custom fields must pass their type
        /// validation, and standard fields must pass either a type validation or a report-formula
        /// check. Failing input cancels the commit and sets the cell's error message without a
        /// message box.
        /// </summary>
        private void OnCurrentCellValidating(object sender, GridTableControlCancelEventArgs e)
        {
            // Need a reference to the de to access the data for that row in the data grid
            var de =
                m_GridProperties.Table.DisplayElements[e.TableControl.CurrentCell.RowIndex];

            // Rows without a parent record, and any validation while there is no parent sequence,
            // pass unchecked.
            if (de.ParentRecord != null)
            {
                var thisRecord = de.ParentRecord.GetData() as InjectionPropertiesInfoEntry;
                if (thisRecord != null && m_ParentSequence != null)
                {
                    if (thisRecord.RecType != InjectionPropertiesInfoEntry.RecordType.StandardProperty)
                    {
                        var thisField = m_ParentSequence.Injections.CustomFields[thisRecord.MappingName] as ICustomField;
                        if (thisField != null)
                        {
                            // The custom field's single type definition decides validity, parsed
                            // with the default format.
                            var result = thisField.TypeDefinition.Validate(e.TableControl.CurrentCell.Renderer.ControlText,
                                FormatInfo.DefaultFormat, true);
                            if (!result.Success)
                            {
                                e.TableControl.CurrentCell.ErrorMessage = result.Message;
                                e.TableControl.CurrentCell.Exception = new Exception(result.Message);
                                e.TableControl.CurrentCell.ShowErrorMessageBox = false;
                                e.Inner.Cancel = true;
                            }
                        }
                    }
                    else
                    {
                        // Worked example: text that fails the type check but parses and validates
                        // as a report formula leaves foundError false and is accepted; text that
                        // fails both keeps the formula error message.
                        var foundError = false;
                        var errorMsg = string.Empty;
                        var thisField = m_ParentSequence.Injections.Fields[thisRecord.MappingName];
                        if (thisField != null)
                        {
                            // Each type definition is tried separately, and when several reject
                            // the text the last error found is the one shown.
                            foreach (var type in thisField.TypeDefinitionCollection)
                            {
                                var result = type.Value.Validate(e.TableControl.CurrentCell.Renderer.ControlText,
                                    FormatInfo.DefaultFormat, true);
                                if (!result.Success)
                                {
                                    // Parsing or validating the formula may throw, and the
                                    // exception message then becomes the cell's error.
                                    try
                                    {
                                        var reportFormula = new ReportFormula(new ParserLocalization(),
                                            e.TableControl.CurrentCell.Renderer.ControlText);
                                        var context = new InjectionReportContext();
                                        var val = new ReportFormulaValidator { Context = context };
                                        var validationResult = val.Validate(reportFormula);

                                        if (validationResult.Exception != null)
                                        {
                                            errorMsg = validationResult.Message;
                                            foundError = true;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        errorMsg = ex.Message;
                                        foundError = true;
                                    }
                                }
                            }

                            if (foundError)
                            {
                                e.TableControl.CurrentCell.ErrorMessage = errorMsg;
                                e.TableControl.CurrentCell.Exception = new Exception(errorMsg);
                                e.TableControl.CurrentCell.ShowErrorMessageBox = false;
                                e.Inner.Cancel = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the spinner value straight into the action.
        /// </summary>
        private void OnMaxInjectionsChanged(object sender, EventArgs e)
        {
            Action.MaxReinjections = (int) m_nudInjections.Value;
        }

        /// <summary>
        /// Automatic mode and the manual maximum re-injection count exclude each other: checking
        /// the box enables the technique combo box and disables the spinner and its label.
        /// </summary>
        private void OnUseAutomaticModeChanged(object sender, EventArgs e)
        {
            m_cmbDilutionTechnique.Enabled = m_cbAutoModeSelected.Checked;
            m_lblMaxReInj.Enabled = !m_cbAutoModeSelected.Checked;
            m_nudInjections.Enabled = !m_cbAutoModeSelected.Checked;
            Action.UseAutomaticMode = m_cbAutoModeSelected.Checked;
        }

        private void OnDilutionTechniqueChanged(object sender, EventArgs e)
        {
            // The cast relies on the item order set in SetUpControl; the designer wires this to
            // SelectionChangeCommitted.
            Action.SelectedDilutionTechnique = (AutoDilutionAction.DilutionTechnique) m_cmbDilutionTechnique.SelectedIndex;
        }

        /// <summary>
        /// Merges the cells of the add-new row into one range so it acts as a single clickable add
        /// line.
        /// </summary>
        private void OnQueryCoveredRange(object sender, GridTableQueryCoveredRangeEventArgs e)
        {
            if (e.ColIndex > 0 && e.RowIndex < e.Table.DisplayElements.Count && e.RowIndex >= 0)
            {
                if (e.Table.DisplayElements[e.RowIndex].Kind == DisplayElementKind.NewRecord)
                {
                    e.Table.Appearance.AddNewRecordFieldCell.BackColor = Color.AliceBlue;

                    // The range starts at column 1 and spans all visible columns; with two visible
                    // columns, columns 1 and 2 of that row become one cell.
                    e.Range = GridRangeInfo.FromTlhw(e.RowIndex, 1, 1, m_GridProperties.TableDescriptor.VisibleColumns.Count);
                    e.Handled = true;
                }
            }
        }


        /// <summary>
        /// Paints column-chooser button cells normally and then writes the add-variable text,
        /// centred in blue, over them.
        /// </summary>
        private void OnTableControlCellDrawn(object sender, GridTableControlDrawCellEventArgs e)
        {
            var gtsi = e.Inner.Style as GridTableCellStyleInfo;

            if (gtsi != null)
            {
                if (gtsi.TableCellIdentity != null && gtsi.TableCellIdentity.TableCellType == GridTableCellType.ColumnChooserButton)
                {
                    // Draw default.
                    e.Inner.Renderer.Draw(e.Inner.Graphics, e.Inner.Bounds, e.Inner.RowIndex, e.Inner.ColIndex, e.Inner.Style);

                    // The cell bounds are the rectangle the text is centred in.
                    var rec = e.Inner.Bounds;

                    using (var format = new StringFormat())
                    {
                        format.LineAlignment = StringAlignment.Center;
                        format.Alignment = StringAlignment.Center;

                        var value = Resources.AddAutoDilutionVariable;

                        // Centre the text in the "cell"
                        e.Inner.Graphics.DrawString(value, e.Inner.Style.GdipFont, Brushes.Blue, rec, format);
                        // Cancelling stops the grid from drawing the cell again over the added
                        // text.
                        e.Inner.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// A click in the add-new row opens the add dialog instead of starting an edit; a right
        /// click on rows above index 1 opens the delete context menu at the mouse position.
        /// </summary>
        private void OnTableControlCellClick(object sender, GridTableControlCellClickEventArgs e)
        {
            if (e.Inner.ColIndex > 0 && e.Inner.RowIndex < e.TableControl.Table.DisplayElements.Count && e.Inner.RowIndex >= 0)
            {
                // Cancelling and returning keeps the grid from creating an empty record in that
                // row.
                if (e.TableControl.Table.DisplayElements[e.Inner.RowIndex].Kind == DisplayElementKind.NewRecord)
                {
                    OnAddFieldClick(sender, EventArgs.Empty);
                    e.Inner.Cancel = true;

                    return;
                }
            }

            // Right clicks on rows 0 and 1 fall through to the grid's own handling.
            if (e.Inner.RowIndex > 1)
            {
                if (e.Inner.MouseEventArgs.Button == MouseButtons.Right)
                {
                    e.Inner.Cancel = true;
                    m_contextMenuStripEx.Show(m_GridProperties,
                        m_GridProperties.PointToClient(MousePosition));
                }
            }
        }

        /// <summary>
        /// Control events.
        /// </summary>
        private void OnAddFieldClick(object sender, EventArgs e)
        {
            // Offers every property that is in m_localData but not yet displayed, and adds the
            // chosen one to the grid.
            m_GridProperties.BeginUpdate();

            var displayStrings = new List<string>();

            // A property counts as displayed when any displayed row has the same mapping name.
            foreach (var info in m_localData)
            {
                bool exists = m_displayData.Exists(item => item.MappingName == info.MappingName);
                if (!exists)
                {
                    displayStrings.Add(GetDisplayNameForField(info));
                }
            }

            // When every property is already shown no dialog opens, but the grid is still resized
            // and refreshed.
            if (displayStrings.Count > 0)
            {
                using (var form = new ADAddVariableForm(displayStrings))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var result = form.Selected;
                        // Names built by GetDisplayNameForField with a leading asterisk are custom
                        // fields matched by ShortName, so "*Abc" looks for the short name "Abc";
                        // all other names are matched against the LongName of standard fields.
                        if (result.StartsWith("*"))
                        {
                            var baseName = result.Remove(0,1);
                            var field = m_ParentSequence.Injections.CustomFields.First(x => x.ShortName == baseName);
                            // The very entry object from m_localData is added, so later edits to
                            // this row change both collections at once; the action is not updated
                            // here because the entry's value has not changed.
                            var entry = m_localData.Find(x => x.MappingName == field.MappingName);
                            m_displayData.Add(entry);
                        }
                        else
                        {
                            var field = m_ParentSequence.Injections.Fields.First(x => x.LongName == result);
                            var entry = m_localData.Find(x => x.MappingName == field.MappingName);
                            m_displayData.Add(entry);
                        }
                    }
                }
            }

            // Ending the update without repainting leaves the redraw to ResizeControl and
            // RefreshGrid.
            m_GridProperties.EndUpdate(false);
            ResizeControl();
            RefreshGrid();
        }

        private void OnDeleteToolStripMenuItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // Only the delete menu item leads to a delete.
            if (item == m_deleteToolStripMenuItem)
            {
                DeleteSelectedItem();
            }
        }

        private void OnTableControlCurrentCellKeyDown(object sender, GridTableControlKeyEventArgs e)
        {
            // While a cell is being edited the Delete key stays with the editor, so it removes
            // text instead of rows.
            if (!m_GridProperties.TableControl.CurrentCell.IsEditing && e.Inner.KeyData == Keys.Delete)
            {
                DeleteSelectedItem();
            }
        }

        /// <summary>
        /// The whole control is valid only if every child passes its own validation, which includes
        /// the grid's check of the instrument method name.
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            // Called when validating the entire control.
            base.OnValidating(e);
            // ValidateChildren returning false cancels validation of the control itself.
            if (!ValidateChildren())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Checks every grid row and marks the grid with an error while any InstrumentMethodName
        /// value is not in m_IMList; the fixed token counts as a valid entry.
        /// </summary>
        private void OnGridPropertiesValidating(object sender, CancelEventArgs e)
        {
            var foundError = false;
            foreach (var rec in m_GridProperties.Table.Records)
            {
                var data = rec.GetData() as InjectionPropertiesInfoEntry;
                // Only InstrumentMethodName is checked here; the other choice-list rows are kept
                // to their lists by the exclusive drop-downs alone.
                if (data != null && data.MappingName == "InstrumentMethodName" && !m_IMList.Contains((string) data.FieldStringValue))
                {
                    m_errProvider.SetError(m_GridProperties, Resources.ErrorInstrumentMethodNameNotValid);
                    foundError = true;
                    e.Cancel = true;
                }
            }
            // The error mark is cleared only when no row failed, so one bad row keeps the grid
            // marked.
            if (!foundError)
                m_errProvider.SetError(m_GridProperties, string.Empty);
        }

        #endregion
    }
}
