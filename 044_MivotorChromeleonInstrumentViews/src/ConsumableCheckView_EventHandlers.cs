using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;

namespace Mivotor.Chromeleon.InstrumentViews
{
  /// <summary>
  /// Implementations of events handled by the user control to display consumable checking results.
  /// </summary>
  public partial class ConsumableCheckView
  {
    #region ConsumableCheckView members

    private void OnRescan(object sender, EventArgs e)
    {
      ExecuteCommandCollection(RescanCommands);
    }

    private void OnApprove(object sender, EventArgs e)
    {
      ExecuteCommandCollection(ApproveCommands);
    }

    /// <summary>
    /// Starts tracking every untracked consumable, waits for the devices to report it, then
    /// approves.
    /// </summary>
    private void OnTrackAndApprove(object sender, EventArgs e)
    {
      // Collect consumables not being tracked for RFID chip changes
      var untracked = Consumables.Where(item => item.Tracking != null && !item.Tracking.Value);

      // Collect track commands, need a command for every untracked consumable
      IEnumerable<string> commands = untracked.Select(item => item.TrackCommand).
        Where(command => !string.IsNullOrWhiteSpace(command));
      // A consumable without a track command is skipped, so it stays untracked and the wait below
      // then fails.
      ExecuteCommandCollection(commands);

      // The expectation is tracking is starting. After a few seconds of delay
      // tracking status should change. Not tracking will only occur if the
      // device was already not tracking.
      var isTracking = false;
      // Polls up to 10 times, one second apart, so the UI thread blocks for at most about 10
      // seconds.
      using (new WaitCursor())
      {
        const int delay = 1000;
        const int retries = 10;
        for (var count = 0; count < retries; ++count)
        {
          // Consumables is re-read on each pass, so the current tracking state reported by the
          // instrument is seen.
          if (Consumables.Where(item => item.Tracking != null && !item.Tracking.Value).Any())
          {
            Thread.Sleep(delay);
          }
          else
          {
            isTracking = true;
            break;
          }
        }
      }

      // Approval only runs once every consumable is tracked; otherwise the user is told that
      // tracking did not take effect.
      if (isTracking)
      {
        // Without this the Approve button will not remain disabled
        ExecuteCommandCollection(ApproveCommands);
      }
      else
      {
        // Show a dialog and report that changes are not being tracked
        const AuditLevel auditLevel = AuditLevel.SevereError;
        var readyCheckItem = new ReadyCheckResultItem(Resources.NotTrackingAll, auditLevel);
        var readyCheckResults = new ReadyCheckResults(
          new List<ReadyCheckResultItem> { readyCheckItem });

        using (var form = new CheckResultsForm(readyCheckResults))
        {
          form.ShowDialog(this);
        }
      }
    }


    /// <summary>
    /// The split button's main part runs the first menu item, which is "track all and approve" when
    /// untracked consumables exist and plain approve otherwise.
    /// </summary>
    private void OnApproveButtonClick(object sender, EventArgs e)
    {
      var menuItem = DefaultApproveMenuItem;
      if (menuItem != null)
      {
        // PerformClick raises the menu item's own Click handler, so the action stays defined in a
        // single place.
        menuItem.PerformClick();
      }
    }


    /// <summary>
    /// Execute a collection of commands.
    /// </summary>
    /// <param name="commands">Collection of command names.</param>
    private void ExecuteCommandCollection(IEnumerable<string> commands)
    {
      using (new WaitCursor())
      {
        // Execute all commands in the collection
        foreach (var command in commands)
        {
          // Each command goes through the ready check dialog; the shared m_Parameters dictionary
          // is passed empty.
          var readyCheckResult = InstrumentRequestWrapper.ReadyCheckWithResultsDialog(
            () => Instrument.ExecuteCommand(command, m_Parameters, true),
            null, AuditLevel.SevereError);

          // Do not execute any rescan or approve commands if the first ope fails
          if (readyCheckResult != DialogResult.OK)
          {
            // Stops at the first command that is not confirmed with OK, so the remaining commands
            // do not run.
            break;
          }
        }
      }
    }


    private void OnShowHelp(object sender, EventArgs e)
    {
      // The help topic is the consumable details one, not the topic associated with this view in
      // the designer.
      m_SimpleHelpManagerProvider.Manager.DisplayTopicId(this, HelpTopicId.ConsumableDetailsView);
    }


    private void OnClose(object sender, EventArgs e)
    {
      Visible = false;
    }

    #endregion

    #region Grid members

    private void OnGridGroupedColumnsChanged(object sender, Syncfusion.Collections.ListPropertyChangedEventArgs e)
    {
      // Set on any grouping change and never reset here.
      CustomGrouping = true;
    }

