/*
 * Sets up the main studio form and handles its save and close paths. InitializeFor first settles
 * which transaction context the frame uses, then creates the frame control and environment. It
 * then calls CreateAndInitializeControls to build the title binding, split layout, navigator,
 * property window and Add-button states, and afterwards hooks sequence events that drive the
 * message bar. Saving goes through DoSaveDialog, SaveAs and SaveSequenceAs, each of which reports
 * its own errors. OnFormClosing runs the save dialog for every close reason, sets the closing
 * state, saves user settings and, unless cancelled, writes changed chromatograms to the cache.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// Main data presentation form for opening and working with instrument methods, processing methods and reports templates
    /// </summary>
    internal partial class DataPresentationRibbonForm : RibbonForm, IDataPresentationFrameControls
    {
        #region private methods

        #region Quick Access Toolbar
        /// <summary>
        /// Adds Undo, Redo and Save to the ribbon header's quick-access items in that order,
        /// subscribes their click handlers, and then hooks the ribbon's context-menu, customize
        /// drop-down and quick-item add events.
        /// </summary>
        private void InitializeQuickAccessToolbar()
        {
            #region Undo / Redo

            // UndoButtonText(null) gives the starting text before any command exists. With the
            // image-only display style set below, that text is only seen as the button's tooltip.
            m_UndoButton = new ToolStripButton(UndoButtonText(null), global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Undo_16x16);

            // Design is needed so change the display style to image
            m_UndoButton.DisplayStyle = ToolStripItemDisplayStyle.Image;

            ribbonControlAdv.Header.AddQuickItem(m_UndoButton);
            m_UndoButton.Click += new EventHandler(UndoButton_Click);

            m_RedoButton = new ToolStripButton(RedoButtonText(null), global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Redo_16x16);

            // Design is needed so change the display style to image
            m_RedoButton.DisplayStyle = ToolStripItemDisplayStyle.Image;

            ribbonControlAdv.Header.AddQuickItem(m_RedoButton);
            m_RedoButton.Click += new EventHandler(RedoButton_Click);
            #endregion Undo / Redo
            #region Save
            // The composed "Save (shortcut)" text is kept in a field rather than a local, so it
            // stays available as the default tooltip after construction.
            m_SaveButtonDefaultTooltip = Resources.MENU_ITEM_SAVE + " (" + Resources.MENU_ITEM_SAVE_SHORTCUT_TEXT + ")";
            m_SaveButton = new ToolStripButton(m_SaveButtonDefaultTooltip, global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Save_16x16);

            // Design is needed so change the display style to image
            m_SaveButton.DisplayStyle = ToolStripItemDisplayStyle.Image;

            ribbonControlAdv.Header.AddQuickItem(m_SaveButton);
            m_SaveButton.Click += new EventHandler(SaveButton_Click);
            #endregion Save

            // These three subscriptions are made after the quick items are added, so they only
            // affect later right-clicks, customize pop-ups and additions.
            ribbonControlAdv.BeforeContextMenuOpen += new Syncfusion.Windows.Forms.Tools.RibbonControlAdv.OnRightClick(ribbonControlAdv_BeforeContextMenuOpen);

            ribbonControlAdv.BeforeCustomizeDropDownPopup += new DropDownEventHandler(RibbonControlAdv_BeforeCustomizeDropDownPopup);
            ribbonControlAdv.Header.QuickItems.BeforeAddItem += new RibbonItemsEventHandler(QuickItems_BeforeAddItem);
        }
        #endregion Quick Access Toolbar

        #region Recent list
        /// <summary>
        /// Rebuilds the application menu's recent-items panel from RecentItemList and leaves out
        /// the item that is open, matched by Url. The counter only grows for entries that are
        /// actually added, so skipping the open item leaves no gap in the numbering. For example,
        /// with A, B (open) and C, the panel shows "&amp;1 A" and "&amp;2 C".
        /// </summary>
        private void InitializeApplicationMenuRecentList(IDataItem dataItem)
        {
            // Clearing first keeps repeated calls from stacking duplicate buttons.
            this.ribbonControlAdv.OfficeMenu.AuxPanel.Items.Clear();

            int counter = 1;

            foreach (RecentList.RecentItem recentSeq in RecentItemList.Items)
            {
                // With a null dataItem nothing is open, so every recent entry is listed.
                if (dataItem is null || dataItem.Url != recentSeq.Url)
                {
                    OfficeButton fileMenuButton = new OfficeButton();

                    // A "&" before the digit makes it the button's keyboard mnemonic, which works
                    // for one digit only. The tenth and later entries therefore show just the
                    // name.
                    if (counter <= 9)
                    {
                        //Add a short cut string for the first 9 items if the file is not opened.
                        fileMenuButton.Text = "&" + counter.ToString() + " " + recentSeq.Name;
                    }
                    else
                    {
                        fileMenuButton.Text = recentSeq.Name;
                    }

                    fileMenuButton.ToolTipText = recentSeq.Url.ToString();
                    fileMenuButton.Image = recentSeq.ItemImage;
                    // The tag carries the RecentItem, so the single shared RecentItemButton_Click
                    // handler can tell which entry was clicked.
                    fileMenuButton.Tag = recentSeq;
                    fileMenuButton.Click += new EventHandler(RecentItemButton_Click);

                    this.ribbonControlAdv.OfficeMenu.AuxPanel.Items.Add(fileMenuButton);

                    ++counter;
                }
            }
        }

        /// <summary>
        /// Only sequences are recorded. Any other item returns without touching the list or the
        /// stored configuration.
        /// </summary>
        private void AddItemToRecentList(IDataItem dataItem)
        {
            if (!(dataItem is ISequence))
            {
                return;
            }

            RecentItemList.Add(dataItem);
            // The list is written to configuration immediately after each add, not at close.
            RecentItemList.SaveToConfiguration();
        }
        #endregion Recent list

        /// <summary>
        /// Service-mode features are set up before third-party features.
        /// </summary>
        private void InitializeApplicationMenu()
        {
            this.InitializeApplicationMenuServiceModeFeatures();
            this.InitializeThirdPartyFeatures();
        }

        /// <summary>
        /// With no item, the title is the fixed studio title. Otherwise the form's Text is bound to
        /// the item's Name with formatting enabled (the true argument), which is what makes the
        /// Format handler below run.
        /// </summary>
        private void InitializeTitle(IDataItem dataItem)
        {
            if (dataItem is null)
            {
                this.Text = Resources.STUDIO_TITLE;
            }
            else
            {
                Binding textBinding = new Binding("Text", dataItem, "Name", true);

                textBinding.Format += (sender, arg) =>
                {
                    // Format can also be raised for conversions to other types. Only conversions
                    // to string are rewritten.
                    if (arg.DesiredType != typeof(string))
                    {
                        return;
                    }

                    Binding binding = sender as Binding;
                    IDataItem context = binding.DataSource as IDataItem;

                    // If the binding's source is not an IDataItem, the plain studio title is used
                    // instead of a composed one.
                    if (context is null)
                    {
                        arg.Value = Resources.STUDIO_TITLE;
                        return;
                    }

                    // The user-name prefix appears only when user mode is on and multi-user logon
                    // is allowed. Example: user "U", item "Seq1", type name "Sequence" gives "U -
                    // Seq1 (Sequence) - " followed by the studio title.
                    string userName = LogonData.IsUserModeEnabled && LogonData.GlobalPolicies.AllowMultiUserLogon ? (LogonData.LoggedOnUser).Name + " - " : string.Empty;
                    arg.Value = userName + (string)arg.Value + " (" + context.GetItemTypeName() + ") - " + Resources.STUDIO_TITLE;
                };

                textBinding.BindingComplete += (sender, arg) => {};

                // Adding the binding applies it at once, and the title is re-formatted whenever
                // the binding is told that Name changed.
                this.DataBindings.Add(textBinding);
            }
        }

        /// <summary>
        /// Both callers create FrameControl and the environment before calling this, because the
        /// code below reads Environment and FrameControl. The split container is horizontal, with
        /// the navigator in Panel1 and the frame control in Panel2.
        /// </summary>
        private void CreateAndInitializeControls(IDataItem dataItem)
        {
            InitializeTitle(dataItem);

            Syncfusion.Windows.Forms.Tools.SplitContainerAdv splitContainerAdvMain = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
            splitContainerAdvMain.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2010;
            splitContainerAdvMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.Controls.Add(splitContainerAdvMain);
            splitContainerAdvMain.Dock = System.Windows.Forms.DockStyle.Fill;
            // The width is set to the client width on top of Fill docking.
            splitContainerAdvMain.Width = this.ClientRectangle.Width;

            //Frame control
            FrameControl.Environment = Environment;
            splitContainerAdvMain.Panel2.Controls.Add(FrameControl);
            FrameControl.Dock = System.Windows.Forms.DockStyle.Fill;

            // Create the property window and set it as the owner
            m_PropertyWindow = new DataPresentationPropertiesDialog();
            // Making this form the owner ties the property window to it, so the window stays above
            // this form and follows it when minimized or closed.
            m_PropertyWindow.Owner = this;
            // The environment keeps the property window, and OnFormClosing later hides it through
            // the environment.
            m_Environment.PropertyWindow = m_PropertyWindow;

            // Creates the helper that will handle the ribbon toolstrip items
            m_RibbonTabGroupManager = new NewRibbonTabGroupManager(ribbonControlAdv);

            // This control is required for controlling the explorer ribbonbar
            m_Navigator = new OutlookMainContextButtons();
            m_Navigator.Environment = Environment;
            splitContainerAdvMain.Panel1.Controls.Add(m_Navigator);
            m_Navigator.Dock = DockStyle.Fill;
            m_Navigator.ParentSplitContainer = splitContainerAdvMain;
            // The navigator's view pane becomes the navigation panel into which navigation content
            // is placed.
            m_NavigationPanel = m_Navigator.NavigatorViewPane;

            // WinForms docks controls at the front of the z-order last. Bringing the Fill-docked
            // split container to the front makes it take only the space other docked controls,
            // such as the ribbon, leave free.
            splitContainerAdvMain.BringToFront();

            // These two flags decide which Add buttons stay enabled below.
            bool isSequence = dataItem is ISequence;
            bool isQuery = dataItem is IInjectionQueryDataItem;

            // The Add buttons stay enabled only for an unsigned sequence. A query keeps Add View
            // Settings and Add Report Template but loses the other three; a signed sequence or any
            // other item loses all five. With a null item, isSequence is false, so the || skips
            // the IsSigned call.
            if (!isSequence || dataItem.IsSigned())
            {
                officeButtonAddInstrumentMethod.Enabled = false;
                officeButtonAddInstrumentMethod.ToolTipText = Resources.MSG_NO_SEQUENCE_NO_ADD_AVAILBALE;

                officeButtonAddProcessingMethod.Enabled = false;
                officeButtonAddProcessingMethod.ToolTipText = Resources.MSG_NO_SEQUENCE_NO_ADD_AVAILBALE;

                if (!isQuery)
                {
                    officeButtonAddViewSettings.Enabled = false;
                    officeButtonAddViewSettings.ToolTipText = Resources.MSG_NO_SEQUENCE_OR_QUERY_NO_ADD_AVAILBALE;

                    officeButtonAddReportTemplate.Enabled = false;
                    officeButtonAddReportTemplate.ToolTipText = Resources.MSG_NO_SEQUENCE_OR_QUERY_NO_ADD_AVAILBALE;
                }

                officeButtonAddSpectralLibrary.Enabled = false;
                officeButtonAddSpectralLibrary.ToolTipText = Resources.MSG_NO_SEQUENCE_NO_ADD_AVAILBALE;
            }

            // These subscriptions come after the controls exist, so their handlers find the form
            // fully built.
            this.Environment.Notify += new EventHandler<FrameNotification.EventArgs>(Environment_Notify);
            this.Environment.DataItems.SaveableStateUpdated += new EventHandler<SaveableStateUpdatedEventArgs>(DataItems_SaveableStateUpdated);

            // The recent list is built last and leaves out the item that was just opened.
            this.InitializeApplicationMenuRecentList(dataItem);
        }
        #endregion private methods

        #region public methods

        /// <summary>
        /// Initializes the form for a unit test. It uses an environment without a global data items
        /// manager and leaves m_TransactionContext untouched. It activates an undo stack named
        /// "UnitTest" and brackets control creation with the same Initializing and Running states
        /// as InitializeFor.
        /// </summary>
        internal void InitializeForUnitTestWithoutDataItem()
        {
            FrameControl = new DataPresentationControl();
            m_Environment = new DataPresentationEnvironment(FrameControl);
            m_Environment.State.EnvironmentState = EnvironmentState.StudioInitializing;
            m_Environment.FrameControls = this;
            m_Environment.UndoRedo.ActivateStack("UnitTest");
            this.CreateAndInitializeControls(null);
            m_Environment.State.EnvironmentState = EnvironmentState.StudioRunning;
        }

        /// <summary>
        /// The default mode is CreateIfNecessary.
        /// </summary>
        private void InitializeFor(IDataItem dataItem, FrameTransactionContext transactionContext)
        {
            InitializeFor(dataItem, StudioTransactionMode.CreateIfNecessary, transactionContext);
        }

        /// <summary>
        /// Settles the transaction context. NoTransactionContext leaves it null, which DoSaveDialog
        /// later treats as nothing to save. Otherwise a passed context wins; if none is passed, one
        /// is opened through OpenTxContext. If OpenTxContext returns null, a new
        /// FrameTransactionContext is added as a sub-context of the item cache's context.
        /// </summary>
        private void InitializeFor(IDataItem dataItem, StudioTransactionMode mode, FrameTransactionContext transactionContext)
        {
            m_DataItem = dataItem;
            if (mode == StudioTransactionMode.NoTransactionContext)
            {
                m_TransactionContext = null;
            }
            else
            {
                if (transactionContext != null)
                {
                    m_TransactionContext = transactionContext;
                }
                else
                {
                    m_TransactionContext = DataTransactionContext.OpenTxContext(dataItem, this);
                }
                // This is reached only when OpenTxContext returned null, because a passed context
                // is never null here.
                if (m_TransactionContext == null)
                {
                    // start new sub transaction
                    MultiTransactionContext context = ItemCache.TransactionContext as MultiTransactionContext;
                    // Throws InvalidOperationException if the item cache's context is not a
                    // MultiTransactionContext.
                    if (context == null) throw new InvalidOperationException();

                    m_TransactionContext = new FrameTransactionContext(dataItem);
                    context.AddSubTransactionContext(m_TransactionContext);
                    // The flag records that this frame created the sub-context itself.
                    m_LocalContext = true;
                }
            }

            // The frame control and environment must exist before CreateAndInitializeControls,
            // which reads both.
            FrameControl = new DataPresentationControl();
            m_Environment = new DataPresentationEnvironment(FrameControl, m_GlobalDataItemsManager);
            m_Environment.State.EnvironmentState = EnvironmentState.StudioInitializing;
            // The global data items manager is given the settled context and the environment
            // before the environment learns its frame controls.
            m_GlobalDataItemsManager.Initialize(m_TransactionContext, m_Environment);
            m_Environment.FrameControls = this;

            ((IUndoRedo)m_Environment.UndoRedo).CommandListChanged += new System.EventHandler(UndoRedo_CommandListChanged);

            // Create the serializer for visualization data cache
            m_VisualizationDataCacheManager = new VisualizationDataCacheManager(m_Environment);

            // The undo-list subscription and the cache manager above are set up before the
            // controls, so controls created here can rely on both.
            this.CreateAndInitializeControls(dataItem);

            this.AddItemToRecentList(dataItem);

            // Called after the controls exist and the item has been added to the recent list, so
            // the initial saveable state is shown at once.
            this.UpdateSaveableState();

            ISequence sequence = dataItem as ISequence;

            if (sequence != null)
            {
                // These handlers keep the message bar current later on. The two direct calls below
                // show the state as it is now.
                sequence.ElectronicSignature.PropertyChanged += OnElectronicSignature_PropertyChanged;

                sequence.PropertyChanged += OnSequence_PropertyChanged;

                this.UpdateSignatureStateMessage(sequence);

                this.UpdateImportedResultsMessage(sequence);

                // A cache mode read from the app config key wins when TryGetModeFromAppConfig
                // returns a non-null value. Otherwise the ?? falls back to the stored setting.
                ChromatogramCacheManager.SetCacheMode(sequence, ChromatogramCacheManager.TryGetModeFromAppConfig("ChromatogramCacheMode_StudioSequence") ?? DataPresentationSettings.Default.ChromatogramCacheModeStudioSequence);
            }
            // The state switches to Running only at the very end, so anything that reads it during
            // setup sees StudioInitializing.
            m_Environment.State.EnvironmentState = EnvironmentState.StudioRunning;
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// Shows an exclamation message whenever the signature status is anything other than
        /// NotSigned, and clears it when the status is NotSigned. ContainsMessage keeps the message
        /// from being added twice, and the stored id is what makes clearing possible. A null
        /// sequence changes nothing.
        /// </summary>
        private void UpdateSignatureStateMessage(ISequence seq)
        {
            var unsigned = seq?.ElectronicSignature.Status == SignatureStatus.NotSigned;

            if (seq != null)
            {
                if (!unsigned)
                {
                    if (!this.Environment.FrameControls.MessageBarController.ContainsMessage(m_MessageSequenceSignedId))
                    {
                        m_MessageSequenceSignedId = this.Environment.FrameControls.MessageBarController.AddMessage(UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.MSG_NOTIFICATION_BAR_SEQ_SIGNED, MessageImportance.Exclamation);
                    }
                }
                else
                {
                    if (this.Environment.FrameControls.MessageBarController.ContainsMessage(m_MessageSequenceSignedId))
                    {
                        this.Environment.FrameControls.MessageBarController.ClearMessage(m_MessageSequenceSignedId);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same add-once and clear-by-id pattern as the signature message, but keyed on
        /// CanConvertToCm7Processing. m_ConvertSequenceLinkId is placed into the resource text's
        /// format placeholder. A null sequence changes nothing.
        /// </summary>
        private void UpdateImportedResultsMessage(ISequence seq)
        {
            if (seq != null)
            {
                IMultiMessageBarController messageBar = this.Environment.FrameControls.MessageBarController;
                if (CanConvertToCm7Processing(seq))
                {
                    if (!messageBar.ContainsMessage(m_MessageImportedResultsId))
                    {
                        m_MessageImportedResultsId = messageBar.AddMessage(
                            string.Format(System.Globalization.CultureInfo.CurrentCulture, UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.MSG_NOTIFICATION_BAR_SEQ_IMPORTED_RESULTS, m_ConvertSequenceLinkId),
                            MessageImportance.Exclamation);
                    }
                }
                else if (messageBar.ContainsMessage(m_MessageImportedResultsId))
                {
                    messageBar.ClearMessage(m_MessageImportedResultsId);
                }
            }
        }

        /// <summary>
        /// Returns false for a null sequence or one whose data source is a backup file. Otherwise
        /// all four conditions below must hold; they are checked left to right and stop at the
        /// first false.
        /// </summary>
        private bool CanConvertToCm7Processing(ISequence sequence)
        {
            if (sequence == null)
            {
                return false;
            }

            IDataSource dataSource = ((IDataItem)sequence).DataSource;
            if (dataSource != null && dataSource.Type == DataSourceType.BackupFile)
            {
                // offline sequences cannot be converted
                return false;
            }
            
            // The sequence has results of a CM6.* processing method
            return sequence.DisplayingImportedResults 

                // The sequence is not yet converted
                && !((IDataItem)sequence).IsSigned() 

                // The sequence to convert is not read-only
                && !m_Environment.IsReadOnly(sequence)

                // There are no modifications concerning reports that could be lost by converting the sequence
                && !((IDataItem)sequence).ContainsModifiedElectronicReport();
        }

        /// <summary>
        /// Detaches OnNavigationActionPerformed from every current INavigationAction child before
        /// clearing, so removed controls can no longer trigger it. It then docks the new control
        /// and subscribes it. A null control leaves the panel empty.
        /// </summary>
        private void PlaceControlInOutlookBar(Control control)
        {
            //Remove existing controls.
            foreach (Control ctrl in this.NavigationPanel.Controls)
            {
                INavigationAction navigationAction = ctrl as INavigationAction;
                if (navigationAction != null)
                {
                    navigationAction.NavigationActionPerformed -= OnNavigationActionPerformed;
                }
            }
            this.NavigationPanel.Controls.Clear();

            if (control != null)
            {
                this.NavigationPanel.Controls.Add(control);
                control.Dock = DockStyle.Fill;

                INavigationAction navigationAction = control as INavigationAction;
                if (navigationAction != null)
                {
                    navigationAction.NavigationActionPerformed += OnNavigationActionPerformed;
                }
            }
        }

        /// <summary>
        /// The navigation popup is hidden only while the navigator is collapsed. When it is
        /// expanded, the action needs no further handling.
        /// </summary>
        void OnNavigationActionPerformed(object sender, EventArgs e)
        {
            if (m_Navigator.Collapsed)
            {
                m_Navigator.HideNavigationPopup();
            }
        }

        /// <summary>
        /// Returns true when the caller may go on, for example with closing. If SaveItemHandler is
        /// set, it decides alone: Saved or Reverted gives true, and any other result or exception
        /// gives false after reporting. Otherwise the frame's transaction context path below is
        /// used.
        /// </summary>
        private bool DoSaveDialog(bool closingWindow, bool showMessageIfNothingToSave)
        {
            if (SaveItemHandler != null)
            {
                try
                {
                    // Closing maps to SaveItemsMode.Closing and every other call to
                    // SaveItemsMode.CommonSave.
                    SaveItemsMode mode = closingWindow ? SaveItemsMode.Closing : SaveItemsMode.CommonSave;
                    SaveItemsResult result = SaveItemHandler.SaveItems(mode);
                    if (result == SaveItemsResult.Saved || result == SaveItemsResult.Reverted)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch(ObjectValidationException ovex)
                {
                    ovex.ReportValidationError();
                    return false;
                }
                catch(Exception ex)
                {
                    ChromeleonExceptionHandler.ReportError(ex);
                    return false;
                }
            }

            // The dialog is skipped when there is no context. It is also skipped when closing
            // while the item is open more than once and this frame does not own the modifications.
            // Example: closing with OpenCount 2 and another frame as owner returns true without
            // asking. When not closing, a non-null context always reaches the dialog.
            if (m_TransactionContext == null || (closingWindow && DataTransactionContext.OpenCount(m_TransactionContext.DataItem) > 1 && !m_TransactionContext.IsModificationOwner(this)))
            {
                // this transaction is a temporary one and no item is to save so no save dialog to show
                // close without asking
                if (m_TransactionContext != null)
                {
                    try
                    {
                        // Announcing the modified items lets validation run. An
                        // ObjectValidationException is reported and keeps the window open by
                        // returning false.
                        DataTransactionContext.NotifySavingItems(m_TransactionContext, m_TransactionContext.AllModifiedDataItems);
                    }
                    catch (ObjectValidationException ovex)
                    {
                        ovex.ReportValidationError();
                        // cannot be saved, cancel closing
                        return false;
                    }
                }
                return true;
            }

            bool saved = false;
            try
            {
                // The form's icon and the environment state are passed on to the dialog.
                saved = DataTransactionContext.DoSaveDialog(
                m_TransactionContext, closingWindow, showMessageIfNothingToSave, this.Icon, m_Environment.State);
                // The DataSaved notification is sent only when the dialog reports a save.
                if (saved)
                    this.Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.DataSaved));
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
                return false;
            }

            return saved;
        }

        private void DoSaveAll(bool showMessageIfNothingToSave)
        {
            // The form itself is passed along with the context and the flag.
            DataTransactionContext.DoSaveAll(m_TransactionContext, showMessageIfNothingToSave, this);
        }

        /// <summary>
        /// Delegates Save As to the active category. Nothing happens if the Save As button is
        /// disabled or no category is active. Each exception type is reported by its own handler
        /// and none leaves this method.
        /// </summary>
        private void SaveAs()
        {
            // Redundant protection
            if (!officeButtonSaveAs.Enabled)
            {
                return;
            }

            if (this.Environment.ActiveCategory is null)
            {
                return;
            }

            try
            {
                this.Environment.ActiveCategory.ExecuteCommonUICommand(CommonUICommandType.SaveAs);
            }
            catch (ConflictingModificationException conflictException)
            {
                conflictException.ReportError();
            }
            catch (ObjectValidationException ovex)
            {
                ovex.ReportValidationError();
            }
            catch (MissingPrivilegeException mpex)
            {
                MissingPrivilegeExceptionHandler.ReportMissingPrivilege(mpex);
            }
            catch (CacheTransactionException exception)
            {
                // When the cache exception wraps another, the inner exception is reported instead
                // of the wrapper.
                if (exception.InnerException != null)
                {
                    ChromeleonExceptionHandler.ReportError(exception.InnerException);
                }
                else
                {
                    ChromeleonExceptionHandler.ReportError(exception);
                }
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        /// <summary>
        /// If a sequence editor object is present, the SaveSequenceAs notification is raised on the
        /// environment and the editor handles it. Otherwise the current sequence is copied
        /// directly. If the copy returns null, nothing further happens.
        /// </summary>
        private void SaveSequenceAs()
        {
            if (this.Environment.Objects.Any(item => item.ObjectTypeID == "sequenceeditor"))
            {
                //For sequences, we delegte to the sequence editor.
                DataPresentationEnvironment dataPresentationEnvironment = (DataPresentationEnvironment)this.Environment;
                var args = new FrameNotification.EventArgs(FrameNotification.NotificationType.SaveSequenceAs);
                dataPresentationEnvironment.OnNotify(args);
                return;
            }

            //Do a brute-force sequence copy instead
            ISequence duplicateSequence = ContextHelper.CurrentSequence.SaveAs(string.Empty);

            // The selected injection is carried over only when the sample index lies within the
            // injection list; otherwise null is passed.
            if (duplicateSequence != null)
            {
                // if an injection has been selected take it
                IInjection inj = ContextHelper.CurrentSampleIndex >= 0 && ContextHelper.CurrentSampleIndex < ContextHelper.CurrentSequence.Injections.Count ?
                            ContextHelper.CurrentSequence.Injections[ContextHelper.CurrentSampleIndex] : null;

                //Open the sequence in a new frame.
                FrameInfo frameinfo = FrameManager.OpenSequenceFrame(duplicateSequence, inj, ContextHelper.CurrentChannelName, ContextHelper.CurrentDataPresentationLayout);
                // The new frame is activated before the source frame is closed.
                frameinfo.ActivateFrame();

                //Close current frame once we're back in the UI thread and all handlers have been processed.
                this.SafeBeginInvoke((ISequence sequence) =>
                {
                    // Closing is queued with SafeBeginInvoke, and the current sequence is read now
                    // and passed as the argument. A later change of the current sequence therefore
                    // does not affect which frame closes. The frame is closed with
                    // ApplicationExitCall as the reason.
                    FrameInfo sourceFrame = FrameManager.OpenFrame(sequence);
                    if (sourceFrame != null)
                    {
                        sourceFrame.Close(CloseReason.ApplicationExitCall);
                    }
                },
                ContextHelper.CurrentSequence);
            }
        }

        /// <summary>
        /// Hides the property window first. ApplicationExitCall rolls back open transactions, while
        /// UserClosing restores a minimized form and activates it before any prompt. For every
        /// reason the save dialog then decides Cancel. User settings are saved whether or not
        /// closing was cancelled.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // HasWindow is checked first, so Visible is queried only when a window exists.
            if (m_Environment.PropertyWindow.HasWindow)
            {
                if (m_Environment.PropertyWindow.Visible)
                {
                    this.Environment.PropertyWindow.Visible = false;
                }
            }

            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                //If the reason for closing came from Chromeleon we clean up without asking.
                m_TransactionContext?.RollbackAllOpenTransactions();
            }
            else if (e.CloseReason == CloseReason.UserClosing)
            {
                //If the user closes the form, we may need to ask him to save pending changes.
                if (this.WindowState == FormWindowState.Minimized)
                {
                    // form is minimized => restore form
                    this.WindowState = FormWindowState.Normal;
                }
                this.Activate();
            }
            // Passes true for closing and false for showing a message when nothing is to be saved.
            // This also runs after the rollback above.
            e.Cancel = !this.DoSaveDialog(true, false);

            if (e.Cancel == false)
            {
                // The closing state is set only when the close goes ahead.
                m_Environment.State.EnvironmentState = EnvironmentState.StudioClosing;
            }

            //Save recent list and size to user settings.
            this.SaveUserSettings();
            
            if (!e.Cancel)
            {
                // Changed chromatograms are written to the cache only when the close goes ahead.
                WriteUpdatedChromatogramsToCache();
            }

            // The base call comes last, so Closing handlers see the final Cancel value.
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The progress animator is disposed by the using block when writing ends. The callback
        /// forwards current and count to it and returns true each time.
        /// </summary>
        private void WriteUpdatedChromatogramsToCache()
        {
            using (AutoProgressAnimator progressDisplay = new AutoProgressAnimator(this, Resources.UpdatingChromatogramCache))
            {
                var sequence = ContextHelper.CurrentSequence;
                ChromatogramCacheManager.WriteUpdatedChromatogramsToCache(sequence, (current, count) =>
                {
                    progressDisplay.OnProgress(current, count);
                    return true;
                });
            }
        }

        /// <summary>
        /// Close() is called without a reason. So for ApplicationExitCall, the closing state and
        /// the rollback are applied here before the normal closing path and OnFormClosing run.
        /// </summary>
        internal void Close(CloseReason closeReason)
        {
            if (closeReason == CloseReason.ApplicationExitCall)
            {
                m_Environment.State.EnvironmentState = EnvironmentState.StudioClosing;
                m_TransactionContext?.RollbackAllOpenTransactions();
            }
            this.Close();
        }

        #endregion private methods
    }
}
