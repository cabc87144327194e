/*
 * Saves and restores how the sequence editor grid is laid out: column order, visibility, width,
 * font, alignment, frozen column count, row heights, view type, report columns and selected
 * channel. LoadLayout reads the layout from the XML in the sequence and falls back to a default
 * layout, and UpdateGrid applies it to a grid. UpdateLayout reads the grid's state back into
 * ColumnVisibilityManagement, and SaveLayout writes it out as XML text. ShowColumnManager runs the
 * column dialog and copies the accepted edits into this layout, the custom fields and the report
 * columns. In ASE view, EnsureAseView trims the visible columns and adds two unbound position
 * columns before the layout is applied.
 */
using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    [CmDataContract]
    public class SequenceEditorViewLayout : ColumnManagement<ISequence>
    {
        public static readonly int DefaultRecordRowHeight = 19;

        /// <summary>
        /// The element name that SaveLayout writes the layout under and LoadLayout looks for. If
        /// the two disagree, saved layouts are never found and LoadLayout falls back to a default
        /// layout.
        /// </summary>
        private static readonly string m_SerializationName = "SequenceEditorViewLayout";
        /// <summary>
        /// Fallback widths keyed by column name. CreateColumnInfo uses them only when a grid
        /// column's width is -1. For example, an unset Comment column is recorded as 150, while an
        /// unset column missing from this table keeps -1.
        /// </summary>
        private static readonly Dictionary<string, int> m_DefaultWidths = new Dictionary<string, int>
            {
                {ColumnsSetupMixin.ColumnNameChromatogramPlot, 100},
                {ColumnsSetupMixin.ColumnNameInjectionName,    150},
                {ColumnsSetupMixin.ColumnNameInjectionType,    132},
                {ColumnsSetupMixin.ColumnNameConcentrationLevel,70},
                {ColumnsSetupMixin.ColumnNamePosition,          70},
                {ColumnsSetupMixin.ColumnNameInjectVolume,      80},
                {ColumnsSetupMixin.ColumnNameInstrumentMethod, 130},
                {ColumnsSetupMixin.ColumnNameProcessingMethod, 130},
                {ColumnsSetupMixin.ColumnNameStatus,            80},
                {ColumnsSetupMixin.ColumnNameInjectTime,       135},
                {ColumnsSetupMixin.ColumnNameWeight,            70},
                {ColumnsSetupMixin.ColumnNameDilutionFactor,    70},
                {ColumnsSetupMixin.ColumnNameIstdAmount,        70},
                {ColumnsSetupMixin.ColumnNameReplicateId,       80},
                {ColumnsSetupMixin.ColumnNameComment,          150},
                {ColumnsSetupMixin.ColumnNameCategory,          70},
                {ColumnsSetupMixin.ColumnNameSpikeGroup,        80},
                {ColumnsSetupMixin.ColumnNameCellPosition,      80},
                {ColumnsSetupMixin.ColumnNameVialPosition,      80},
                {ColumnsSetupMixin.ColumnNameNumberOfReinjections,      80},
            };

        /// <summary>
        /// Columns that stay relevant in ASE view. EnsureAseView hides any visible column not
        /// listed here unless it is a custom field column. In ASE view, UpdateLayout records a
        /// hidden column only if it is listed here or is a custom field or report column.
        /// </summary>
        private static readonly List<string> m_AseColumns = new List<string> {
            ColumnsSetupMixin.ColumnNameInjectionName,
            ColumnsSetupMixin.ColumnNameInstrumentMethod,
            ColumnsSetupMixin.ColumnNameStatus,
            ColumnsSetupMixin.ColumnNameInjectTime,
            ColumnsSetupMixin.ColumnNameWeight,
            ColumnsSetupMixin.ColumnNameComment
        };

        /// <summary>
        /// Optional member read through an enum adapter that starts at Normal. Its value decides
        /// whether UpdateGrid runs the ASE setup.
        /// </summary>
        [CmDataMember(MemberName = "ViewType", IsRequired = false)]
        private EnumSerializationAdapter<SequenceEditorViewType> m_ViewType =
            new EnumSerializationAdapter<SequenceEditorViewType>(SequenceEditorViewType.Normal);

        // pre-PartialColumnsManagement, we've got this list implied in the layout
        // now that we always merge new report columns into the layout,
        // we need to make the distinction explicit in the layout itself and save it in the GridLayout
        [CmDataMember(MemberName = "ReportColumns", IsRequired = false)]
        private ReportColumnCollection m_ReportColumns = new ReportColumnCollection();

        internal ReportColumnCollection ReportColumns { get { return m_ReportColumns; } set { m_ReportColumns = value; } }

        /// <summary>
        /// Optional member passed to each report column's UpdateHeaderText in UpdateGrid.
        /// </summary>
        [CmDataMember(MemberName = "SelectedChannel", IsRequired = false)]
        private string m_SelectedChannel;

        internal string SelectedChannel { get { return m_SelectedChannel; } set { m_SelectedChannel = value; } }

        /// <summary>
        /// The setter is private, so the view type can change only through the constructor or
        /// through deserialization of m_ViewType.
        /// </summary>
        public SequenceEditorViewType ViewType { get { return m_ViewType.Value; } private set { m_ViewType.Value = value; } }

        public SequenceEditorViewLayout()
            : this(SequenceEditorViewType.Normal)
        {
        }

        public SequenceEditorViewLayout(SequenceEditorViewType viewType)
        {
            ViewType = viewType;
        }

        /// <summary>
        /// Used by Clone; all copying is left to the base constructor.
        /// </summary>
        public SequenceEditorViewLayout(SequenceEditorViewLayout layout)
            : base(layout)
        { }

        /// <summary>
        /// Rebuilds ColumnVisibilityManagement from the grid's current state. Visible columns come
        /// first, in grid order, then hidden ones with visible set to false, so UpdateGrid can
        /// replay that order later.
        /// </summary>
        public void UpdateLayout(GridGroupingControl grid, ISequence sequence)
        {
            if (grid == null)
                throw new ArgumentNullException("grid");

            if (sequence == null)
                throw new ArgumentNullException("sequence");

            // FrozenColumns is reset and then recomputed while scanning, so the previous count is
            // kept to fall back on if no visible column turns out to be frozen.
            int oldFrozenColumnCount = FrozenColumns;
            FrozenColumns = 0;

            ColumnVisibilityManagement.Clear();

            foreach (GridVisibleColumnDescriptor wrapper in grid.TableDescriptor.VisibleColumns)
            {
                GridColumnDescriptor gridCol = grid.TableDescriptor.Columns[wrapper.Name];

                ColumnInfo colInfo = CreateColumnInfo(gridCol, sequence, true);

                ColumnVisibilityManagement.Add(colInfo);

                if (grid.TableDescriptor.FrozenColumn == colInfo.OriginalName)
                {
                    // The count is 1-based. If the frozen column is the third visible column,
                    // IndexOf gives 2 and FrozenColumns becomes 3.
                    FrozenColumns = grid.TableDescriptor.VisibleColumns.IndexOf(wrapper) + 1;
                }
            }

            // if no column frozen in layout yet, set to previous value
            if (FrozenColumns == 0)
            {
                // Example: an old count of 4 becomes 3, and VisibleColumns[2], the third visible
                // column, is frozen. An old count of 0 or 1 clears the grid's frozen column and
                // leaves FrozenColumns at 0.
                if (oldFrozenColumnCount <= 1)
                {
                    grid.TableDescriptor.FrozenColumn = String.Empty;
                }
                else
                {
                    FrozenColumns = oldFrozenColumnCount - 1;
                    grid.TableDescriptor.FrozenColumn = grid.TableDescriptor.VisibleColumns[FrozenColumns - 1].Name;
                }
            }

            // now add all the other columns which are configured to be not visible
            foreach (
                GridColumnDescriptor gridCol in
                    grid.TableDescriptor.Columns.OfType<GridColumnDescriptor>().Where(
                        item => !grid.TableDescriptor.VisibleColumns.Contains(item.Name)))
            {
                // visible state is always false as there are only hidden columns in list
                if (CustomColumnManager.IsCustomFieldColumn(gridCol) ||
                    CustomColumnManager.IsReportColumn(gridCol) ||
                    ViewType == SequenceEditorViewType.Normal ||
                    ViewType == SequenceEditorViewType.ASE && m_AseColumns.Contains(gridCol.Name))
                {
                    // In Normal view every hidden column is recorded. In ASE view only listed,
                    // custom field and report columns are recorded, and in any other view type
                    // only custom field and report columns. Because && binds tighter than ||, the
                    // ASE test applies only to its own name check.
                    ColumnVisibilityManagement.Add(CreateColumnInfo(gridCol, sequence, false));
                }
            }

            // Captured so UpdateGrid can restore them; UpdateGrid applies them only when they are
            // greater than zero.
            HeaderRowHeight = grid.Table.DefaultColumnHeaderRowHeight;
            TableRowHeight = grid.Table.DefaultRecordRowHeight;
        }

        /// <summary>
        /// Returns a fresh Normal-view layout when the sequence marks its layout as default, when
        /// the stored XML is null or empty, or when no object under m_SerializationName is found.
        /// Malformed XML makes LoadXml throw, and that exception is not caught here.
        /// </summary>
        public static SequenceEditorViewLayout LoadLayout(ISequence sequence)
        {
            SequenceEditorViewLayout layout = null;

            if (!sequence.TableLayoutIsDefault && !string.IsNullOrEmpty(sequence.TableLayout))
            {
                XmlDocument doc = new XmlDocument();

                doc.LoadXml(sequence.TableLayout);

                CmDataReader reader = new CmDataReader(doc, null);

                layout = reader.Source.TryReadKnownObject(m_SerializationName, (SequenceEditorViewLayout) null);

                if (layout != null)
                {
                    // Stored type information is replaced with the types the sequence's fields
                    // currently define, so the dialogs offer the current type options.
                    layout.UpdateTypeInformation(sequence);
                }
            }

            return layout ?? new SequenceEditorViewLayout();
        }

        /// <summary>
        /// Returns the XML text of a document holding this layout under m_SerializationName, which
        /// is the form LoadLayout reads back.
        /// </summary>
        public static string SaveLayout(SequenceEditorViewLayout layout)
        {
            if (layout == null)
                throw new ArgumentNullException("layout");

            CmDataWriter writer = new CmDataWriter();

            writer.Target.WriteObject(m_SerializationName, layout);

            return writer.XmlDocument.InnerXml;
        }

        public override object Clone()
        {
            return new SequenceEditorViewLayout(this);
        }

        /// <summary>
        /// Takes the column order and visibility, the frozen columns, the row heights and the statistics setting of
        /// <paramref name="edited"/> (the column manager's edited copy); the report columns are updated by the
        /// caller from what the dialog added, edited and removed.
        /// </summary>
        private void Update(SequenceEditorViewLayout edited)
        {
            // A null argument, for example when the dialog's EditedObject is not a
            // SequenceEditorViewLayout, leaves this layout unchanged.
            if (edited == null)
            {
                return;
            }
            ColumnVisibilityManagement.Clear();
            // Each entry is cloned so that later changes to the dialog's copy do not reach this
            // layout.
            ColumnVisibilityManagement.AddRange(edited.ColumnVisibilityManagement.Select(column => (ColumnInfo)column.Clone()));
            FrozenColumns = edited.FrozenColumns;
            HeaderRowHeight = edited.HeaderRowHeight;
            TableRowHeight = edited.TableRowHeight;
            GlobalStatistics = edited.GlobalStatistics;
        }

        /// <summary>
        /// If the imported types are custom column types with special type definitions,
        /// we need to load the actually used type infos from the injection's custom fields 
        /// to be able to present the user the correct type options in property dialog and column manager
        /// </summary>
        public void UpdateTypeInformation(ISequence sequence)
        {
            foreach (ColumnInfo colInfo in ColumnVisibilityManagement)
            {
                // No grid is passed because UpdateColumnInfoType uses only the sequence to look up
                // types.
                UpdateColumnInfoType(null, sequence, colInfo);
            }
        }

        /// <summary>
        /// If the imported types are custom column types with special type definitions,
        /// we need to load the actually used type infos from the injection's custom fields 
        /// to be able to present the user the correct type options in property dialog and column manager
        /// </summary>
        protected override void UpdateColumnInfoType(GridGroupingControl gridCtrl, ISequence procMethod,
            ColumnInfo colInfo)
        {
            // A null sequence leaves colInfo untouched. Standard injection fields are searched
            // before custom fields, and the first field whose mapping name equals the column's
            // original name is used.
            if (procMethod != null)
            {
                IField infoType =
                    procMethod.Injections.Fields.FirstOrDefault(item => item.MappingName == colInfo.OriginalName) ??
                    (IField)procMethod.Injections.CustomFields.FirstOrDefault(item => item.MappingName == colInfo.OriginalName);

                if (infoType != null)
                {
                    // recreate the type definition collection (might be unknown)
                    Collection<TypeInformation> types = new Collection<TypeInformation>();

                    foreach (KeyValuePair<string, Chromeleon.Common.DataTypes.IType> entry in infoType.TypeDefinitionCollection)
                    {
                        types.Add(new TypeInformation(entry.Key, entry.Value));
                    }

                    // The Types collection is replaced, not appended to. When no field matches,
                    // the old types stay.
                    colInfo.Types = types;
                }
            }
        }

        /// <summary>
        /// Applies this layout to the grid. The updates sit between BeginUpdate and EndUpdate so
        /// the grid is not redrawn while its columns are rebuilt.
        /// </summary>
        public override void UpdateGrid(GridGroupingControl gridCtrl, ISequence data)
        {
            if (gridCtrl == null)
                throw new ArgumentNullException("gridCtrl");

            if (data == null)
                throw new ArgumentNullException("data");

            gridCtrl.BeginUpdate();

            // Runs before the layout is applied so that the ASE position columns already exist
            // when the layout looks up columns by name.
            if (ViewType == SequenceEditorViewType.ASE)
            {
                EnsureAseView(gridCtrl, data);
            }

            // if visibility management is managed by position
            // remove all columns except injection name column which has to match your expectation
            // and add all columns which are in layout!
            if (ColumnVisibilityManagement.Count > 0)
            {
                // A snapshot of the visible columns, taken before they are cleared, so they can be
                // put back if the layout yields no visible column.
                GridVisibleColumnDescriptor[] visibleCaches =
                    gridCtrl.TableDescriptor.VisibleColumns.OfType<GridVisibleColumnDescriptor>().ToArray();

                gridCtrl.TableDescriptor.VisibleColumns.Clear();

                // insert all columns in order saved in layout
                bool reportColumn = false;

                foreach (IColumnVisibilityManagement colInfo in ColumnVisibilityManagement)
                {
                    // Reset for each column so that the width skip below applies only to the
                    // report column being processed.
                    reportColumn = false;

                    GridColumnDescriptor col =
                        gridCtrl.TableDescriptor.Columns.OfType<GridColumnDescriptor>().FirstOrDefault(
                            item => item.Name == colInfo.OriginalName);

                    // If the grid lacks the column but the custom field still exists on the
                    // injections, the column is rebuilt from that field.
                    if (col == null && colInfo.IsCustom && data.Injections.CustomFields.Contains(colInfo.OriginalName))
                    {
                        col = ColumnsSetupMixin.CreateCustomFieldColumn(data.Injections, colInfo.OriginalName);

                        gridCtrl.TableDescriptor.Columns.Add(col);
                    }

                    if (col == null)
                    {
                        // A null result means the name is not a known report column; an entry that
                        // matches no grid, custom or report column is skipped entirely.
                        ReportColumn rcol = ReportColumns[colInfo.OriginalName];

                        if (rcol != null)
                        {
                            // The report column is placed at the current visible count, which is
                            // after the columns added so far.
                            col = rcol.UpdateGrid(gridCtrl.TableDescriptor.VisibleColumns.Count, gridCtrl, colInfo.Visible);
                            rcol.UpdateHeaderText(SelectedChannel, gridCtrl, null, null, false);
                            reportColumn = true;
                        }
                    }

                    if (col != null)
                    {
                        // apply width only if changed (props propagates)
                        // This crashes if column is a report column (invalid, report columns cosume updates ? But the col IsDisposed/IsDeleted is false)
                        if (col.Width != colInfo.Width && !reportColumn)
                        {
                            col.Width = colInfo.Width;
                        }

                        // A null CellFont in the layout keeps the grid's current font.
                        if (colInfo.CellFont != null && col.Appearance.AnyRecordFieldCell.Font != colInfo.CellFont)
                        {
                            col.Appearance.AnyRecordFieldCell.Font = colInfo.CellFont;
                        }

                        if (col.Appearance.AnyRecordFieldCell.HorizontalAlignment != colInfo.HorizontalAlignment)
                        {
                            col.Appearance.AnyRecordFieldCell.HorizontalAlignment = colInfo.HorizontalAlignment;
                        }


                        // hidden in the grid, but there in the table, seems to cause problems when saving the table layout
                        if (colInfo.Visible)
                        {
                            // Visible columns are added in layout order, and hidden entries do not
                            // move the count. With FrozenColumns of 2, the second visible column
                            // added becomes the frozen column.
                            gridCtrl.TableDescriptor.VisibleColumns.Add(col.Name);

                            if (gridCtrl.TableDescriptor.VisibleColumns.Count == FrozenColumns)
                            {
                                gridCtrl.TableDescriptor.FrozenColumn = colInfo.OriginalName;
                            }
                        }

                    }
                }

                // Collected into a list first because columns are removed while these results are
                // walked. Only custom field columns whose field no longer exists on the injections
                // are removed.
                List<GridColumnDescriptor> cols = gridCtrl.TableDescriptor.Columns
                    .OfType<GridColumnDescriptor>()
                    .Where(column => CustomColumnManager.IsCustomFieldColumn(column))
                    .ToList();

                // column and underlying field are not there anymore
                foreach (GridColumnDescriptor col in cols)
                {
                    if (!data.Injections.CustomFields.Contains(col.Name))
                    {
                        gridCtrl.TableDescriptor.Columns.Remove(col);
                    }
                }

                // If there are no visible columns, restore previous visible columns.
                if (gridCtrl.TableDescriptor.VisibleColumns.Count == 0 && visibleCaches.Length > 0)
                    gridCtrl.TableDescriptor.VisibleColumns.AddRange(visibleCaches);


                // Drops visible entries whose column no longer exists, such as removed custom
                // field columns or entries put back from the snapshot. The list copy allows
                // removal during the loop.
                foreach (GridVisibleColumnDescriptor vcol in gridCtrl.TableDescriptor.VisibleColumns.OfType<GridVisibleColumnDescriptor>().ToList())
                {
                    if (!gridCtrl.TableDescriptor.Columns.Contains(vcol.Name))
                        gridCtrl.TableDescriptor.VisibleColumns.Remove(vcol);
                }

            }

            // A height of zero or less means no height is stored, so the grid keeps its own value.
            if (HeaderRowHeight > 0 && gridCtrl.Table.DefaultColumnHeaderRowHeight != HeaderRowHeight)
            {
                gridCtrl.Table.DefaultColumnHeaderRowHeight = HeaderRowHeight;
            }

            if (TableRowHeight > 0 && gridCtrl.Table.DefaultRecordRowHeight != TableRowHeight)
            {
                gridCtrl.Table.DefaultRecordRowHeight = TableRowHeight;
            }

            // clear frozen column if no column is frozen
            if (FrozenColumns == 0)
            {
                // When FrozenColumns is nonzero, the frozen column was set in the loop above.
                gridCtrl.TableDescriptor.FrozenColumn = String.Empty;
            }

            // The grid redraws once here, after all column and height changes are done.
            gridCtrl.EndUpdate(false);
            gridCtrl.Refresh();
        }


        /// <summary>
        /// The out values stay null and false unless the dialog returns OK. On OK, this layout
        /// takes the dialog's edits and custom field types are pushed to the sequence. Custom
        /// column headers are then renamed and resized, and changed formula columns are recorded in
        /// columnInfo.EditedColumns for the caller.
        /// </summary>
        public DialogResult ShowColumnManager(GridGroupingControl gridCtrl, ISequence sequence,
            bool sequenceRunning,
            ReportColumnInfo columnInfo, out IEnumerable<ICustomField> addedCustomFields,
            out IEnumerable<string> removedCustomFieldNames, out bool updated)
        {
            if (gridCtrl == null)
                throw new ArgumentNullException("gridCtrl");

            if (sequence == null)
                throw new ArgumentNullException("sequence");

            if (columnInfo == null)
                throw new ArgumentNullException("columnInfo");

            addedCustomFields = null;
            removedCustomFieldNames = null;
            updated = false;

            DialogResult result;
            using (ColumnManagerForm form = new ColumnManagerForm(this, CustomFieldContext.Sequence, sequence.DataSource,
                                        sequence.Injections.CustomFields, CustomFieldContext.Injection,
                                        columnInfo.SelectedColumnName, columnInfo, null, sequence, sequenceRunning))
            {
                // Without the ManageSequenceVariables privilege, the dialog's variable controls
                // are disabled.
                if (!AccessCheck.HasPrivilege(sequence, "ManageSequenceVariables"))
                {
                    form.DisableVariableControls();
                }

                // A single locked injection is enough to disable data modifications in the dialog.
                if (sequence.Injections.Cast<IInjection>().Any(i => i.SingleInjectionLocked))
                {
                    form.DisableDataModifications();
                }

                result = form.ShowDialog();

                if (result == DialogResult.OK)
                {
                    addedCustomFields = form.AddedCustomFields;
                    removedCustomFieldNames = form.RemovedCustomFields;
                    updated = true;

                    // Copies the order, visibility, frozen count, row heights and statistics
                    // setting. The added and removed custom fields go back to the caller through
                    // the out parameters.
                    Update(form.EditedObject as SequenceEditorViewLayout);

                    IFieldCollection custFields = form.EditedCustomFields;

                    if (custFields != null && custFields.Count > 0)
                    {
                        // MUST BE DONE AT SEQUENCE, AS THIS AFFECTS ALL INJECTIONS
                        sequence.Injections.CustomFields.UpdateTypeInformation(custFields);

                        // if custom field name abbreviation has change -> change column header name  
                        foreach (IField customField in custFields)
                        {
                            GridColumnDescriptor cCol =
                                gridCtrl.TableDescriptor.Columns.OfType<GridColumnDescriptor>().FirstOrDefault(
                                    item => item.Name == customField.MappingName);

                            if (cCol != null &&
                                CustomColumnManager.IsCustomFieldColumn(cCol))
                            {
                                // The header becomes the custom column prefix followed by the
                                // field's short name. It is rewritten only when that text differs
                                // from the current header.
                                string newColumnName = ColumnVisibilityManagement.CustomColumnPrefix +
                                                       customField.ShortName;

                                if (newColumnName != cCol.HeaderText)
                                {
                                    cCol.HeaderText = newColumnName;

                                    int colIdx = gridCtrl.TableDescriptor.VisibleColumns.IndexOf(cCol.Name);
                                    if (colIdx >= 0)
                                    {
                                        // The model's column index is one higher than the visible
                                        // position, so the first visible column (index 0) is
                                        // resized as column 1. A column that is not visible gets
                                        // -1 and is skipped.
                                        gridCtrl.TableModel.ColWidths.ResizeToFit(GridRangeInfo.Col(colIdx + 1));
                                    }
                                }
                            }
                        }
                    }

                    foreach (EditedFormulaEditor cCol in form.EditedFormulaEditors)
                    {
                        // Only columns for which UpdateFrom reports a change have their header
                        // refreshed and are added to EditedColumns. Headers are refreshed only
                        // when an injection is available.
                        if (cCol.Column.UpdateFrom(cCol))
                        {
                            if (columnInfo.Injection != null)
                            {
                                // Update HeaderText for edited existing columns.
                                cCol.Column.UpdateHeaderText(columnInfo.SelectedChannel, gridCtrl, columnInfo.Injection, null, false);
                            }

                            columnInfo.EditedColumns.Add(cCol.Column);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a ColumnInfo for one grid column. The field is found by mapping name among
        /// standard fields, then custom fields. IsCustom is true only when that field is a
        /// CustomField, and the field's type definitions are copied into Types.
        /// </summary>
        private ColumnInfo CreateColumnInfo(GridColumnDescriptor column, ISequence sequence, bool visible)
        {
            string abbrName = string.Empty;

            IField field =
                sequence.Injections.Fields.FirstOrDefault(item => item.MappingName == column.Name) ??
                (IField)sequence.Injections.CustomFields.FirstOrDefault(item => item.MappingName == column.Name);

            // The short name is used as the abbreviation. It stays empty when the column maps to
            // neither a standard nor a custom field.
            if (field != null)
            {
                // The short name is used as the abbreviation; it stays empty when the column maps
                // to neither a standard nor a custom field.
                abbrName = field.ShortName;
            }

            // Example: a Position column with width -1 gets 70, a column with width 90 keeps 90,
            // and an unlisted column with width -1 keeps -1.
            int colWidth = column.Width == -1 && m_DefaultWidths.ContainsKey(column.Name)
                                            ? m_DefaultWidths[column.Name]
                                            : column.Width;

            ColumnInfo colInfo = new ColumnInfo(field, column.HeaderText,
                column.Name, abbrName, visible,
                colWidth, field is CustomField,
                column.Appearance.AnyRecordFieldCell.CellType,
                column.Appearance.AnyRecordFieldCell.Font,
                column.Appearance.AnyRecordFieldCell.HorizontalAlignment,
                column.ReadOnly);

            // Keeps the grid's binding name apart from the column name used for lookups.
            colInfo.GridBindingName = column.MappingName;

            if (field != null)
            {
                foreach (KeyValuePair<string, Chromeleon.Common.DataTypes.IType> entry in field.TypeDefinitionCollection)
                {
                    colInfo.Types.Add(new TypeInformation(entry.Key, entry.Value));
                }
            }

            return colInfo;
        }

        /// <summary>
        /// Runs its setup only while neither position column is registered as an unbound field.
        /// Once CreateUnboundColumn has added them, later calls do nothing.
        /// </summary>
        private void EnsureAseView(GridGroupingControl gridCtrl, ISequence sequence)
        {
            if (!gridCtrl.TableDescriptor.UnboundFields.Contains(ColumnsSetupMixin.ColumnNameCellPosition) &&
                !gridCtrl.TableDescriptor.UnboundFields.Contains(ColumnsSetupMixin.ColumnNameVialPosition))
            {
                // hide all columns that are not relevant for the ASE view
                foreach (var core in gridCtrl.TableDescriptor.Columns.OfType<GridColumnDescriptor>().ToList())
                {
                    // Hides visible columns that are neither listed for ASE view nor custom field
                    // columns. The columns stay in the table and only leave the visible list.
                    if (!m_AseColumns.Contains(core.Name) && !CustomColumnManager.IsCustomFieldColumn(core) && gridCtrl.TableDescriptor.VisibleColumns.Contains(core.Name))
                    {
                        gridCtrl.TableDescriptor.VisibleColumns.Remove(core.Name);
                    }
                }

                // inexpensive change, most of the rest comes from the layout
                gridCtrl.TableDescriptor.Columns[ColumnsSetupMixin.ColumnNameInjectTime].HeaderText =
                    Resources.ExtractTimeHeaderText;

                // add the ase position cell type
                if (!gridCtrl.TableModel.CellModels.ContainsKey(ColumnsSetupMixin.AsePositionCellType))
                {
                    // create a cell model specifically for ASE view to show position in a special format like 8 / 12
                    gridCtrl.TableModel.CellModels.Add(ColumnsSetupMixin.AsePositionCellType, new AsePositionCellModel(gridCtrl.TableModel));
                }

                // add vial position column
                var pos = CreateUnboundColumn(gridCtrl, ColumnsSetupMixin.ColumnNameVialPosition, Resources.VialPositionHeaderText);

                // Both position columns use the ASE position cell model registered just above, so
                // that model must exist before they are shown.
                pos.Appearance.AnyRecordFieldCell.CellType = ColumnsSetupMixin.AsePositionCellType;

                // add cell position column
                var posrc = CreateUnboundColumn(gridCtrl, ColumnsSetupMixin.ColumnNameCellPosition, Resources.CellPositionHeaderText);

                posrc.Appearance.AnyRecordFieldCell.CellType = ColumnsSetupMixin.AsePositionCellType;

                // order in visible columns
                var pos2 = gridCtrl.TableDescriptor.VisibleColumns.IndexOf(ColumnsSetupMixin.ColumnNameInstrumentMethod);

                // Both inserts use the instrument method's index, so the cell position column ends
                // up before the vial position column, and both come before the instrument method
                // column.
                gridCtrl.TableDescriptor.VisibleColumns.Insert(pos2, pos.Name);
                gridCtrl.TableDescriptor.VisibleColumns.Insert(pos2, posrc.Name);

                if (ColumnVisibilityManagement.Count == 0)
                {
                    // If there isn't a layout, we need to actually update the columns
                    // visibility management, otherwise we won't save a layout next time we attach
                    // the instrument. (Also we actually just inserted new columns for ASE).
                    UpdateLayout(gridCtrl, sequence);
                }
            }
        }

        /// <summary>
        /// Registers the name as a field, a column and an unbound field. The unbound field entry is
        /// what EnsureAseView checks to avoid adding the columns twice.
        /// </summary>
        private static GridColumnDescriptor CreateUnboundColumn(GridGroupingControl gridCtrl, string name, string headerText)
        {
            gridCtrl.TableDescriptor.Fields.Add(name);
            var col = new GridColumnDescriptor(name, name, headerText);
            gridCtrl.TableDescriptor.Columns.Add(col);
            gridCtrl.TableDescriptor.UnboundFields.Add(name);
            return col;
        }
    }
}
