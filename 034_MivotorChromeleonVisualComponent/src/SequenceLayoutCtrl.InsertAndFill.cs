/*
 * Supports editing in the sequence layout grid. It checks pasted text column by column, rebuilds
 * the grid and bracket controls from the current procedure's layout, inserts a renamed copy of the
 * current sample, and fills the current cell's value down a column. The methods share
 * CurrentProcedure, the bound m_DataSource wrapper and the m_HiddenSamples set; any sample in that
 * set is skipped by every count, check and fill here. ReinitializeControls runs ReinitializeGrid,
 * rebinds the bracket controls and then refreshes the preview. FillColumn raises m_BulkChanging so
 * that UpdatePreview does nothing while records change, then requests one preview when it
 * finishes. The concentration level helpers keep a row's level in line with its processing method
 * and sample type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal partial class SequenceLayoutCtrl : UserControl, IProcedureControl
    {
        #region Methods
        /// <summary>
        /// Returns true only when the pasted text is acceptable for the record's column. A missing
        /// procedure, missing data source, null record or read-only column always gives false.
        /// Method columns must match an allowed value, Name is checked as an item name,
        /// ConcentrationLevel must belong to the row's processing method, and every other column is
        /// validated by its field's type definition.
        /// </summary>
        private bool ValidatePasteText(string pasteValue, GridColumnDescriptor colDescriptor, Record r)
        {
            // With no procedure loaded there is no layout to check against, so every paste is
            // rejected.
            if (CurrentProcedure == null)
                return false;

            // Starts as false, so any branch that cannot prove the text valid leaves the paste
            // rejected.
            bool validationResult = false;

            if(m_DataSource != null && r != null && !colDescriptor.ReadOnly)
            {
                if (colDescriptor.Name.Equals("ProcessingMethodName"))
                {
                    var sample = r.GetData() as IProcedureSample;
                    if(sample != null)
                    {
                        // If the method name's Chromeleon type is not an ITypeString, there is no
                        // list of allowed values and the paste stays rejected.
                        var procMethodTypeString = sample.ProcessingMethodName.ChromeleonType as ITypeString;
                        if(procMethodTypeString != null)
                        {
                            IDiscreteValueCollection<string> discreteValues = procMethodTypeString.DiscreteValues;
                            // Allowed values with an empty name are skipped, and case is ignored:
                            // pasting "abc" where an allowed value is named "ABC" is accepted.
                            if(discreteValues.FirstOrDefault(dv => !string.IsNullOrEmpty(dv.Name) && dv.Name.Equals(pasteValue, StringComparison.InvariantCultureIgnoreCase)) != null)
                                validationResult = true;
                        }
                    }
                }
                else if (colDescriptor.Name.Equals("InstrumentMethodName"))
                {
                    var sample = r.GetData() as IProcedureSample;
                    if (sample != null)
                    {
                        // Applies the same allowed-value rule as the processing method column,
                        // this time to the instrument method name.
                        var instMethodTypeString = sample.InstrumentMethodName.ChromeleonType as ITypeString;
                        if (instMethodTypeString != null)
                        {
                            IDiscreteValueCollection<string> discreteValues = instMethodTypeString.DiscreteValues;
                            if (discreteValues.FirstOrDefault(dv => !string.IsNullOrEmpty(dv.Name) && dv.Name.Equals(pasteValue, StringComparison.InvariantCultureIgnoreCase)) != null)
                                validationResult = true;
                        }
                    }
                }
                else if (colDescriptor.Name.Equals("Name"))
                {
                    // The name is checked as a procedure sample item name only; the record's
                    // current data plays no part.
                    ValidationResult nameValidation = DataItemArgumentTester.ValidateItemName(pasteValue, ItemTypeId.ProcedureSample);   
                    if(nameValidation.Successful)
                        validationResult = true;
                }
                else if(colDescriptor.Name.Equals("ConcentrationLevel"))
                {
                    var sample = r.GetData() as IProcedureSample;
                    // The level is checked against the processing method already stored on the
                    // same row. A level that is valid for one method can therefore be rejected on
                    // a row that uses another method.
                    if (ContainsConcentrationLevel((string)sample.ProcessingMethodName, pasteValue))
                        validationResult = true;
                }
                else
                {
                    // The column is looked up by name, first among the layout's standard fields
                    // and then among its custom fields. A column found in neither leaves the paste
                    // rejected.
                    IField concFld = null;
                    if(CurrentProcedure.SequenceDefinition.Layout.Fields.Contains(colDescriptor.Name))
                        concFld = CurrentProcedure.SequenceDefinition.Layout.Fields[colDescriptor.Name];
                    else if (CurrentProcedure.SequenceDefinition.Layout.CustomFields.Contains(colDescriptor.Name))
                        concFld = CurrentProcedure.SequenceDefinition.Layout.CustomFields[colDescriptor.Name];

                    if(concFld != null)
                    {
                        // A field with no type definitions places no constraint, so any text is
                        // accepted.
                        if(concFld.TypeDefinitionCollection.Count == 0)
                            validationResult = true;
                        else if(concFld.TypeDefinitionCollection.ContainsKey(colDescriptor.Name))
                        {
                            // The type is looked up under the column name. If the field has
                            // definitions but none under that name, the paste is rejected.
                            IType type = concFld.TypeDefinitionCollection[colDescriptor.Name];
                            // The text is validated against the default format info; only the
                            // Success flag of the result is used.
                            if(type.Validate(pasteValue, FormatInfo.DefaultFormat, false).Success)
                                validationResult = true;
                        }
                    }
                }
            }
            return validationResult;
        }

        /// <summary>
        /// Rebuilds the grid's columns, styles, data source and groups from the current layout.
        /// BeginUpdate and EndUpdate(true) in try/finally keep the grid from painting half-built
        /// states and restore updating even if a step throws. Cell models are applied even when no
        /// procedure is loaded.
        /// </summary>
        private void ReinitializeGrid()
        {
            m_GridCtrl.BeginUpdate();
            try
            {
                ApplyCellModels();
                if (CurrentProcedure != null)
                {
                    ISequenceLayout layout = CurrentProcedure.SequenceDefinition.Layout;
                    // Column management state is read from the layout first, because UpdateGrid
                    // below configures the grid columns from it.
                    DeserializeColumnManagement(m_ColumnManagement, layout);
                    SetTableStyle(layout.@Samples);                    
                    m_ColumnManagement.UpdateGrid(m_GridCtrl, layout);
                    ApplyChromatogramColumn();
                    ApplyProcedureColumnFormats();
                    // The previous wrapper is disposed before it is replaced, so only the new
                    // wrapper remains bound to the grid.
                    if (m_DataSource != null)
                        m_DataSource.Dispose();

                    // The wrapper receives the hidden sample set, the same set the fill and count
                    // helpers use to skip samples.
                    m_DataSource = new ProcedureSampleListWrapper(layout, m_HiddenSamples);
                    m_GridCtrl.DataSource = m_DataSource;

                    // Groups are built only after the new data source is assigned, from the
                    // layout's samples and its number of alternating brackets.
                    SetUpGroups(layout.Samples, layout.NumberOfAlternatingBrackets);
                }
            }
            finally
            {
                m_GridCtrl.EndUpdate(true);
            }
        }

        private void ReinitializeControls()
        {
            // The whole control is disabled while the grid and bindings are rebuilt. The finally
            // block re-enables it even when a step throws.
            try
            {
                Enabled = false;

                ReinitializeGrid();

                if (CurrentProcedure != null)
                {
                    ISequenceLayout seqLayout = CurrentProcedure.SequenceDefinition.Layout;
                    
                    // Each binding is cleared before it is added, because WinForms throws when a
                    // second binding targets the same control property.
                    m_NumberOfAlternatingBrackets.DataBindings.Clear();
                    // OnPropertyChanged writes each change of the numeric control into the layout
                    // at once, not only when the control is validated.
                    m_NumberOfAlternatingBrackets.DataBindings.Add("Value", seqLayout, "NumberOfAlternatingBrackets", true, DataSourceUpdateMode.OnPropertyChanged);

                    m_MaxSamplesPerBracket.DataBindings.Clear();
                    m_MaxSamplesPerBracket.DataBindings.Add("Value", seqLayout, "MaxSamplesPerBracket", true, DataSourceUpdateMode.OnPropertyChanged);

                    m_MaxBracketsPerSequence.DataBindings.Clear();
                    m_MaxBracketsPerSequence.DataBindings.Add("Value", seqLayout, "MaxBrackets", true, DataSourceUpdateMode.OnPropertyChanged);

                    m_UseBracketAfterHeader.DataBindings.Clear();
                    // The checkbox binds CheckState rather than Checked, so the layout property
                    // receives the check state value.
                    m_UseBracketAfterHeader.DataBindings.Add("CheckState", seqLayout, "UseBracketAfterSequenceHeader", true, DataSourceUpdateMode.OnPropertyChanged);

                    // Runs after the bindings are in place, using the layout's current maximum
                    // brackets and alternating bracket count.
                    SetBracketRelation(seqLayout.MaxBrackets, seqLayout.NumberOfAlternatingBrackets);
                }

                // Groups are expanded only after the grid has been rebuilt, so the newly created
                // groups open too.
                ExpandAllGroups(true);

                // The preview runs last so it reflects the rebuilt layout and the rebound values.
                UpdatePreview();
            }
            finally
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Updates the preview of the sequence layout.
        /// </summary>
        private void UpdatePreview()
        {
            // store to local variable as the property is reset by previewWorker.StartWorker
            bool requireSave = m_Context != null && m_Context.RequireSave;

            // Nothing happens while the preview is hidden, during a bulk change or initialization,
            // or with no procedure. FillColumn calls this again once its bulk change ends.
            if (PreviewVisible && !m_BulkChanging && !m_Initializing && CurrentProcedure != null)
            {
                // Only one preview run at a time: a running worker only gets m_ForcePreviewUpdate
                // set, and the custom formula step below is skipped for this call too.
                if (PreviewWorker.IsRunning)
                {
                    s_Logger.Info("Trigger force update");
                    m_ForcePreviewUpdate = true;
                    return;
                }

                try
                {
                    // A procedure with no parent, or with unsaved changes, has its layout
                    // serialized to XML so the preview shows the in-memory state. Otherwise the
                    // worker is started from the procedure's URL.
                    if (CurrentProcedure.Parent == null || requireSave)
                    {
                        var cmDataWriter = new CmDataWriter();
                        cmDataWriter.Target.WriteObject(LayoutSerializationId, CurrentProcedure.SequenceDefinition.Layout);
                        PreviewWorker.StartWorker(cmDataWriter.XmlDocument.InnerXml, LayoutSerializationId,
                            (int) m_PreviewNumberOfSamples.Value, m_RackPositions, m_ChosenStartPosition);
                    }
                    else
                        PreviewWorker.StartWorker(CurrentProcedure.Url, (int)m_PreviewNumberOfSamples.Value, m_RackPositions, m_ChosenStartPosition);

                    s_Logger.Info("Update sequence preview");
                }
                catch (Exception e)
                {
                    // A failure to start the worker is only logged. The custom formula step below
                    // still runs.
                    s_Logger.Error(e);
                }

                // replace custom formula source in report columns
                var reportSeq = CurrentProcedure.SequenceDefinition as ICustomFormulaSource;

                // The sources are materialized once because they are searched again for every
                // formula name.
                var cfSources = CurrentProcedure.GetAllCustomFormulaSources().ToList();

                // get all report columns
                foreach (var reportCol in m_ColumnManagement.ReportColumns)
                {
                    // Each report column's formula is parsed to find the custom formula names it
                    // references.
                    var formula = new ReportFormula(reportCol.Formula);
                    var usedCFs = FormulaHelper.ExtractCustomFormulaNames(formula);

                    foreach (var used in usedCFs)
                    {
                        // is the cf part of the sequence, same concept as in the cf-field
                        if (reportSeq.GetCustomFormula(used) != null) continue;

                        // Names the sequence already defines were skipped above. For the rest, the
                        // first source in cfSources that defines the name provides the formula,
                        // and names that no source defines are left alone.
                        if (
                            // or the cf is in scope of the current procedure, so "borrow" it into the sequence
                            cfSources.Any(
                                cfSource => cfSource.GetCustomFormula(used) != null)
                                )
                        {
                            var cfSource = cfSources.First(s => s.GetCustomFormula(used) != null);
                            reportSeq.AddCustomFormula(cfSource.GetCustomFormula(used));
                        }
                    }
                }
            }
        }

        private void InsertRow()
        {
            // Guid.Empty means nothing was inserted. A cancelled dialog, a non-record row or a
            // sample missing from the data source all keep it, and the selection step is skipped.
            Guid insertedId = Guid.Empty;

            GridCurrentCell currentCell = m_GridCtrl.TableControl.CurrentCell;
            if (currentCell == null)
                return;

            // If the grid gives no style info for the current cell, no row is inserted.
            GridTableCellStyleInfo tableCellStyleInfo = m_GridCtrl.TableControl.GetTableViewStyleInfo(currentCell.RowIndex, currentCell.ColIndex);
            if (tableCellStyleInfo == null)
                return;

            // Only record rows accept an insert; captions and other display elements are ignored.
            if (tableCellStyleInfo.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Record)
            {
                using (ProcedureSampleDlg sampleDlg = new ProcedureSampleDlg { Title = Resources.AddNewProcedureSample, OkButtonTitle = Resources.Add, WildcardList = m_SampleWildcardList })
                {
                    if (sampleDlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // The grid row index is mapped through the display elements to the record
                        // that owns that row.
                        Record record = m_GridCtrl.Table.DisplayElements[currentCell.RowIndex].ParentRecord;
                        IProcedureSample currentSample = record.GetData() as IProcedureSample;
                        if (currentSample != null)
                        {
                            // The new sample is produced from the current row's sample by CopyTo
                            // with a null target and the name entered in the dialog.
                            IProcedureSample addedSample = currentSample.CopyTo(null, sampleDlg.ProcedureSampleName) as IProcedureSample;
                            int index = m_DataSource.IndexOf(currentSample);
                            if (index >= 0)
                            {
                                // The new sample goes in at the current sample's index, so it
                                // appears above it. For example, with the current sample at index
                                // 3, the new one takes index 3 and the current one moves to 4.
                                m_DataSource.Insert(index, addedSample);
                                insertedId = addedSample.Id;
                            }
                        }
                    }
                }
            }

            if (insertedId != Guid.Empty)
            {
                try
                {
                    m_GridCtrl.BeginUpdate();
                    // The old selection is cleared so that only the inserted row ends up selected.
                    m_GridCtrl.TableModel.Selections.Clear();
                    foreach (Record r in m_GridCtrl.Table.Records)
                    {
                        IProcedureSample procSample = r.GetData() as IProcedureSample;
                        if (procSample != null)
                        {
                            if (procSample.Id.Equals(insertedId))
                            {
                                // The index is taken within the display elements, which also
                                // contain non-record rows, and is used directly as a grid row
                                // index.
                                int visibleRecIndex = m_GridCtrl.Table.DisplayElements.IndexOf(r);
                                // A position of zero or less, including -1 when the record is not
                                // displayed, ends the search without selecting anything.
                                if (visibleRecIndex <= 0)
                                    break;
                                // Only the cell in column 0 of the inserted row is added to the
                                // selection.
                                m_GridCtrl.TableControl.Selections.Ranges.Add(GridRangeInfo.Cells(visibleRecIndex, 0, visibleRecIndex, 0));
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    // Updating resumes and the grid is repainted even if the selection step
                    // throws.
                    m_GridCtrl.EndUpdate(true);
                    m_GridCtrl.Refresh();
                }
            }
        }

        /// <summary>
        /// Returns true only when the current cell exists, has style info and sits on a record row,
        /// the same checks InsertRow makes before opening its dialog.
        /// </summary>
        private bool CanRowInsert()
        {
            GridCurrentCell currentCell = m_GridCtrl.TableControl.CurrentCell;
            if(currentCell != null)
            {
                GridTableCellStyleInfo tableCellStyleInfo = m_GridCtrl.TableControl.GetTableViewStyleInfo(currentCell.RowIndex, currentCell.ColIndex);
                if (tableCellStyleInfo != null && tableCellStyleInfo.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Record)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the current cell has a renderer and lies on a record field,
        /// alternate field or row header cell, and its record holds a non-hidden sample. The column
        /// must also be writable for that record and must not be the chromatogram plot column. The
        /// record must not be the last visible sample, and more than one visible sample must exist.
        /// </summary>
        protected bool CanFillDown()
        {
            bool canFillDown = false;

            GridCurrentCell curCell = m_GridCtrl.TableControl.CurrentCell;
            if (curCell.Renderer != null)
            {
                GridTableCellStyleInfo tableCellStyleInfo = m_GridCtrl.TableControl.GetTableViewStyleInfo(curCell.RowIndex, curCell.ColIndex);
                // && binds tighter than ||, so this returns false when the style info is null or
                // the cell type is none of the three record cell types.
                if (tableCellStyleInfo == null || tableCellStyleInfo.TableCellIdentity.TableCellType != GridTableCellType.AlternateRecordFieldCell &&
                    tableCellStyleInfo.TableCellIdentity.TableCellType != GridTableCellType.RecordFieldCell &&
                    tableCellStyleInfo.TableCellIdentity.TableCellType != GridTableCellType.RecordRowHeaderCell)
                    return false;

                Record rec = tableCellStyleInfo.TableCellIdentity.DisplayElement.GetRecord();
                if (rec == null)
                    return false;
                
                IProcedureSample procSample = rec.GetData() as IProcedureSample;

                if (procSample == null || m_HiddenSamples.Contains(procSample))
                    return false;

                // The grid column index is converted to a field index to pick the visible column,
                // and that column's name then gives the full column descriptor.
                int colIndex = m_GridCtrl.TableDescriptor.ColIndexToField(curCell.ColIndex);
                GridVisibleColumnDescriptor visibleColDescriptor = m_GridCtrl.TableDescriptor.VisibleColumns[colIndex];
                GridColumnDescriptor colDescriptor = m_GridCtrl.TableDescriptor.Columns[visibleColDescriptor.Name];
                // Example: with three visible samples, filling down is allowed from the first or
                // the second but not from the third. With a single visible sample it is never
                // allowed.
                if (IsCellWritable(rec, colDescriptor) &&  !IsLastValidRecord(rec) && 
                    CountValidRecords() > 1 && !colDescriptor.Name.Equals(ColumnsSetupMixin.ChromatogramPlotCellType, StringComparison.InvariantCultureIgnoreCase))
                {
                    canFillDown = true;
                }
            }
            return canFillDown;
        }

        /// <summary>
        /// Copies the current cell's value into the same column of every later writable, non-hidden
        /// record, applying the concentration level rules for the level, method and type columns.
        /// Exceptions are reported and logged, not rethrown. The finally block always clears the
        /// bulk flag and requests a preview.
        /// </summary>
        private void FillColumn()
        {
            try
            {
                // Set so that the per-record changes below do not each start a preview; the
                // finally block clears it.
                m_BulkChanging = true;
                s_Logger.Info("Fill column called");
                // These descriptors are fetched once so the loop can read and clear a row's level,
                // method and type fields.
                var procMethNameColDescrip = m_GridCtrl.TableDescriptor.GetColumnDescriptor("ProcessingMethodName");
                var concLvlColDescrip = m_GridCtrl.TableDescriptor.GetColumnDescriptor("ConcentrationLevel");
                var typeColDescrip = m_GridCtrl.TableDescriptor.GetColumnDescriptor("Type");
                var curCell = m_GridCtrl.TableControl.CurrentCell;

                int colIndex = m_GridCtrl.TableDescriptor.ColIndexToField(curCell.ColIndex);
                GridVisibleColumnDescriptor visibleColDescrip = m_GridCtrl.TableDescriptor.VisibleColumns[colIndex];

                if (visibleColDescrip != null)
                {
                    if (curCell.Renderer != null)
                    {
                        // The position is saved so the cursor can return to the source cell after
                        // the loop.
                        int saveCol = curCell.ColIndex;
                        int saveRow = curCell.RowIndex;

                        GridColumnDescriptor colDescriptor = m_GridCtrl.TableDescriptor.Columns[visibleColDescrip.Name];
                        if (colDescriptor != null && !colDescriptor.ReadOnly)
                        {
                            bool success = true;
                            // get the current record
                            GridTableCellStyleInfo tableCellStyleInfo = m_GridCtrl.TableControl.GetTableViewStyleInfo(curCell.RowIndex, curCell.ColIndex);
                            // The record behind the current cell is the source of the value; later
                            // records in table order receive it.
                            Record curRec = tableCellStyleInfo.TableCellIdentity.DisplayElement.GetRecord();
                            if (curRec != null)
                            {
                                // refresh the cell
                                curCell.Refresh();

                                // check if cell editing has to be stopped
                                if (curCell.IsEditing)
                                {
                                    try
                                    {
                                        // A pending edit is committed first so that the value
                                        // copied is the one typed. If committing throws, nothing
                                        // is filled and the cell is invalidated instead.
                                        curCell.EndEdit();
                                    }
                                    catch
                                    {
                                        success = false;
                                    }
                                }

                                if (success)
                                {
                                    // determine the current value
                                    object cellValue = curCell.Renderer.GetCellValue();
                                    // refresh the client area
                                    m_GridCtrl.Refresh();

                                    // BeginUpdate sits just before the try so that its finally
                                    // block always closes this update.
                                    m_GridCtrl.BeginUpdate();
                                    try
                                    {
                                        // determine the next record following the current record
                                        int nextRecIndex = m_GridCtrl.Table.Records.IndexOf(curRec) + 1;
                                        // Filling starts after the current record in table record
                                        // order. For example, with the current record at index 2
                                        // of 6, records 3, 4 and 5 are filled and earlier records
                                        // stay unchanged.
                                        for (int index = nextRecIndex; index < m_GridCtrl.Table.Records.Count; index++)
                                        {
                                            var rec = m_GridCtrl.Table.Records[index];
                                            // Records whose cell is not writable are skipped
                                            // without notice, as are hidden samples below.
                                            if (rec != null && IsCellWritable(rec, colDescriptor))
                                            {
                                                IProcedureSample procSample = rec.GetData() as IProcedureSample;
                                                if (procSample != null && !m_HiddenSamples.Contains(procSample))
                                                {
                                                    // begin record editing
                                                    rec.BeginEdit();
                                                    // Each record is edited inside its own
                                                    // BeginEdit/EndEdit. A failure cancels that record
                                                    // and rethrows, which stops the remaining records,
                                                    // while records already ended keep their new values.
                                                    try
                                                    {
                                                        // fill value for corresponding column
                                                        if (colDescriptor.Name.Equals("ConcentrationLevel"))
                                                        {
                                                            // A level is written only when the row has a
                                                            // processing method that defines it. A non-string
                                                            // value or an empty method name leaves the row
                                                            // unchanged.
                                                            string cellValString = cellValue as string;
                                                            string processMethodName = rec.GetValue(procMethNameColDescrip.FieldDescriptor) as string;
                                                            if (!string.IsNullOrEmpty(processMethodName) && cellValString != null)
                                                            {
                                                                if (ContainsLevel(cellValString, processMethodName))
                                                                    rec.SetValue(colDescriptor.MappingName, cellValString);
                                                            }
                                                        }
                                                        else if (colDescriptor.Name.Equals("ProcessingMethodName"))
                                                        {
                                                            string newFillProcMethName = cellValue as string;
                                                            string procLvl = rec.GetValue(concLvlColDescrip.FieldDescriptor) as string;
                                                            string sType = rec.GetValue(typeColDescrip.FieldDescriptor) as string;
                                                            // The row's sample type is parsed from the text of
                                                            // its Type column.
                                                            var sampleType = (SampleType)EnumHelper.GetEnumValue(sType, typeof(SampleType));
                                                            // Only Standard and Validation samples have their
                                                            // level checked against the new method. An empty
                                                            // method clears the level, and so does a method
                                                            // lacking it: for example, a row with level L1 whose
                                                            // new method has no L1 gets an empty level before
                                                            // the method is written.
                                                            if (sampleType == SampleType.Standard || sampleType == SampleType.Validation)
                                                            {
                                                                if (string.IsNullOrEmpty(newFillProcMethName))
                                                                {
                                                                    if (!string.IsNullOrEmpty(procLvl))
                                                                        rec.SetValue(concLvlColDescrip.FieldDescriptor, string.Empty);
                                                                }
                                                                else
                                                                {
                                                                    if (!ContainsLevel(procLvl, newFillProcMethName))
                                                                        rec.SetValue(concLvlColDescrip.FieldDescriptor, string.Empty);
                                                                }
                                                            }
                                                    
                                                            // The method is written for every sample type, after
                                                            // any level adjustment.
                                                            rec.SetValue(colDescriptor.MappingName, cellValue);
                                                        }
                                                        else if (colDescriptor.Name.Equals("Type"))
                                                        {
                                                            string newType = cellValue as string;
                                                            var sampleType = (SampleType)EnumHelper.GetEnumValue(newType, typeof(SampleType));
                                                            // Switching a row to a type other than Standard or
                                                            // Validation clears its level, since only those two
                                                            // types keep one here.
                                                            if (sampleType != SampleType.Standard && sampleType != SampleType.Validation)
                                                            {
                                                                string procLvl = rec.GetValue(concLvlColDescrip.FieldDescriptor) as string;
                                                                if (!string.IsNullOrEmpty(procLvl))
                                                                    rec.SetValue(concLvlColDescrip.FieldDescriptor, string.Empty);
                                                            }
                                                            rec.SetValue(colDescriptor.MappingName, cellValue);
                                                        }
                                                        else
                                                            rec.SetValue(colDescriptor.MappingName, cellValue);
                                                    }
                                                    catch
                                                    {
                                                        // The failed record's edit is rolled back before the
                                                        // exception goes on to the outer handler.
                                                        rec.CancelEdit();
                                                        throw;
                                                    }
                                                    // end editing to save changes
                                                    rec.EndEdit();
                                                }
                                            }
                                        }
                                        // move to the cell where all typing has occurred
                                        m_GridCtrl.TableControl.CurrentCell.MoveTo(saveRow, saveCol);
                                    }
                                    finally
                                    {
                                        // The grid update only opened on the success path is closed
                                        // here, also when an exception is thrown after BeginUpdate.
                                        m_GridCtrl.EndUpdate(true);
                                    }
                                }
                                else
                                {
                                    // refresh the cell, possible used to reflect invalid error state
                                    curCell.Invalidate();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is shown through the exception handler and logged; the fill is not
                // retried.
                ChromeleonExceptionHandler.ReportError(e);
                s_Logger.Error("Failed to fill down column", e);
            }
            finally
            {
                // The flag must be cleared before UpdatePreview, which otherwise returns without
                // starting a preview.
                m_BulkChanging = false;
                UpdatePreview();
            }
        }

        /// <summary>
        /// Validates if the level name is contained in the procesing methods concentration level collection.
        /// </summary>
        /// <param name="specifiedLevel">The name of the level which should be contained in the processing methods concentration level collection.</param>
        /// <param name="procesingMethodName">The name of the processing method.</param>
        private bool ContainsLevel(string specifiedLevel,  string procesingMethodName)
        {
            // Looks up the associated processing method by name, ignoring case, and then the level
            // by short name through GetByShortName. Returns false for an empty level, no
            // procedure, an unknown method or a method that is not loaded. The level comes first
            // in the parameter order, the reverse of ContainsConcentrationLevel.
            bool containsLevel = false;

            if (string.IsNullOrEmpty(specifiedLevel) || CurrentProcedure == null)
               return false;

            // When several associated methods share a name, ignoring case, only the first one is
            // checked.
            IAssociatedMethod<IProcessingMethod> assMethod = CurrentProcedure.SequenceDefinition.AssociatedProcessingMethods.FirstOrDefault(assMeth => assMeth.Name.Equals(procesingMethodName, StringComparison.InvariantCultureIgnoreCase));
            if (assMethod != null && assMethod.Method != null)
            {
                IField concLevel = assMethod.Method.Components.ConcentrationLevelCollection.GetByShortName(specifiedLevel);
                if(concLevel != null)
                    containsLevel = true;
            }
            
            return containsLevel;
        }

        /// <summary>
        /// Answers the same question as ContainsLevel with the arguments reversed. It compares the
        /// level short names itself, ignoring case and skipping empty short names.
        /// </summary>
        private bool ContainsConcentrationLevel(string procMethodName, string level)
        {
            bool contains = false;
            // An empty method name or a missing procedure gives false without any lookup.
            if (!string.IsNullOrEmpty(procMethodName) && CurrentProcedure != null)
            {
                IExtendedBindingList<IAssociatedMethod<IProcessingMethod>> assM = CurrentProcedure.SequenceDefinition.AssociatedProcessingMethods;
                IAssociatedMethod<IProcessingMethod> assMeth = assM.FirstOrDefault(assMethod => assMethod.Name.Equals(procMethodName, StringComparison.InvariantCultureIgnoreCase));
                if(assMeth != null && assMeth.Method != null)
                {
                    IConcentrationLevelCollection concLevels = assMeth.Method.Components.ConcentrationLevelCollection;
                    if(concLevels.FirstOrDefault(concLevel=> !string.IsNullOrEmpty(concLevel.ShortName) &&  concLevel.ShortName.Equals(level, StringComparison.InvariantCultureIgnoreCase)) != null)
                            contains = true;
                }
            }
            return contains;
        }

        /// <summary>
        /// Counts the records whose data is a procedure sample not in the hidden set; CanFillDown
        /// needs more than one.
        /// </summary>
        private int CountValidRecords()
        {
            int validRecordCount = 0;
            // An empty table returns zero before the loop.
            if (m_GridCtrl.Table.Records.Count == 0)
                return validRecordCount;

            foreach (var rec in m_GridCtrl.Table.Records)
            {
                var procSample = rec.GetData() as IProcedureSample;
                if (procSample != null && !m_HiddenSamples.Contains(procSample))
                    validRecordCount++;
            }

            return validRecordCount;
        }

        /// <summary>
        /// Builds the list of records holding visible samples and compares its last entry with rec
        /// by reference. It returns false when no visible record exists or when rec itself is
        /// hidden.
        /// </summary>
        private bool IsLastValidRecord(Record rec)
        {
            IList<Record> recordList = new List<Record>();
            foreach (var record in m_GridCtrl.Table.Records)
            {
                var procSample = record.GetData() as IProcedureSample;
                if (procSample != null && !m_HiddenSamples.Contains(procSample))
                    recordList.Add(record);
            }
            if (recordList.Count > 0 && recordList.Last() == rec)
                return true;

            return false;
        }

        /// <summary>
        /// Gets the instrument.
        /// </summary>
        /// <param name="associatedInstrument">The associated instrument.</param>
        private IInstrument InstrumentSelector(IAssociatedInstrument associatedInstrument)
        {
            // Looks up the instrument by its associated address. An InstrumentException is logged
            // as a missing license and gives null; other exceptions reach the caller.
            try
            {
                return m_InstrumentAccess.GetInstrument(associatedInstrument.Address);
            }
            catch (InstrumentException)
            {
                s_Logger.Info("Failed to retrieve the corresponding instrument because of a missing license");
            }
            return null;
        }
        #endregion
    }
}
