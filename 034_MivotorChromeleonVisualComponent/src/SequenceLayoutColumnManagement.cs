using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using Mivotor.InstrumentServerInterfaces;
using log4net;
using ColumnInfo = Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager.ColumnInfo;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
  /// <summary>
  /// Column layout for a sequence grid: the fixed sample columns first, then any extra layout and
  /// custom fields. It is kept in step with the sample data by UpdateGrid.
  /// </summary>
  [CmDataContract]
  public class SequenceLayoutColumnManagement : ColumnManagement<ISequenceLayout>
  {
    private static readonly ILog m_Logger = LogManager.GetLogger(typeof(SequenceLayoutColumnManagement));

    /// <summary>
    /// IsRequired is false so that saved layouts without report columns still read; the field then
    /// keeps its empty default collection.
    /// </summary>
    [CmDataMember(MemberName = "ReportColumns", IsRequired = false)]
    private ReportColumnCollection m_ReportColumns = new ReportColumnCollection();

    /// <summary>
    /// Initializes a new instance of the <see cref="SequenceLayoutColumnManagement"/> class.
    /// </summary>
    public SequenceLayoutColumnManagement(ISequenceLayout sequenceLayout)
    {
      // Without a layout, the default field set supplies the fixed columns and the layout and
      // custom field loops below are skipped.
      var fields = sequenceLayout == null ? SequenceLayout.OriginalDefaultFieldCollection : sequenceLayout.Fields;

      // If the resource has no caption for this key, the key itself becomes the header text.
      var columnHeader = SequenceEditorControl.Properties.ColumnCaptionText.ResourceManager.GetString(SequenceEditorControl.ColumnsSetupMixin.ChromatogramPlotCellType)
                         ?? SequenceEditorControl.ColumnsSetupMixin.ChromatogramPlotCellType;
      // The insertion order below is the initial column order, and FrozenColumns counts positions
      // in this order.
      ColumnVisibilityManagement.Add(new ColumnInfo(columnHeader, SequenceEditorControl.ColumnsSetupMixin.ChromatogramPlotCellType, SequenceEditorControl.ColumnsSetupMixin.ChromatogramPlotCellType,
        true, 100, false, "Static", null, Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Left, true));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["NumberOfInjections"], true, 100, "TypedCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["Name"], true, 100, "ButtonCell", false, string.Empty));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["Type"], true, 100, "TypedCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["ConcentrationLevel"], true, 100, "ConcentrationLevelCell", "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["SpikeGroup"], true, 100, "TypedCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["Position"], true, 100, "TypedCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["InjectVolume"], true, 100, "TypedCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["InstrumentMethodName"], true, 100, "MethodCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["ProcessingMethodName"], true, 100, "MethodCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["Status"], true, 100, "TypedCell", true, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["InjectTime"], true, 100, "TypedCell", true, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["Guid"], true, 100, "TypedCell", true, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["Weight"], true, 100, "TypedCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["DilutionFactor"], true, 100, "TypedCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["IstdAmount"], true, 100, "TypedCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["NumberOfReinjections"], true, 100, "TypedCell", true, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["ReplicateId"], true, 100, "TypedCell", false, "_BindingValue"));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["Comment"], true, 100, "TypedCell", false, "_BindingValue"));

      // Same fallback as the chromatogram caption: if the resource string is missing, the key is
      // used as the header.
      columnHeader = Mivotor.Chromeleon.Data.Properties.SequenceResources.ResourceManager.GetString(SequenceEditorControl.ColumnsSetupMixin.ColumnNameSingleInjectionLocked) == null
        ? SequenceEditorControl.ColumnsSetupMixin.ColumnNameSingleInjectionLocked
        : Mivotor.Chromeleon.Data.Properties.SequenceResources.ResourceManager.GetString(SequenceEditorControl.ColumnsSetupMixin.ColumnNameSingleInjectionLocked);
      ColumnVisibilityManagement.Add(new ColumnInfo(columnHeader, SequenceEditorControl.ColumnsSetupMixin.ColumnNameSingleInjectionLocked, SequenceEditorControl.ColumnsSetupMixin.ColumnNameSingleInjectionLocked,
        true, 100, false, "Static", null, Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Left, true));
      ColumnVisibilityManagement.Add(new ColumnInfo(fields["AutoDilutionRatio"], false, 100, "TypedCell", true, "_BindingValue"));
      if (sequenceLayout != null)
      {
        var samples = sequenceLayout.Samples;
        // An indexer lookup below returns null for a mapping name the sample list doesn't expose,
        // and AddField then adds no column.
        PropertyDescriptorCollection properties = ((ITypedList)samples).GetItemProperties(null);
        // ContainsField prevents a second column for fields already added by the fixed list above.
        foreach (IField field in sequenceLayout.Fields)
        {
          // not already present in our ColumnVisibilityManagement list
          if (!ContainsField(field))
          {
            // add to columnManagement
            AddField(field, properties[field.MappingName]);
          }
        }

        foreach (IField field in samples.CustomFields)
        {
          // not already present in our ColumnVisibilityManagement list
          if (!ContainsField(field))
          {
            AddField(field, properties[field.MappingName]);
          }
        }
      }
    }

    /// <summary>
    /// Clone constructor
    /// </summary>
    private SequenceLayoutColumnManagement(SequenceLayoutColumnManagement colManagement)
      : base(colManagement)
    {
      m_ReportColumns = colManagement.m_ReportColumns;
    }

    /// <summary>
    /// Sets or returns the list of available report columns.
    /// </summary>
    internal ReportColumnCollection ReportColumns
    {
      get { return m_ReportColumns; }
      set { m_ReportColumns = value; }
    }

    /// <summary>
    /// Create a sequence editor compatible column management, taking the custom columns of the sequence's stored layout into account.
    /// </summary>
    public string CreateSequenceEditorColumnManagement(ISequence sequence, int defaultHeaderRowHeight,
      int defaultTableRowHeight)
    {
      try
      {
        SequenceEditorViewLayout sequenceEditorColManagement = SequenceEditorViewLayout.LoadLayout(sequence);
        // Only custom columns of the stored layout are used to override columns here.
        List<ColumnInfo> customColumnVisibilityManagement = sequenceEditorColManagement.ColumnVisibilityManagement.Where(c => c.IsCustom).ToList();
        var columnManager = new SequenceEditorViewLayout
                            {
                              FrozenColumns = FrozenColumns,
                              HeaderRowHeight = HeaderRowHeight > 0 ? HeaderRowHeight : defaultHeaderRowHeight,
                              TableRowHeight = TableRowHeight > 0 ? TableRowHeight : defaultTableRowHeight
                            };
        foreach (IColumnVisibilityManagement visMgmt in ColumnVisibilityManagement)
        {
          ColumnInfo curColInfo = null;
          if (visMgmt.IsCustom)
          {
            // A stored custom column with the same header (case-insensitive) but a different
            // original name replaces ours. It is copied field by field so the stored layout's
            // definition wins.
            var colInfo = customColumnVisibilityManagement.FirstOrDefault(cf => string.Equals(cf.HeaderText, visMgmt.HeaderText, StringComparison.OrdinalIgnoreCase) && !string.Equals(cf.OriginalName, visMgmt.OriginalName, StringComparison.OrdinalIgnoreCase));
            if (colInfo != null)
            {
              m_Logger.InfoFormat("Found custom field column with matching header name but different original name: '{0}'", colInfo.HeaderText);
              curColInfo = new ColumnInfo(colInfo.HeaderText, colInfo.OriginalName, colInfo.Description, colInfo.Visible, colInfo.Width, colInfo.IsCustom, colInfo.CellType, colInfo.CellFont, colInfo.HorizontalAlignment, colInfo.ReadOnly);
            }
          }
          // only clone columns that aren't overwritten by custom columns from the Sequence Editor compatible column managemnt.
          if (curColInfo == null)
            curColInfo = visMgmt.Clone() as ColumnInfo;

          // add the layout to the new configuration management to be written out.
          columnManager.ColumnVisibilityManagement.Add(curColInfo);
        }
        // This assigns the same collection instance, not a copy of it.
        columnManager.ReportColumns = ReportColumns;
        return SequenceEditorViewLayout.SaveLayout(columnManager);
      }
      catch (Exception ex)
      {
        m_Logger.Error("Failed to create a sequece editor compatible version of the column management", ex);
      }
      // Callers get an empty string when loading, building or saving fails; the error is only
      // logged.
      return string.Empty;
    }

    /// <summary>
    /// Create a sequence editor compatible column management based on the data-independent information.
    /// </summary>
    public string CreateSequenceEditorColumnManagement(int defaultHeaderRowHeight, int defaultTableRowHeight)
    {
      string colBytes = string.Empty;
      try
      {
        var columnManager = new SequenceEditorViewLayout
                            {
                              FrozenColumns = FrozenColumns,
                              HeaderRowHeight = HeaderRowHeight > 0 ? HeaderRowHeight : defaultHeaderRowHeight,
                              TableRowHeight = TableRowHeight > 0 ? TableRowHeight : defaultTableRowHeight
                            };
        foreach (IColumnVisibilityManagement visMgmt in ColumnVisibilityManagement)
        {
          var curColInfo = visMgmt.Clone() as ColumnInfo;
          columnManager.ColumnVisibilityManagement.Add(curColInfo);
        }
        columnManager.ReportColumns = ReportColumns;
        colBytes = SequenceEditorViewLayout.SaveLayout(columnManager);
      }
      catch (Exception ex)
      {
        m_Logger.Error("Failed to create a sequece editor compatible version of the column management", ex);
      }
      // Stays empty if SaveLayout or anything before it throws.
      return colBytes;
    }

    /// <summary>
    /// Get the cell type (converter type) for the given field based on the property descriptor from the bounded sample properties collection
    /// </summary>
    /// <param name="field">field for which the matching converter type is determined</param>
    /// <param name="propDesc">associated prop descriptor from the samplecollection</param>
    private string GetCellType(IField field, PropertyDescriptor propDesc)
    {
      // With no property descriptor, the cell is shown as Static.
      string cellType = "Static";
      if (propDesc != null)
      {
        // The interface is matched by its simple name only, so any interface named like IValue
        // counts.
        if (propDesc.PropertyType.GetInterface(typeof(IValue).Name) != null)
        {
          cellType = "TypedCell";
        }
        else if (propDesc.PropertyType.IsEnum)
        {
          cellType = "EnumCell";
        }
        else
        {
          cellType = "Static";
        }
      }
      return cellType;
    }

    /// <summary>
    /// Reads the column management from a stream
    /// </summary>
    /// <param name="source">The data source.</param>
    public override void ReadFrom(ICmSerializationSource source)
    {
      base.ReadFrom(source);
      if (ColumnVisibilityManagement == null)
        return;
      // Layouts saved with an Identification column have it removed after reading, so it never
      // reaches the grid.
      var identificationCol = ColumnVisibilityManagement.FirstOrDefault(col => !string.IsNullOrEmpty(col.OriginalName) && col.OriginalName.Equals("Identification"));
      if (identificationCol != null)
        // support older CMs which still have the identification column added
        ColumnVisibilityManagement.Remove(identificationCol);
    }

    /// <summary>
    /// Adds the prop desc to the column management collection.
    /// </summary>
    /// <param name="field">field</param>
    /// <param name="propDesc">propDesc</param>
    protected void AddField(IField field, PropertyDescriptor propDesc)
    {
      // Fields without a property descriptor get no column.
      if (propDesc != null)
      {
        // default to no custom cell.
        string cellType;
        // Stays empty for enum and static cells; only IValue properties are bound via the binding
        // suffix.
        string gridBindingName = string.Empty;
        if (propDesc.PropertyType.GetInterface(typeof(IValue).Name) != null)
        {
          cellType = "TypedCell";
          // The binding name will be assigned once the columns are added to the grid control.
          // This is neccesary because we use the OriginalName to look up the property descriptor from the sample list and
          // the custom fiels on sample level are not available when we want to add them.
          gridBindingName = "_BindingValue";
        }
        else if (propDesc.PropertyType.IsEnum)
        {
          cellType = "EnumCell";
        }
        else
        {
          cellType = "Static";
        }

        // New columns are visible, 100 wide, and go to the end of the list.
        ColumnVisibilityManagement.Add(new ColumnInfo(field, true, 100, cellType, gridBindingName));
      }
    }

    /// <summary>
    /// Updates the grid.
    /// </summary>
    /// <param name="gridCtrl">grid control</param>
    /// <param name="data">data</param>
    public override void UpdateGrid(Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl gridCtrl, ISequenceLayout data)
    {
      if (data != null)
      {
        IProcedureSampleList samples = data.Samples;

        // Every update call is matched in the finally block, so the grid is resumed even if an
        // exception is thrown.
        gridCtrl.BeginUpdate();
        gridCtrl.SuspendLayout();
        try
        {
          // add not yet shown custom columns
          PropertyDescriptorCollection properties = ((ITypedList)samples).GetItemProperties(null);

          // create 'Custom' columns for all custom fields and the missing sample level fields
          foreach (IField field in samples.CustomFields)
          {
            if (!ContainsField(field))
            {
              // Added before the lookup below, so that lookup finds the new column when a
              // descriptor exists.
              AddField(field, properties[field.MappingName]);
            }
            // update field info
            ColumnInfo colInfo = ColumnVisibilityManagement.FirstOrDefault(colInfo1 => colInfo1.OriginalName == field.MappingName) as ColumnInfo;
            var propDesc = properties.Find(field.MappingName, true);
            if (colInfo != null && propDesc != null)
            {
              if (string.IsNullOrEmpty(colInfo.GridBindingName))
              {
                // The binding name is the original name plus the suffix. For example, "X" becomes
                // "X_BindingValue".
                colInfo.GridBindingName = colInfo.OriginalName + "_BindingValue";
              }
              if (string.IsNullOrEmpty(colInfo.CellType))
              {
                // Only filled in when empty, so a cell type from a saved layout is kept.
                colInfo.CellType = GetCellType(field, propDesc);
              }
              // The header is always rebuilt from the field's short name with the custom prefix,
              // overwriting any saved header text.
              colInfo.HeaderText = Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager.ColumnVisibilityManagement.CustomColumnPrefix + field.ShortName;

              // Types are copied only when the field is first attached; later type changes come
              // through UpdateColumnInfoType.
              if (colInfo.Field == null)
              {
                colInfo.Field = field;
                var typeCollection = new Collection<TypeInformation>();
                foreach (var typeInfo in colInfo.Field.TypeDefinitionCollection)
                {
                  typeCollection.Add(new TypeInformation(typeInfo.Key, typeInfo.Value));
                }
                colInfo.Types = typeCollection;
              }
            }
          }

          foreach (PropertyDescriptor prop in properties)
          {
            IField field = null;
            // Only properties that are also layout fields get a column; other sample properties
            // are ignored.
            if (data.Fields.Contains(prop.Name))
            {
              field = data.Fields[prop.Name];
            }

            if (field != null)
            {
              // it's possible that the column has already been added as custom
              // column.
              if (!gridCtrl.TableDescriptor.Columns.Contains(field.ShortName)
                  // 'Category' is now in CustomFields
                  && !field.MappingName.Equals("Category")
                  && !field.MappingName.Equals("Identification")
                  )
              {
                IColumnVisibilityManagement colInfo = ColumnVisibilityManagement.FirstOrDefault(colInfo1 => colInfo1.OriginalName == field.MappingName);
                if (colInfo == null)
                {
                  // create cell type info
                  AddField(field, prop);
                }
              }
            }
          }

          // remove columns not part of the current sample list anymore and add new columns to the gridcontrols.
          for (int iterator = ColumnVisibilityManagement.Count - 1; iterator >= 0; iterator--)
          {
            var colInfo = ColumnVisibilityManagement[iterator] as ColumnInfo;
            if (colInfo != null)
              if (colInfo.OriginalName == "Identification")
              {
                ColumnVisibilityManagement.RemoveAt(iterator);
              }
              else if ((colInfo.OriginalName != SequenceEditorControl.ColumnsSetupMixin.ChromatogramPlotCellType) && (colInfo.OriginalName != SequenceEditorControl.ColumnsSetupMixin.ColumnNameSingleInjectionLocked) && (ReportColumns[colInfo.OriginalName] == null) && !data.Fields.Contains(colInfo.OriginalName) && !data.CustomFields.Contains(colInfo.OriginalName))
              {
                ColumnVisibilityManagement.RemoveAt(iterator);
              }
          }

          // FrozenColumns is 1-based: with FrozenColumns 3 the third entry's original name becomes
          // the frozen column. Entries that aren't ColumnInfo still advance the index.
          int index = 1;
          // 0 means nothing frozen, so any previous frozen column is cleared.
          if (FrozenColumns == 0)
          {
            gridCtrl.TableDescriptor.FrozenColumn = string.Empty;
          }
          // Columns are re-added in list order below, so the list order becomes the grid order.
          gridCtrl.TableDescriptor.VisibleColumns.Clear();
          foreach (IColumnVisibilityManagement visMgmt in ColumnVisibilityManagement)
          {
            var colInfo = visMgmt as ColumnInfo;
            if (colInfo != null)
            {
              // Report columns draw themselves. All other columns go through AddColumnInfo.
              var repColumn = ReportColumns[colInfo.OriginalName];
              if (repColumn != null)
              {
                // report column
                repColumn.UpdateGrid(gridCtrl.TableDescriptor.VisibleColumns.Count, gridCtrl, colInfo.Visible);
                repColumn.UpdateHeaderText(string.Empty, gridCtrl, null, null, false);
              }
              else
              {
                // property column (method, type etc.)
                AddColumnInfo(gridCtrl, colInfo, colInfo.Visible);
              }

              // sample or report column
              UpdateColumnInfoType(gridCtrl, data, colInfo);

              // read back the frozen column name from the grid (as it adapts to moved columns...)
              if (index == FrozenColumns)
              {
                gridCtrl.TableDescriptor.FrozenColumn = colInfo.OriginalName;
              }
            }
            index++;
          }

          // A height of 0 or less leaves the grid's current height unchanged.
          if (HeaderRowHeight > 0)
            gridCtrl.Table.DefaultColumnHeaderRowHeight = HeaderRowHeight;

          if (TableRowHeight > 0)
            gridCtrl.Table.DefaultRecordRowHeight = TableRowHeight;
        }
        finally
        {
		  // IR-25444
          gridCtrl.Table.CurrentRecordManager.Reinititalize();
          gridCtrl.ResumeLayout();
          gridCtrl.EndUpdate(true);
          gridCtrl.Refresh(); // IR-23859
        }
      }
    }

    /// <summary>
    /// Updates the type information of the column from the matching sample field.
    /// </summary>
    protected override void UpdateColumnInfoType(Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl gridCtrl, ISequenceLayout sequenceLayout, ColumnInfo colInfo)
    {
      if (sequenceLayout != null)
      {
        var samples = sequenceLayout.Samples;
        IField field = null;
        // Types come from the sample list's fields, matched by original name. Columns with no
        // matching field keep their existing types.
        if (samples.Fields.Contains(colInfo.OriginalName))
        {
          field = samples.Fields[colInfo.OriginalName];
        }

        if (field != null)
        {
          var typeCollection = new Collection<TypeInformation>();
          foreach (var typeInfo in field.TypeDefinitionCollection)
          {
            typeCollection.Add(new TypeInformation(typeInfo.Key, typeInfo.Value));
          }
          colInfo.Types = typeCollection;
        }
      }
    }

    /// <summary>
    /// Whether a column of the layout shows <paramref name="field"/> (a column is kept under its field's mapping name).
    /// </summary>
    private bool ContainsField(IField field)
    {
      return ColumnVisibilityManagement.Any(column => column.OriginalName == field.MappingName);
    }

    /// <summary>
    /// Puts the column <paramref name="colInfo"/> on the grid: its descriptor (bound to the column's binding name; the
    /// chromatogram plot and the locked injection columns show no field of the samples and are unbound) takes the
    /// column's header, width, cell type, font, alignment and read-only state; a visible column is shown after the
    /// columns shown so far.
    /// </summary>
    private static void AddColumnInfo(Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl gridCtrl, ColumnInfo colInfo, bool visible)
    {
      var descriptor = gridCtrl.TableDescriptor;
      string mappingName = string.IsNullOrEmpty(colInfo.GridBindingName) ? colInfo.OriginalName : colInfo.GridBindingName;
      var column = descriptor.Columns[colInfo.OriginalName];
      if (column == null)
      {
        column = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor(colInfo.OriginalName, mappingName, colInfo.HeaderText);
        descriptor.Columns.Add(column);
      }
      bool unbound = colInfo.OriginalName == SequenceEditorControl.ColumnsSetupMixin.ChromatogramPlotCellType
                     || colInfo.OriginalName == SequenceEditorControl.ColumnsSetupMixin.ColumnNameSingleInjectionLocked;
      if (unbound && !descriptor.UnboundFields.Contains(mappingName))
      {
        descriptor.UnboundFields.Add(mappingName);
      }
      column.MappingName = mappingName;
      column.HeaderText = colInfo.HeaderText;
      if (colInfo.Width > 0)
      {
        column.Width = colInfo.Width;
      }
      column.ReadOnly = colInfo.ReadOnly;
      if (!string.IsNullOrEmpty(colInfo.CellType))
      {
        column.Appearance.AnyRecordFieldCell.CellType = colInfo.CellType;
      }
      if (colInfo.CellFont != null)
      {
        column.Appearance.AnyRecordFieldCell.Font = colInfo.CellFont;
      }
      column.Appearance.AnyRecordFieldCell.HorizontalAlignment = colInfo.HorizontalAlignment;
      if (visible && !descriptor.VisibleColumns.Contains(colInfo.OriginalName))
      {
        descriptor.VisibleColumns.Add(colInfo.OriginalName);
      }
    }

    /// <summary>
    /// Creates a deep copy of the object.
    /// </summary>
    /// <returns>A copy of the object.</returns>
    public override object Clone()
    {
      // Copying is done by the copy constructor. m_ReportColumns is passed on there, so the copy
      // shares the same report column collection instance.
      return new SequenceLayoutColumnManagement(this);
    }
  }
}
