/*
 * Represents one FileData entry in a navigator and lets the user open its data item into the
 * presentation context, save it, save it under a new name, discard its changes or view its audit
 * trail. For some item kinds it can also assign the item to an injection or mark it as preferred.
 * The constructor copies the caption and image from FileData. When asked to, it creates a save
 * button and subscribes to SaveableStateUpdated, so the button's state and tooltip follow
 * GetModificationState. The context menu is built on first access, and its enabled states are
 * recomputed on every access. Double-click and the Open entry both go through LoadDataItem, which
 * acts on the item's interface type, sets the matching current item on the context helper and can
 * switch category or pane. Dispose undoes the subscription, choosing the data item source by the
 * same rule as the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Common.Controls;
using log4net;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator {
    /// <summary>
    /// Navigator entry bound to a single FileData. Type checks on FileData.DataItem decide which
    /// menu entries exist and how loading works.
    /// </summary>
    public class FileNavigatorItem : NavigatorItem {
        /// <summary>
        /// Set once in the constructor and never null afterwards. Its DataItem may be null: the
        /// context menu is then null, and load, save, save-as and discard do nothing.
        /// </summary>
        private FileData m_FileData;
        /// <summary>
        /// Optional data item collection. When null, the DataItems property falls back to
        /// Environment.DataItems.
        /// </summary>
        private IDataPresentationDataItems m_DataItems;
        /// <summary>
        /// Created by the ContextMenu getter on first access and disposed in Dispose. The menu item
        /// fields below are only assigned while it is built.
        /// </summary>
        private ContextMenuStrip m_ContextMenu;
        private ToolStripMenuItem m_MenuItemOpen;
        private ToolStripMenuItem m_MenuItemSave;
        private ToolStripMenuItem m_MenuItemSaveAs;
        private ToolStripMenuItem m_MenuItemDiscard;
        private ToolStripMenuItem m_MenuItemAuditTrail;
        /// <summary>
        /// Exists only for processing methods ("assign to injection") or for layouts and report
        /// definitions ("define as default"). For any other kind it stays null, so code touching it
        /// must repeat the same type checks.
        /// </summary>
        private ToolStripMenuItem m_MenuItemAddOn1;

        /// <summary>
        /// fileData must not be null. hasSaveButton decides both whether a save button is created
        /// and whether the item listens for saveable-state changes.
        /// </summary>
        public FileNavigatorItem(IDataPresentationEnvironment environment, FileData fileData, bool hasSaveButton, IDataPresentationDataItems dataItems, FileNavigatorCaptionItem parent)
            : base(environment, parent) {
            if (fileData == null) {
                throw new ArgumentNullException("fileData");
            }

            m_FileData = fileData;
            m_DataItems = dataItems;
            Text = m_FileData.Text;
            Image = m_FileData.Image;
            // Dispose unsubscribes only when SaveButton is non-null, so this subscription and that
            // check must stay paired. The source chosen here follows the same rule as the
            // DataItems property.
            if (hasSaveButton) {
                CreateSaveButton();
                if (m_DataItems != null) {
                    m_DataItems.SaveableStateUpdated += DataItems_SaveableStateUpdated;
                }
                else {
                    Environment.DataItems.SaveableStateUpdated += DataItems_SaveableStateUpdated;
                }
            }
            // Called even without a save button. It then returns at once because SaveButton is
            // null.
            UpdateSaveButtonState();
        }

        public FileData FileData {
            get {
                return m_FileData;
            }
        }

        /// <summary>
        /// Uses the same fallback as the constructor's subscription: the supplied collection if
        /// there is one, otherwise the environment's. GetModificationState, SaveDataItem,
        /// DiscardDataItem and Dispose all go through this property.
        /// </summary>
        protected IDataPresentationDataItems DataItems {
            get {
                if (m_DataItems != null) {
                    return m_DataItems;
                }
                return Environment.DataItems;
            }
        }

        /// <summary>
        /// Returns null when there is no data item, so no menu is shown. The first call builds the
        /// menu in this order: Open, Save, Save As, Discard, Audit Trail, the optional add-on
        /// entry, subclass extras, then a separator and third-party entries. Every call refreshes
        /// the enabled states.
        /// </summary>
        public override ContextMenuStrip ContextMenu {
            get {
                if (FileData.DataItem == null) {
                    return null;
                }
                if (m_ContextMenu == null) {
                    m_ContextMenu = new ContextMenuStrip();
                    m_ContextMenu.Opening += OnContextMenuOpening;
                    m_MenuItemOpen = new ToolStripMenuItem(Resources.MENU_ITEM_OPEN);
                    m_MenuItemOpen.Click += MenuItem_Open;
                    m_ContextMenu.Items.Add(m_MenuItemOpen);
                    m_MenuItemSave = new ToolStripMenuItem(Resources.MENU_ITEM_SAVE);
                    m_MenuItemSave.Click += MenuItem_Save;
                    m_ContextMenu.Items.Add(m_MenuItemSave);
                    m_MenuItemSaveAs = new ToolStripMenuItem(Resources.MENU_ITEM_SAVE_AS);
                    m_MenuItemSaveAs.Click += MenuItem_Save_As;
                    m_ContextMenu.Items.Add(m_MenuItemSaveAs);
                    m_MenuItemDiscard = new ToolStripMenuItem(Resources.MENU_ITEM_DISCARD);
                    m_MenuItemDiscard.Click += MenuItem_Discard;
                    m_ContextMenu.Items.Add(m_MenuItemDiscard);
                    m_MenuItemAuditTrail = new ToolStripMenuItem(Resources.MENU_ITEM_SHOW_AUDIT_TRAIL);
                    m_MenuItemAuditTrail.Click += MenuItem_AuditTrail;
                    m_ContextMenu.Items.Add(m_MenuItemAuditTrail);
                    // IProcessingMethod is tested first. Layouts and report definitions share one
                    // entry, and other kinds get no add-on item.
                    if (FileData.DataItem is IProcessingMethod) {
                        m_MenuItemAddOn1 = new ToolStripMenuItem(Resources.MENU_ITEM_ASSIGN_TO_INJECTION);
                        m_MenuItemAddOn1.Click += MenuItem_AssignToInjection;
                        m_ContextMenu.Items.Add(m_MenuItemAddOn1);
                    }
                    else if (FileData.DataItem is IDataPresentationLayout || FileData.DataItem is IReportDefinition) {
                        m_MenuItemAddOn1 = new ToolStripMenuItem(Resources.MENU_ITEM_DEFINE_AS_DEFAULT);
                        m_MenuItemAddOn1.Click += MenuItem_DefineAsDefault;
                        m_ContextMenu.Items.Add(m_MenuItemAddOn1);
                    }
                    // Subclass hook. Its entries land after the built-in ones and before the
                    // third-party block. It runs only once, because the menu is cached.
                    AddExtraContextMenuItems();
                    List<ToolStripMenuItem> thirdPartyMenuItems = new List<ToolStripMenuItem>();
                    // Each third-party entry keeps its IMenuCommandInfo in Tag, so the shared
                    // click handler can find the command. The command context is assigned only
                    // here, when the menu is first built.
                    foreach (IMenuCommandInfo info in Environment.ThirdParty.GetNavigatorContextMenuEntries()) {
                        info.AssignCommandContext(SimpleCommandContext);
                        ToolStripMenuItem item = new ToolStripMenuItem(info.Name) {
                            Tag = info,
                            Image = info.Image,
                            ToolTipText = info.Description
                        };
                        item.Click += OnThirdPartyContextMenuItemClick;
                        thirdPartyMenuItems.Add(item);
                    }
                    // The separator is added only if at least one third-party entry exists, so the
                    // menu never ends with a stray separator.
                    if (thirdPartyMenuItems.Count > 0) {
                        m_ContextMenu.Items.Add(new ToolStripSeparator());
                        m_ContextMenu.Items.AddRange(thirdPartyMenuItems.ToArray());
                    }
                }
                // Runs on every access, not only after the first build. This keeps Save, Discard,
                // add-on, audit trail and Open states in line with the current modification state
                // and context.
                UpdateContextMenuStatus();
                return m_ContextMenu;
            }
        }

        /// <summary>
        /// Returns the item of the same kind that the context helper currently holds, or null for
        /// an unknown kind or a missing data item. LoadDataItem compares it by reference with
        /// FileData.DataItem to skip reloading an item that is already current.
        /// </summary>
        protected IDataItem CurrentlyActiveItem {
            get {
                IDataItem fileDataItem = FileData.DataItem;
                if (fileDataItem == null) {
                    return null;
                }
                if (fileDataItem is IProcessingMethod) {
                    return ContextHelper.FindActiveProcessingMethod();
                }
                else if (fileDataItem is IDataPresentationLayout) {
                    return ContextHelper.CurrentDataPresentationLayout;
                }
                else if (fileDataItem is IReportDefinition) {
                    return ContextHelper.CurrentReportDefinition;
                }
                else if (fileDataItem is IElectronicReport) {
                    return ContextHelper.CurrentElectronicReport;
                }
                else if (fileDataItem is ISpectraLibrary) {
                    return ContextHelper.CurrentSpectralLibrary;
                }
                else if (fileDataItem is IInstrumentMethod) {
                    return ContextHelper.FindActiveInstrumentMethod();
                }
                else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Override point for subclasses. It only sets the Open menu entry's enabled state: a
        /// double-click still calls LoadDataItem(true) whatever this returns.
        /// </summary>
        protected virtual bool IsOpenCommandEnabled {
            get {
                return true;
            }
        }

        /// <summary>
        /// With no data item or no environment, it returns None with an empty tooltip. Otherwise
        /// both the state and the tooltip come from the same ISaveableState obtained from
        /// DataItems.
        /// </summary>
        private ModificationState GetModificationState(out string tooltip) {
            tooltip = string.Empty;
            if (FileData.DataItem == null) {
                return ModificationState.None;
            }
            if (Environment == null) {
                return ModificationState.None;
            }
            ISaveableState saveableState = DataItems.GetSaveableState(FileData.DataItem);
            tooltip = saveableState.ToolTipMessage;
            return saveableState.State;
        }

        /// <summary>
        /// All three overloads compare names case-insensitively with the invariant culture and
        /// return true only on equality. The IDataItem overloads read item.Name, so argument order
        /// makes no difference.
        /// </summary>
        private bool SameItemName(string name1, string name2) {
            return 0 == string.Compare(name1, name2, true, CultureInfo.InvariantCulture);
        }

        private bool SameItemName(IDataItem item, string name) {
            return 0 == string.Compare(item.Name, name, true, CultureInfo.InvariantCulture);
        }

        private bool SameItemName(string name, IDataItem item) {
            return 0 == string.Compare(item.Name, name, true, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Scans Environment.Categories in order and activates the first one whose ObjectTypeID
        /// equals categoryId, using ordinal, case-sensitive string equality. Returns false when
        /// there is no environment or no match.
        /// </summary>
        private bool ActivateCategory(string categoryId) {
            if (Environment == null) {
                return false;
            }
            foreach (IDataPresentationCategory dataCategory in Environment.Categories) {
                if (dataCategory.ObjectTypeID == categoryId) {
                    Environment.ActiveCategory = dataCategory;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Three steps, each returning false on failure: activate the "DataProcessing" category,
        /// ask it to show the pane, then make the first visible object of that type active if
        /// another object is active. The result re-checks the active object, so true means an
        /// object of objectId is really active.
        /// </summary>
        private bool ActivateDataProcessingPane(string objectId) {
            if (!ActivateCategory("DataProcessing")) {
                return false;
            }
            if (!Environment.ActiveCategory.ShowPane(objectId, false)) {
                return false;
            }
            if (Environment.ActiveObject.ObjectTypeID != objectId) {
                foreach (IDataPresentationObject dataObject in Environment.Objects) {
                    if (dataObject.ObjectTypeID == objectId && dataObject.HiddenState == HiddenState.Visible) {
                        Environment.ActiveObject = dataObject;
                        break;
                    }
                }
            }
            return Environment.ActiveObject.ObjectTypeID == objectId;
        }

        public void LoadDataItem() {
            LoadDataItem(false);
        }

        /// <summary>
        /// Acts on the first matching interface, in this order: processing method, layout, report
        /// definition, electronic report, spectral library, instrument method. An item is loaded
        /// only if it is not already current, but the category or pane is activated either way when
        /// activatePane is true. Example: a report definition with activatePane true sets
        /// CurrentReportDefinition if it differs, then activates "PrinterLayout". Processing
        /// methods open a specific pane, not just a category.
        /// </summary>
        public void LoadDataItem(bool activatePane) {
            IDataItem fileDataItem = FileData.DataItem;
            if (fileDataItem == null) {
                return;
            }
            if (Environment == null) {
                return;
            }
            IProcessingMethod pm = fileDataItem as IProcessingMethod;
            if (pm != null) {
                if (CurrentlyActiveItem != fileDataItem) {
                    LoadProcessingMethod(pm);
                }
                if (activatePane) {
                    ActivateDataProcessingPane("processingmethodeditor");
                }
                return;
            }
            IDataPresentationLayout dpl = fileDataItem as IDataPresentationLayout;
            if (dpl != null) {
                if (CurrentlyActiveItem != fileDataItem) {
                    LoadPresentationLayout(dpl);
                }
                if (activatePane) {
                    ActivateCategory("DataProcessing");
                }
                return;
            }
            IReportDefinition rd = fileDataItem as IReportDefinition;
            if (rd != null) {
                if (CurrentlyActiveItem != fileDataItem) {
                    LoadReportDefinition(rd);
                }
                if (activatePane) {
                    ActivateCategory("PrinterLayout");
                }
                return;
            }
            IElectronicReport er = fileDataItem as IElectronicReport;
            if (er != null) {
                if (CurrentlyActiveItem != fileDataItem) {
                    LoadElectronicReport(er);
                }
                if (activatePane) {
                    ActivateCategory("ElectronicReport");
                }
                return;
            }
            ISpectraLibrary sl = fileDataItem as ISpectraLibrary;
            if (sl != null) {
                if (CurrentlyActiveItem != fileDataItem) {
                    LoadSpectraLibrary(sl);
                }
                if (activatePane) {
                    ActivateCategory("SpectralLibrary");
                }
                return;
            }
            IInstrumentMethod im = fileDataItem as IInstrumentMethod;
            if (im != null) {
                if (CurrentlyActiveItem != fileDataItem) {
                    LoadInstrumentMethod(im);
                }
                if (activatePane) {
                    ActivateCategory("InstrumentMethod");
                }
            }
        }

        /// <summary>
        /// All exceptions are reported here and none are rethrown, which is why MenuItem_Save has
        /// no try block of its own. For a CacheTransactionException, the inner exception is
        /// reported when there is one, otherwise the wrapper itself.
        /// </summary>
        public void SaveDataItem() {
            IDataItem fileDataItem = FileData.DataItem;
            if (fileDataItem == null) {
                return;
            }
            if (Environment == null) {
                return;
            }
            try {
                DataItems.SaveItem(FileData.DataItem);
            }
            catch (ObjectValidationException ex) {
                ex.ReportValidationError();
            }
            catch (MissingPrivilegeException ex) {
                MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
            }
            catch (CacheTransactionException ex) {
                if (ex.InnerException != null) {
                    ChromeleonExceptionHandler.ReportError(ex.InnerException);
                }
                else {
                    ChromeleonExceptionHandler.ReportError(ex);
                }
            }
            catch (Exception ex) {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        /// <summary>
        /// The save dialog and the save itself are left to Environment.BrowseAndSaveDataItemAs.
        /// Unlike SaveDataItem, there is no catch-all here: exceptions not listed propagate, and
        /// MenuItem_Save_As reports them.
        /// </summary>
        public void SaveDataItemAs() {
            IDataItem fileDataItem = FileData.DataItem;
            if (fileDataItem == null) {
                return;
            }
            if (Environment == null) {
                return;
            }
            try {
                Environment.BrowseAndSaveDataItemAs(fileDataItem);
            }
            catch (ConflictingModificationException ex) {
                ex.ReportError();
            }
            catch (MissingPrivilegeException ex) {
                MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
            }
            catch (CacheTransactionException ex) {
                if (ex.InnerException != null) {
                    ChromeleonExceptionHandler.ReportError(ex.InnerException);
                }
                else {
                    ChromeleonExceptionHandler.ReportError(ex);
                }
            }
        }

        /// <summary>
        /// Does nothing without a data item or environment. Exceptions from
        /// DiscardItemModifications propagate to the caller, and MenuItem_Discard reports them.
        /// </summary>
        public void DiscardDataItem() {
            IDataItem fileDataItem = FileData.DataItem;
            if (fileDataItem == null) {
                return;
            }
            if (Environment == null) {
                return;
            }
            DataItems.DiscardItemModifications(FileData.DataItem);
        }

        /// <summary>
        /// Opens the audit trail by the data item's Url. With no FileData or data item it does
        /// nothing.
        /// </summary>
        private void ShowDataItemAuditTrail() {
            if (m_FileData == null) {
                return;
            }
            if (m_FileData.DataItem == null) {
                return;
            }
            ObjectAudittrail.Instance.OpenObjectAudittrail(m_FileData.DataItem.Url);
        }

        /// <summary>
        /// Only processing methods are assigned. Any other item kind is silently ignored.
        /// </summary>
        private void AssignDataItemToInjection() {
            if (m_FileData == null) {
                return;
            }
            if (m_FileData.DataItem == null) {
                return;
            }
            if (FileData.DataItem is IProcessingMethod) {
                IProcessingMethod processingMethod = FileData.DataItem as IProcessingMethod;
                Environment.AssignProcessingMethod(processingMethod);
            }
        }

        /// <summary>
        /// The current injection query takes priority over the current sequence. If the query lists
        /// an item with this name, the method returns even when the user declines the confirmation,
        /// so the sequence is never touched. An external file stores its absolute URI in the Name
        /// property, while a contained item is stored as the object itself. Example: a layout named
        /// in the query's layouts, with the user answering No, leaves everything unchanged and
        /// returns.
        /// </summary>
        private void DefineDataItemAsDefault() {
            if (m_FileData == null) {
                return;
            }
            if (m_FileData.DataItem == null) {
                return;
            }
            DataPresentationContextHelper helper = ContextHelper;
            if (FileData.DataItem is IDataPresentationLayout) {
                IInjectionQueryDataItem query = helper.CurrentInjectionQuery;
                if (query != null && query.DataPresentationLayouts.ContainsKey(FileData.DataItem.Name)) {
                    if (CanAssignPreferredItem(query.PreferredDataPresentationLayout, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.MSG_REMOVE_VIEWSETTINGSLINK_FROMQUERY)) {
                        ExternalFileData externalFileData = FileData as ExternalFileData;
                        if (externalFileData != null) {
                            query.PreferredDataPresentationLayoutName = externalFileData.ExternalObjectUrl.AbsoluteUri;
                        }
                        else {
                            query.PreferredDataPresentationLayout = FileData.DataItem as IDataPresentationLayout;
                        }
                    }
                    return;
                }
                ISequence sequence = helper.CurrentSequence;
                // For the sequence, all three conditions are in one expression. A missing
                // sequence, a name not listed in it, or a declined confirmation each leave it
                // unchanged.
                if (sequence != null && sequence.DataPresentationLayouts.ContainsKey(FileData.DataItem.Name) && CanAssignPreferredItem(sequence.PreferredDataPresentationLayout, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.MSG_REMOVE_VIEWSETTINGSLINK_FROMSEQ)) {
                    ExternalFileData externalFileData = FileData as ExternalFileData;
                    if (externalFileData != null) {
                        sequence.PreferredDataPresentationLayoutName = externalFileData.ExternalObjectUrl.AbsoluteUri;
                    }
                    else {
                        sequence.PreferredDataPresentationLayout = FileData.DataItem as IDataPresentationLayout;
                    }
                }
            }
            else if (FileData.DataItem is IReportDefinition) {
                IInjectionQueryDataItem query = helper.CurrentInjectionQuery;
                if (query != null && query.ReportDefinitions.ContainsKey(FileData.DataItem.Name)) {
                    if (CanAssignPreferredItem(query.PreferredReportDefinition, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.MSG_REMOVE_REPORTTEMPLATELINK_FROMQUERY)) {
                        ExternalFileData externalFileData = FileData as ExternalFileData;
                        if (externalFileData != null) {
                            query.PreferredReportDefinitionName = externalFileData.ExternalObjectUrl.AbsoluteUri;
                        }
                        else {
                            query.PreferredReportDefinition = FileData.DataItem as IReportDefinition;
                        }
                    }
                    return;
                }
                ISequence sequence = helper.CurrentSequence;
                if (sequence != null && sequence.ReportDefinitions.ContainsKey(FileData.DataItem.Name) && CanAssignPreferredItem(sequence.PreferredReportDefinition, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.MSG_REMOVE_REPORTTEMPLATELINK_FROMSEQ)) {
                    ExternalFileData externalFileData = FileData as ExternalFileData;
                    if (externalFileData != null) {
                        sequence.PreferredReportDefinitionName = externalFileData.ExternalObjectUrl.AbsoluteUri;
                    }
                    else {
                        sequence.PreferredReportDefinition = FileData.DataItem as IReportDefinition;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation only when all of these hold: the entry is not external, a
        /// preferred item already exists, it has a different parent from this item, and it has no
        /// pending modifications in DataTransactionContext. In every other case it returns true
        /// without asking. The dialog defaults to the second button (No), and answering No returns
        /// false.
        /// </summary>
        private bool CanAssignPreferredItem(IDataItem preferredItem, string message) {
            if (!(FileData is ExternalFileData) && preferredItem != null && preferredItem.Parent != FileData.DataItem.Parent && !DataTransactionContext.ContainsModifications(preferredItem)) {
                if (MessageBox.Show(Parent.Owner, message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the modification state and tooltip onto the save button. Without a save button it
        /// does nothing. The SaveableStateUpdated handler also calls it for every update, whatever
        /// item the event refers to.
        /// </summary>
        internal void UpdateSaveButtonState() {
            if (SaveButton == null) {
                return;
            }
            string tooltip;
            ModificationState state = GetModificationState(out tooltip);
            SaveButtonState = state;
            SaveButton.ToolTipText = tooltip;
        }

        /// <summary>
        /// Save and Discard are enabled only when the state reports IsModified. The add-on entry is
        /// touched only under the same type checks that created it, so it is never accessed while
        /// null. The audit trail is disabled whenever an e-workflow is current. It relies on the
        /// menu items existing, so it is only called from the ContextMenu getter after the build.
        /// </summary>
        private void UpdateContextMenuStatus() {
            string tooltip;
            bool modified = GetModificationState(out tooltip).IsModified();
            m_MenuItemSave.Enabled = modified;
            m_MenuItemDiscard.Enabled = modified;
            if (FileData.DataItem is IProcessingMethod) {
                // A processing method can be assigned only if its parent is a sequence that is not
                // read-only and the method is the current version.
                m_MenuItemAddOn1.Enabled = IsDataItemInsideASequenceThatIsNotReadOnly && FileData.DataItem.IsCurrentVersion;
            }
            else if (FileData.DataItem is IDataPresentationLayout || FileData.DataItem is IReportDefinition) {
                // A layout or report definition can be made default if its container is editable
                // or it comes from an external file, and only if it is not already the preferred
                // item.
                m_MenuItemAddOn1.Enabled = (CanEditDataItemContainer || FileData is ExternalFileData) && !IsPreferredItem;
            }
            if (ContextHelper.CurrentEWorkflow != null) {
                m_MenuItemAuditTrail.Enabled = false;
            }
            else {
                m_MenuItemAuditTrail.Enabled = true;
            }
            m_MenuItemOpen.Enabled = IsOpenCommandEnabled;
        }

        /// <summary>
        /// False when the item's parent is not a sequence, or when the environment reports that
        /// sequence as read-only.
        /// </summary>
        private bool IsDataItemInsideASequenceThatIsNotReadOnly {
            get {
                ISequence sequence = FileData.DataItem.Parent as ISequence;
                if (sequence == null) {
                    return false;
                }
                if (Environment.IsReadOnly(sequence)) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True only for a sequence or injection-query parent that the environment does not report
        /// as read-only. Any other parent kind gives false.
        /// </summary>
        private bool CanEditDataItemContainer {
            get {
                IDataItem container = FileData.DataItem.Parent;
                return (container is ISequence || container is IInjectionQueryDataItem) && !Environment.IsReadOnly(container);
            }
        }

        /// <summary>
        /// Checks the current injection query first; once a query exists, its answer is final and
        /// the sequence is ignored. The preferred name is compared case-insensitively, with the
        /// invariant culture, against the external absolute URI or against the item's Name. Unlike
        /// DefineDataItemAsDefault, a non-null query decides here without checking whether it lists
        /// the item. Other item kinds give false.
        /// </summary>
        private bool IsPreferredItem {
            get {
                if (FileData.DataItem is IDataPresentationLayout) {
                    DataPresentationContextHelper helper = ContextHelper;
                    IInjectionQueryDataItem query = helper.CurrentInjectionQuery;
                    if (query != null) {
                        ExternalFileData externalFileData = FileData as ExternalFileData;
                        if (externalFileData != null) {
                            return string.Equals(query.PreferredDataPresentationLayoutName, externalFileData.ExternalObjectUrl.AbsoluteUri, StringComparison.InvariantCultureIgnoreCase);
                        }
                        return string.Equals(query.PreferredDataPresentationLayoutName, FileData.DataItem.Name, StringComparison.InvariantCultureIgnoreCase);
                    }
                    ISequence sequence = helper.CurrentSequence;
                    if (sequence != null) {
                        ExternalFileData externalFileData = FileData as ExternalFileData;
                        if (externalFileData != null) {
                            return string.Equals(sequence.PreferredDataPresentationLayoutName, externalFileData.ExternalObjectUrl.AbsoluteUri, StringComparison.InvariantCultureIgnoreCase);
                        }
                        return string.Equals(sequence.PreferredDataPresentationLayoutName, FileData.DataItem.Name, StringComparison.InvariantCultureIgnoreCase);
                    }
                    return false;
                }
                else if (FileData.DataItem is IReportDefinition) {
                    DataPresentationContextHelper helper = ContextHelper;
                    IInjectionQueryDataItem query = helper.CurrentInjectionQuery;
                    if (query != null) {
                        ExternalFileData externalFileData = FileData as ExternalFileData;
                        if (externalFileData != null) {
                            return string.Equals(query.PreferredReportDefinitionName, externalFileData.ExternalObjectUrl.AbsoluteUri, StringComparison.InvariantCultureIgnoreCase);
                        }
                        return string.Equals(query.PreferredReportDefinitionName, FileData.DataItem.Name, StringComparison.InvariantCultureIgnoreCase);
                    }
                    ISequence sequence = helper.CurrentSequence;
                    if (sequence != null) {
                        ExternalFileData externalFileData = FileData as ExternalFileData;
                        if (externalFileData != null) {
                            return string.Equals(sequence.PreferredReportDefinitionName, externalFileData.ExternalObjectUrl.AbsoluteUri, StringComparison.InvariantCultureIgnoreCase);
                        }
                        return string.Equals(sequence.PreferredReportDefinitionName, FileData.DataItem.Name, StringComparison.InvariantCultureIgnoreCase);
                    }
                    return false;
                }
                else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Plain assignments to the context helper. LoadDataItem has already skipped the call when
        /// the item was current.
        /// </summary>
        private void LoadReportDefinition(IReportDefinition reportDefinition) {
            ContextHelper.CurrentReportDefinition = reportDefinition;
        }

        private void LoadElectronicReport(IElectronicReport electronicReport) {
            ContextHelper.CurrentElectronicReport = electronicReport;
        }

        private void LoadSpectraLibrary(ISpectraLibrary spectraLibrary) {
            ContextHelper.CurrentSpectralLibrary = spectraLibrary;
        }

        /// <summary>
        /// Prefers switching to a sample that names this method over setting an explicit processing
        /// method. With no explicit method, it stops if the current sample already names this
        /// method. If this method is already the explicit one, it stops; if the current sample
        /// names it, it clears the explicit method. Otherwise the first sample in the list that
        /// names it (case-insensitively) becomes current and the explicit method is cleared. Only
        /// when no sample names it is it set explicitly. Example: current sample uses "PM_A", and
        /// the user opens a method named "pm_b" that the third sample names "PM_B"; that sample
        /// becomes current.
        /// </summary>
        private void LoadProcessingMethod(IProcessingMethod processingMethod) {
            if (ContextHelper.CurrentProcessingMethod == null) {
                IInjection injection = ContextHelper.CurrentSample;
                if (injection != null && SameItemName((string)injection.ProcessingMethodName, processingMethod)) {
                    return;
                }
            }
            else {
                if (ContextHelper.CurrentProcessingMethod == processingMethod) {
                    return;
                }
                IInjection injection = ContextHelper.CurrentSample;
                if (injection != null && SameItemName((string)injection.ProcessingMethodName, processingMethod)) {
                    ContextHelper.CurrentProcessingMethod = null;
                    return;
                }
            }
            IEnumerable<IInjection> samples = ContextHelper.CurrentSampleList;
            foreach (IInjection sample in samples) {
                if (SameItemName((string)sample.ProcessingMethodName, processingMethod)) {
                    ContextHelper.CurrentSample = sample;
                    ContextHelper.CurrentProcessingMethod = null;
                    return;
                }
            }
            ContextHelper.CurrentProcessingMethod = processingMethod;
        }

        /// <summary>
        /// Same algorithm as LoadProcessingMethod, applied to InstrumentMethodName and
        /// CurrentInstrumentMethod.
        /// </summary>
        private void LoadInstrumentMethod(IInstrumentMethod instrumentMethod) {
            if (ContextHelper.CurrentInstrumentMethod == null) {
                IInjection injection = ContextHelper.CurrentSample;
                if (injection != null && SameItemName((string)injection.InstrumentMethodName, instrumentMethod)) {
                    return;
                }
            }
            else {
                if (ContextHelper.CurrentInstrumentMethod == instrumentMethod) {
                    return;
                }
                IInjection injection = ContextHelper.CurrentSample;
                if (injection != null && SameItemName((string)injection.InstrumentMethodName, instrumentMethod)) {
                    ContextHelper.CurrentInstrumentMethod = null;
                    return;
                }
            }
            IEnumerable<IInjection> samples = ContextHelper.CurrentSampleList;
            foreach (IInjection sample in samples) {
                if (SameItemName((string)sample.InstrumentMethodName, instrumentMethod)) {
                    ContextHelper.CurrentSample = sample;
                    ContextHelper.CurrentInstrumentMethod = null;
                    return;
                }
            }
            ContextHelper.CurrentInstrumentMethod = instrumentMethod;
        }

        /// <summary>
        /// Plain assignment. LoadDataItem has already compared it with the current layout.
        /// </summary>
        private void LoadPresentationLayout(IDataPresentationLayout presentationLayout) {
            ContextHelper.CurrentDataPresentationLayout = presentationLayout;
        }

        /// <summary>
        /// Empty by default. Subclasses add entries here; it runs once, during the first build of
        /// the cached menu.
        /// </summary>
        protected virtual void AddExtraContextMenuItems() {
        }

        /// <summary>
        /// Runs CheckAddinItems each time the menu opens, not only when it is built.
        /// </summary>
        private void OnContextMenuOpening(object sender, CancelEventArgs e) {
            CheckAddinItems();
        }

        /// <summary>
        /// Passes a list holding the data item's Url, or an empty list when there is no data item,
        /// to the command stored in the clicked entry's Tag. Any exception is logged and then
        /// reported, so it does not escape the click event.
        /// </summary>
        private void OnThirdPartyContextMenuItemClick(object sender, EventArgs e) {
            try {
                List<Uri> uriList = new List<Uri>();
                if (FileData != null && FileData.DataItem != null) {
                    uriList.Add(FileData.DataItem.Url);
                }
                ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
                if (menuItem != null) {
                    IMenuCommandInfo info = menuItem.Tag as IMenuCommandInfo;
                    if (info != null) {
                        info.Instance.Execute(uriList);
                    }
                }
            }
            catch (Exception ex) {
                s_Log.Error(ex);
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        /// <summary>
        /// Ignores the event arguments and refreshes the save button for every saveable-state
        /// update.
        /// </summary>
        private void DataItems_SaveableStateUpdated(object sender, SaveableStateUpdatedEventArgs e) {
            UpdateSaveButtonState();
        }

        /// <summary>
        /// Loads the item and activates its category or pane. Errors are reported instead of
        /// propagating out of the click event.
        /// </summary>
        private void MenuItem_Open(object sender, EventArgs e) {
            try {
                LoadDataItem(true);
            }
            catch (Exception ex) {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        /// <summary>
        /// No try block is needed, because SaveDataItem catches and reports every exception itself.
        /// </summary>
        private void MenuItem_Save(object sender, EventArgs e) {
            SaveDataItem();
        }

        private void MenuItem_Save_As(object sender, EventArgs e) {
            try {
                SaveDataItemAs();
            }
            catch (Exception ex) {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        private void MenuItem_Discard(object sender, EventArgs e) {
            try {
                DiscardDataItem();
            }
            catch (Exception ex) {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        private void MenuItem_AuditTrail(object sender, EventArgs e) {
            try {
                ShowDataItemAuditTrail();
            }
            catch (Exception ex) {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        private void MenuItem_AssignToInjection(object sender, EventArgs e) {
            try {
                AssignDataItemToInjection();
            }
            catch (Exception ex) {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        private void MenuItem_DefineAsDefault(object sender, EventArgs e) {
            try {
                DefineDataItemAsDefault();
            }
            catch (Exception ex) {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        /// <summary>
        /// A double-click (Clicks == 2) loads and activates the item and reports the click as
        /// handled. Every other click goes to the base class.
        /// </summary>
        public override bool MouseClick(int x, int y, MouseEventArgs e) {
            if (e.Clicks == 2) {
                LoadDataItem(true);
                return true;
            }
            return base.MouseClick(x, y, e);
        }

        /// <summary>
        /// Starts a copy drag of the data item using this item's font, and always reports the drag
        /// as started.
        /// </summary>
        public override bool InitiateDragDrop() {
            StudioDragDropHelper.InitiateDragDrop(FileData.DataItem, DragDropEffects.Copy, Font);
            return true;
        }

        /// <summary>
        /// Only external entries change: their caption becomes the URI, truncated to the width left
        /// after the left margin, the image and the visible save button. Example: bounds 200,
        /// LeftMargin 20, a 16-wide image and a 16-wide save button with a non-None state leave
        /// 148. The item's Font is used, falling back to e.Font. Other entries draw the given text
        /// unchanged.
        /// </summary>
        protected override void DrawItemText(DrawItemEventArgs e, string text, int x, int y) {
            ExternalFileData externalFileData = FileData as ExternalFileData;
            if (externalFileData != null) {
                int maxWidth = e.Bounds.Width - LeftMargin;
                if (Image != null) {
                    maxWidth -= Image.Width;
                }
                if (SaveButtonState != ModificationState.None) {
                    maxWidth -= SaveButton.Width;
                }
                Font font = Font;
                if (font == null) {
                    font = e.Font;
                }
                text = ContainedExternalObject.TruncateUri(externalFileData.ExternalObjectUrl, maxWidth, font, e.Graphics);
            }
            base.DrawItemText(e, text, x, y);
        }

        /// <summary>
        /// The IsDisposed guard makes repeated calls do nothing. Unsubscribing uses the same
        /// SaveButton condition as the constructor's subscription, and the lazily built menu is
        /// disposed and cleared. Managed cleanup happens only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!IsDisposed) {
                if (disposing && SaveButton != null) {
                    DataItems.SaveableStateUpdated -= DataItems_SaveableStateUpdated;
                }
                if (disposing && m_ContextMenu != null) {
                    m_ContextMenu.Dispose();
                    m_ContextMenu = null;
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Used only by the third-party menu click handler to log exceptions before reporting them.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(FileNavigatorItem));
    }
}