    private void OnInstalledConsumablesButtonClicked(
      object sender, GridTableControlCellButtonClickedEventArgs e)
    {
      // Get the command name associated with this cell and run it
      var rowIndex = e.Inner.RowIndex;
      var colIndex = e.Inner.ColIndex;
      // The command name is in the cell style Tag, set in OnGridQueryCellStyleInfo; cells with no
      // command have no Tag and are ignored.
      var command = e.TableControl.GetCellRenderer(rowIndex, colIndex).
        CurrentStyle.Tag as string;
      if (!String.IsNullOrEmpty(command))
      {
        const AuditLevel auditLevel = AuditLevel.SevereError;
        InstrumentRequestWrapper.ReadyCheckWithResultsDialog(
          () => Instrument.ExecuteCommand(command, m_Parameters, true),
          null, auditLevel);
      }
    }


    /// <summary>
    /// Set grid cell type based on cell contents, and other cell information.
    /// </summary>
    private void OnGridQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
    {
      // Note: this method is called for each frozen column list box cell, each frozen
      //   column list header cell, and each unfrozen panel cell. When it sets or gets
      //   information about the cell it must check the column.

      // First check for record field cells
      if ((e.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell ||
        e.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell) &&
        null != e.TableCellIdentity.DisplayElement.ParentRecord)
      {
        var consumable = e.TableCellIdentity.DisplayElement.ParentRecord.GetData() as
          IConsumable;
        if (consumable == null)
        {
          // Should not happen, but protect against getting null
          e.Style.CellType = "Static";
          // Falls back to a plain static cell so the custom cell models never render without a
          // consumable.
          return;
        }

        // Greyed out if not to be tracked
        if (consumable.Tracking != null && !consumable.Tracking.Value)
        {
          // italics and gray text
          e.Style.TextColor = Color.DarkGray;
          // Untracked consumables are styled in every column, before the column-specific settings
          // below.
          e.Style.Font.Italic = true;
        }

        if (e.TableCellIdentity.Column.Name == m_IdColumnName)
        {
          // show Id cell as link label to make it look clickable
          // Reset to just static cell and explanation is Url is empty
          if (!String.IsNullOrWhiteSpace(consumable.Url) &&
            (consumable.Tracking == null || consumable.Tracking.Value))
          {
            // The link is shown only for tracked parts that have a URL; the URL goes in the Tag
            // for LinkAction.
            e.Style.CellType = m_LinkLabelCellName;
            e.Style.Tag = consumable.Url;
          }
          else
          {
            e.Style.CellType = "Static";
          }
        }
        else if (e.TableCellIdentity.Column.Name == m_TrackingColumnName)
        {
          // show RFID Changes cell as button to make it look like a checkbox

          // Set button type and image cell alignment
          e.Style.CellType = m_ButtonCellName;
          // The checkbox is drawn as a stretched image, so the image chosen below carries the
          // checked or unchecked state.
          e.Style.BackgroundImageMode = GridBackgroundImageMode.StretchImage;

          // Change the image and enable or disable the button cell
          if (consumable.Tracking == null)
          {
            // There is no predefined state, always checked and never clickable
            e.Style.Clickable = false;
            // A null Tracking means the device always tracks and cannot change that, so the box is
            // shown checked and inactive.
            e.Style.CellTipText =
              String.Format(CultureInfo.CurrentCulture, Resources.ConsumableAlwaysTrackedTip,
              consumable.DeviceName);
            e.Style.BackgroundImage = Resources.CheckedDisabled_16x16;
            e.Style.Enabled = false;
          }
          else if (consumable.Tracking.Value)
          {
            // Currently checked, next click calls to stop tracking
            if (String.IsNullOrEmpty(consumable.IgnoreCommand))
            {
              // There is no command to disable tracking, always checked
              // and not clickable
              e.Style.Clickable = false;
              e.Style.CellTipText =
                String.Format(CultureInfo.CurrentCulture,
                Resources.IgnoreConsumableNotSupportedTip, consumable.DeviceName);
              e.Style.BackgroundImage = Resources.CheckedDisabled_16x16;
            }
            else
            {
              e.Style.CellTipText =
                String.Format(CultureInfo.CurrentCulture,
                Resources.IgnoreConsumableTip, consumable.DeviceName);
              // A click runs the Tag command: stop tracking while checked, start tracking while
              // unchecked.
              e.Style.Tag = consumable.IgnoreCommand;
              e.Style.BackgroundImage = Resources.Checked_16x16;
            }
          }
          else 
          {
            // Currently unchecked, next click calls to start tracking
            if (String.IsNullOrEmpty(consumable.TrackCommand))
            {
              // There is no command to enable tracking, never checked
              // and not clickable
              e.Style.Clickable = false;
              e.Style.CellTipText =
                String.Format(CultureInfo.CurrentCulture,
                Resources.TrackConsumableNotSupportedTip, consumable.DeviceName);
              e.Style.BackgroundImage = Resources.UnCheckedDisabled_16x16;
            }
            else
            {
              e.Style.CellTipText =
                String.Format(CultureInfo.CurrentCulture,
                Resources.TrackConsumableTip, consumable.DeviceName);
              e.Style.Tag = consumable.TrackCommand;
              e.Style.BackgroundImage = Resources.UnChecked_16x16;
            }
          }
        }
        else if (e.TableCellIdentity.Column.Name == m_BestUsedByDateColumnName &&
          consumable.BestUsedByDate < DateTimeOffset.Now)
        {
          // show date indicated the fluid has expired bolded
          e.Style.Font.Bold = true;
        }
      }
      else if (e.TableCellIdentity.TableCellType == GridTableCellType.StackedHeaderCell)
      {
        // no stacked headers, so make header into simple static cell
        e.Style.CellType = "Static";
      }
    }


