/*
 * Handles the ribbon and Office menu commands of the data presentation main window, and reacts to
 * instrument sequence transit events. When the Office menu opens, UpdateCommonCommandUI asks the
 * active category (or, for the New buttons, every category in turn) whether each common command is
 * available. It caches each button's first text and image as defaults and records which category
 * claimed each New command; New button clicks dispatch through that record, so a refresh must come
 * before them. Other buttons check the current sequence or injection query, the read-only state
 * and the modification state, and may run a privilege check before delegating to the save, open
 * and add helpers. Transit events for the current sequence may reload it, post a message bar
 * notice or reopen an original sequence, and they request a read-only status refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Chromeleon;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;

using Mivotor.Common.Utilities;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Controls;

using Syncfusion.Windows.Forms.Tools;


using Mivotor.Chromeleon.Functionality.DataItemUtilities;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

using Properties = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using VisualComponents = Mivotor.Chromeleon.UserInterface.VisualComponents;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    internal partial class DataPresentationRibbonForm : IDataPresentationFrameControls
    {
        /// <summary>
        /// Runs for every sequence transit event from the instrument client. The guard returns
        /// early while the form is disposed, while the studio is not in the running state, or while
        /// no instrument or current sequence is selected, so every later step can dereference
        /// Environment, its State and the current sequence.
        /// </summary>
        private void OnInstrumentSequenceTransitStateChanged(object sender, Instruments.Client.SequenceTransitEventArgs e)
        {
            // avoid access environment when it's not initialized
            if (IsDisposed || Environment == null || Environment.State == null
                || Environment.State.EnvironmentState != EnvironmentState.StudioRunning
                || InstrumentConnectionManager.SelectedInstrument == null
                || ContextHelper.CurrentSequence == null)
                return;


            // The current sequence is read once here, so the URL match and every case below act on
            // the same object.
            ISequence sequence =  ContextHelper.CurrentSequence;

            // only handle matching sequence, consider redirect case also
            if ((e.SequenceUri != null && UriHelper.IsUriMatch(e.SequenceUri, sequence.Url)) || (e.DownloadUri != null && UriHelper.IsUriMatch(e.DownloadUri, sequence.Url)))
            {
                // An event counts as ours when either its SequenceUri or its DownloadUri matches
                // the sequence URL, so events that name the sequence by its download location also
                // match; a null URI is skipped rather than compared. refreshStatus collects
                // whether any case below needs the read-only status refreshed.
                bool refreshStatus = false;

                switch (e.TransitState)
                {
                    // Prepare and Start only need the read-only status refreshed.
                    case Instruments.Client.SequenceTransitState.Prepare:
                    case Instruments.Client.SequenceTransitState.Start:
                        refreshStatus = true;
                        break;

                    case Instruments.Client.SequenceTransitState.Open:
                        // On Open, a sequence whose redirect info has both RedirectUrl and
                        // OriginalUrl null is treated as local. It is reloaded if it changed
                        // externally, and any exception from the check or the reload is swallowed,
                        // so the handler still reaches the redirection step.
                        IRedirectInfo redirectInfo;
                        if (sequence.TryGetRedirectInfo(out redirectInfo)) 
                        {
                            if (redirectInfo.RedirectUrl==null && redirectInfo.OriginalUrl==null)
                            {
                                // local sequence, reload when changed, ensure sequence browser window "changed" notifications also functioning
                                try
                                {
                                    if (sequence.HasChangedExternally())
                                        sequence.Reload(ItemReloadOptions.None);
                                }
                                catch
                                { }
                            }
                        }

                        // A sequence that needs redirection gets one message bar notice.
                        // m_MessageRedirectId remembers the message id, and while the bar still
                        // holds that id no second notice is added. Once the message is gone, the
                        // next Open adds a fresh one and stores its new id.
                        if (sequence.RequiresRedirection())
                        {
                            if (!Environment.FrameControls.MessageBarController.ContainsMessage(m_MessageRedirectId))
                            {
                                // The resource text is formatted under the current culture with
                                // m_OpenDownloadedSequenceLinkId, so the notice carries that link
                                // identifier.
                                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.MSG_NOTIFICATION_BAR_SEQUENCE_DOWNLOADED, m_OpenDownloadedSequenceLinkId);
                                m_MessageRedirectId = Environment.FrameControls.MessageBarController.AddMessage(message, MessageImportance.Normal);
                            }
                            refreshStatus = true;
                        }
                        break;

                    case Instruments.Client.SequenceTransitState.End:
                        // On End while a modal form is showing, OnApplicationLeaveThreadModal is
                        // subscribed to Application.LeaveThreadModal and only the read-only
                        // refresh happens now. Without a modal form, a sequence whose redirect
                        // info carries an OriginalUrl is reopened at that URL right away, with no
                        // status refresh.
                        if (ModalityReminder.ModalForm != null)
                        {
                            // handle close after active form closed
                            Application.LeaveThreadModal += OnApplicationLeaveThreadModal;
                            refreshStatus = true;
                        }
                        else
                        {
                            if (sequence.TryGetRedirectInfo(out redirectInfo)) 
                            {
                                if (redirectInfo.OriginalUrl!=null)
                                {
                                    ReopenOriginalSequence(redirectInfo.OriginalUrl);
                                }
                            }
                        }
                        break;
                    default:
                        // Any other transit state trips Debug.Fail in debug builds and is
                        // otherwise ignored, without a refresh.
                        Debug.Fail("Sequence Transit state not handled");
                        break;
                }

                // One SequenceReadOnlyStatusChanged notification goes through the environment for
                // whichever case set the flag.
                if (refreshStatus)
                {
                    // refresh read-only status
                    Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.SequenceReadOnlyStatusChanged));
                }
            }
        }

        #region Tab control overrides

        /// <summary>
        /// Removes the first entry of the ribbon's customize dropdown every time it opens. The
        /// dropdown must hold at least one item, or RemoveAt throws ArgumentOutOfRangeException.
        /// </summary>
        private void RibbonControlAdv_BeforeCustomizeDropDownPopup(object sender, DropDownEventArgs e)
        {
            e.DropDown.Items.RemoveAt(0);
        }
        #endregion Tab control overrides


        #region Event handlers

        /// <summary>
        /// The args are cast directly to CancelEventArgs, so the runtime type must derive from it
        /// or InvalidCastException is thrown. Setting Cancel vetoes every add, which keeps the
        /// quick access toolbar fixed.
        /// </summary>
        private void QuickItems_BeforeAddItem(object obj, RibbonItemEventArgs args)
        {
            // Do not allow the adding of items to the toolbar
            CancelEventArgs am = (CancelEventArgs)args;
            am.Cancel = true;
        }

        /// <summary>
        /// Strips quick access entries from the ribbon context menu by matching each item's text
        /// against the ribbon's own SystemText strings. String.Equals compares ordinally and
        /// case-sensitively, so a text that differs only in case is not matched.
        /// </summary>
        private void ribbonControlAdv_BeforeContextMenuOpen(object sender, ContextMenuEventArgs e)
        {
            int customIndex = e.ContextMenuItems.FindIndex(delegate(ToolStripItem item)
                                                               {
                                                                   return String.Equals(item.Text,
                                                                                        ribbonControlAdv.SystemText.
                                                                                            QuickAccessAddItemText);
                                                               });
            // After the add entry is removed, the next item slides into customIndex, so a
            // separator right after it is removed as well. Example: [A, Add, separator, B] gives
            // customIndex 1; removing Add leaves the separator at index 1, which is also removed,
            // giving [A, B].
            if (customIndex > -1)
            {
                e.ContextMenuItems.RemoveAt(customIndex);

                if ((e.ContextMenuItems.Count > customIndex) && (e.ContextMenuItems[customIndex] is ToolStripSeparator))
                    e.ContextMenuItems.RemoveAt(customIndex);
            }

            // Remove "Customize quick access toolbar" starting from the beginning.
            int customizeIndex = e.ContextMenuItems.FindIndex(0, delegate(ToolStripItem item)
                                                                     {
                                                                         return String.Equals(item.Text,
                                                                                              ribbonControlAdv.
                                                                                                  SystemText.
                                                                                                  QuickAccessCustomizeMenuText);
                                                                     });
            // The earlier removals shift positions, so this index comes from a fresh search. A
            // missing entry leaves -1 and nothing is removed.
            if (customizeIndex > -1)
            {
                e.ContextMenuItems.RemoveAt(customizeIndex);
            }
        }
        #endregion Event handlers

        #region CommonUI operations

        /// <summary>
        /// Maps a command type to the category that claimed it. The dictionary is created on first
        /// use, and a later registration for the same type replaces the earlier one, so each
        /// command has at most one handler.
        /// </summary>
        private void RegisterCommandHandler(CommonUICommandType commandType, IDataPresentationCategory category)
        {
            if (m_CommonUICommandHandler == null)
                m_CommonUICommandHandler = new Dictionary<CommonUICommandType, IDataPresentationCategory>();

            m_CommonUICommandHandler[commandType] = category;
        }

        /// <summary>
        /// Returns null when nothing has been registered since the last refresh reset the map, or
        /// when no category claimed this type; callers treat null as nothing to run.
        /// </summary>
        private IDataPresentationCategory FindCommandHandler(CommonUICommandType commandType)
        {
            if (m_CommonUICommandHandler == null)
                return null;
            if (!m_CommonUICommandHandler.ContainsKey(commandType))
                return null;

            return m_CommonUICommandHandler[commandType];
        }

        /// <summary>
        /// Returns the cached default for a command type, or null when the cache does not exist yet
        /// or has no entry for it.
        /// </summary>
        private CommonUICommandInfo FindDefaultCommonUICommandInfo(CommonUICommandType commandType)
        {
            if (m_DefaultCommandUI == null)
                return null;
            if (!m_DefaultCommandUI.ContainsKey(commandType))
                return null;
            return m_DefaultCommandUI[commandType];
        }

        /// <summary>
        /// Adds or replaces the default for commandInfo.CommandType, creating the dictionary lazily
        /// like the handler map.
        /// </summary>
        private void SetDefaultCommonUICommandInfo(CommonUICommandInfo commandInfo)
        {
            if (m_DefaultCommandUI == null)
                m_DefaultCommandUI = new Dictionary<CommonUICommandType, CommonUICommandInfo>();
            if (!m_DefaultCommandUI.ContainsKey(commandInfo.CommandType))
                m_DefaultCommandUI.Add(commandInfo.CommandType, commandInfo);
            else
                m_DefaultCommandUI[commandInfo.CommandType] = commandInfo;
        }

        /// <summary>
        /// Returns the cached default when one exists; otherwise builds one from the button's
        /// current Text, Image and, for an OfficeButton, HelpText, then caches it. The first
        /// snapshot matters because UpdateCommonUIButton later overwrites those button properties
        /// with values from a category, and reading the button again would pick those up. With a
        /// null button, a bare info is returned and nothing is cached.
        /// </summary>
        private CommonUICommandInfo GetDefaultCommonUICommandInfo(CommonUICommandType commandType, ToolStripButton button)
        {
            CommonUICommandInfo commandInfo = FindDefaultCommonUICommandInfo(commandType);
            if (commandInfo != null)
                return commandInfo;
            if (button == null)
                return new CommonUICommandInfo(commandType);
            else
            {
                commandInfo = new CommonUICommandInfo(commandType);
                commandInfo.Text = button.Text;
                commandInfo.Image = button.Image;
                OfficeButton preButton = button as OfficeButton;
                if (preButton != null)
                    commandInfo.HelpText = preButton.HelpText;
            }
            SetDefaultCommonUICommandInfo(commandInfo);
            return commandInfo;
        }

        /// <summary>
        /// The tooltip is HelpText, or Text when HelpText is null, with the shortcut appended in
        /// parentheses when one is given. Example: Text "Print", HelpText null and shortcut
        /// "Ctrl+P" give "Print (Ctrl+P)". An empty HelpText is used as is, since ?? only replaces
        /// null.
        /// </summary>
        private void UpdateCommonUIButton(ToolStripButton button, CommonUICommandInfo commandInfo, bool enable, string shortcutText)
        {
            if (button == null)
                return;
            
            string tooltip = commandInfo.HelpText ?? commandInfo.Text;
            if (!string.IsNullOrEmpty(shortcutText))
                tooltip += " (" + shortcutText + ")";

            button.Image = commandInfo.Image;
            button.Text = commandInfo.Text;
            button.ToolTipText = tooltip;

            OfficeButton preButton = button as OfficeButton;
            if (preButton != null)
                preButton.HelpText = commandInfo.HelpText;
            button.Enabled = enable;
        }

        private void UpdateCommonCommandUI(ToolStripButton button, CommonUICommandType commandType)
        {
            UpdateCommonCommandUI(button, commandType, null);
        }

        /// <summary>
        /// Refreshes one button against the active category. With no active category, the button
        /// shows the defaults and is disabled. Otherwise the category gets an info built from the
        /// default, may change its text, image or help, and returns whether the command is enabled;
        /// any exception counts as disabled.
        /// </summary>
        private void UpdateCommonCommandUI(ToolStripButton button, CommonUICommandType commandType, string shortcutText)
        {
            if (button == null)
                return;

            CommonUICommandInfo commandInfo = GetDefaultCommonUICommandInfo(commandType, button);
            bool enable = false;
            if (this.Environment.ActiveCategory != null)
            {
                // A new object is passed, so the category does not work on the cached default
                // instance itself.
                commandInfo = new CommonUICommandInfo(commandInfo);
                
                try
                {
                    enable = this.Environment.ActiveCategory.UpdateCommandUI(commandInfo);
                }
                catch (Exception)
                {
                    // catch any exception that occur during updating UI commands, so that the UI still stay alive
                    enable = false;
                }
            }

            UpdateCommonUIButton(button, commandInfo, enable, shortcutText);
        }

        /// <summary>
        /// Unlike the single-category version, this asks every category in Environment.Categories
        /// order. The first whose UpdateCommandUI returns true is registered as the handler, its
        /// info enables the button, and later categories are not asked. If none accepts, the button
        /// gets the default info and is disabled, and no handler is registered.
        /// </summary>
        private void MultiUpdateCommonCommandUI(ToolStripButton button, CommonUICommandType commandType)
        {
            if (button == null)
                return;

            foreach (IDataPresentationCategory category in this.Environment.Categories)
            {
                // Each category gets its own new object built from the default, so edits made by a
                // category that then declines stay on an object the next category never sees.
                CommonUICommandInfo commandInfo = GetDefaultCommonUICommandInfo(commandType, button);
                commandInfo = new CommonUICommandInfo(commandInfo);
                if (category.UpdateCommandUI(commandInfo))
                {
                    RegisterCommandHandler(commandType, category);
                    UpdateCommonUIButton(button, commandInfo, true, null);
                    return;
                }
            }

            UpdateCommonUIButton(button, GetDefaultCommonUICommandInfo(commandType, button), false, null);
        }

        /// <summary>
        /// Recomputes every Office menu button. Clearing m_CommonUICommandHandler first means only
        /// categories that claim a New command during this pass can run it, so claims from an
        /// earlier opening are dropped.
        /// </summary>
        private void UpdateCommonCommandUI()
        {
            m_CommonUICommandHandler = null;

            UpdateCommonCommandUI(officeButtonPrint, CommonUICommandType.Print, Properties.Resources.MENU_ITEM_PRINT_SHORTCUT_TEXT);
            UpdateCommonCommandUI(officeButtonQuickPrint, CommonUICommandType.QuickPrint);
            UpdateCommonCommandUI(officeButtonPrintPreview, CommonUICommandType.PrintPreview);

            UpdateCommonCommandUI(toolStripButtonExport, CommonUICommandType.Export);
            UpdateCommonCommandUI(officeButtonSaveAs, CommonUICommandType.SaveAs);

            // Read-only applies only when a current sequence exists and the environment reports it
            // read-only; with no sequence, isReadOnly is false.
            bool isReadOnly = ContextHelper.CurrentSequence != null && m_Environment.IsReadOnly(ContextHelper.CurrentSequence);
            // When read-only, the New buttons are disabled without asking any category, so no
            // handler is registered and their clicks do nothing.
            if (isReadOnly)
            {
                officeButtonNewInstrumentMethod.Enabled = false;
                officeButtonNewProcessingMethod.Enabled = false;
                officeButtonNewViewSettings.Enabled = false;
                officeButtonNewReportTemplate.Enabled = false;
                officeButtonNewSpectralLibrary.Enabled = false;
            }
            else
            {
                MultiUpdateCommonCommandUI(officeButtonNewInstrumentMethod, CommonUICommandType.NewInstrumentMethod);
                MultiUpdateCommonCommandUI(officeButtonNewProcessingMethod, CommonUICommandType.NewProcessingMethod);
                MultiUpdateCommonCommandUI(officeButtonNewViewSettings, CommonUICommandType.NewViewSettings);
                MultiUpdateCommonCommandUI(officeButtonNewReportTemplate, CommonUICommandType.NewReportTemplate);
                MultiUpdateCommonCommandUI(officeButtonNewSpectralLibrary, CommonUICommandType.NewSpectralLibrary);
            }

            bool bCurrentSequence = ContextHelper.CurrentSequence != null;
            bool bCurrentInjectionQuery = ContextHelper.CurrentInjectionQuery != null;
            // bCurrentSequence2 is true when either a sequence or an injection query is current.
            // Only view settings and report templates use it, which matches their click handlers
            // accepting either.
            bool bCurrentSequence2 = bCurrentSequence ? true : bCurrentInjectionQuery; // for view settings & report template there is HPLC, HRAM & Spectral patterns

            officeButtonAddInstrumentMethod.Enabled = bCurrentSequence && !isReadOnly;
            officeButtonAddProcessingMethod.Enabled = bCurrentSequence && !isReadOnly;
            officeButtonAddViewSettings.Enabled = bCurrentSequence2 && !isReadOnly;
            officeButtonAddReportTemplate.Enabled = bCurrentSequence2 && !isReadOnly;
            officeButtonAddSpectralLibrary.Enabled = bCurrentSequence && !isReadOnly;

            officeButtonSaveAsSequence.Enabled = bCurrentSequence;

            // For Save, read-only forces it disabled with the plain icon and default tooltip.
            // Otherwise it is enabled exactly when m_ModificationState reports modifications, and
            // a warning swaps in the warning icon and m_ModificationStateTooltip.
            if (isReadOnly)
            {
                officeButtonSave.Enabled = false;
                officeButtonSave.Image = Properties.Resources.Save_32x32;
                officeButtonSave.ToolTipText = m_OfficeButtonSaveDefaultTooltip;
            }
            else
            {
                if (m_ModificationState.IsModified())
                    officeButtonSave.Enabled = true;
                else
                    officeButtonSave.Enabled = false;

                if (m_ModificationState.HasWarning())
                {
                    officeButtonSave.Image = Properties.Resources.Save_Warning_32x32;
                    officeButtonSave.ToolTipText = m_ModificationStateTooltip;
                }
                else
                {
                    officeButtonSave.Image = Properties.Resources.Save_32x32;
                    officeButtonSave.ToolTipText = m_OfficeButtonSaveDefaultTooltip;
                }

            }

            // Save All starts enabled with its default tooltip, which also clears any reason text
            // left from an earlier opening. The else-if chain then disables it at the first rule
            // that matches. Example: an open, writable sequence with privileged actions enabled
            // stops at that branch and shows the audit trail tooltip even when modified. If no
            // rule matches, it stays enabled.
            officeButtonSaveAll.Enabled = true;
            officeButtonSaveAll.ToolTipText = m_OfficeButtonSaveAllDefaultTooltip;
            // These test the form's own m_DataItem, not the ContextHelper values used for the
            // other buttons.
            bool isSequenceOpen = m_DataItem is ISequence;
            bool isInjectionQueryOpen = m_DataItem is IInjectionQueryDataItem;
            if (isReadOnly)
            {
                officeButtonSaveAll.Enabled = false;
            }
            else if (!isSequenceOpen && !isInjectionQueryOpen)
            {
                officeButtonSaveAll.Enabled = false;
                officeButtonSaveAll.ToolTipText = Properties.Resources.MSG_NO_SEQUENCE_OR_QUERY_SAVE_ALL_DISABLED;
            }
            else if (m_DataItem.PrivilegedActionsEnabled())
            {
                officeButtonSaveAll.Enabled = false;
                officeButtonSaveAll.ToolTipText = Properties.Resources.MSG_AUDIT_TRAIL_COMMENT_REQUIRED_SAVE_ALL_DISABLED;
            }
            else if (m_ModificationState.HasWarning())
            {
                officeButtonSaveAll.Enabled = false;
            }
            else if (!m_ModificationState.IsModified())
            {
                officeButtonSaveAll.Enabled = false;
            }

            // Convert needs the form's item to be a sequence, a current sequence to exist, and
            // CanConvertToCm7Processing to accept it. The && order keeps a null sequence from
            // reaching that call.
            toolStripButtonConvert.Enabled = isSequenceOpen && bCurrentSequence && CanConvertToCm7Processing(ContextHelper.CurrentSequence);
        }

        /// <summary>
        /// Runs a New command on the category that claimed it during the last refresh; with no
        /// claim, the click is ignored. Missing privileges go to the user management reporter and
        /// any other exception to ChromeleonExceptionHandler, so nothing propagates out of the
        /// click.
        /// </summary>
        private void ExecuteMultiCommonUICommand(CommonUICommandType commandType)
        {
            IDataPresentationCategory category = FindCommandHandler(commandType);
            if (category == null)
                return;

            try
            {
                category.ExecuteCommonUICommand(commandType);
            }
            catch (Chromeleon.Common.UserManagement.Core.MissingPrivilegeException mexc)
            {
                UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(mexc);
            }
            catch (Exception exc)
            {
                ChromeleonExceptionHandler.ReportError(exc);
            }            
        }
        #endregion CommonUI operations

        #region Event Handlers
        #region Custom Event Handlers (UI Commands)

        /// <summary>
        /// Every opening of the Office menu triggers the full refresh, so button states are
        /// computed on demand. This refresh also fills the handler map that the New buttons depend
        /// on.
        /// </summary>
        private void ribbonControlAdv_OfficeMenu_Opening(object sender, CancelEventArgs e)
        {
            UpdateCommonCommandUI();
        }

        /// <summary>
        /// Runs a command on the active category only when it exists and its UpdateCommandUI
        /// reports the command enabled. &amp;&amp; short-circuits, so a false from any step skips
        /// the rest and is returned.
        /// </summary>
        private bool DoCommonUICommandForActiveCategory(CommonUICommandInfo info)
        {
            return this.Environment.ActiveCategory != null &&
                   this.Environment.ActiveCategory.UpdateCommandUI(info) &&
                   this.Environment.ActiveCategory.ExecuteCommonUICommand(info.CommandType);
        }

        /// <summary>
        /// Undo failures are reported instead of escaping the click handler; Redo below does the
        /// same.
        /// </summary>
        private void UndoButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.Environment.UndoRedo.Undo();
            }
            catch (Exception exc)
            {
                ChromeleonExceptionHandler.ReportError(exc, ErrorReportMode.Default);
            }
        }

        private void RedoButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.Environment.UndoRedo.Redo();
            }
            catch (Exception exc)
            {
                ChromeleonExceptionHandler.ReportError(exc, ErrorReportMode.Default);
            }
        }

        /// <summary>
        /// These three Save handlers all call DoSaveDialog with the same arguments.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            DoSaveDialog(false, false);
        }

        /// <summary>
        /// Double-clicking the ribbon's menu button closes the form, the same as the Close button.
        /// </summary>
        private void ribbonControlAdv_MenuButtonDoubleClick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The five New button handlers dispatch through the map filled by
        /// MultiUpdateCommonCommandUI, not through the active category.
        /// </summary>
        private void officeButtonNewSpectralLibrary_Click(object sender, EventArgs e)
        {
            ExecuteMultiCommonUICommand(CommonUICommandType.NewSpectralLibrary);
        }

        private void officeButtonNewReportTemplate_Click(object sender, EventArgs e)
        {
            ExecuteMultiCommonUICommand(CommonUICommandType.NewReportTemplate);
        }

        private void officeButtonNewViewSettings_Click(object sender, EventArgs e)
        {
            ExecuteMultiCommonUICommand(CommonUICommandType.NewViewSettings);
        }

        private void officeButtonNewProcessingMethod_Click(object sender, EventArgs e)
        {
            ExecuteMultiCommonUICommand(CommonUICommandType.NewProcessingMethod);
        }

        private void officeButtonNewInstrumentMethod_Click(object sender, EventArgs e)
        {
            ExecuteMultiCommonUICommand(CommonUICommandType.NewInstrumentMethod);
        }

        /// <summary>
        /// Shows a list-view picker limited to sequences that must already exist. When a sequence
        /// is current, browsing starts in its parent folder and is tied to its instrument URI. On
        /// OK, the first selected URL is fetched from ItemCache, taken as an ISequence, opened in a
        /// frame and activated; the using block disposes the dialog on every path.
        /// </summary>
        private void toolStripButtonOpen_Click(object sender, EventArgs e)
        {
            using (ObjectPickerDialog dialog = new ObjectPickerDialog())
            {
                dialog.Title = Properties.Resources.TITLE_OBJECT_PICKER_OPEN_SEQUENCE;
                dialog.AddFilter(ItemTypeId.Sequence);
                dialog.DefaultView = ObjectPickerView.List;

                if (ContextHelper.CurrentSequence != null)
                {
                    dialog.InitialUrl = ContextHelper.CurrentSequence.Parent.Url;
                    dialog.InstrumentUri = ContextHelper.CurrentSequence.InstrumentUri;
                }

                dialog.PickMode = PickMode.Pick;
                dialog.CheckObjectExists = true;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    IDataItem dataItem = ItemCache.GetItem(dialog.SelectedUrls[0]);
                    ISequence sequence = dataItem as ISequence;
                    FrameInfo info = FrameManager.OpenSequenceFrame(sequence, null, null, null);
                    info.ActivateFrame();
                }
            }
        }

        /// <summary>
        /// Each Add handler checks the named privilege before calling AddDataItemToSequenceOrQuery,
        /// so a missing privilege stops the add and is reported with this form as owner. Spectral
        /// libraries, processing methods and instrument methods require a current sequence and
        /// return otherwise.
        /// </summary>
        private void officeButtonAddSpectralLibrary_Click(object sender, EventArgs e)
        {
            if (ContextHelper.CurrentSequence == null)
                return;

            try
            {
                AccessCheck.CheckPrivilege(ContextHelper.CurrentSequence, "CopySpectralLibrary");
                AddDataItemToSequenceOrQuery(ItemTypeId.SpectralLibrary);
            }
            catch (Chromeleon.Common.UserManagement.Core.MissingPrivilegeException exc)
            {
                UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exc, this);
            }
        }

        /// <summary>
        /// Report templates, like view settings below, go into the current sequence or, when none
        /// is current, the current injection query. The privilege is checked on whichever item is
        /// used, and with neither present nothing happens.
        /// </summary>
        private void officeButtonAddReportTemplate_Click(object sender, EventArgs e)
        {
            try
            {
                if (ContextHelper.CurrentSequence != null)
                {
                    AccessCheck.CheckPrivilege(ContextHelper.CurrentSequence, "CopyReportTemplate");
                    AddDataItemToSequenceOrQuery(ItemTypeId.ReportTemplate);
                }
                else if (ContextHelper.CurrentInjectionQuery != null)
                {
                    AccessCheck.CheckPrivilege(ContextHelper.CurrentInjectionQuery, "CopyReportTemplate");
                    AddDataItemToSequenceOrQuery(ItemTypeId.ReportTemplate);
                }
            }
            catch (Chromeleon.Common.UserManagement.Core.MissingPrivilegeException exc)
            {
                UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exc, this);
            }
        }

        /// <summary>
        /// View settings are added as ItemTypeId.DataPresentationLayout.
        /// </summary>
        private void officeButtonAddViewSettings_Click(object sender, EventArgs e)
        {
            try
            {
                if (ContextHelper.CurrentSequence != null)
                {
                    AccessCheck.CheckPrivilege(ContextHelper.CurrentSequence, "CopyViewSettings");
                    AddDataItemToSequenceOrQuery(ItemTypeId.DataPresentationLayout);
                }
                else if (ContextHelper.CurrentInjectionQuery != null)
                {
                    AccessCheck.CheckPrivilege(ContextHelper.CurrentInjectionQuery, "CopyViewSettings");
                    AddDataItemToSequenceOrQuery(ItemTypeId.DataPresentationLayout);
                }
            }
            catch (Chromeleon.Common.UserManagement.Core.MissingPrivilegeException exc)
            {
                UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exc, this);
            }
        }

        private void officeButtonAddProcessingMethod_Click(object sender, EventArgs e)
        {
            if (ContextHelper.CurrentSequence == null)
                return;

            try
            {
                AccessCheck.CheckPrivilege(ContextHelper.CurrentSequence, "CopyProcessingMethod");
                AddDataItemToSequenceOrQuery(ItemTypeId.ProcessingMethod);
            }
            catch (Chromeleon.Common.UserManagement.Core.MissingPrivilegeException exc)
            {
                UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exc, this);
            }
        }

        private void officeButtonAddInstrumentMethod_Click(object sender, EventArgs e)
        {
            if (ContextHelper.CurrentSequence == null)
                return;

            try
            {
                AccessCheck.CheckPrivilege(ContextHelper.CurrentSequence, "CopyInstrumentMethod");
                AddDataItemToSequenceOrQuery(ItemTypeId.InstrumentMethod);
            }
            catch (Chromeleon.Common.UserManagement.Core.MissingPrivilegeException exc)
            {
                UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exc, this);
            }
        }

        private void officeSplitButtonSave_Click(object sender, EventArgs e)
        {
            DoSaveDialog(false, false);
        }

        private void officeButtonSave_Click(object sender, EventArgs e)
        {
            DoSaveDialog(false, false);
        }

        /// <summary>
        /// Save All calls DoSaveAll(false); SaveSequenceAs and SaveAs below serve the two Save As
        /// entries.
        /// </summary>
        private void officeButtonSaveAll_Click(object sender, EventArgs e)
        {
            DoSaveAll(false);
        }

        private void officeButtonSaveAsSequence_Click(object sender, EventArgs e)
        {            
            SaveSequenceAs();
        }

        private void officeButtonSaveAs_Click(object sender, EventArgs e)
        {
            SaveAs();
        }

        /// <summary>
        /// Print also returns while its button is disabled, a check that Quick Print and Print
        /// Preview do not make. All three need an active category and a successful CheckPrinter
        /// before the category runs the command.
        /// </summary>
        private void officeButtonPrint_Click(object sender, EventArgs e)
        {
            if (!officeButtonPrint.Enabled)
                return;
            if (this.Environment.ActiveCategory == null)
                return;
            if (CheckPrinter())
                this.Environment.ActiveCategory.ExecuteCommonUICommand(CommonUICommandType.Print);
        }

        private void officeButtonQuickPrint_Click(object sender, EventArgs e)
        {
            if (this.Environment.ActiveCategory == null)
                return;
            if (CheckPrinter())
                this.Environment.ActiveCategory.ExecuteCommonUICommand(CommonUICommandType.QuickPrint);
        }

        private void officeButtonPrintPreview_Click(object sender, EventArgs e)
        {
            if (this.Environment.ActiveCategory == null)
                return;
            if (CheckPrinter())
                this.Environment.ActiveCategory.ExecuteCommonUICommand(CommonUICommandType.PrintPreview);
        }

        /// <summary>
        /// Export goes straight to the active category, with no printer check.
        /// </summary>
        private void toolStripButtonExport_Click(object sender, EventArgs e)
        {
            if (this.Environment.ActiveCategory == null)
                return;
            this.Environment.ActiveCategory.ExecuteCommonUICommand(CommonUICommandType.Export);
        }
        #endregion Custom Event Handlers (UI Commands)

        #region User Defined Event Handlers

        private void toolStripButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Service buttons carry their feature type as a string in Tag. A non-string or empty Tag
        /// is ignored; otherwise the value goes to DoServiceFeature.
        /// </summary>
        private void OnServiceButtonClick(object sender, EventArgs e)
        {
            ToolStripButton button = sender as ToolStripButton;
            if (button == null)
                return;

            string featureType = button.Tag as string;
            if (String.IsNullOrEmpty(featureType))
                return;

            DoServiceFeature(featureType);
        }

        /// <summary>
        /// Recent list buttons carry a RecentList.RecentItem in Tag. When ItemCache cannot resolve
        /// its URL, the user is asked, with No as the default, whether to drop the entry. Yes
        /// removes it from RecentItemList, saves the list to configuration and removes the button
        /// from the Office menu aux panel. Any exception along the way is reported.
        /// </summary>
        private void RecentItemButton_Click(object sender, EventArgs e)
        {
            try
            {
                OfficeButton button = sender as OfficeButton;
                if (button == null)
                    return;

                RecentList.RecentItem item = button.Tag as RecentList.RecentItem;
                if (item == null)
                    return;

                IDataItem dataItem;
                if (!ItemCache.TryGetItem(item.Url, out dataItem)) 
                {
                    string msg  = string.Format(Properties.Resources.CannotOpenRecentSequence, item.Name, item.Url);

                    if (MessageBox.Show(this, msg, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Remove reference to deleted sequence from Recent List
                        RecentItemList.Items.Remove(item);
                        RecentItemList.SaveToConfiguration();
                        ribbonControlAdv.OfficeMenu.AuxPanel.Items.Remove(button);
                    }
                    return;
                }

                // OpenFrame may return null, and then nothing is activated.
                FrameInfo info = FrameManager.OpenFrame(dataItem);
                if (info != null)
                    info.ActivateFrame();
            }
            catch (Exception exc)
            {
                ChromeleonExceptionHandler.ReportError(exc);
            }
        }

        /// <summary>
        /// Cancel is set first, so the default help handling is suppressed even when no category is
        /// active and no topic is shown. Otherwise help opens at the active category's HelpId.
        /// </summary>
        private void OnHelpButtonClicked(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            if (this.Environment.ActiveCategory == null)
                return;
            HelpManager.DisplayTopicId(this, this.Environment.ActiveCategory.HelpId);
        }
        #endregion User Defined Event Handlers
        #endregion Event Handlers

        #region IMessageBarController Implementation
        /// <summary>
        /// Explicit interface member, reachable only through IDataPresentationFrameControls; it
        /// returns the form's m_MessageBarController.
        /// </summary>
        IMultiMessageBarController IDataPresentationFrameControls.MessageBarController
        {
            get { return m_MessageBarController; }
        }
        #endregion IMessageBarController Implementation

        #region Ribbon Implementation

        /// <summary>
        /// These ribbon members pass their arguments and results straight through to
        /// RibbonTabGroupManager.
        /// </summary>
        bool IDataPresentationFrameControls.HasRibbon
        {
            get { return RibbonTabGroupManager.HasRibbon; }
        }

        IRibbonPresence IDataPresentationFrameControls.GetRibbonPresence(string id)
        {
            return RibbonTabGroupManager.GetRibbonPresence(id);
        }

        void IDataPresentationFrameControls.SetRibbonPresence(IRibbonPresence presence)
        {
            RibbonTabGroupManager.SetRibbonPresence(presence);
        }

        void IDataPresentationFrameControls.ActivateRibbonPresence(string id)
        {
            RibbonTabGroupManager.ActivateRibbonPresence(id);
        }

        #endregion Ribbon Implementation
    }
}
