/*
 * Windows Forms control that shows an instrument's event log on two tabs: a live tab bound
 * straight to the instrument's EventLog, and a by-date tab that asks the instrument to fill a
 * fresh list for a chosen day range. Setting Instrument moves the property-change subscription and
 * the historical list from the old instrument to the new one, and resets the view. The Update
 * button and the previous/next day buttons each detach the current historical list, then call
 * UpdateHistoricalLog, which attaches a new one with a time filter and a progress callback.
 * Progress reports pass through SafeBeginInvoke to ProgressCallbackCore, which drives the progress
 * bar, the warning icon and its tooltip, and the view's error text. The last report is kept for
 * the warning icon's detail dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
  public class InstrumentLogControl : UserControl
  {
    private IInstrument m_Instrument;

    /// <summary>
    /// Starts as an empty list, so the first DetachEventList call made before any search has a list
    /// to pass.
    /// </summary>
    private SafeBindingList<IInstrumentLogItem> m_HistoricalLog = new SafeBindingList<IInstrumentLogItem>();

    private bool m_HistoricalOption;
    private bool m_RealTimeOption;
    /// <summary>
    /// Set by ProgressCallbackCore and read by OnShowLogErrorDetails, so the error dialog shows the
    /// failures from the most recent report.
    /// </summary>
    private EventLogProgress m_LastProgress;

    public InstrumentLogControl()
    {
      this.InitializeComponent();
      // Each grid loads its own settings key, so the live and historical grids keep separate
      // layouts.
      this.m_InstrumentLogView.LoadSettings( "HistoricalInstrumentLog" );
      this.m_InstrumentLogViewLive.LoadSettings( "LiveInstrumentLog" );

      this.m_InstrumentLogView.NextLogButtonText = Resources.NextDayCaption;
      this.m_InstrumentLogView.PreviousLogButtonText = Resources.PreviousDayCaption;
      this.m_InstrumentLogView.ShowNextLogButton = true;
      this.m_InstrumentLogView.ShowPreviousLogButton = true;
      // The view's next/previous buttons shift the search range by one day, as handled in
      // OnShowNextLog and OnShowPreviousLog.
      this.m_InstrumentLogView.ShowNextLog += this.OnShowNextLog;
      this.m_InstrumentLogView.ShowPreviousLog += this.OnShowPreviousLog;
    }

    /// <summary>
    /// Gets or sets the <see cref="IInstrument"/> that this UserControl is bound to.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public IInstrument Instrument
    {
      get { return this.m_Instrument; }
      set
      {
        // The rewiring only runs when a different instance is assigned, but the enabling and hint
        // code below runs on every set.
        if( !ReferenceEquals( this.m_Instrument, value ) )
        {
          // Unsubscribe from the previous instrument
          if( this.m_Instrument != null )
          {
            ( (INotifyPropertyChanged)this.m_Instrument ).PropertyChanged -= this.OnInstrumentPropertyChanged;
            this.m_Instrument.DetachEventList( this.m_HistoricalLog );
            this.m_HistoricalLog = null;
          }

          // Subscribe to the new instrument
          this.m_Instrument = value;
          if( this.m_Instrument != null )
          {
            // The live view binds to the instrument's own EventLog, while the by-date view gets a
            // list that only UpdateHistoricalLog fills.
            this.m_InstrumentLogViewLive.DataSource = this.m_Instrument.EventLog;
            ( (INotifyPropertyChanged)this.m_Instrument ).PropertyChanged += this.OnInstrumentPropertyChanged;
            // The live tab shows when the connection is Ready or the Profile demand is fulfilled.
            // OnInstrumentPropertyChanged repeats this rule, so change both together.
            this.m_TabPageLive.TabVisible = this.m_Instrument.Connection == Progress.Ready ||
              ( this.m_Instrument.DemandsFulfilled & ConnectionDemands.Profile ) == ConnectionDemands.Profile;
          }
          else
          {
            this.m_InstrumentLogViewLive.DataSource = null;
          }

          // Clearing the historical source and the bar makes ShowHistoricalLogHint show the hint
          // again until the next search.
          this.m_InstrumentLogView.DataSource = null;
          this.m_ProgressBarAdv.Value = 0;
          this.m_ProgressBarAdv.CustomText = string.Empty;
        }

        // The date pickers and Update button are usable only while an instrument is bound.
        this.m_ButtonUpdate.Enabled = null != this.m_Instrument;
        this.m_DateTimePickerFrom.Enabled = null != this.m_Instrument;
        this.m_DateTimePickerTo.Enabled = null != this.m_Instrument;

        this.ShowHistoricalLogHint();
      }
    }

    /// <summary>
    /// Shows or hides the live tab page itself. This is separate from the TabVisible state that the
    /// connection rule sets.
    /// </summary>
    internal bool RealTimeOption
    {
      get { return this.m_RealTimeOption; }
      set
      {
        this.m_RealTimeOption = value;
        if( this.m_RealTimeOption )
        {
          this.m_TabPageLive.Show();
        }
        else
        {
          this.m_TabPageLive.Hide();
        }
      }
    }

    internal bool HistoricalOption
    {
      get { return this.m_HistoricalOption; }
      set
      {
        this.m_HistoricalOption = value;
        if( this.m_HistoricalOption )
        {
          this.m_TabPageByDate.Show();
        }
        else
        {
          this.m_TabPageByDate.Hide();
        }
      }
    }

    /// <summary>
    /// Displays the historical log hint graphics.
    /// </summary>
    private void ShowHistoricalLogHint()
    {
      // The hint is shown only while the by-date tab is selected and no search has yet set a data
      // source.
      this.m_LabelHistoricalLogHint.Visible =
        ReferenceEquals( this.m_TabControlMode.SelectedTab, this.m_TabPageByDate ) &&
          null == this.m_InstrumentLogView.DataSource;

      if( this.m_LabelHistoricalLogHint.Visible )
      {
        // The hint label sits directly on the control beside the tab control, so it is brought to
        // the front to overlay the grid.
        this.m_LabelHistoricalLogHint.BringToFront();
      }
    }

    private void UpdateHistoricalLog( IInstrument instrument )
    {
      // A new list per search keeps old results out. Callers detach the previous list before
      // calling this.
      this.m_HistoricalLog = new SafeBindingList<IInstrumentLogItem>();
      this.m_InstrumentLogView.DataSource = this.m_HistoricalLog;

      EventLogFilter filter = new EventLogFilter();
      DateTime fromDate = this.m_DateTimePickerFrom.Value;
      // The picked days are widened to whole local days. For example, From 3 May 14:20 and To 4
      // May 09:00 give 3 May 00:00:00 to 4 May 23:59:59.
      fromDate = new DateTime( fromDate.Year, fromDate.Month, fromDate.Day, 0, 0, 0, DateTimeKind.Local );

      DateTime endTime = this.m_DateTimePickerTo.Value;
      endTime = new DateTime( endTime.Year, endTime.Month, endTime.Day, 23, 59, 59, DateTimeKind.Local );
      DateTimeOffsetRange interval = new DateTimeOffsetRange( fromDate, endTime );
      filter.TimeConstraints.Add( interval );

      instrument.AttachEventList( this.m_HistoricalLog, filter, ProgressCallback );
      this.ShowHistoricalLogHint();

      // The view is told the same interval the filter uses.
      this.m_InstrumentLogView.TimeConstraints = interval;
    }

    private void ProgressCallback( EventLogProgress progress )
    {
      this.SafeBeginInvoke( this.ProgressCallbackCore, progress );
    }

    private void ProgressCallbackCore( EventLogProgress progress )
    {
      this.m_LastProgress = progress;

      // A Started report uses the searching caption; all other states use the progress caption.
      // Both are formatted with MatchingEntriesFound.
      string cation = progress.Progress == Progress.Started ?
        Resources.AuditTrailSearching : Resources.AuditTrailProgress;

      this.m_ProgressBarAdv.Text = string.Format( CultureInfo.CurrentCulture, cation, progress.MatchingEntriesFound );

      // With per-day entries, Maximum is the number of days and Value is the number of days
      // already checked.
      if( null != progress.DailyLogs )
      {
        int finished = progress.DailyLogs.Count( item => item.Checked );

        this.m_ProgressBarAdv.Maximum = progress.DailyLogs.Count;

        // The branches are tried in order. A changed count wins; otherwise NotConnected resets to
        // zero; otherwise Cancelled or Ready fills the bar. If the bar is already full, both
        // bounds grow by one so Value still changes. Example: 3 days, all checked, Ready arrives:
        // Value 3 equals finished, so Maximum and Value both become 4.
        if( this.m_ProgressBarAdv.Value != finished )
        {
          this.m_ProgressBarAdv.Value = finished;
        }
        else if( progress.Progress == Progress.NotConnected && this.m_ProgressBarAdv.Value != 0 )
        {
          this.m_ProgressBarAdv.Value = 0;
        }
        else if( progress.Progress == Progress.Cancelled || progress.Progress == Progress.Ready )
        {
          if( this.m_ProgressBarAdv.Value != this.m_ProgressBarAdv.Maximum )
          {
            this.m_ProgressBarAdv.Value = this.m_ProgressBarAdv.Maximum;
          }
          else
          {
            this.m_ProgressBarAdv.Maximum += 1;
            this.m_ProgressBarAdv.Value += 1;
          }
        }

        // Days whose read threw an exception are listed by Url in the warning icon's tooltip. The
        // error text stays empty if any matching day was read without an exception; otherwise
        // FailedAllLogs is shown.
        List<EventLogSearchInfo> failed = progress.DailyLogs.Where( item => null != item.Exception ).ToList();
        if( failed.Any() )
        {
          this.m_PictureBoxFileWarning.Visible = true;
          string logList = failed.Select( item => item.Url ).ToDelimitedString( Environment.NewLine );
          this.m_ToolTip.ToolTipTitle = Resources.LogReadErrorTitle;
          this.m_ToolTip.SetToolTip( this.m_PictureBoxFileWarning, logList );
          if( progress.DailyLogs.Any( item => item.IsMatch && null == item.Exception ) )
          {
            this.m_InstrumentLogView.ShowError( string.Empty );
          }
          else
          {
            this.m_InstrumentLogView.ShowError( Resources.FailedAllLogs );
          }
        }
        else
        {
          this.m_PictureBoxFileWarning.Visible = false;
          this.m_ToolTip.ToolTipTitle = string.Empty;
          this.m_ToolTip.SetToolTip( this.m_PictureBoxFileWarning, string.Empty );
          this.m_InstrumentLogView.ShowError( string.Empty );
        }
      }
      else
      {
        // Without per-day entries, each report raises both Maximum and Value by one, so Value
        // changes and the text is redrawn.
        this.m_ProgressBarAdv.Maximum += 1;
        this.m_ProgressBarAdv.Value += 1;
      }
    }

    /// <summary>
    /// Called when the search instrument log button control is clicked.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event argument.</param>
    private void OnButtonUpdateClick( object sender, EventArgs e )
    {
      DateTime fromDate = this.m_DateTimePickerFrom.Value;
      // Only the dates are compared, so a From and To on the same day is accepted.
      if( fromDate.Date > this.m_DateTimePickerTo.Value.Date )
      {
        MessageBox.Show( Resources.InvaidDateRange );
        return;
      }

      if( null != this.Instrument )
      {
        // The old list is detached before UpdateHistoricalLog attaches a new one.
        this.Instrument.DetachEventList( this.m_HistoricalLog );
        this.UpdateHistoricalLog( this.Instrument );
      }
    }

    private void OnProgressBarValueChanged( object sender, Syncfusion.Windows.Forms.Tools.ProgressBarValueChangedEventArgs e )
    {
      // The bar uses the Custom text style, so this handler supplies the caption stored in Text by
      // ProgressCallbackCore.
      e.Text = this.m_ProgressBarAdv.Text;
      e.Handled = true;
    }

    /// <summary>
    /// Called when the tab selection changed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event argument.</param>
    private void OnTabSelectedIndexChanged( object sender, EventArgs e )
    {
      this.ShowHistoricalLogHint();
    }

    /// <summary>
    /// Called when the instrument property value has been changed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event argument.</param>
    private void OnInstrumentPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      if( null != this.Instrument )
      {
        // Only connection or fulfilled-demand changes re-evaluate the live tab's visibility. Names
        // are compared ordinally.
        if( string.Equals( e.PropertyName, InstrumentPropertyNames.Connection, StringComparison.Ordinal ) ||
          string.Equals( e.PropertyName, ConnectionDemandsFulfillerPropertyNames.DemandsFulfilled, StringComparison.Ordinal ) )
        {
          this.m_TabPageLive.TabVisible = this.Instrument.Connection == Progress.Ready ||
            ( this.Instrument.DemandsFulfilled & ConnectionDemands.Profile ) == ConnectionDemands.Profile;
        }
      }
    }

    /// <summary>
    /// Called when the previous log is requested on the view, shows the log of the previous day.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event argument.</param>
    private void OnShowPreviousLog( object sender, EventArgs e )
    {
      if( null != this.Instrument )
      {
        // Both pickers move by one day, keeping the range length. For example, 3–4 May becomes 2–3
        // May before the search runs again.
        this.m_DateTimePickerFrom.Value = this.m_DateTimePickerFrom.Value.AddDays( -1 );
        this.m_DateTimePickerTo.Value = this.m_DateTimePickerTo.Value.AddDays( -1 );
        this.Instrument.DetachEventList( this.m_HistoricalLog );
        this.UpdateHistoricalLog( this.Instrument );
      }
    }

    private void OnShowNextLog( object sender, EventArgs e )
    {
      if( null != this.Instrument )
      {
        // Mirrors OnShowPreviousLog one day forward. For example, 3–4 May becomes 4–5 May.
        this.m_DateTimePickerFrom.Value = this.m_DateTimePickerFrom.Value.AddDays( 1 );
        this.m_DateTimePickerTo.Value = this.m_DateTimePickerTo.Value.AddDays( 1 );

        this.Instrument.DetachEventList( this.m_HistoricalLog );
        this.UpdateHistoricalLog( this.Instrument );
      }
    }

    /// <summary>
    /// Called when user clicks the log error picture icon, shows the specific exception to
    /// the user.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event argument.</param>
    private void OnShowLogErrorDetails( object sender, EventArgs e )
    {
      // Without per-day entries there are no read failures to list.
      if( null == m_LastProgress.DailyLogs )
        return;

      // OfType drops days with no exception, and each failure is reported by its inner exception's
      // message when there is one.
      IEnumerable<Exception> exceptions =
        ( from item in m_LastProgress.DailyLogs select item.Exception ).OfType<Exception>().
        Select( item => item.InnerException ?? item );

      string message = exceptions.Select( item => item.Message ).ToDelimitedString( Environment.NewLine );
      MessageBox.Show( this, message, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
    }

    /// <summary>
    /// Unsubscribes from the instrument and detaches the historical list, so the instrument stops
    /// feeding this control after disposal.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( null != this.components )
          this.components.Dispose();

        if( null != this.m_Instrument )
        {
          ( (INotifyPropertyChanged)this.m_Instrument ).PropertyChanged -= this.OnInstrumentPropertyChanged;
          this.m_Instrument.DetachEventList( this.m_HistoricalLog );
        }

        if( null != this.m_InstrumentLogView )
          this.m_InstrumentLogView.Dispose();
      }

      base.Dispose( disposing );
    }

    #region Designer

    /// <summary>
    /// Builds the layout: the live tab holds the live grid, and the by-date tab holds a table with
    /// the date/Update row, the historical grid, and the progress bar with the warning icon. The
    /// hint label is added straight to the control. The bar's design-time Value is reset when
    /// Instrument is set.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( InstrumentLogControl ) );
      this.m_DateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
      this.m_LabelFrom = new System.Windows.Forms.Label();
      this.m_LabelTo = new System.Windows.Forms.Label();
      this.m_DateTimePickerTo = new System.Windows.Forms.DateTimePicker();
      this.m_ButtonUpdate = new System.Windows.Forms.Button();
      this.m_InstrumentLogView = new Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.InstrumentLogView();
      this.m_ProgressBarAdv = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
      this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider( this.components );
      this.m_TabControlMode = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
      this.m_TabPageLive = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
      this.m_InstrumentLogViewLive = new Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.InstrumentLogView();
      this.m_TabPageByDate = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
      this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.m_FlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.m_PanelFrom = new System.Windows.Forms.Panel();
      this.m_PanelTo = new System.Windows.Forms.Panel();
      this.m_PanelUpdate = new System.Windows.Forms.Panel();
      this.m_TableLayoutProgress = new Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.TableLayout();
      this.m_PictureBoxFileWarning = new System.Windows.Forms.PictureBox();
      this.m_LabelHistoricalLogHint = new System.Windows.Forms.Label();
      this.m_ToolTip = new System.Windows.Forms.ToolTip( this.components );
      ( (System.ComponentModel.ISupportInitialize)( this.m_ProgressBarAdv ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize)( this.m_TabControlMode ) ).BeginInit();
      this.m_TabControlMode.SuspendLayout();
      this.m_TabPageLive.SuspendLayout();
      this.m_TabPageByDate.SuspendLayout();
      this.m_TableLayoutPanel.SuspendLayout();
      this.m_FlowLayoutPanel.SuspendLayout();
      this.m_PanelFrom.SuspendLayout();
      this.m_PanelTo.SuspendLayout();
      this.m_PanelUpdate.SuspendLayout();
      this.m_TableLayoutProgress.SuspendLayout();
      ( (System.ComponentModel.ISupportInitialize)( this.m_PictureBoxFileWarning ) ).BeginInit();
      this.SuspendLayout();
      // 
      // m_SimpleHelpManagerProvider
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic( this.m_DateTimePickerFrom, Mivotor.Chromeleon.Help.HelpTopicId.None );
			resources.ApplyResources(this.m_DateTimePickerFrom, "m_DateTimePickerFrom");
			this.m_DateTimePickerFrom.Name = "m_DateTimePickerFrom";
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelFrom, Mivotor.Chromeleon.Help.HelpTopicId.None);
			resources.ApplyResources(this.m_LabelFrom, "m_LabelFrom");
			this.m_LabelFrom.Name = "m_LabelFrom";
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelTo, Mivotor.Chromeleon.Help.HelpTopicId.None);
			resources.ApplyResources(this.m_LabelTo, "m_LabelTo");
			this.m_LabelTo.Name = "m_LabelTo";
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_DateTimePickerTo, Mivotor.Chromeleon.Help.HelpTopicId.None);
			resources.ApplyResources(this.m_DateTimePickerTo, "m_DateTimePickerTo");
			this.m_DateTimePickerTo.Name = "m_DateTimePickerTo";
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonUpdate, Mivotor.Chromeleon.Help.HelpTopicId.None);
			resources.ApplyResources(this.m_ButtonUpdate, "m_ButtonUpdate");
			this.m_ButtonUpdate.Name = "m_ButtonUpdate";
			this.m_ButtonUpdate.UseVisualStyleBackColor = true;
			this.m_ButtonUpdate.Click += new System.EventHandler(this.OnButtonUpdateClick);
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_InstrumentLogView, Mivotor.Chromeleon.Help.HelpTopicId.None);
			resources.ApplyResources(this.m_InstrumentLogView, "m_InstrumentLogView");
			this.m_InstrumentLogView.LastColumnFillsGrid = false;
			this.m_InstrumentLogView.Name = "m_InstrumentLogView";
			this.m_InstrumentLogView.SortDirection = System.ComponentModel.ListSortDirection.Descending;
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ProgressBarAdv, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_ProgressBarAdv.BackGradientEndColor = System.Drawing.Color.White;
			this.m_ProgressBarAdv.BackGradientStartColor = System.Drawing.Color.LightGray;
			this.m_ProgressBarAdv.BackMultipleColors = new System.Drawing.Color[0];
			this.m_ProgressBarAdv.BackSegments = false;
			this.m_ProgressBarAdv.BackTubeEndColor = System.Drawing.Color.White;
			this.m_ProgressBarAdv.BackTubeStartColor = System.Drawing.Color.LightGray;
			this.m_ProgressBarAdv.BorderColor = System.Drawing.Color.Black;
			this.m_ProgressBarAdv.CustomText = null;
			this.m_ProgressBarAdv.CustomWaitingRender = false;
			resources.ApplyResources(this.m_ProgressBarAdv, "m_ProgressBarAdv");
			this.m_ProgressBarAdv.FontColor = System.Drawing.Color.Black;
			this.m_ProgressBarAdv.ForegroundImage = null;
			this.m_ProgressBarAdv.ForeSegments = false;
			this.m_ProgressBarAdv.GradientEndColor = System.Drawing.Color.Lime;
			this.m_ProgressBarAdv.GradientStartColor = System.Drawing.Color.Red;
			this.m_ProgressBarAdv.MultipleColors = new System.Drawing.Color[0];
			this.m_ProgressBarAdv.Name = "m_ProgressBarAdv";
			this.m_ProgressBarAdv.ProgressStyle = Syncfusion.Windows.Forms.Tools.ProgressBarStyles.Tube;
			this.m_ProgressBarAdv.SegmentWidth = 12;
			this.m_ProgressBarAdv.TextShadow = false;
			this.m_ProgressBarAdv.TextStyle = Syncfusion.Windows.Forms.Tools.ProgressBarTextStyles.Custom;
			this.m_ProgressBarAdv.ThemesEnabled = true;
			this.m_ProgressBarAdv.TubeEndColor = System.Drawing.Color.FromArgb(180, 245, 255);
			this.m_ProgressBarAdv.TubeStartColor = System.Drawing.Color.FromArgb(127, 200, 252);
			this.m_ProgressBarAdv.Value = 52;
			this.m_ProgressBarAdv.WaitingGradientWidth = 400;
			this.m_ProgressBarAdv.ValueChanged += new Syncfusion.Windows.Forms.Tools.ProgressBarValueChangedEventHandler(this.OnProgressBarValueChanged);
			// 
			// m_TabControlMode
			// 
			resources.ApplyResources(this.m_TabControlMode, "m_TabControlMode");
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabControlMode, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_TabControlMode.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_TabControlMode.Controls.Add(this.m_TabPageLive);
			this.m_TabControlMode.Controls.Add(this.m_TabPageByDate);
			this.m_TabControlMode.Name = "m_TabControlMode";
			this.m_TabControlMode.TabPanelBackColor = System.Drawing.Color.FromArgb(199, 216, 237);
			this.m_TabControlMode.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererOffice2007);
			this.m_TabControlMode.ThemesEnabled = true;
			this.m_TabControlMode.SelectedIndexChanged += new System.EventHandler(this.OnTabSelectedIndexChanged);
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabPageLive, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_TabPageLive.Controls.Add(this.m_InstrumentLogViewLive);
			this.m_TabPageLive.Image = null;
			this.m_TabPageLive.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageLive, "m_TabPageLive");
			this.m_TabPageLive.Name = "m_TabPageLive";
			this.m_TabPageLive.ThemesEnabled = false;
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_InstrumentLogViewLive, Mivotor.Chromeleon.Help.HelpTopicId.None);
			resources.ApplyResources(this.m_InstrumentLogViewLive, "m_InstrumentLogViewLive");
			this.m_InstrumentLogViewLive.LastColumnFillsGrid = false;
			this.m_InstrumentLogViewLive.Name = "m_InstrumentLogViewLive";
			this.m_InstrumentLogViewLive.SortDirection = System.ComponentModel.ListSortDirection.Descending;
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabPageByDate, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_TabPageByDate.Controls.Add(this.m_TableLayoutPanel);
			this.m_TabPageByDate.Image = null;
			this.m_TabPageByDate.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageByDate, "m_TabPageByDate");
			this.m_TabPageByDate.Name = "m_TabPageByDate";
			this.m_TabPageByDate.ThemesEnabled = false;
			// 
			// m_TableLayoutPanel
			// 
			resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TableLayoutPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_TableLayoutPanel.Controls.Add(this.m_FlowLayoutPanel, 0, 0);
			this.m_TableLayoutPanel.Controls.Add(this.m_InstrumentLogView, 0, 1);
			this.m_TableLayoutPanel.Controls.Add(this.m_TableLayoutProgress, 0, 2);
			this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_FlowLayoutPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
			resources.ApplyResources(this.m_FlowLayoutPanel, "m_FlowLayoutPanel");
			this.m_FlowLayoutPanel.Controls.Add(this.m_PanelFrom);
			this.m_FlowLayoutPanel.Controls.Add(this.m_PanelTo);
			this.m_FlowLayoutPanel.Controls.Add(this.m_PanelUpdate);
			this.m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelFrom, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_PanelFrom.Controls.Add(this.m_DateTimePickerFrom);
			this.m_PanelFrom.Controls.Add(this.m_LabelFrom);
			resources.ApplyResources(this.m_PanelFrom, "m_PanelFrom");
			this.m_PanelFrom.Name = "m_PanelFrom";
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelTo, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_PanelTo.Controls.Add(this.m_DateTimePickerTo);
			this.m_PanelTo.Controls.Add(this.m_LabelTo);
			resources.ApplyResources(this.m_PanelTo, "m_PanelTo");
			this.m_PanelTo.Name = "m_PanelTo";
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelUpdate, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_PanelUpdate.Controls.Add(this.m_ButtonUpdate);
			resources.ApplyResources(this.m_PanelUpdate, "m_PanelUpdate");
			this.m_PanelUpdate.Name = "m_PanelUpdate";
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TableLayoutProgress, Mivotor.Chromeleon.Help.HelpTopicId.None);
			resources.ApplyResources(this.m_TableLayoutProgress, "m_TableLayoutProgress");
			this.m_TableLayoutProgress.Controls.Add(this.m_ProgressBarAdv, 0, 0);
			this.m_TableLayoutProgress.Controls.Add(this.m_PictureBoxFileWarning, 1, 0);
			this.m_TableLayoutProgress.Name = "m_TableLayoutProgress";
			this.m_TableLayoutProgress.OwnerPanel = null;
			// 
			// m_PictureBoxFileWarning
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PictureBoxFileWarning, Mivotor.Chromeleon.Help.HelpTopicId.None);
			resources.ApplyResources(this.m_PictureBoxFileWarning, "m_PictureBoxFileWarning");
			this.m_PictureBoxFileWarning.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Warning_16x16;
			this.m_PictureBoxFileWarning.Name = "m_PictureBoxFileWarning";
			this.m_PictureBoxFileWarning.TabStop = false;
			this.m_PictureBoxFileWarning.Click += new System.EventHandler(this.OnShowLogErrorDetails);
			// 
			// m_LabelHistoricalLogHint
			// 
			resources.ApplyResources(this.m_LabelHistoricalLogHint, "m_LabelHistoricalLogHint");
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelHistoricalLogHint, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_LabelHistoricalLogHint.BackColor = System.Drawing.Color.White;
			this.m_LabelHistoricalLogHint.ForeColor = System.Drawing.SystemColors.GrayText;
			this.m_LabelHistoricalLogHint.Name = "m_LabelHistoricalLogHint";
			// 
			// m_ToolTip
			// 
			this.m_ToolTip.AutoPopDelay = 15000;
			this.m_ToolTip.InitialDelay = 500;
			this.m_ToolTip.ReshowDelay = 100;
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.ControlExtensionAuditTrailView);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add( this.m_LabelHistoricalLogHint );
			this.Controls.Add( this.m_TabControlMode );
			this.Name = "InstrumentLogControl";
			resources.ApplyResources(this, "$this");
      ( (System.ComponentModel.ISupportInitialize)( this.m_ProgressBarAdv ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize)( this.m_TabControlMode ) ).EndInit();
      this.m_TabControlMode.ResumeLayout( false );
      this.m_TabPageLive.ResumeLayout( false );
      this.m_TabPageByDate.ResumeLayout( false );
      this.m_TableLayoutPanel.ResumeLayout( false );
      this.m_TableLayoutPanel.PerformLayout();
      this.m_FlowLayoutPanel.ResumeLayout( false );
      this.m_PanelFrom.ResumeLayout( false );
      this.m_PanelTo.ResumeLayout( false );
      this.m_PanelUpdate.ResumeLayout( false );
      this.m_TableLayoutProgress.ResumeLayout( false );
      ( (System.ComponentModel.ISupportInitialize)( this.m_PictureBoxFileWarning ) ).EndInit();
      this.ResumeLayout( false );
    }

    /// <summary>
    /// Owns the help provider and tooltip created in InitializeComponent, and is disposed in
    /// Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.DateTimePicker m_DateTimePickerFrom;
    private System.Windows.Forms.Label m_LabelFrom;
    private System.Windows.Forms.Label m_LabelTo;
    private System.Windows.Forms.DateTimePicker m_DateTimePickerTo;
    private System.Windows.Forms.Button m_ButtonUpdate;
    private InstrumentLogView m_InstrumentLogView;
    private Syncfusion.Windows.Forms.Tools.ProgressBarAdv m_ProgressBarAdv;
    private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    private Syncfusion.Windows.Forms.Tools.TabControlAdv m_TabControlMode;
    private Syncfusion.Windows.Forms.Tools.TabPageAdv m_TabPageLive;
    private Syncfusion.Windows.Forms.Tools.TabPageAdv m_TabPageByDate;
    private System.Windows.Forms.Panel m_PanelUpdate;
    private System.Windows.Forms.FlowLayoutPanel m_FlowLayoutPanel;
    private System.Windows.Forms.Panel m_PanelFrom;
    private System.Windows.Forms.Panel m_PanelTo;
    private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel;
    private InstrumentLogView m_InstrumentLogViewLive;
    private System.Windows.Forms.Label m_LabelHistoricalLogHint;
    private TableLayout m_TableLayoutProgress;
    private System.Windows.Forms.PictureBox m_PictureBoxFileWarning;
    private System.Windows.Forms.ToolTip m_ToolTip;

    #endregion
  }
}
