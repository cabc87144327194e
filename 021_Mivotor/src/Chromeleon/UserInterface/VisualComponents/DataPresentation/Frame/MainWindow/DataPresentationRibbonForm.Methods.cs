/*
 * Hosts the data presentation frame's helper logic on the ribbon form: it loads a visualization
 * layout, shows the environment's saveable state as a modification indicator and a single
 * message-bar entry, copies picked data items into the current sequence or injection query, keeps
 * navigator and ribbon settings in the user configuration, and maps keyboard shortcuts to
 * undo/redo, save, common UI commands and sample or channel navigation. Event handlers react to
 * sequence, signature, instrument-connection, category and message-bar events. Several of these
 * reopen a sequence through the console proxy and then close this form. m_MessageLockingProblem
 * holds the one notification-bar message this form owns across calls.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    internal partial class DataPresentationRibbonForm : RibbonForm, IDataPresentationFrameControls
    {
        #region Methods

        /// <summary>
        /// Resolves fileName against the directory of the executing assembly rather than the
        /// working directory, parses it as XML and hands the reader's source to the visualization
        /// data. A missing file is ignored and the current visualization stays as it was; other
        /// failures, such as malformed XML, reach the caller.
        /// </summary>
        private void LoadLayoutFromFile(string fileName)
        {
            try
            {
                XmlDocument content = new XmlDocument();

                // Path.Combine returns fileName unchanged when it is already rooted, so an
                // absolute path bypasses the assembly directory.
                string assemblyPathName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                content.Load(Path.Combine(assemblyPathName, fileName));
                CmDataReader reader = new CmDataReader(content);
                Environment.VisualizationData.LoadVisualization(reader.Source);
            }
            catch (FileNotFoundException)
            {
            }
        }

        /// <summary>
        /// Takes the state from one of three sources in priority order: the SaveItemHandler when
        /// present, a plain "not modified" when there is no Environment, and otherwise the
        /// environment's data items. Only the last source touches the message bar, because the
        /// first two return early.
        /// </summary>
        private void UpdateSaveableState()
        {
            if (SaveItemHandler != null)
            {
                SetModificationState(
                    SaveItemHandler.IsModified ? ModificationState.Modified : ModificationState.None, 
                    string.Empty);
                return;
            }
            if (Environment == null)
            {
                SetModificationState(ModificationState.None, string.Empty);
                return;
            }
            // The tooltip text travels with the state, while the notification-bar text is handled
            // separately below.
            ISaveableState state = Environment.DataItems.SaveableState;
            SetModificationState(state.State, state.ToolTipMessage);
            IMultiMessageBarController messageBar = Environment.FrameControls.MessageBarController;
            string message = state.NotificationBarMessage;

            // A null or empty message means nothing should be shown, so the owned entry is removed
            // and the field cleared; the next non-empty message then creates a fresh entry.
            if (string.IsNullOrEmpty(message))
            {
                // clear the locking problem message if any
                if (m_MessageLockingProblem != null)
                {
                    messageBar.ClearMessage(m_MessageLockingProblem.MessageId);
                    m_MessageLockingProblem = null;
                }
                return;
            }

            // On the first message, the entry returned by the bar is kept so later calls can
            // compare its text and remove it by id.
            if (m_MessageLockingProblem == null)
            {
                // a literal message is added
                m_MessageLockingProblem = messageBar.GetMessage(messageBar.AddMessage(message, MessageImportance.Medium));
            }

            // When the text is unchanged (culture-sensitive comparison), the existing entry is
            // kept instead of being re-added on every state update; right after the add above,
            // this check always matches and the method returns.
            if (String.Equals(message, m_MessageLockingProblem.Message, StringComparison.CurrentCulture))
            {
                return;
            }

            // clear the old message and add a new one
            messageBar.ClearMessage(m_MessageLockingProblem.MessageId);
            // A different text replaces the old entry, so the bar never holds more than one entry
            // from this method.
            m_MessageLockingProblem = messageBar.GetMessage(messageBar.AddMessage(message, MessageImportance.Medium));
        }

        /// <summary>
        /// The key is the item's exact runtime type, so that type must be registered in KnownTypes.
        /// </summary>
        private static ItemTypeId TypeIdOf(IDataItem item)
        {
            return ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId;
        }

        /// <summary>
        /// Compares names case-insensitively with the invariant culture, so "Peak" and "PEAK" count
        /// as the same name.
        /// </summary>
        private bool HasName(IDataItem item, string name)
        {
            int result = string.Compare(item.Name, name, true, CultureInfo.InvariantCulture);
            return result == 0;
        }

        /// <summary>
        /// Both the type id and the name must match; an item with the same name but a different
        /// type counts as distinct.
        /// </summary>
        private bool IsSameItem(IDataItem item, ItemTypeId itemTypeId, string name)
        {
            return TypeIdOf(item) == itemTypeId && HasName(item, name); 
        }

        /// <summary>
        /// Scans the direct children in a linear pass and stops at the first match; an empty child
        /// list gives false.
        /// </summary>
        private bool SequenceOrQueryContainsItem(IParentItem parentItem, ItemTypeId itemTypeId, string name)
        {
            foreach (IDataItem item in parentItem.Children)
            {
                if (IsSameItem(item, itemTypeId, name))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Targets the current sequence, or the current injection query when there is no sequence,
        /// and does nothing when neither exists. A picker filtered to itemTypeId lets the user
        /// choose one item, which is then copied under the target with a name no same-type child
        /// already uses.
        /// </summary>
        private void AddDataItemToSequenceOrQuery(ItemTypeId itemTypeId)
        {
            IParentItem parentItem;
            if (ContextHelper.CurrentSequence != null)
            {
                parentItem = ContextHelper.CurrentSequence;
            }
            else
            {
                parentItem = ContextHelper.CurrentInjectionQuery;
            }
            if (parentItem == null)
            {
                return;
            }

            // select
            using (IObjectPickerDialog dlg = new ObjectPickerDialog())
            {
                dlg.Title = Properties.Resources.TITLE_OBJECT_PICKER_ADD_DATA_ITEM;
                dlg.AddFilter(itemTypeId);
                dlg.DefaultView = ObjectPickerView.List;
                // The picker starts at the container of the sequence or query, not inside it.
                dlg.InitialUrl = parentItem.Parent.Url;
                dlg.PickMode = PickMode.Pick;
                dlg.PickButtonText = Properties.Resources.TITLE_OBJECT_PICKER_ADD_BUTTON;
                dlg.ShowEWorkflows = true;
                dlg.CheckObjectExists = true;
                // Only a sequence supplies an instrument URI to the picker; queries leave it
                // unset.
                if (ContextHelper.CurrentSequence != null)
                {
                    dlg.InstrumentUri = ContextHelper.CurrentSequence.InstrumentUri;
                }
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Only the first selected URL is used.
                    IDataItem dataItem = ItemCache.GetItem(dlg.SelectedUrls[0]);
                    // An item that is already a direct child of the target is refused with a
                    // message naming the item and the target, and nothing is copied.
                    if (dataItem.Parent == parentItem)
                    {
                        string message = (ContextHelper.CurrentSequence != null) ?
                                Properties.Resources.ERR_ADD_OBJECT_ALREADY_IN_SEQUENCE_2 : 
                                Properties.Resources.ERR_ADD_OBJECT_ALREADY_IN_QUERY_2;
                        MessageBox.Show(string.Format(message, dataItem.Name, parentItem.Name));
                        return;
                    }

                    // The collision check uses the picked item's own type, which may differ from
                    // the filter's itemTypeId.
                    ItemTypeId itemTypeIdToBeAdded = TypeIdOf(dataItem);
                    string newName = dataItem.Name;
                    // The format is built from the original name, so suffixes don't nest: "Method"
                    // becomes "Method(1)", then "Method(2)", never "Method(1)(2)".
                    string suffixFormat = newName + "({0})";
                    int suffix = 0;
                    // Stops at the first free name. Matching ignores case, so an existing
                    // "method(1)" of the same type also forces the next number.
                    while (SequenceOrQueryContainsItem(parentItem, itemTypeIdToBeAdded, newName))
                    {
                        suffix++;
                        newName = string.Format(suffixFormat, suffix);
                    }

                    dataItem.CopyTo(parentItem, newName);
                }
            }
        }

        /// <summary>
        /// Falls back to defaults when a value is absent: the navigator width is a quarter of the
        /// client width (1200 px gives 300), and the navigator, ribbon and quick-panel flags
        /// default to false. Minimized categories are assigned only when a stored list was read, so
        /// otherwise the navigator keeps its own list. Any exception is reported, and the settings
        /// after the failing one are left unread.
        /// </summary>
        private void LoadUserSettings()
        {
            try
            {
                m_Navigator.ExpandedWidth = CmConfiguration.ReadUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_NAVIGATOR_WIDTH, this.ClientRectangle.Width / 4);
                m_Navigator.Collapsed = CmConfiguration.ReadUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_NAVIGATOR_COLLAPSED, false);

                List<String> minimizedCategories;
                if (CmConfiguration.TryReadUserSetting(
                        CONFIG_SECTION_STUDIO, CONFIG_VALUE_MINIMIZED_CATEGORIES, null, out minimizedCategories))
                {
                    m_Navigator.MinimizedCategories = minimizedCategories;
                }

                ribbonControlAdv.MinimizePanel = CmConfiguration.ReadUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_RIBBON_MINIMIZED, false);
                ribbonControlAdv.ShowQuickPanelBelowRibbon = CmConfiguration.ReadUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_QUICKPANEL_BELOW_RIBBON, false);
            }
            catch (Exception x)
            {
                ChromeleonExceptionHandler.ReportError(x);
            }
        }

        /// <summary>
        /// Writes the same keys LoadUserSettings reads, plus the maximized window state, which is
        /// not read back in this method set. An exception is reported and stops the remaining
        /// writes.
        /// </summary>
        private void SaveUserSettings()
        {
            try
            {
                CmConfiguration.WriteUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_NAVIGATOR_COLLAPSED, m_Navigator.Collapsed);
                CmConfiguration.WriteUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_RIBBON_MINIMIZED, ribbonControlAdv.MinimizePanel);
                CmConfiguration.WriteUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_STUDIO_MAXIMIZED, WindowState == FormWindowState.Maximized);
                CmConfiguration.WriteUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_QUICKPANEL_BELOW_RIBBON, ribbonControlAdv.ShowQuickPanelBelowRibbon);
                CmConfiguration.WriteUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_NAVIGATOR_WIDTH, m_Navigator.ExpandedWidth);
                CmConfiguration.TryWriteUserSetting(
                    CONFIG_SECTION_STUDIO, CONFIG_VALUE_MINIMIZED_CATEGORIES, m_Navigator.MinimizedCategories);
            }
            catch (Exception x)
            {
                ChromeleonExceptionHandler.ReportError(x);
            }
        }

        /// <summary>
        /// Matches keyData exactly, so extra modifiers stop a match: Ctrl+Shift+Z does not undo. A
        /// handled key returns true and the base class never sees it; an unhandled key goes to base
        /// processing.
        /// </summary>
        protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
        {
            try
            {
                bool handled = false;

                switch (keyData)
                {
                    // Ctrl+Z and Alt+Backspace are both bound to undo.
                    case Keys.Z | Keys.Control:
                    case Keys.Back | Keys.Alt:
                        Environment.UndoRedo.Undo();
                        handled = true;
                        break;
                    case Keys.Y | Keys.Control:
                        Environment.UndoRedo.Redo();
                        handled = true;
                        break;
                    case Keys.S | Keys.Control:
                        DoSaveDialog(false, false);
                        handled = true;
                        break;
                    case Keys.P | Keys.Control:
                        // Print, cut, copy and paste go to the active category, and the key counts
                        // as handled only when the category reports it did the command, so keys it
                        // declines still reach base processing.
                        handled = DoCommonUICommandForActiveCategory(new CommonUICommandInfo(CommonUICommandType.Print));
                        break;
                    case Keys.X | Keys.Control:
                        handled = DoCommonUICommandForActiveCategory(new CommonUICommandInfo(CommonUICommandType.Cut));
                        break;
                    case Keys.C | Keys.Control:
                        handled = DoCommonUICommandForActiveCategory(new CommonUICommandInfo(CommonUICommandType.Copy));
                        break;
                    case Keys.V | Keys.Control:
                        handled = DoCommonUICommandForActiveCategory(new CommonUICommandInfo(CommonUICommandType.Paste));
                        break;
                    // Ctrl+Insert, Shift+Delete and Shift+Insert are alternative bindings for
                    // copy, cut and paste.
                    case Keys.Insert | Keys.Control:
                        handled = DoCommonUICommandForActiveCategory(new CommonUICommandInfo(CommonUICommandType.Copy));
                        break;
                    // The next-sample command is looked up by name and runs only when MayExecute
                    // returns OK. The key is consumed even when there is no next sample or the
                    // command is refused.
                    case Keys.F4:
                        if (ContextHelper.HasNextSample)
                        {
                            IChangeCommand command = ContextHelper.QueryStatus("NextSampleCommand") as IChangeCommand;
                            if (ContextHelper.MayExecute(command) == MayExecuteResult.OK)
                            {
                                ContextHelper.Execute(command);
                            }
                        }
                        handled = true;
                        break;
                    // Shift+F4 is the mirror of F4 and steps back one sample under the same rules.
                    case Keys.F4 | Keys.Shift:
                        if (ContextHelper.HasPreviousSample)
                        {
                            IChangeCommand command = ContextHelper.QueryStatus("PreviousSampleCommand") as IChangeCommand;
                            if (ContextHelper.MayExecute(command) == MayExecuteResult.OK)
                            {
                                ContextHelper.Execute(command);
                            }
                        }
                        handled = true;
                        break;
                    // Ctrl+F4 closes this form.
                    case Keys.F4 | Keys.Control:
                        Close();
                        handled = true;
                        break;
                    case Keys.F5:
                        // F5 is consumed only when RefreshCurrentDataItem reports that it handled
                        // the refresh.
                        handled = RefreshCurrentDataItem();
                        break;
                    // F10 and Shift+F10 step through channels under the same rules as F4, so both
                    // keys are always consumed here.
                    case Keys.F10:
                        if (ContextHelper.HasNextChannel)
                        {
                            IChangeCommand command = ContextHelper.QueryStatus("NextChannelCommand") as IChangeCommand;
                            if (ContextHelper.MayExecute(command) == MayExecuteResult.OK)
                            {
                                ContextHelper.Execute(command);
                            }
                        }
                        handled = true;
                        break;
                    case Keys.F10 | Keys.Shift:                        
                        if (ContextHelper.HasPreviousChannel)
                        {
                            IChangeCommand command = ContextHelper.QueryStatus("PreviousChannelCommand") as IChangeCommand;
                            if (ContextHelper.MayExecute(command) == MayExecuteResult.OK)
                            {
                                ContextHelper.Execute(command);
                            }
                        }
                        handled = true;
                        break;
                    case Keys.Shift | Keys.Delete:
                        handled = DoCommonUICommandForActiveCategory(new CommonUICommandInfo(CommonUICommandType.Cut));
                        break;
                    case Keys.Shift | Keys.Insert:
                        handled = DoCommonUICommandForActiveCategory(new CommonUICommandInfo(CommonUICommandType.Paste));
                        break;
                    // Ctrl+Shift+F12 opens the layout editor; outside the data processing category
                    // it returns false and the key falls through.
                    case Keys.F12 | Keys.Control | Keys.Shift:
                        handled = OpenLayoutEditor();
                        break;
                }

                if (handled)
                {
                    return handled;
                }
                else
                {
                    return base.ProcessCmdKey(ref msg, keyData);
                }
            }
            catch (Exception x)
            {
                ChromeleonExceptionHandler.ReportError(x);
                // After a failure the key is reported as handled, so base processing does not run
                // a second time for it.
                return true;
            }
        }

        /// <summary>
        /// Opens only when the active category's ObjectTypeID is "DataProcessing". The modal editor
        /// is owned by this form and gets the category as command target (null if the category
        /// doesn't implement IChangeCommandTarget) and the main pane's current layout as its
        /// default. Returns whether it opened.
        /// </summary>
        private bool OpenLayoutEditor()
        {
            if (this.Environment != null && this.Environment.ActiveCategory != null
                 && this.Environment.ActiveCategory.ObjectTypeID == "DataProcessing")
            {
                using (LayoutEditorForm dlg = new LayoutEditorForm())
                {
                    dlg.CommandTarget = this.Environment.ActiveCategory as IChangeCommandTarget;
                    dlg.DefaultPaneLayout = this.Environment.MainViewPane.GetCurrentLayout();
                    dlg.ShowDialog(this);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Acts as a one-shot handler: it removes itself first, so it runs once per subscription.
        /// When the current sequence carries redirect info with an original URL, it reopens that
        /// original.
        /// </summary>
        private void OnApplicationLeaveThreadModal(object sender, EventArgs e)
        {
            Application.LeaveThreadModal -= new EventHandler(OnApplicationLeaveThreadModal);

            // BeginInvoke needs a live window handle, so a disposed form or one without a handle
            // is skipped.
            if (!IsDisposed && IsHandleCreated)
            {
                ISequence sequence = ContextHelper.CurrentSequence;
                IRedirectInfo redirectInfo;
                if (sequence != null && sequence.TryGetRedirectInfo(out redirectInfo) && redirectInfo.OriginalUrl != null)
                {
                    // Queues the reopen on the UI thread instead of running it inline, so it
                    // happens after the modal state has ended.
                    BeginInvoke(new Action<Uri>(ReopenOriginalSequence), redirectInfo.OriginalUrl);
                }
            }
        }

        /// <summary>
        /// Dispatches on the link id: the downloaded-sequence link, the "ReloadStaleData" link, or
        /// the convert-sequence link. Any other id is ignored.
        /// </summary>
        private void OnMessageBarController_NotificationLinkClicked(object sender, NotificationLinkClickedEventArgs e)
        {
            // Reloads so the redirect info is current, opens the redirect target when there is
            // one, and then closes this form with ApplicationExitCall as the reason.
            if (e.LinkId == m_OpenDownloadedSequenceLinkId)
            {
                // Reload the sequence to ensure that the redirect info is updated
                ReloadSequence(ContextHelper.CurrentSequence);

                // Open the new instance redirected from the original
                if (ContextHelper.CurrentSequence.RedirectInfo != null && ContextHelper.CurrentSequence.RedirectInfo.RedirectUrl != null)
                {
                    ReopenSequence(ContextHelper.CurrentSequence.RedirectInfo.RedirectUrl);
                }

                // Close the original sequence
                Close(CloseReason.ApplicationExitCall);
            }
            else if (e.LinkId == "ReloadStaleData")
            {
                // A stale-data reload is not done while a SaveItemHandler is in control.
                if (SaveItemHandler != null)
                {
                    return;
                }

                IDataItem item = GetAssociatedDataItem();
                if (item != null)
                {
                    // Only the rollback is guarded; an exception from the proxy refresh goes back
                    // to whoever raised the event.
                    IConsoleProxy consoleProxy = Chromeleon.Common.ServiceLocator.GetService<IConsoleProxy>();
                    consoleProxy.Refresh(item.Url, true);  // Reload the item to ensure the saved data is loaded
                    try
                    {
                        if (m_TransactionContext != null)
                        {
                            m_TransactionContext.RollbackAndReloadAllTransactions();   // Reverts any unsaved changes as the associated data item has been reloaded from the database.
                        }
                    }
                    catch (Exception x)
                    {
                        ChromeleonExceptionHandler.ReportError(x);
                    }
                }
            }
            else if (e.LinkId == m_ConvertSequenceLinkId)
            {
                // The convert link delegates to the sequence conversion helper.
                ConvertSequenceHelper();
            }
        }

        /// <summary>
        /// Runs later through BeginInvoke, so the form may already be disposed by then. Otherwise
        /// it shows a warning owned by this form, reopens the sequence, and closes the form.
        /// </summary>
        private void ReopenOriginalSequence(Uri sequenceUri)
        {
            // If the form has been disposed by the time this is called we probably got here during shutdown
            // so we should just ignore it
            if (IsDisposed)
            {
                return;
            }

            MessageBox.Show(
                this,
                Properties.Resources.MSG_NOTIFICATION_BAR_SEQUENCE_UPLOADED,
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            ReopenSequence(sequenceUri);
            Close(CloseReason.ApplicationExitCall);
        }

        /// <summary>
        /// Reloads the parent container, reloads the sequence if it changed externally, then opens
        /// a studio on one injection, or on the sequence when no injection is available, keeping
        /// the current channel name. A missing proxy, parent or sequence makes it a silent no-op,
        /// and exceptions are reported.
        /// </summary>
        private void ReopenSequence(Uri sequenceUri)
        {
            try
            {
                IConsoleProxy consoleProxy = Chromeleon.Common.ServiceLocator.GetService<IConsoleProxy>();
                if (consoleProxy != null)
                {
                    Uri parentUri = sequenceUri.ParentUri();
                    IParentItem parentItem = ItemCache.GetItem(parentUri) as IParentItem;
                    if (parentItem != null)
                    {
                        // Ensure the parent item is up-to-date
                        parentItem.Reload();

                        // Given the uri of a sequence, locate the actual sequence and find the injection
                        // which should be loaded
                        ISequence sequence = ItemCache.GetItem(sequenceUri) as ISequence;
                        if (sequence != null)
                        {
                            if (sequence.HasChangedExternally())
                            {
                                sequence.Reload();
                            }

                            // Keeps the user's sample position when it still fits: index 1 with 3
                            // injections opens the second one. Index 3 with 2 injections, or index
                            // -1, falls back to the first injection, and an empty list gives null.
                            IInjection injection = ContextHelper.CurrentSampleIndex >= 0 && ContextHelper.CurrentSampleIndex < sequence.Injections.Count ?
                                sequence.Injections[ContextHelper.CurrentSampleIndex] : sequence.Injections.FirstOrDefault();
                            if (injection != null)
                            {
                                consoleProxy.OpenStudio(injection.Url, ContextHelper.CurrentChannelName);
                            }
                            else
                            {
                                consoleProxy.OpenStudio(sequence.Url, ContextHelper.CurrentChannelName);
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                ChromeleonExceptionHandler.ReportError(x);
            }
        }

        /// <summary>
        /// Acts only when the sequence has redirect info. After the reload, if it is still
        /// redirected to a URL, it reloads the working item's parent when the working item is the
        /// sequence itself or the redirect target changed during the reload (for example, from A
        /// before to B after).
        /// </summary>
        private static void ReloadSequence(ISequence sequence)
        {
            IRedirectInfo redirect;
            if (sequence.TryGetRedirectInfo(out redirect))
            {
                Uri uriBeforeReload = redirect.RedirectUrl;
                sequence.Reload();

                // If a second redirect happened during the reload (HasChangedExternally keeps returning true) then reload the entire data direct to refresh
                if (sequence.TryGetRedirectInfo(out redirect) && redirect.RedirectUrl != null)
                {
                    IDataItem workingDataItem = sequence.WorkingDataItem();
                    if (workingDataItem == sequence || sequence.RedirectInfo.RedirectUrl != uriBeforeReload)
                    {
                        workingDataItem.ReloadParent();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the handler from the previously selected instrument before switching URIs, so no
        /// stale subscription remains. If no instrument is selected for the new URI, it starts an
        /// asynchronous connection with queue requirements and leaves the subscription to
        /// OnInstrumentConnectionCompleted; otherwise it subscribes at once.
        /// </summary>
        private void ConnectInstrument(Uri instrumentUri)
        {
            if (InstrumentConnectionManager.SelectedInstrument != null)
            {
                InstrumentConnectionManager.SelectedInstrument.SequenceTransitStateChanged -= 
                    OnInstrumentSequenceTransitStateChanged;
            }

            InstrumentConnectionManager.Uri = instrumentUri;
            if (InstrumentConnectionManager.SelectedInstrument == null)
            {
                InstrumentConnectionManager.ConnectAsync(ConnectionRequirements.Queue);
                return;
            }
        
            InstrumentConnectionManager.SelectedInstrument.SequenceTransitStateChanged += OnInstrumentSequenceTransitStateChanged;
        }


        /// <summary>
        /// Reacts only to ActiveCategoryChanging. It turns off every key accelerator, then turns on
        /// the accelerator registered for the incoming category (carried in Tag), so only that one,
        /// if found, is left active.
        /// </summary>
        private  void Environment_Notify(object sender, FrameNotification.EventArgs e)
        {
            if (e.Notification.Type == FrameNotification.NotificationType.ActiveCategoryChanging)
            {
                foreach (SuperAccelerator accelerator in KeyAccelerators.Values)
                {
                    accelerator.Active = false;
                }
                IDataPresentationCategory category = e.Notification.Tag as IDataPresentationCategory;
                if (category != null)
                {
                    SuperAccelerator accelerator = ((IDataPresentationFrameControls)this).GetKeyAccelerator(category.ObjectTypeID);
                    if (accelerator != null)
                    {
                        accelerator.Active = true;
                    }
                }
            }
        }

        /// <summary>
        /// A change to the data items' saveable state recomputes the indicator and the message bar.
        /// </summary>
        private void DataItems_SaveableStateUpdated(object sender, SaveableStateUpdatedEventArgs e)
        {
            UpdateSaveableState();
        }

        /// <summary>
        /// The handler's modified flag drives the indicator only, because UpdateSaveableState
        /// returns before the message-bar logic while a handler is set.
        /// </summary>
        private void SaveItemHandler_IsModifiedChanged(object sender, EventArgs e)
        {
            UpdateSaveableState();
        }

        /// <summary>
        /// Any signature property change refreshes the signature and imported-results messages and
        /// the undo/redo buttons, then broadcasts that the sequence's read-only status may have
        /// changed.
        /// </summary>
        private void OnElectronicSignature_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UpdateSignatureStateMessage(this.ContextHelper.CurrentSequence);

            this.UpdateImportedResultsMessage(this.ContextHelper.CurrentSequence);

            this.UpdateUndoRedoButtonStates();
            
            this.Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.SequenceReadOnlyStatusChanged));
        }

        /// <summary>
        /// Dispatches on the property name. "Locked" affects undo/redo and read-only status, and
        /// the imported-results and electronic-report names refresh their message. "Server"
        /// rechecks the maintenance window with null arguments. An empty name, which by
        /// INotifyPropertyChanged convention means all properties changed, clears the composite
        /// scoring cache for the current sequence id.
        /// </summary>
        private void OnSequence_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Locked")
            {
                UpdateUndoRedoButtonStates();

                this.Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.SequenceReadOnlyStatusChanged));
            }
            else if (e.PropertyName == "DisplayingImportedResults" ||
                e.PropertyName == "ElectronicReports")
            {
                UpdateImportedResultsMessage(ContextHelper.CurrentSequence);
            }
            else if (e.PropertyName == "Server")
            {
                OnMaintenanceWindowStatusChanged(this, null);
            }
            else if (e.PropertyName == string.Empty && ContextHelper.CurrentSequence != null)
            {
                Chromeleon.Evaluation.ReportCategories.CompositeScoring.CompositeScoringResultCache.ClearCache(ContextHelper.CurrentSequence.Id.ToString());
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps repeated completions from stacking
        /// subscriptions on the same instrument. The read-only status notification is sent whether
        /// or not an instrument was selected.
        /// </summary>
        private void OnInstrumentConnectionCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (InstrumentConnectionManager.SelectedInstrument != null)
            {
                InstrumentConnectionManager.SelectedInstrument.SequenceTransitStateChanged -= 
                    OnInstrumentSequenceTransitStateChanged;
                InstrumentConnectionManager.SelectedInstrument.SequenceTransitStateChanged += 
                    OnInstrumentSequenceTransitStateChanged;
            }

            this.Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.SequenceReadOnlyStatusChanged));
        }

        #endregion
    }
}
