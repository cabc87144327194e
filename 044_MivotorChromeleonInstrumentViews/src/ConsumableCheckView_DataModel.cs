using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.InstrumentViews
{
  /// <summary>
  /// Data model functionality used by the user control to display consumable checking results.
  /// </summary>
  public partial class ConsumableCheckView
  {
    private IInstrument m_Instrument;


    /// <summary>
    /// The setter does nothing if the same instrument is assigned again, so the handler is never
    /// attached twice.
    /// </summary>
    private IInstrument Instrument
    {
      get
      {
        return m_Instrument;
      }

      set
      {
        if (value != m_Instrument)
        {
          if (m_Instrument != null)
          {
            // The old instrument is unhooked first so it cannot keep this view alive or refresh it
            // after the switch.
            m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
          }

          m_Instrument = value;
          m_ConsumableDetailsControl.Instrument = m_Instrument;

          if (m_Instrument != null)
          {
            m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
          }
        }
      }
    }


    /// <summary>
    /// Records are matched by serial number, Id and device name, because rebinding creates new
    /// record objects and the old reference cannot be compared directly.
    /// </summary>
    private bool IsConsumableMatch(Record record, IConsumable consumable)
    {
      var target = record.GetData() as IConsumable;
      return target != null &&
        target.SerialNumber == consumable.SerialNumber &&
        target.Id == consumable.Id &&
        target.DeviceName == consumable.DeviceName;
    }


    private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only consumable changes from the current instrument are handled; events from an instrument
      // that was just replaced are ignored.
      if (sender == m_Instrument && e.PropertyName == InstrumentPropertyNames.Consumables)
      {
        // get current selection if it exists
        var current = SelectedConsumable;

        // update the data source, and within the data source
        //   * rescan and approve buttons are enabled or not
        //   * the compatibility results (also communicays approval needs to be done)
        m_GridInstalledConsumables.DataSource = Consumables;
        // Unlike BindDataSource, this does not clear the grouped columns, so the user's grouping
        // survives a refresh.
        UpdateCompatibilityResults();
        UpdateApprovalButton();

        // update selection to match prior selection
        if (current != null)
        {
          // selection is previous selection, but may have different record instances
          var selection = m_GridInstalledConsumables.Table.Records.Cast<Record>().
            FirstOrDefault(record => IsConsumableMatch(record, current));
          // The selection is re-applied only when it differs, which avoids raising selection
          // events needlessly.
          if (selection != null)
          {
            if (m_GridInstalledConsumables.Table.SelectedRecords.Count != 1 ||
              m_GridInstalledConsumables.Table.SelectedRecords[0].Record != selection)
            {
              // Clear before Add because the grid allows only one selected record.
              m_GridInstalledConsumables.Table.SelectedRecords.Clear();
              m_GridInstalledConsumables.Table.SelectedRecords.Add(selection);
            }
          }
          else
          {
            // no match, no selection
            m_GridInstalledConsumables.Table.SelectedRecords.Clear();
          }
        }
      }
    }


    /// <summary>
    /// Each read builds a new list from every device's installed consumables; with no instrument it
    /// returns an empty list rather than null.
    /// </summary>
    private List<IConsumable> Consumables
    {
      get
      {
        if (Instrument != null)
        {
          // The same physical part can occur several times when more than one device lists it.
          return Instrument.DeviceConsumables.Values.
            SelectMany(info => info.InstalledConsumables).SafeToList(true);
        }
        else
        {
          return new List<IConsumable>();
        }
      }
    }


    /// <summary>
    /// Blank command names are dropped so that Any() reflects commands that can actually be run.
    /// </summary>
    private IEnumerable<string> RescanCommands
    {
      get
      {
        if (Instrument != null)
        {
          return Instrument.DeviceConsumables.Values.
            Select(info => info.RescanCommand).
            Where(value => !string.IsNullOrWhiteSpace(value)).
            SafeToList(true);
        }

        return Enumerable.Empty<string>();
      }
    }


    private IEnumerable<string> ApproveCommands
    {
      get
      {
        if (Instrument != null)
        {
          return Instrument.DeviceConsumables.Values.
            Select(info => info.ApproveCommand).
            Where(value => !string.IsNullOrWhiteSpace(value)).
            SafeToList(true);
        }

        return Enumerable.Empty<string>();
      }
    }


    /// <summary>
    /// One entry per device, so a single unapproved device is enough to show the approval need.
    /// </summary>
    private IEnumerable<bool> ApprovedStates
    {
      get
      {
        if (Instrument != null)
        {
          return Instrument.DeviceConsumables.Values.
            Select(info => info.Approved).
            SafeToList(true);
        }

        return Enumerable.Empty<bool>();
      }
    }


    /// <summary>
    /// Indicates whether RFID chip values can be modified.
    /// </summary>
    /// <remarks>
    /// A device can restrict modification of RFID consumable chips
    /// while the device is busy doing something.
    /// </remarks>
    private bool CanModifyConsumables
    {
      get
      {
        if (Instrument != null)
        {
          // True when the instrument has no devices, since All over an empty collection is true.
          return Instrument.DeviceConsumables.Values.All(info => !info.Busy);
        }

        return false;
      }
    }


    private ToolStripItem DefaultApproveMenuItem
    {
      get
      {
        // Null when the menu is empty; UpdateApprovalButton always adds at least one item before
        // reading this.
        return m_ContextMenuStripApprove.Items.Count > 0 ?
          m_ContextMenuStripApprove.Items[0] : null;
      }
    }
  }
}
