/*
 * Configures the Syncfusion grouping grid of a SequenceEditorViewControl for editing an injection
 * list, using static extension helpers that share fixed name tables. SetUpCustomCellTypes
 * registers cell models under string keys, and the column builders later put those keys into
 * CellType, so each key a column uses needs a model registered under it there. Bound columns come
 * from the list's ITypedList properties and are built as type-system, custom-field or plain
 * columns; AssignUnboundColumns and SetUpChromatogramColumn then insert extra columns by position.
 * The remaining helpers serve grid handlers and commands: tool tips, read-only state, selection
 * counting, row-to-source mapping and sizing.
 */
using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.SequenceEditorControl.CellTypes;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Holds no instance state: every table below is static and shared by all editor controls in
    /// the process, and m_CellDictionary, though not readonly, is only read in this class.
    /// </summary>
    internal static class ColumnsSetupMixin
    {
        /// <summary>
        /// Keys under which SetUpCustomCellTypes registers cell models in the table model's
        /// CellModels; a column descriptor picks its renderer by setting CellType to one of these
        /// strings.
        /// </summary>
        private static readonly string m_TypedCell = "TypedCell";
        private static readonly string m_MethodCell = "MethodCell";
        private static readonly string m_ConcentrationLevelBoxCell = "ConcentrationLevelCell";

        private static readonly string m_ChromatogramPlotCellType = "ChromatogramPlot";
        private static readonly string m_RowHeaderCellType = "GridRowHeader";
        private static readonly string m_FilterCellType = "GridMultiSelectFilter";
        private static readonly string m_ValidatedStringCellType = "ValidatedStringCell";
        private static readonly string m_DelegatedParseResultCellType = "DelegatedParseResultCell";
        private static readonly string m_InjectionStatusCell = "InjectionStatusCell";
        private static readonly string m_TypedTextCell = "TypedTextCell";

        /// <summary>
        /// Property names that get a plain column bound straight to the property; AssignBoundColumn
        /// consults this list only after MakeColumnDescriptorFromTypeSystem has returned null.
        /// </summary>
        private static readonly string[] m_NotChromeleonTypeSystem = { ColumnNameInjectionName, ColumnNameIdentification, ColumnNameChromatogramPlot, ColumnNameIsRetentionTimeStandard };
        /// <summary>
        /// Columns that stay read-only whatever the control's ReadOnly flag;
        /// UpdateColumnsReadOnlyState skips them, so switching the control to editable never
        /// unlocks them.
        /// </summary>
        private static readonly string[] m_ReadOnlyColumns = { ColumnNameInjectTime, ColumnNameSingleInjectionLocked, ColumnNameGuid, ColumnNameNumberOfReinjections, ColumnNameAutoDilutionRatio };
        /// <summary>
        /// For these columns UpdateToolTips replaces a non-empty field tool tip with the cell's own
        /// text when that text is not empty.
        /// </summary>
        private static readonly string[] m_GenericToolTipColumns = { ColumnNameInjectionName, ColumnNameInstrumentMethod, ColumnNameProcessingMethod, ColumnNameInjectTime, ColumnNameComment, ColumnNameSpikeGroup };
        /// <summary>
        /// Columns added to TableDescriptor.Columns but kept out of VisibleColumns.
        /// ColumnNameRetentionTimeStandard returns the same string as
        /// ColumnNameIsRetentionTimeStandard, so the checkbox column built for that name in
        /// AssignBoundColumn is hidden too.
        /// </summary>
        private static readonly string[] m_HideColumns =
        {
            ColumnNameGuid, ColumnNameAutoDilutionRatio, ColumnNameRetentionTimeStandard
        };

        /// <summary>
        /// Property names AssignBoundColumns skips entirely, so no column descriptor of any kind is
        /// created for them.
        /// </summary>
        private static readonly string[] m_SuppressedAssignmentColumns =
        {
            ColumnNameIdentification, ColumnNameCategory
        };

        public static string AsePositionCellType => "AsePositionCell";
        public static string ColumnNameReplicateId => "ReplicateId";

        public static string TypedCell => m_TypedCell;
        public static string RowHeaderCellType => m_RowHeaderCellType;

        public static string FilterCellType => m_FilterCellType;

        public static string ChromatogramPlotCellType => m_ChromatogramPlotCellType;

        /// <summary>
        /// Shares its string with the chromatogram cell type, so the plot column's Name,
        /// MappingName and CellType are all the same text.
        /// </summary>
        public static string ColumnNameChromatogramPlot => m_ChromatogramPlotCellType;
        public static string ColumnNameInjectVolume => @"InjectVolume";
        public static string ColumnNameInjectionName => @"Name";
        public static string ColumnNameProcessingMethod => @"ProcessingMethodName";
        public static string ColumnNameInstrumentMethod => @"InstrumentMethodName";
        public static string ColumnNameStatus => @"Status";
        public static string ColumnNameIsRetentionTimeStandard => @"IsRetentionTimeStandard";
        public static string ColumnNameConcentrationLevel => @"ConcentrationLevel";
        /// <summary>
        /// Maps each unbound column name to the VisibleColumns index it is inserted at; when fewer
        /// columns are visible than that index, the column is appended instead.
        /// </summary>
        private static readonly Dictionary<string, int> m_UnboundColumns = new Dictionary<string, int>()
        {
            { ColumnNameSingleInjectionLocked, 9 },
        };

        /// <summary>
        /// Suffix added to a type-system field's mapping name to form the descriptor's binding
        /// path, while the column's Name stays the plain mapping name; IsColumnName removes it
        /// again when names are compared.
        /// </summary>
        private static readonly string m_SubPropertyAccess = "_BindingValue";
        /// <summary>
        /// Per-column cell type overrides for type-system fields, keyed by property name; a field
        /// not listed here gets TypedCell or TypedTextCell from GetBaseCustomTypedCell.
        /// </summary>
        private static Dictionary<string, string> m_CellDictionary = new Dictionary<string, string>()
        {
            {ColumnNamePosition, m_ValidatedStringCellType },
            {ColumnNameProcessingMethod, m_MethodCell},
            {ColumnNameInstrumentMethod, m_MethodCell },
            {ColumnNameConcentrationLevel, m_ConcentrationLevelBoxCell },
            {ColumnNameInjectVolume, m_DelegatedParseResultCellType},
            {ColumnNameStatus, m_InjectionStatusCell }
        };

        /// <summary>
        /// Width given to the chromatogram plot column; OptimizeColumnWidths leaves it unreset.
        /// </summary>
        private static readonly int m_DefaultColumnWidth = 100;

        public static string SubPropertyAccess => m_SubPropertyAccess;

        public static string ColumnNamePosition => @"Position";
        public static string ColumnNameInjectionType => @"Type";
        public static string ColumnNameIdentification => @"Identification";
        public static string ColumnNameInjectTime => @"InjectTime";
        public static string ColumnNameCategory => @"Category";
        public static string ColumnNameWeight => @"Weight";
        public static string ColumnNameDilutionFactor => @"DilutionFactor";
        public static string ColumnNameIstdAmount => @"IstdAmount";
        public static string ColumnNameComment => @"Comment";
        public static string ColumnNameSpikeGroup => @"SpikeGroup";
        public static string ColumnNameCellPosition => @"CellPosition";
        public static string ColumnNameVialPosition => @"VialPosition";
        public static string ColumnNameSingleInjectionLocked => @"SingleInjectionLocked";
        public static string ColumnNameGuid => @"Guid";
        public static string ColumnNameNumberOfReinjections => @"NumberOfReinjections";
        public static string ColumnNameAutoDilutionRatio => @"AutoDilutionRatio";
        public static string ColumnNameRetentionTimeStandard => @"IsRetentionTimeStandard";

        /// <summary>
        /// Text limit set on the plain property columns built in AssignBoundColumn, separate from
        /// the limits GetMaxTextLength reads.
        /// </summary>
        private static readonly int m_InjectionNameMaxLength = 255;

        /// <summary>
        /// Registers each cell model under its key and hands the delegates to the models that use
        /// them: getMethodNames to the shared method cell, isValid to the validated-string cell
        /// used by Position, getParseResult to the parse cell used by InjectVolume and validateType
        /// to the Status cell.
        /// </summary>
        public static void SetUpCustomCellTypes(
            this SequenceEditorViewControl sequenceEditorViewControl,
            Func<string, IList<string>> getMethodNames,
            Func<string, ValidatedResult> isValid,
            Func<string, ParseResult> getParseResult,
            Func<int, bool> validateType)
        {
            // The row header gets its own model, and its cells are centred horizontally and
            // top-aligned for the whole table descriptor.
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(m_RowHeaderCellType, new SequenceEditorRowHeaderCellModel(sequenceEditorViewControl.GroupingGrid.TableModel));
            sequenceEditorViewControl.GroupingGrid.TableDescriptor.Appearance.RowHeaderCell.HorizontalAlignment = GridHorizontalAlignment.Center;
            sequenceEditorViewControl.GroupingGrid.TableDescriptor.Appearance.RowHeaderCell.VerticalAlignment = GridVerticalAlignment.Top;

            var gridMultiSelectFilterCellModel = new GridMultiSelectFilterCellModel(sequenceEditorViewControl.GroupingGrid.TableModel);
            // Only the Type and Status columns are added to the filter model as drop-down columns;
            // other filter cells keep the model's default behaviour.
            gridMultiSelectFilterCellModel.AddDropDownColumn(ColumnNameInjectionType);
            gridMultiSelectFilterCellModel.AddDropDownColumn(ColumnNameStatus);
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(m_FilterCellType, gridMultiSelectFilterCellModel);

            // Both method columns map to the one MethodCell model, so the ProcessingMethodName
            // length limit also bounds instrument method names.
            var procMethodNameMaxLength = GetMaxTextLength("ProcessingMethodName");
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(m_MethodCell, new MethodCellModel(sequenceEditorViewControl.GroupingGrid.TableModel, getMethodNames, procMethodNameMaxLength));

            var concLevelMaxLength = GetMaxTextLength("ConcentrationLevel");
            // Registered under the dictionary value instead of m_ConcentrationLevelBoxCell; both
            // hold the same string, so the key matches the CellType the ConcentrationLevel column
            // receives.
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(
                m_CellDictionary[ColumnNameConcentrationLevel],
                new ConcentrationLevelCellModel(sequenceEditorViewControl.GroupingGrid.TableModel, concLevelMaxLength));
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(m_TypedCell, new TypedCellModel(sequenceEditorViewControl.GroupingGrid.TableModel));
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(m_TypedTextCell, new TypedGridTextBoxCellModel(sequenceEditorViewControl.GroupingGrid.TableModel));
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(m_ValidatedStringCellType, new ValidatedStringCellModel(sequenceEditorViewControl.GroupingGrid.TableModel, isValid));
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(m_DelegatedParseResultCellType, new DelegatedParseResultCellModel(sequenceEditorViewControl.GroupingGrid.TableModel, getParseResult));
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(m_InjectionStatusCell, new InjectionStatusCellModel(sequenceEditorViewControl.GroupingGrid.TableModel, validateType));
            // The chromatogram model instance comes from the control instead of being created
            // here.
            sequenceEditorViewControl.GroupingGrid.TableModel.CellModels.Add(m_ChromatogramPlotCellType, sequenceEditorViewControl.ChromatogramPlotCellModel);
        }

        /// <summary>
        /// Reads the configured maximum text length of a sample property from SampleDefaults,
        /// falling back to 255 at the first missing step: name not listed, null field, no type
        /// definitions, no definition under the same name, or a definition that is not an
        /// ITypeString. For example, a string definition with MaxLength 64 gives 64, while a
        /// numeric definition gives 255.
        /// </summary>
        private static int GetMaxTextLength(string fieldName)
        {
            var maxLength = 255;

            if (!SampleDefaults.PropertyFields.Contains(fieldName))
            {
                return maxLength;
            }

            var processingMethodField = SampleDefaults.PropertyFields[fieldName];
            if (processingMethodField == null)
            {
                return maxLength;
            }

            if (processingMethodField.TypeDefinitionCollection == null)
            {
                return maxLength;
            }

            if (!processingMethodField.TypeDefinitionCollection.ContainsKey(fieldName))
            {
                return maxLength;
            }

            // The definition is looked up under the field's own name inside that field's
            // TypeDefinitionCollection.
            var maxTextField = processingMethodField.TypeDefinitionCollection[fieldName] as ITypeString;
            if (maxTextField == null)
            {
                return maxLength;
            }

            maxLength = maxTextField.MaxLength;
            return maxLength;
        }

        /// <summary>
        /// Builds the read-only plot column with sorting, filtering and grouping turned off, and
        /// places it first in both Columns and VisibleColumns, so it is the leftmost column
        /// regardless of the columns already added.
        /// </summary>
        public static void SetUpChromatogramColumn(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            var column = new GridColumnDescriptor
            {
                Name = ColumnNameChromatogramPlot,
                MappingName = ColumnNameChromatogramPlot,
                HeaderText = ColumnCaptionText.ChromatogramPlot,
                AllowFilter = false,
                AllowGroupByColumn = false,
                AllowSort = false,
                Width = m_DefaultColumnWidth,
                ReadOnly = true
            };

            column.Appearance.AnyRecordFieldCell.CellTipText = ColumnTipText.MiniPlot;
            column.Appearance.AnyRecordFieldCell.CellType = ChromatogramPlotCellType;
            column.Appearance.AnyRecordFieldCell.ShowButtons = GridShowButtons.Normal;
            column.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Top;

            //add at start of list
            sequenceEditorViewControl.GroupingGrid.TableDescriptor.Columns.Insert(0, column);
            sequenceEditorViewControl.GroupingGrid.TableDescriptor.VisibleColumns.Insert(0, column.Name);
            // Registered as an unbound field, so the grid does not bind this column to a data
            // property.
            sequenceEditorViewControl.GroupingGrid.TableDescriptor.UnboundFields.Add(column.MappingName);
        }

        /// <summary>
        /// Attaches the contained-object image list to the column found under
        /// ColumnNameInjectionName; nothing is changed when that lookup returns null. Because the
        /// column then has an image list, AdjustWidthForColumnHasIcon widens it during
        /// OptimizeColumnWidths.
        /// </summary>
        public static void InitVialIconPerInjectionType(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            var tableDescriptor = sequenceEditorViewControl.GroupingGrid.TableDescriptor;
            var injectionTypeColumn = tableDescriptor.Columns[ColumnNameInjectionName];
            if (injectionTypeColumn != null)
            {
                injectionTypeColumn.Appearance.AnyRecordFieldCell.ImageList = ContainedObjectType.ImageList;
            }
        }

        /// <summary>
        /// Right-aligns cells and header only for a numeric definition with an empty DiscreteValues
        /// list; a numeric with discrete values, or any non-numeric type, only gets a left-aligned
        /// header, and its cell alignment stays at the grid default.
        /// </summary>
        private static void AssignCellAlignment(GridColumnDescriptor gridColumnDescriptor, IField field)
        {
            // The type definition is looked up under the field's own MappingName.
            var itemNumeric = field.TypeDefinitionCollection[field.MappingName] as ITypeNumeric;
            if (itemNumeric != null && itemNumeric.DiscreteValues.Count == 0)
            {
                // Implicitly right align all numerics except discrete values, as they should be left aligned
                gridColumnDescriptor.Appearance.AnyRecordFieldCell.HorizontalAlignment = GridHorizontalAlignment.Right;
                gridColumnDescriptor.Appearance.ColumnHeaderCell.HorizontalAlignment =  GridHorizontalAlignment.Right;
            }
            else
            {
                // left align everything else, including discrete values
                gridColumnDescriptor.Appearance.ColumnHeaderCell.HorizontalAlignment = GridHorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// Picks the default cell type from the field's definition; for example, a numeric with
        /// three discrete values gets TypedCell, while a numeric with none, or any non-numeric
        /// type, gets TypedTextCell.
        /// </summary>
        private static string GetBaseCustomTypedCell(IField field)
        {
            var itemNumeric = field.TypeDefinitionCollection[field.MappingName] as ITypeNumeric;
            return (itemNumeric != null && itemNumeric.DiscreteValues.Count > 0) ? m_TypedCell : m_TypedTextCell;
        }

        /// <summary>
        /// Returns a descriptor for a type-system field whose property type implements IValue, or
        /// for a custom field, and null otherwise. A property listed in Fields whose type lacks
        /// IValue also yields null, leaving the caller free to build a plain column for it.
        /// </summary>
        private static GridColumnDescriptor MakeColumnDescriptorFromTypeSystem(IInjectionList injectionList, PropertyDescriptor propDescriptor)
        {
            GridColumnDescriptor gridColumnDescriptor = null;

            if (injectionList.Fields.Contains(propDescriptor.Name))
            {
                // GetInterface matches by the interface's simple name, so any implemented
                // interface named IValue passes this test.
                if (propDescriptor.PropertyType.GetInterface(typeof(IValue).Name) != null)
                {
                    var injectionField = injectionList.Fields[propDescriptor.Name];
                    // Column name is the field's MappingName, binding path is that name plus the
                    // suffix, and the header is the short name; a field mapped as Weight, for
                    // example, binds to Weight_BindingValue.
                    gridColumnDescriptor = new GridColumnDescriptor(injectionField.MappingName, injectionField.MappingName + SubPropertyAccess, injectionField.ShortName);

                    // An entry in m_CellDictionary overrides the type-driven default, looked up by
                    // property name rather than mapping name.
                    if (m_CellDictionary.ContainsKey(propDescriptor.Name))
                    {
                        gridColumnDescriptor.Appearance.AnyRecordFieldCell.CellType = m_CellDictionary[propDescriptor.Name];
                    }
                    else
                    {
                        gridColumnDescriptor.Appearance.AnyRecordFieldCell.CellType = GetBaseCustomTypedCell(injectionField);
                    }

                    AssignCellAlignment(gridColumnDescriptor, injectionField);
                }
            }
            else if (injectionList.CustomFields.Contains(propDescriptor.Name))
            {
                gridColumnDescriptor = CreateCustomFieldColumn(injectionList, propDescriptor.Name);

            }
            return gridColumnDescriptor;
        }

        /// <summary>
        /// Builds a column for a custom field, or returns null when the name is not a custom field.
        /// The header carries ColumnVisibilityManagement.CustomColumnPrefix before the short name,
        /// and the cell type comes from the field's type alone, never from m_CellDictionary.
        /// </summary>
        public static GridColumnDescriptor CreateCustomFieldColumn(IInjectionList injectionList, string name)
        {
            GridColumnDescriptor gridColumnDescriptor = null;

            if (injectionList.CustomFields.Contains(name))
            {
                var customField = injectionList.CustomFields[name];
                gridColumnDescriptor = new GridColumnDescriptor(
                    customField.MappingName, customField.MappingName + SubPropertyAccess, ColumnVisibilityManagement.CustomColumnPrefix + customField.ShortName);

                gridColumnDescriptor.Appearance.AnyRecordFieldCell.CellType = GetBaseCustomTypedCell(customField);

                // The add-new row shows this column as a static cell, so no custom value can be
                // entered there.
                gridColumnDescriptor.Appearance.AddNewRecordFieldCell.CellType = GridCellTypeName.Static;
                
                AssignCellAlignment(gridColumnDescriptor, customField);
            }

            return gridColumnDescriptor;
        }

        /// <summary>
        /// Builds and adds the column for one property. A type-system or custom-field column is
        /// tried first; only when none is built and the name is in m_NotChromeleonTypeSystem is a
        /// plain column bound straight to the property name. A property matching none of these gets
        /// no column.
        /// </summary>
        private static void AssignBoundColumn(this SequenceEditorViewControl sequenceEditorViewControl, PropertyDescriptor propDescriptor)
        {
            var gridColumnDescriptor = MakeColumnDescriptorFromTypeSystem(sequenceEditorViewControl.InjectionList, propDescriptor);

            if (gridColumnDescriptor == null && m_NotChromeleonTypeSystem.Any(name => name == propDescriptor.Name))
            {
                // Caption comes from ColumnCaptionText under the property name, falling back to
                // the name itself when no resource exists.
                var columnCaptionText = ColumnCaptionText.ResourceManager.GetString(propDescriptor.Name, CultureInfo.CurrentCulture) ?? propDescriptor.Name;
                gridColumnDescriptor = new GridColumnDescriptor(propDescriptor.Name, propDescriptor.Name, columnCaptionText);
                gridColumnDescriptor.Appearance.AnyRecordFieldCell.MaxLength = m_InjectionNameMaxLength;
                gridColumnDescriptor.Appearance.ColumnHeaderCell.HorizontalAlignment = GridHorizontalAlignment.Left;

                if (m_ReadOnlyColumns.Contains(propDescriptor.Name))
                {
                    gridColumnDescriptor.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
                }
                else if (propDescriptor.Name == ColumnNameIsRetentionTimeStandard)
                {
                    gridColumnDescriptor.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.CheckBox;
                    gridColumnDescriptor.Appearance.AlternateRecordFieldCell.HorizontalAlignment =
                        GridHorizontalAlignment.Center;
                    gridColumnDescriptor.Appearance.RecordFieldCell.HorizontalAlignment = GridHorizontalAlignment.Center;
                    gridColumnDescriptor.Appearance.ColumnHeaderCell.HorizontalAlignment = GridHorizontalAlignment.Center;
                }
            }

            // Settings shared by every column built here: top-aligned cells, no sorting, filtering
            // allowed.
            if (gridColumnDescriptor != null)
            {
                gridColumnDescriptor.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Top;
                gridColumnDescriptor.AllowSort = false;
                gridColumnDescriptor.AllowFilter = true; 

                // Read-only is set both on the descriptor and on the cell style. This step only
                // ever sets it; UpdateColumnsReadOnlyState is what clears it later.
                if (sequenceEditorViewControl.ReadOnly || m_ReadOnlyColumns.Contains(propDescriptor.Name))
                {
                    gridColumnDescriptor.ReadOnly = true;
                    gridColumnDescriptor.Appearance.AnyRecordFieldCell.ReadOnly = true;
                }
                
                sequenceEditorViewControl.GroupingGrid.TableDescriptor.Columns.Add(gridColumnDescriptor);

                // Hidden columns are still added to Columns; only VisibleColumns leaves them out.
                if (!m_HideColumns.Contains(gridColumnDescriptor.Name))
                {
                    sequenceEditorViewControl.GroupingGrid.TableDescriptor.VisibleColumns.Add(gridColumnDescriptor.Name);
                }
            }
        }

        /// <summary>
        /// Walks the properties that the list reports through ITypedList, in that order, so the new
        /// visible columns follow whatever was already visible. The list must implement ITypedList,
        /// since a failed cast gives null and the next call throws. Descriptors come from the
        /// injectionList argument, but AssignBoundColumn resolves fields through the control's own
        /// InjectionList.
        /// </summary>
        public static void AssignBoundColumns(this SequenceEditorViewControl sequenceEditorViewControl, IInjectionList injectionList)
        {
            var descriptorAccessor = injectionList as ITypedList;
            var propertyDescriptors = descriptorAccessor.GetItemProperties(null);

            foreach (PropertyDescriptor propDescriptor in propertyDescriptors)
            {
                if (!m_SuppressedAssignmentColumns.Contains(propDescriptor.Name))
                {
                    sequenceEditorViewControl.AssignBoundColumn(propDescriptor);
                }
            }
        }

        /// <summary>
        /// Adds the columns in m_UnboundColumns, of which there is only SingleInjectionLocked,
        /// skipped unless the global EnableLockInjections policy is on. Run it after the bound
        /// columns, because its insert index counts the columns already visible.
        /// </summary>
        public static void AssignUnboundColumns(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            foreach (var kvp in m_UnboundColumns)
            {
                if (kvp.Key == ColumnNameSingleInjectionLocked && !LogonData.GlobalPolicies.EnableLockInjections)
                {
                    continue;
                }
                var fieldName = kvp.Key;
                // Caption comes from SequenceResources, not ColumnCaptionText, with the field name
                // as fallback.
                var columnCaptionText = SequenceResources.ResourceManager.GetString(fieldName, CultureInfo.CurrentCulture) ?? fieldName;
                var column = new GridColumnDescriptor(fieldName, fieldName, columnCaptionText)
                {
                    Appearance =
                    {
                        ColumnHeaderCell =
                        {
                            HorizontalAlignment = GridHorizontalAlignment.Left
                        },
                        AnyRecordFieldCell =
                        {
                            VerticalAlignment = GridVerticalAlignment.Top
                        }
                    },
                    AllowSort = false,
                    AllowFilter = true
                };
                
                // SingleInjectionLocked is in m_ReadOnlyColumns, so this branch always runs for it
                // and its cell is static whatever the control's mode.
                if (sequenceEditorViewControl.ReadOnly || m_ReadOnlyColumns.Contains(fieldName))
                {
                    column.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
                    column.ReadOnly = true;
                    column.Appearance.AnyRecordFieldCell.ReadOnly = true;
                }

                column.Appearance.AnyRecordFieldCell.CellTipText =
                    ColumnTipText.ResourceManager.GetString(fieldName, CultureInfo.CurrentCulture) ?? string.Empty;
                sequenceEditorViewControl.GroupingGrid.TableDescriptor.Columns.Add(column);
                if (!m_HideColumns.Contains(column.Name))
                {
                    // Example: with 12 visible columns the entry with index 9 is inserted there
                    // and becomes the tenth visible column; with 7 visible it is appended as the
                    // eighth.
                    if (kvp.Value < sequenceEditorViewControl.GroupingGrid.TableDescriptor.VisibleColumns.Count)
                    {
                        sequenceEditorViewControl.GroupingGrid.TableDescriptor.VisibleColumns.Insert(kvp.Value, column.Name);
                    }
                    else
                    {
                        sequenceEditorViewControl.GroupingGrid.TableDescriptor.VisibleColumns.Add(column.Name);
                    }
                }
                // Registered as an unbound field, like the plot column, so the grid does not look
                // for a bound property for it.
                sequenceEditorViewControl.GroupingGrid.TableDescriptor.UnboundFields.Add(column.MappingName);
            }
        }

        /// <summary>
        /// Sets the tip of a record field cell from the column's field definition or resources,
        /// then overrides it with time-zone text for date-time values or with the cell's own text
        /// for columns in m_GenericToolTipColumns. The tip is written only when non-empty, so an
        /// empty result keeps any CellTipText the column's appearance already supplied.
        /// </summary>
        public static void UpdateToolTips(IInjectionList injectionList, GridTableCellStyleInfoEventArgs gridTableCellStyleInfoEventArgs)
        {
            //No tool tips for read only mode
            if (gridTableCellStyleInfoEventArgs.Style.TableCellIdentity.Table.TableModel.ReadOnly ||
                injectionList != null && injectionList.Count > 0 && injectionList[0].DataSource == null)
            {
                gridTableCellStyleInfoEventArgs.Style.CellTipText = string.Empty;
                return;
            }

            if (IsRecordCell(gridTableCellStyleInfoEventArgs.TableCellIdentity.TableCellType) && injectionList != null)
            {
                string toolTip;
                string  columnName = gridTableCellStyleInfoEventArgs.TableCellIdentity.Column.Name;
                // Type-system fields are tried first, then custom fields, then a ColumnTipText
                // resource keyed by column name, which may be null.
                if (injectionList.Fields.Contains(columnName))
                {
                    var typeField = injectionList.Fields[columnName];
                    toolTip = TypeSystemToolTipHelper.GenerateTypeSystemToolTip(typeField);
                }
                else if (injectionList.CustomFields.Contains(columnName))
                {
                    var customField = injectionList.CustomFields[columnName];
                    toolTip = TypeSystemToolTipHelper.GenerateTypeSystemToolTip(customField);
                }
                else
                {
                    toolTip = ColumnTipText.ResourceManager.GetString(columnName, CultureInfo.CurrentCulture);
                }

                var displayElement = gridTableCellStyleInfoEventArgs.Style.TableCellIdentity.DisplayElement;
                var record = displayElement.GetRecord();
                if (record != null)
                {
                    var recordValue = record.GetValue(columnName);

                    if (recordValue != null)
                    {
                        // A DateTimeOffsetValue whose Value is set replaces the tip outright, even
                        // when no base tip was found: an unknown time zone gets a fixed message,
                        // anything else its local-time rendering.
                        var dateTimeValue = recordValue as DateTimeOffsetValue;
                        if (dateTimeValue != null && dateTimeValue.Value != null)
                        {
                            if (dateTimeValue.UnknownTimeZone)
                            {
                                toolTip = Properties.Resources.UnknownTimeZoneOffsetTooltip;
                            }
                            else
                            {
                                toolTip = dateTimeValue.Value.Value.GetLocalTimeTooltip();
                            }
                        }
                        else
                        {
                            // A listed column switches to its value's text only when a base tip
                            // exists; for example, a Comment cell holding "rinse twice" shows
                            // "rinse twice", while an empty comment keeps the field tip.
                            if (!string.IsNullOrEmpty(toolTip))
                            {
                                var recordStringValue = recordValue.ToString();
                                if (!string.IsNullOrEmpty(recordStringValue) && m_GenericToolTipColumns.Contains(columnName))
                                {
                                    toolTip = recordStringValue;
                                }
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(toolTip))
                {
                    gridTableCellStyleInfoEventArgs.Style.CellTipText = toolTip;
                }
            }
        }

        /// <summary>
        /// Clears tips on add-new row cells and group captions unconditionally, and on record row
        /// headers only when the first injection has no DataSource; every other cell type keeps its
        /// tip.
        /// </summary>
        public static void SuppressCellToolTips(GridTableCellStyleInfoEventArgs e, IInjectionList InjectionList)
        {
            var tableCellType = e.TableCellIdentity.TableCellType;
            switch (tableCellType)
            {
                // New Injection Row
                case GridTableCellType.AddNewRecordFieldCell:
                case GridTableCellType.AddNewRecordRowHeaderCell:
                // Group By Captions.
                case GridTableCellType.GroupCaptionCell:
                    e.Style.CellTipText = string.Empty;
                    break;
                case GridTableCellType.RecordRowHeaderCell:
                case GridTableCellType.AlternateRecordRowHeaderCell:
                    if (InjectionList != null && InjectionList.Count > 0 && InjectionList[0].DataSource == null)
                    {
                        e.Style.CellTipText = string.Empty;
                    }
                    break;
            }
        }

        public static bool IsRecordCell(GridTableCellType gridTableCellType)
        {
            return gridTableCellType == GridTableCellType.RecordFieldCell
                   || gridTableCellType == GridTableCellType.AlternateRecordFieldCell;
        }

        public static bool IsRecordHeaderCell(GridTableCellType gridTableCellType)
        {
            return gridTableCellType == GridTableCellType.RecordRowHeaderCell
                   || gridTableCellType == GridTableCellType.AlternateRecordRowHeaderCell;
        }

        /// <summary>
        /// True for the row header as well as the field cells of both normal and alternate record
        /// rows.
        /// </summary>
        public static bool IsRecordRow(GridTableCellType gridTableCellType)
        {
            return IsRecordHeaderCell(gridTableCellType) || IsRecordCell(gridTableCellType);
        }

        public static bool IsAddNewRecordRow(GridTableCellType gridTableCellType)
        {
            return gridTableCellType == GridTableCellType.AddNewRecordFieldCell
                || gridTableCellType == GridTableCellType.AddNewRecordRowHeaderCell;
        }

        /// <summary>
        /// Reports whether the selected rows form more than one block. Ranges are walked in list
        /// order, expecting each row to be exactly one past the previous; the first gap returns
        /// true. For example, ranges 3-5 and 8-9 expect 6 after row 5, meet 8 and return true,
        /// while adjacent ranges 3-4 and 5-6 count as one block and give false. An empty selection
        /// gives false.
        /// </summary>
        public static bool HasMultiSelectAreas(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            var gridRangeInfoList = sequenceEditorViewControl.GroupingGrid.TableControl.Selections.GetSelectedRows(true, true);

            var maxrow = gridRangeInfoList.Count > 0 ? gridRangeInfoList[0].Top : 0;
            foreach (GridRangeInfo gridRangeInfo in gridRangeInfoList)
            {
                for (int i = gridRangeInfo.Top; i <= gridRangeInfo.Bottom; i++)
                {
                    if (i == maxrow)
                        maxrow++;
                    else
                        return true;
                }
            }
            return false;
        }

        public static void OptimizeRowHeights(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            // Very Important First resize the header.
            sequenceEditorViewControl.GroupingGrid.TableModel.RowHeights.ResizeToFit(GridRangeInfo.Table());
            // After every row in the table is fitted, the top row of GridCellsRange is fitted once
            // more on its own.
            sequenceEditorViewControl.GroupingGrid.TableModel.RowHeights.ResizeToFit(GridRangeInfo.Row(sequenceEditorViewControl.GroupingGrid.TableControl.GridCellsRange.Top));
        }
        /// <summary>
        /// Resets each column's width except the plot column's, fits widths to content, then widens
        /// columns that show images. The work sits between BeginUpdate and EndUpdate(true), so
        /// drawing is deferred until the end.
        /// </summary>
        public static void OptimizeColumnWidths(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            sequenceEditorViewControl.GroupingGrid.TableControl.BeginUpdate();
            foreach (var column in sequenceEditorViewControl.GroupingGrid.TableDescriptor.Columns)
            {
                //if the column is the chromatogram plot we don't want to reset its width
                if (column != null && column.Name != ColumnNameChromatogramPlot)
                {
                    column.ResetWidth();
                }

                // This fit runs over the whole table on every pass of the loop, right after that
                // column's reset.
                sequenceEditorViewControl.GroupingGrid.TableControl.Model.ColWidths.ResizeToFit(GridRangeInfo.Table());
                // The image width is added after fitting, so a column with an image list ends up
                // that much wider than its fitted content.
                AdjustWidthForColumnHasIcon(column);
            }
            sequenceEditorViewControl.GroupingGrid.TableControl.EndUpdate(true);
        }

        /// <summary>
        /// True only when the current cell's row is a record, as opposed to a caption, add-new row
        /// or other display element. The current row index is used directly as an index into
        /// DisplayElements.
        /// </summary>
        public static bool IsRecordRowSelected(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            var currentCell = sequenceEditorViewControl.GroupingGrid.TableControl.GetNestedCurrentCell();
            var element = ((Table)sequenceEditorViewControl.GroupingGrid.Table).DisplayElements[currentCell.RowIndex];
            if (element == null)
            {
                return false;
            }
            else
            {
                return element.Kind == DisplayElementKind.Record;
            }

        }

        /// <summary>
        /// Maps a grid row to its record's index in the data source, or -1 when the row is outside
        /// DisplayElements or not a record with a parent record. For example, with 5 display
        /// elements, rows -1 and 5 both give -1.
        /// </summary>
        public static int RowIndexToSourceIndex(GridTable gridTable, int rowIndex)
        {
            var sourceIndex = -1; //if it is not a injection
            if (rowIndex < ((Table)gridTable).DisplayElements.Count && rowIndex > -1)
            {
                var element = ((Table)gridTable).DisplayElements[rowIndex];
                if (element.Kind == DisplayElementKind.Record && element.ParentRecord != null)
                {
                    sourceIndex = element.ParentRecord.GetSourceIndex();
                }
            }

            return sourceIndex;
        }

        /// <summary>
        /// Counts selected rows that are records by expanding each selected range row by row and
        /// dropping rows past the display elements or of another kind. For example, a range 2-6
        /// whose row 4 is a group caption counts 4.
        /// </summary>
        public static int GetSelectedRowCount(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            var gridRangeInfoList = sequenceEditorViewControl.GroupingGrid.TableControl.Selections.GetSelectedRows(true, false);
            return gridRangeInfoList.OfType<GridRangeInfo>().Sum(
                (gridRangeInfo) => Enumerable.Range(gridRangeInfo.Top, (gridRangeInfo.Bottom - gridRangeInfo.Top + 1)).Where(
                    rowIndex => rowIndex < ((Table)sequenceEditorViewControl.GroupingGrid.Table).DisplayElements.Count &&
                    (((Table)sequenceEditorViewControl.GroupingGrid.Table).DisplayElements[rowIndex].Kind == DisplayElementKind.Record)).Count());
        }

        /// <summary>
        /// Returns the IValue behind a cell: the display row's parent record, then the column index
        /// mapped to a visible column, then that column's descriptor by name, whose value is read
        /// from the record. Returns null when the row has no record or the value is not an IValue;
        /// rowIndex must be a valid DisplayElements index, as no range check is made.
        /// </summary>
        public static IValue GetCurrentTypedValue(this SequenceEditorViewControl sequenceEditorViewControl, int rowIndex, int colIndex)
        {
            var gridTableControl = sequenceEditorViewControl.GroupingGrid.TableControl;
            var record = (((Table)gridTableControl.Table).DisplayElements)[rowIndex].ParentRecord;
            if (record != null && record.Kind == DisplayElementKind.Record)
            {
                var fieldIndex = gridTableControl.TableDescriptor.ColIndexToField(colIndex);
                var gridVisibleColumnDescriptor = gridTableControl.TableDescriptor.VisibleColumns[fieldIndex];
                var gridColumnDescriptor = gridTableControl.TableDescriptor.Columns[gridVisibleColumnDescriptor.Name];
                return record.GetValue(gridColumnDescriptor.Name) as IValue;
            }

            return null;
        }

        /// <summary>
        /// Copies the control's ReadOnly flag onto every column outside m_ReadOnlyColumns in both
        /// directions, so it can make columns editable again as well as lock them. This also covers
        /// the chromatogram plot column, which was created read-only.
        /// </summary>
        public static void UpdateColumnsReadOnlyState(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            foreach (var column in sequenceEditorViewControl.GroupingGrid.TableDescriptor.Columns)
            {
                if (!m_ReadOnlyColumns.Any(name => name == column.Name))
                {
                    column.ReadOnly = sequenceEditorViewControl.ReadOnly;
                    column.Appearance.AnyRecordFieldCell.ReadOnly = sequenceEditorViewControl.ReadOnly;
                }
            }
        }

        /// <summary>
        /// Widens a column by its image width when it has an image list and a Width above -1; for
        /// example, a 90-wide column with 16-wide images becomes 106. Each call adds the width
        /// again, so two calls on the same column add it twice.
        /// </summary>
        internal static void AdjustWidthForColumnHasIcon(GridColumnDescriptor gridColumnDescriptor)
        {
            if (gridColumnDescriptor != null)
            {
                //If image list of the column is not null, increase the widh of column by image size.
                bool iconVisibility = gridColumnDescriptor.Appearance.AnyRecordFieldCell.ImageList != null;
                if (iconVisibility && gridColumnDescriptor.Width > -1)
                {
                    int iconWidth = gridColumnDescriptor.Appearance.AnyRecordFieldCell.ImageList.ImageSize.Width;
                    gridColumnDescriptor.Width += iconWidth;
                }
            }
        }

        /// <summary>
        /// Compares a grid name with a column name after removing every occurrence of the binding
        /// suffix; for example, "Weight_BindingValue" matches "Weight". The comparison is ordinal
        /// and case-sensitive, and a null name throws.
        /// </summary>
        internal static bool IsColumnName(string name, string columnName)
        {
            return string.Equals(name.Replace(m_SubPropertyAccess, string.Empty), columnName);

        }
    }
}
