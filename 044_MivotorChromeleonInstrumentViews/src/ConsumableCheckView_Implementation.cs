using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;

using Mivotor.Common.Controls;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.InstrumentViews.Properties;

namespace Mivotor.Chromeleon.InstrumentViews
{
  /// <summary>
  /// Implementation details for the user control to display consumable checking results.
  /// </summary>
  public partial class ConsumableCheckView
  {
    private void UpdateApprovalButton()
    {
      // Any consumables to be tracked?
      m_ContextMenuStripApprove.Items.Clear();
      // Untracked means Tracking is false; a null Tracking counts as always tracked.
      var trackable = Consumables.Where(item => item.Tracking != null && !item.Tracking.Value);
      if (trackable.Any())
      {
        // "Track all and approve" goes in first so it becomes the default action of the split
        // button.
        m_ContextMenuStripApprove.Items.Add(m_MenuItemTrackAllAndApprove);
      }

      // always add the default approval command
      m_ContextMenuStripApprove.Items.Add(m_MenuItemApprove);

      // Update default text to match
      m_SplitButtonApprove.Text = DefaultApproveMenuItem.Text;
      // The button text always mirrors whichever item is first, so it changes with the tracking
      // state.
      m_SplitButtonApprove.ToolTipText = DefaultApproveMenuItem.ToolTipText;
    }


    private void UpdateCompatibilityResults()
    {
      // Replace states in the consumable check results
      m_ListViewResults.Items.Clear();
      // The list view is rebuilt each time; approval need is reported as an error, mismatches as
      // warnings.
      if (ApprovedStates.Any(item => !item))
      {
        // The severity cast to int is the image index, matching the order of the images added in
        // OnLoad.
        m_ListViewResults.Items.Add(Resources.NeedsApproval,
          (int)ReadyCheckSeverity.Error);

        // Approve results is only possible if a command exists to do it
        m_SplitButtonApprove.Enabled = ApproveCommands.Any() && CanModifyConsumables;
      }
      else
      {
        // Disabled button without the need to communicate anything else
        m_SplitButtonApprove.Enabled = false;
      }

      // Enable the rescan button if at least one rescan command is found
      m_ButtonRescan.Enabled = RescanCommands.Any() && CanModifyConsumables;

      // Determine incompatibility results based on tracked consumables only
      var tracked = Consumables.Where(item => item.Tracking == null || item.Tracking.Value);
      // Untracked consumables are left out so an ignored part does not raise mismatch warnings.
      if (tracked.Any())
      {
        // Mismatched sizes
        var sizes = tracked.Select(item => item.Size).Aggregate(
          (a, b) => a & b);
        // Sizes are bitwise combined; if the tracked parts share no flag at all, the combined
        // result equals Unknown and a mismatch is reported.
        if (sizes == ConsumableSizes.Unknown)
        {
          m_ListViewResults.Items.Add(Resources.MultipleConsumableSizes,
            (int)ReadyCheckSeverity.Warning);
        }

        // Mistmatched chemistries
        var chemistries = tracked.Select(item => item.Chemistry).
          Where(IsMeaningful).
          Distinct();
        // Blank chemistries are removed first, so two parts with unknown chemistry are not
        // reported as a mismatch.
        if (chemistries.Count() > 1)
        {
          m_ListViewResults.Items.Add(Resources.MultipleConsumableChemistries,
            (int)ReadyCheckSeverity.Warning);
        }
      }
    }

    private static readonly int m_MaxRetry = 10;
    private static readonly string m_LinkLabelCellName = "LinkLabel";
    private static readonly string m_ButtonCellName = "Button";
    private static readonly string m_IdColumnName = "Id";
    private static readonly string m_TrackingColumnName = "Tracking";
    private static readonly string m_BestUsedByDateColumnName = "BestUsedByDate";
    /// <summary>
    /// Empty and shared by every command execution in this view.
    /// </summary>
    private static readonly Dictionary<string, string> m_Parameters =
      new Dictionary<string, string>();


