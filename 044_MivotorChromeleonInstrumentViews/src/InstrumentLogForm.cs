/*
 * Shows the messages of one audit trail in an instrument log grid, loads them on a background
 * worker and lets the user step to neighbouring logs. OnLoad restores the grid settings and binds
 * the grid to the shared message list. It then checks whether the log sits under an injection of a
 * sequence or among several logs of one parent, and sets the skip button captions to match. Each
 * load or step goes through UpdateInstrumentLogView, which sets which buttons are enabled and
 * queues StartWork. StartWork runs OnDoWork to refill the list, and OnRunWorkerCompleted sets the
 * window text and ends the grid rebind. Later code compares the button caption text to tell the
 * injection case from the day case.
 */
#region Namespace Imports
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

#endregion

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Form used to display a Data Vault instrument log (a.k.a. daily instrument log.)
    /// </summary>
    public class InstrumentLogForm : Office2007Form
    {
        #region Fields
        /// <summary>
        /// Backing store for InstrumentLog; every assignment in this class goes through the
        /// property, so the DataDisposed handler always follows the current log.
        /// </summary>
        private IAuditTrail m_InstrumentLog;
        /// <summary>
        /// Makes OnLoad's setup run once, and keeps StartWork from loading anything before the grid
        /// is bound.
        /// </summary>
        private bool m_Loaded;
        /// <summary>
        /// Grid data source, cleared by StartWork and filled by OnDoWork on the worker thread while
        /// the grid stays bound to it.
        /// </summary>
        private readonly SafeBindingList<IInstrumentLogItem> m_Messages =
            new SafeBindingList<IInstrumentLogItem>();
        /// <summary>
        /// Url of the log being loaded, or null when no load runs; OnInstrumentLogDataDisposed
        /// compares against it so a load of the same log is not started again.
        /// </summary>
        private Uri m_WorkingInstrumentLogUri;
        /// <summary>
        /// True only when OnLoad found a sequence grandparent or siblings under the log's parent;
        /// UpdateInstrumentLogView skips button state and title work otherwise.
        /// </summary>
        private bool m_ShowLogSkipButtons;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentLogForm"/> class.
        /// </summary>
        public InstrumentLogForm()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the instrument log.
        /// </summary>
        /// <value>The instrument log.</value>
        public IAuditTrail InstrumentLog
        {
            get
            {
                return m_InstrumentLog;
            }
            set
            {
                // Assigning the current log again does nothing, so the handler is never attached
                // twice to one log.
                if (value != m_InstrumentLog)
                {
                    if (m_InstrumentLog != null)
                    {
                        // Detaches from the old log so that its disposal no longer reloads this
                        // form.
                        m_InstrumentLog.DataDisposed -= OnInstrumentLogDataDisposed;
                    }

                    m_InstrumentLog = value;

                    if (m_InstrumentLog != null)
                    {
                        m_InstrumentLog.DataDisposed += OnInstrumentLogDataDisposed;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }
        #endregion

        #region Overrides
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        /// <remarks>
        /// <para>
        /// <note type="inheritinfo">
        /// When overriding <see cref="OnLoad"/>, call the base class' <see cref="OnLoad"/> to ensure the <see cref="E:System.Windows.Forms.Form.Load"/> event is raised for all ancestors.
        /// </note>
        /// </para>
        /// <para>
        /// <note type="inheritinfo">
        /// When overriding <see cref="OnLoad"/> in a derived class, a reference to the data being loaded can be obtained by 
        /// using the <see cref="P:System.Windows.Forms.Form.FormProperties.LoadData"/> property.
        /// </note>
        /// </para>
        /// <para>
        /// It is safe to call <see cref="M:System.Windows.Forms.Form.BringToFront"/> from this event handler.
        /// </para>
        /// </remarks>
        protected override void OnLoad(EventArgs e)
        {
            // DesignMode skips the setup in the designer, and m_Loaded stops a second Load from
            // binding the grid and subscribing the handlers again.
            if (!DesignMode && !m_Loaded)
            {
                // Restore view settings
                m_InstrumentLogView.LoadSettings("DailyInstrumentLog");
                // The grid shows whatever OnDoWork adds to this list.
                m_InstrumentLogView.DataSource = (IList<IInstrumentLogItem>)m_Messages;
                m_ShowLogSkipButtons = false;
                // A log whose grandparent is a sequence is an injection audit trail, so the
                // buttons step between injections.
                if (InstrumentLog.Parent != null &&
                    InstrumentLog.Parent.Parent != null &&
                    InstrumentLog.Parent.Parent is ISequence)
                {
                    m_InstrumentLogView.PreviousLogButtonText = Properties.Resources.PreviousInjectionCaption;
                    m_InstrumentLogView.NextLogButtonText = Properties.Resources.NextInjectionCaption;
                    m_ShowLogSkipButtons = true;
                }
                else if (InstrumentLog.Parent != null &&
                    InstrumentLog.Parent.Children.OfType<IAuditTrail>().Count() > 1)
                {
                    // Otherwise, when the parent holds more than one audit trail, the buttons step
                    // between days.
                    m_InstrumentLogView.PreviousLogButtonText = Properties.Resources.PreviousDayCaption;
                    m_InstrumentLogView.NextLogButtonText = Properties.Resources.NextDayCaption;
                    m_ShowLogSkipButtons = true;
                }

                if (m_ShowLogSkipButtons)
                {
                    m_InstrumentLogView.ShowNextLogButton = true;
                    m_InstrumentLogView.ShowPreviousLogButton = true;
                    // Handlers are attached only when the buttons are shown, so the hidden buttons
                    // never navigate.
                    m_InstrumentLogView.ShowNextLog += OnShowNextLog;
                    m_InstrumentLogView.ShowPreviousLog += OnShowPreviousLog;
                }
                // Set before UpdateInstrumentLogView because StartWork ignores requests until
                // m_Loaded is true.
                m_Loaded = true;

                if (InstrumentLog != null)
                {
                    IList<IDataItem> logList;
                    // The caption set above picks the list: the sequence's injections, or else the
                    // parent's children, which is also what is used when neither branch above
                    // matched.
                    if (m_InstrumentLogView.PreviousLogButtonText == Properties.Resources.PreviousInjectionCaption)
                    {
                        logList = InstrumentLog.Parent.Parent.Children.Injections as IList<IDataItem>;
                    }
                    else
                    {
                        logList = InstrumentLog.Parent.Children;
                    }
                    UpdateInstrumentLogView(logList);
                }

                // We have to do the mapping after Load, otherwise the association
                // will not picked by the help provider.
                m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(
                    this, HelpTopicId.InstrumentLogForm);
                // Routes help requests from the grid to the form's topic.
                m_InstrumentLogView.HelpRequested += OnHelpRequested;
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Steps back to the nearest earlier log that exists, scrolls the grid to its first cell
        /// and reloads; when none is found, the previous button is disabled instead.
        /// </summary>
        private void OnShowPreviousLog(object sender, EventArgs e)
        {
            int nextLogIndex;
            if (m_InstrumentLogView.PreviousLogButtonText == Properties.Resources.PreviousInjectionCaption)
            {
                IList<IDataItem> logList = InstrumentLog.Parent.Parent.Children.Injections as IList<IDataItem>;
                if (HasPreviousLog(
                   logList, InstrumentLog, out nextLogIndex, true /*injectionLog*/))
                {
                    // In injection mode the index is a position in the injection list, so the
                    // audit trail is read from the injection at that position.
                    InstrumentLog = (logList as IInjectionList)[nextLogIndex].AuditTrail;
                    m_InstrumentLogView.GroupingGrid.TableControl.ScrollCellInView(1, 1);
                    UpdateInstrumentLogView(logList);
                    return;
                }
            }
            else
            {
                IChildCollection logList = InstrumentLog.Parent.Children;
                if (HasPreviousLog(
                   logList, InstrumentLog, out nextLogIndex, false /*injectionLog*/))
                {
                    // In day mode the index counts audit trails only, matching the AuditTrails
                    // indexer.
                    InstrumentLog = InstrumentLog.Parent.Children.AuditTrails[nextLogIndex];
                    m_InstrumentLogView.GroupingGrid.TableControl.ScrollCellInView(1, 1);
                    UpdateInstrumentLogView(logList);
                    return;
                }
            }
            m_InstrumentLogView.EnablePreviousLogButton = false;
        }

        /// <summary>
        /// Same as OnShowPreviousLog but moves forward, disabling the next button when there is no
        /// later log.
        /// </summary>
        private void OnShowNextLog(object sender, EventArgs e)
        {
            int nextLogIndex;
            if (m_InstrumentLogView.NextLogButtonText == Properties.Resources.NextInjectionCaption)
            {

                IList<IDataItem> logList = InstrumentLog.Parent.Parent.Children.Injections as IList<IDataItem>;
                if (HasNextLog(
                    logList, InstrumentLog, out nextLogIndex, true /*injectionLog*/))
                {
                    // Reads the injection through the sequence, at the index found in its
                    // injection list.
                    InstrumentLog = ((ISequence)InstrumentLog.Parent.Parent).Injections[nextLogIndex].AuditTrail;
                    m_InstrumentLogView.GroupingGrid.TableControl.ScrollCellInView(1, 1);
                    UpdateInstrumentLogView(logList);
                    return;
                }
            }
            else
            {
                IChildCollection logList = InstrumentLog.Parent.Children;
                if (HasNextLog(
                    logList, InstrumentLog, out nextLogIndex, false /*injectionLog*/))
                {
                    InstrumentLog = InstrumentLog.Parent.Children.AuditTrails[nextLogIndex];
                    m_InstrumentLogView.GroupingGrid.TableControl.ScrollCellInView(1, 1);
                    UpdateInstrumentLogView(logList);
                    return;
                }
            }
            m_InstrumentLogView.EnableNextLogButton = false;
        }

        /// <summary>
        /// Sets the skip button states and, for injections, the Title for the current log, then
        /// queues the grid refresh and the load.
        /// </summary>
        private void UpdateInstrumentLogView(IList<IDataItem> logList)
        {
            if (m_ShowLogSkipButtons && InstrumentLog != null)
            {
                int nextLogIndex;
                // Injection mode is read back from the caption chosen in OnLoad.
                bool injectionLog = m_InstrumentLogView.NextLogButtonText == Properties.Resources.NextInjectionCaption;

                m_InstrumentLogView.EnableNextLogButton = HasNextLog(logList, InstrumentLog,
                    out nextLogIndex, injectionLog);
                // nextLogIndex is only reused as an out target here; just the two booleans are
                // kept.
                m_InstrumentLogView.EnablePreviousLogButton = HasPreviousLog(logList, InstrumentLog,
                    out nextLogIndex, injectionLog);
                if (injectionLog)
                {
                    var injection = InstrumentLog.Parent as IInjection;
                    // IndexOf is zero-based, hence + 1. Example: for the third injection, Std1, of
                    // sequence Run, the Title becomes "<Run> <#3> <Std1> - " followed by the
                    // injection audit trail text.
                    this.Title = string.Format(CultureInfo.CurrentCulture, "<{0}> <#{1}> <{2}> - {3}",
                        ((IDataItem)InstrumentLog.Sequence).Name, logList.IndexOf(injection) + 1,
                        ((IDataItem)injection).Name, Properties.Resources.InjectionAuditTrailText);
                }
            }
            // BeginInvoke posts the refresh and StartWork to run after the current handler
            // returns; from OnLoad that means after base.OnLoad has raised Load.
            this.BeginInvoke(new Action(() =>
            {
                m_InstrumentLogView.Refresh();
                if (InstrumentLog != null)
                {
                    StartWork(InstrumentLog.Url);
                }
            }));
        }

        /// <summary>
        /// Finds the first later position that holds an audit trail. In injection mode, the
        /// position is the index of the current log's parent injection, and the range is all
        /// injections. In day mode, the position is the number of audit trails before the current
        /// one, and the range is the audit trail count. Example: with trails A, B, C and current B,
        /// currentIndex is 1, index 2 is checked, and the result is true with 2.
        /// </summary>
        private bool HasNextLog(IList<IDataItem> logList, IAuditTrail currentLog, out int nextLogIndex, bool injectionLog)
        {
            // -1 stays in the out value when nothing is found.
            nextLogIndex = -1;
            int currentIndex = injectionLog ? logList.IndexOf(currentLog.Parent) :
                logList.OfType<IAuditTrail>().TakeWhile(item => item != currentLog).Count();
            int numItems = injectionLog ? logList.Count() : logList.OfType<IAuditTrail>().Count();
            bool hasNextLog = false;
            for (int index = currentIndex + 1; index < numItems; index++)
            {
                // Injections without an audit trail are skipped, so one step can jump over several
                // injections.
                if ((injectionLog && (logList as IInjectionList)[index].AuditTrail != null)
                  || (!injectionLog && InstrumentLog.Parent.Children.AuditTrails[index] != null))
                {
                    hasNextLog = true;
                    nextLogIndex = index;
                    break;
                }
            }
            return hasNextLog;
        }

        /// <summary>
        /// Mirrors HasNextLog but walks down from currentIndex - 1 to 0; example: a current log at
        /// position 0 runs no iteration and returns false.
        /// </summary>
        private bool HasPreviousLog(IList<IDataItem> logList, IAuditTrail currentLog, out int previousLogIndex, bool injectionLog)
        {
            previousLogIndex = -1;
            int currentIndex = injectionLog ? logList.IndexOf(currentLog.Parent) :
                 logList.OfType<IAuditTrail>().TakeWhile(item => item != currentLog).Count();
            bool hasPreviousLog = false;
            for (int index = currentIndex - 1; index >= 0; index--)
            {
                if ((injectionLog && (logList as IInjectionList)[index].AuditTrail != null)
                 || !injectionLog && InstrumentLog.Parent.Children.AuditTrails[index] != null)
                {
                    hasPreviousLog = true;
                    previousLogIndex = index;
                    break;
                }
            }
            return hasPreviousLog;
        }

        /// <summary>
        /// Runs on the worker thread. It resolves the log from its Url inside a fresh ItemCache and
        /// copies the log's messages into m_Messages, giving each wrapper a running id.
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            var logUri = e.Argument as Uri;
            if (logUri != null)
            {
                using (ItemCache cache = new ItemCache())
                {
                    try
                    {
                        // Makes the cache ambient for ItemCache.GetItem; the finally clears it
                        // before the using block disposes the cache.
                        ItemCache.Current = cache;

                        var log = ItemCache.GetItem(logUri) as IAuditTrail;
                        if (log != null)
                        {
                            m_Messages.Clear();

                            // Pre-incremented, so the first message gets id 1, the second 2, and
                            // so on.
                            long id = 0;
                            foreach (var message in log.Messages)
                            {
                                // Checked before each message so the CancelAsync in Dispose stops
                                // the copy early.
                                if (m_BackgroundWorker.CancellationPending)
                                {
                                    e.Cancel = true;
                                    break;
                                }
                                m_Messages.Add(new AuditTrailMessageWrapper(message, s_InstrumentUrl, ++id));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is returned as text in Result rather than rethrown, and Cancel
                        // stays false, so OnRunWorkerCompleted shows it.
                        e.Result = ex.GetMeaningfulDataException().Message;
                    }
                    finally
                    {
                        ItemCache.Current = null;
                    }
                }
            }
        }

        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run leaves the window text unchanged.
            if (!e.Cancelled)
            {
                if (e.Result != null)
                {
                    // Display error
                    ShowErrorText(e.Result.ToString());
                }
                else
                {
                    // Without a Title, the text is built from the first message by CreateTitle;
                    // with no messages, CreateTitle gets null and returns an empty string.
                    Text = string.IsNullOrEmpty(Title) ?
                        string.Format(CultureInfo.CurrentCulture,
                            Properties.Resources.InstrumentLogFormTitleFormat, CreateTitle(m_Messages.FirstOrDefault()))
                        : Title;
                }
            }
            // Runs whether or not the run was cancelled, so the spinner always hides and the
            // rebind begun in StartWork is closed.
            m_PictureBoxProgress.Visible = false;
            if (m_InstrumentLogView.DataSource != null)
            {
                m_InstrumentLogView.EndRebind();
            }
            // Clearing the Url lets OnInstrumentLogDataDisposed start a load of any log again.
            m_WorkingInstrumentLogUri = null;
        }

        /// <summary>
        /// When the watched log's data is disposed for a reason other than its parent's disposal,
        /// the sender becomes the current log and is reloaded, unless a load of that same Url is
        /// already running.
        /// </summary>
        private void OnInstrumentLogDataDisposed(object sender, DisposeEventArgs e)
        {
            if (!base.IsDisposed && e.Reason != DisposeReason.ParentDisposed)
            {
                var log = sender as IAuditTrail;

                InstrumentLog = log;

                if (m_WorkingInstrumentLogUri == null
                 || !UriHelper.IsUriMatch(InstrumentLog.Url, m_WorkingInstrumentLogUri))
                {
                    StartWork(InstrumentLog.Url);
                }
            }
        }

        private void OnRowCountChanged(object sender, EventArgs e)
        {
            // Keeps the status strip count in step with the grid's row count.
            m_LabelRowCount.Text = string.Format(CultureInfo.CurrentCulture,
                Properties.Resources.InstrumentLogFormMessagesFormat, m_InstrumentLogView.RowCount);
        }

        private void OnHelpRequested(object sender, HelpEventArgs hevent)
        {
            // Marking it handled stops the request from bubbling up to the form, so help is shown
            // once.
            hevent.Handled = true;
            ShowHelp();
        }

        /// <summary>
        /// Raises the help button clicked event.
        /// </summary>
        /// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
        protected override void OnHelpButtonClicked(CancelEventArgs e)
        {
            // We don't show the help in the form Help event, because when the form is not activated,
            // it is the form that gets the help requested.
            ShowHelp();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds "&lt;group/name&gt; &lt;date&gt;" from a log message. Group 1 of the resource
        /// pattern is the device name and group 2 the device group; each becomes empty when the
        /// pattern has fewer groups. Groups.Count comes from the pattern, so a failed match still
        /// yields empty values. Example: matches Pump and GroupA give "&lt;GroupA/Pump&gt;
        /// &lt;short date&gt;".
        /// </summary>
        private static string CreateTitle(IInstrumentLogItem logItem)
        {
            if (logItem != null)
            {
                Regex regex = new Regex(Properties.Resources.InstrumentLogTitlePattern);
                Match match = regex.Match(logItem.Message);
                return string.Format(CultureInfo.CurrentCulture, "<{0}/{1}> <{2}>",
                    match.Groups.Count > 2 ? match.Groups[2].Value : string.Empty, /* Device group */
                    match.Groups.Count > 1 ? match.Groups[1].Value : string.Empty, /* Device name */
                    logItem.Time.DateTime.ToShortDateString() /* Date of the log */);
            }
            return string.Empty;
        }

        /// <summary>
        /// Ignores the request before load or while a load runs; an ignored request is not queued
        /// for later.
        /// </summary>
        private void StartWork(Uri instrumentLogUri)
        {
            if (m_Loaded && !m_BackgroundWorker.IsBusy)
            {
                // Paired with EndRebind in OnRunWorkerCompleted.
                m_InstrumentLogView.BeginRebind();
                m_Messages.Clear();

                // Recorded before the run starts so OnInstrumentLogDataDisposed can tell this log
                // is being loaded.
                m_WorkingInstrumentLogUri = instrumentLogUri;
                m_BackgroundWorker.RunWorkerAsync(instrumentLogUri);
                m_PictureBoxProgress.Visible = true;
                m_PictureBoxProgress.BringToFront();
            }
        }

        /// <summary>
        /// Shows the error text resulting from the instrument error string
        /// serialization.
        /// </summary>
        /// <param name="text">The text to show.</param>
        private void ShowErrorText(string text)
        {
            m_InstrumentLogView.ShowError(text);
        }

        private void ShowHelp()
        {
            // Shows the topic mapped to the form in OnLoad.
            m_SimpleHelpManagerProvider.Manager.DisplayTopicId(
                this, m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }
        #endregion

        #region IDisposable overrides
        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="Component"/> is reclaimed by garbage collection.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> to reclaim unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_BackgroundWorker.IsBusy)
                {
                    // This only requests cancellation; OnDoWork stops when it next checks, before
                    // the next message.
                    m_BackgroundWorker.CancelAsync();
                }
                // Setting null through the property detaches the DataDisposed handler from the
                // log.
                InstrumentLog = null;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The grid starts with the skip buttons hidden and day captions, which OnLoad may change;
        /// the worker supports cancellation and is wired to OnDoWork and OnRunWorkerCompleted.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentLogForm));
            m_InstrumentLogView = new InstrumentLogView();
            m_StatusStrip = new Syncfusion.Windows.Forms.Tools.StatusStripEx();
            m_LabelRowCount = new Syncfusion.Windows.Forms.Tools.StatusStripLabel();
            m_BackgroundWorker = new System.ComponentModel.BackgroundWorker();
            m_PictureBoxProgress = new System.Windows.Forms.PictureBox();
            m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(components);
            m_StatusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_PictureBoxProgress)).BeginInit();
            SuspendLayout();
            // 
            // m_InstrumentLogView
            // 
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_InstrumentLogView, Mivotor.Chromeleon.Help.HelpTopicId.None);
            m_InstrumentLogView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(m_InstrumentLogView, "m_InstrumentLogView");
            m_InstrumentLogView.EnableNextLogButton = true;
            m_InstrumentLogView.EnablePreviousLogButton = true;
            m_InstrumentLogView.LastColumnFillsGrid = false;
            m_InstrumentLogView.Name = "m_InstrumentLogView";
            m_InstrumentLogView.NextLogButtonText = "Next Day";
            m_InstrumentLogView.PreviousLogButtonText = "Previous Day";
            m_InstrumentLogView.ShowNextLogButton = false;
            m_InstrumentLogView.ShowPreviousLogButton = false;
            m_InstrumentLogView.SortDirection = System.ComponentModel.ListSortDirection.Descending;
            m_InstrumentLogView.TimeConstraints = null;
            m_InstrumentLogView.RowCountChanged += OnRowCountChanged;
            // 
            // m_StatusStrip
            // 
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_StatusStrip, Mivotor.Chromeleon.Help.HelpTopicId.None);
            m_StatusStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            m_StatusStrip.Items.AddRange(new ToolStripItem[] {
            m_LabelRowCount});
            resources.ApplyResources(m_StatusStrip, "m_StatusStrip");
            m_StatusStrip.MetroColor = System.Drawing.Color.Empty;
            m_StatusStrip.Name = "m_StatusStrip";
            // 
            // m_LabelRowCount
            // 
            m_LabelRowCount.Margin = new Padding(0, 4, 0, 2);
            m_LabelRowCount.Name = "m_LabelRowCount";
            resources.ApplyResources(m_LabelRowCount, "m_LabelRowCount");
            // 
            // m_BackgroundWorker
            // 
            m_BackgroundWorker.WorkerSupportsCancellation = true;
            m_BackgroundWorker.DoWork += OnDoWork;
            m_BackgroundWorker.RunWorkerCompleted += OnRunWorkerCompleted;
            // 
            // m_PictureBoxProgress
            // 
            resources.ApplyResources(m_PictureBoxProgress, "m_PictureBoxProgress");
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_PictureBoxProgress, Mivotor.Chromeleon.Help.HelpTopicId.None);
            m_PictureBoxProgress.BackColor = System.Drawing.SystemColors.Window;
            m_PictureBoxProgress.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.UpdateProgress;
            m_PictureBoxProgress.Name = "m_PictureBoxProgress";
            m_PictureBoxProgress.TabStop = false;
            // 
            // InstrumentLogForm
            //
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(m_PictureBoxProgress);
            Controls.Add(m_InstrumentLogView);
            Controls.Add(m_StatusStrip);
            Name = "InstrumentLogForm";
            m_StatusStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(m_PictureBoxProgress)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Built once from the names "unknown" and passed to every AuditTrailMessageWrapper in
        /// OnDoWork.
        /// </summary>
        private static readonly Uri s_InstrumentUrl =
            InstrumentUri.ApplicationUriFromNames("unknown", "unknown");
        private IContainer components;
        private InstrumentLogView m_InstrumentLogView;
        private StatusStripEx m_StatusStrip;
        private StatusStripLabel m_LabelRowCount;
        private BackgroundWorker m_BackgroundWorker;
        private PictureBox m_PictureBoxProgress;
        private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        #endregion
    }
}
