using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  public partial class SelectChannelsControl : UserControl
  {
    private ITextRawDataExportParameters m_ExportParameters;
    private IList<String> m_FixedChannels;
    private Boolean m_HandleItemCheckEvent;
    private Boolean m_Initialized;

    #region --- Constructors ---

    public SelectChannelsControl()
    {
      InitializeComponent();
    }
    #endregion

    #region --- Public Members ---

    /// <summary>
    /// Gets the fixed channels.
    /// </summary>
    /// <value>The fixed channels.</value>
    public IList<String> FixedChannels
    {
      get
      {
        // Each read clears and refills the same list instance. A reference obtained earlier
        // changes with later reads.
        GetSelectedFixedChannels();
        return m_FixedChannels;
      }
    }    
    /// <summary>
    /// Initializes the selection list of fixed channels and other members
    /// </summary>
    /// <param name="exportParameters"></param>
    public void Initialize(ITextRawDataExportParameters exportParameters)
    {
      m_ExportParameters = exportParameters;

      // exportParameters, its ExportSettings and ReportDefinition must be non-null. A null
      // environment is handled by FillChannelList.
      IDataPresentationEnvironment environment = m_ExportParameters.ExportSettings.ReportDefinition.Environment;

      FillChannelList(environment);

      radioButtonAdvFixedChannel.Checked = m_ExportParameters.UseFixedChannel;
      radioButtonAdvSelectedChannel.Checked = !m_ExportParameters.UseFixedChannel;
      checkedListBoxFixedChannels.Enabled = m_ExportParameters.UseFixedChannel;
      // set initialized flag so the RadioButton.CheckChanged event
      // doesn't overwrite the FixedChannels property too early
      m_Initialized = true;
    }
    #endregion

    #region --- Helper Methods ---

    /// <summary>
    /// Fills the list of channels.
    /// </summary>
    private void FillChannelList(IDataPresentationEnvironment environment)
    {
      checkedListBoxFixedChannels.Items.Clear();

      // Any missing link in this chain leaves the list empty.
      if (environment == null || environment.Context == null || environment.Context.SampleListContextData == null || environment.Context.SampleListContextData.Samples == null)
      {
        return;
      }

      foreach (IInjection injection in environment.Context.SampleListContextData.Samples)
      {
        foreach (ISignal signal in injection.Signals)
        {
          // Several injections can share a channel name, so each name is listed once, in order of
          // first occurrence.
          if (!checkedListBoxFixedChannels.Items.Contains(signal.Name))
          {
            // A null FixedChannelList leaves every channel unchecked.
            if (m_ExportParameters.FixedChannelList != null && m_ExportParameters.FixedChannelList.Contains(signal.Name))
            {
              checkedListBoxFixedChannels.Items.Add(signal.Name, true);
            }
            else
            {
              checkedListBoxFixedChannels.Items.Add(signal.Name);
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets the selected fixed channels.
    /// </summary>
    private void GetSelectedFixedChannels()
    {
      if (m_FixedChannels == null)
      {
        m_FixedChannels = new List<String>();
      }
      m_FixedChannels.Clear();
      foreach (var item in checkedListBoxFixedChannels.CheckedItems)
      {
        m_FixedChannels.Add(item as String);
      }
    }
    #endregion 

    #region --- Event Handler ---

    /// <summary>
    /// Handles the CheckChanged event of the RadioButtonAdv control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnCheckChanged(object sender, EventArgs e)
    {
      // Both radio buttons share this handler, and one toggle raises it for each. Reacting only to
      // the fixed-channel button applies each change once.
      if (m_Initialized && sender == radioButtonAdvFixedChannel)
      {
        m_ExportParameters.UseFixedChannel = radioButtonAdvFixedChannel.Checked;
        checkedListBoxFixedChannels.Enabled = radioButtonAdvFixedChannel.Checked;
        // Written even when switching to the selected channel, so the stored list matches whatever
        // was checked.
        m_ExportParameters.FixedChannelList = FixedChannels;
        // This flag starts false and is set only here. Until the fixed-channel radio changes after
        // Initialize, item checks are ignored, and the list is written only when the list box
        // loses focus.
        m_HandleItemCheckEvent = checkedListBoxFixedChannels.Enabled;
      }
    }

    /// <summary>
    /// Called when [item check].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Forms.ItemCheckEventArgs"/> instance containing the event data.</param>
    private void OnItemCheck(object sender, ItemCheckEventArgs e)
    {
      if (!m_HandleItemCheckEvent)
      {
        return;
      }

      m_ExportParameters.FixedChannelList = FixedChannels;
    }

    /// <summary>
    /// Handles the MouseUp event of the CheckedListBoxFixedChannels control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
    private void CheckedListBoxFixedChannelsMouseUp(object sender, MouseEventArgs e)
    {
      if (checkedListBoxFixedChannels.Items.Count <= 0)
      {
        return;
      }
      if (checkedListBoxFixedChannels.SelectedIndex == -1)
      {
        return;
      }
      int y = e.Y;
      // Assumes every row is as tall as item 0. A release below the last row toggles the check of
      // the selected item.
      int height = checkedListBoxFixedChannels.Items.Count * checkedListBoxFixedChannels.GetItemHeight(0);
      if (y > height)
      {
        checkedListBoxFixedChannels.SetItemChecked(checkedListBoxFixedChannels.SelectedIndex, !(checkedListBoxFixedChannels.GetItemCheckState(checkedListBoxFixedChannels.SelectedIndex) == CheckState.Checked));
      }
    }

    /// <summary>
    /// Handles the Leave event of the CheckedListBoxFixedChannels control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void CheckedListBoxFixedChannelsLeave(object sender, EventArgs e)
    {
      m_ExportParameters.FixedChannelList = FixedChannels;
    }
    #endregion
  }
}