    /// <summary>
    /// Display names for single size values; other values fall back to SizeUnknown in the draw
    /// handler.
    /// </summary>
    private static readonly Dictionary<ConsumableSizes, string> m_SizeNames =
      new Dictionary<ConsumableSizes, string>
      {
        { ConsumableSizes.Microbore, Resources.SizeMicrobore },
        { ConsumableSizes.Standardbore, Resources.SizeStandardBore },
        { ConsumableSizes.Analytical, Resources.SizeAnalytical },
        { ConsumableSizes.SemiPrep, Resources.SizeSemiPrep },
        { ConsumableSizes.Prep, Resources.SizePrep },
        { ConsumableSizes.Bore1mm, Resources.Size1mm },
        { ConsumableSizes.Capillary, Resources.SizeCapillary },
        { ConsumableSizes.Generic, Resources.SizeGeneric }
      };


    private void BindDataSource()
    {
      // Grouped columns are cleared on every full bind, so the default ungrouped view is restored.
      m_GridInstalledConsumables.TableDescriptor.GroupedColumns.Clear();
      m_GridInstalledConsumables.DataSource = Consumables;
      m_GridInstalledConsumables.TableModel.ColWidths.ResizeToFit(GridRangeInfo.Table());
    }

    /// <summary>
    /// Setup grid cell types and add to the grid.
    /// </summary>
    private void SetupGridCellTypes(GridGroupingControl grid)
    {
      // Create GridRowHeaderCellModel and change row header text alignment
      grid.TableModel.CellModels.Add("GridRowHeader",
        new GridRowHeaderCellModel(grid.TableModel));
      grid.TableDescriptor.Appearance.RowHeaderCell.HorizontalAlignment =
        GridHorizontalAlignment.Center;
      grid.TableDescriptor.Appearance.RowHeaderCell.VerticalAlignment =
        GridVerticalAlignment.Middle;
      grid.TableDescriptor.Appearance.RowHeaderCell.CellType = "GridRowHeader";

      // Create GridMultiSelectFilterCellModel and set the filter bar appearance
      grid.TableModel.CellModels.Add("GridMultiSelectFilter",
        new GridMultiSelectFilterCellModel(grid.TableModel));
      grid.TableDescriptor.Appearance.FilterBarCell.CellType = "GridMultiSelectFilter";
    }


    /// <summary>
    /// Setup grid table columns. Setting data property descriptor on
    /// table descriptor to retrieve the properties of the bound classs.
    /// </summary>
    private void SetupGridColumns(GridGroupingControl grid, PropertyDescriptorCollection descriptors)
    {
      // One column per property descriptor, in descriptor order, named after the property so the
      // handlers can match it by name.
      foreach (var descriptor in descriptors.Cast<PropertyDescriptor>())
      {
        var column = new GridColumnDescriptor();
        column.Name = descriptor.Name;
        column.MappingName = descriptor.Name;
        column.HeaderText = descriptor.DisplayName;
        column.AllowFilter = true;
        column.Appearance.AnyRecordFieldCell.CellValueType = descriptor.PropertyType;

        // Set default cell type based on column type and contents
        if (descriptor.Name == m_IdColumnName)
        {
          // These defaults are overridden per record in OnGridQueryCellStyleInfo.
          column.Appearance.AnyRecordFieldCell.CellType = m_LinkLabelCellName;
        }
        else if (descriptor.Name == m_TrackingColumnName)
        {
          column.Appearance.AnyRecordFieldCell.CellType = m_ButtonCellName;
        }
        else
        {
          column.Appearance.AnyRecordFieldCell.CellType = "Static";
        }

        grid.TableDescriptor.Columns.Add(column);
      }

      // Resize all the columns in the table to fit the grid
      grid.TableModel.ColWidths.ResizeToFit(GridRangeInfo.Table());
    }

    /// <summary>
    /// An empty or whitespace chemistry means unknown, so it cannot count as a different chemistry.
    /// </summary>
    private bool IsMeaningful(string value)
    {
      // finding empty chemistry is useless in comparisons as the value means unknown
      return !string.IsNullOrWhiteSpace(value);
    }
  }
}