    /// <summary>
    /// Allows overwriting display text before the grid display the text.
    /// </summary>
    private void OnGridTableControlDrawCellDisplayText(
      object sender, GridTableControlDrawCellDisplayTextEventArgs e)
    {
      // override the display text, to display the user displayable date
      GridTableCellStyleInfo style = e.Inner.Style as GridTableCellStyleInfo;

      // Header and caption cells may have no column; only cells with a column and a consumable are
      // rewritten.
      if (style != null && style.TableCellIdentity != null && style.TableCellIdentity.Column != null)
      {
        // Get the consumable being displayed
        var value = style.TableCellIdentity.DisplayElement.GetData() as IConsumable;
        if (value != null)
        {
          // Literal column names; they have to match the IConsumable property names used by
          // SetupGridColumns.
          if (style.TableCellIdentity.Column.Name == "BestUsedByDate")
          {
            // DateTimeOffset.MaxValue marks "no date" and is shown as not applicable instead of as
            // a far-future date.
            if (value.BestUsedByDate != DateTimeOffset.MaxValue)
            {
              // Shown as a local short date, for example 3/14/2025 under en-US.
              e.Inner.DisplayText = value.BestUsedByDate.ToLocalTime().ToString(
                "d", CultureInfo.CurrentCulture);
            }
            else
            {
              e.Inner.DisplayText = Resources.NA;
            }
          }
          else if (style.TableCellIdentity.Column.Name == "Size")
          {
            // Sizes not in m_SizeNames, including combined or unknown values, are shown as
            // unknown.
            if (m_SizeNames.ContainsKey(value.Size))
            {
              e.Inner.DisplayText = m_SizeNames[value.Size];
            }
            else
            {
              e.Inner.DisplayText = Resources.SizeUnknown;
            }
          }
        }
      }
    }


    private void OnConsumablesChanged(object sender, TableListChangedEventArgs e)
    {
      UpdateCompatibilityResults();
      UpdateApprovalButton();
    }

    /// <summary>
    /// Gets the consumable selected in the grid.
    /// </summary>
    private IConsumable SelectedConsumable
    {
      get
      {
        return m_GridInstalledConsumables.Table.SelectedRecords.Cast<SelectedRecord>().
          Select(record => record.Record.GetData() as IConsumable).
          FirstOrDefault();
      }
    }

    /// <summary>
    /// Gets the consumable selected in the given grid.
    /// </summary>
    private IConsumable GridSelectedConsumable(GridGroupingControl grid)
    {
      // Grid only supports single selection, get the position of what is selected
      var positions = grid.Table.SelectedRecords.Cast<SelectedRecord>().
        Select(item => item.GetSourcePosition()).ToArray();

      // Only exactly one selected record with a position inside the source list yields a
      // consumable; anything else yields null.
      if (positions.Length == 1 &&
        positions[0] >= 0 && positions[0] < grid.Table.SourceList.Count)
      {
        return grid.Table.SourceList[positions[0]] as IConsumable;
      }

      return null;
    }

    private void OnGridSelectedRecordsChanged(object sender, SelectedRecordsChangedEventArgs e)
    {
      // Note: this method is called when a new grid record selection is made
      var grid = sender as GridGroupingControl;
      // A change that leaves nothing selected falls through to the "no selection" state below.
      if (e.SelectedRecord != null && grid != null)
      {
        // Update the label for which consumable is being displayed
        var consumable = SelectedConsumable;

        if (consumable != null)
        {
            // The value of Details is read but not used afterwards.
            var trace = consumable.Details;

            m_LabelDetails.Text = string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.ConsumableDetailsLabel,
                        consumable.Description,
                        consumable.SerialNumber);

            m_ConsumableDetailsControl.SelectedConsumable = consumable;
            return;
        }
      }

      // Update the label for no selection
      m_ConsumableDetailsControl.SelectedConsumable = null;
      m_LabelDetails.Text = Resources.ConsumableDetailsLabelNoSelection;
    }

    #endregion // Grid members
  }
}
