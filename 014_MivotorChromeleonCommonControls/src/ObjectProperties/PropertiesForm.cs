using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Transactions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// Tabbed properties dialog for a data item; callers add one page per
    /// aspect and the dialog saves or discards the pages' changes.
    /// </summary>
    public partial class PropertiesForm : Form
    {
        private readonly IDataItem m_DataItem;
        private bool m_Cancel;

        public IDataItem DataItem
        {
            get { return m_DataItem; }
        }

        public HelpTopicId DefaultHelpTopic
        {
            get { return m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(this); }
            set { m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, value); }
        }

        public bool PropertyModified { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesForm"/> class.
        /// </summary>
        /// <param name="dataItem">data item</param>
        public PropertiesForm(IDataItem dataItem)
        :this()
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");

            m_DataItem = dataItem;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesForm"/> class.
        /// </summary>
        public PropertiesForm()
        {
            InitializeComponent();
            // OnOK and OnCancel set the dialog result once the pages are saved or discarded; a result of
            // the cancel button's own (which CancelButton may give it) would close the form first.
            m_ButtonCancel.DialogResult = DialogResult.None;
        }

        /// <summary>
        /// Adds a page to the setup form.
        /// </summary>
        /// <param name="control">A user control representing the page.</param>
        /// <param name="pageTitle">The page title which will display in the top of the page. </param>
        /// <param name="helpTopicId">Help topic attached to specified control to help manager.</param>
        public void AddPage(Control control, string pageTitle, HelpTopicId helpTopicId)
        {
            AddPage(control, pageTitle, helpTopicId, null);
        }

        /// <summary>
        /// Adds a page to the setup form.
        /// </summary>
        /// <param name="control">A user control representing the page.</param>
        /// <param name="pageTitle">The page title which will display in the top of the page. </param>
        /// <param name="helpTopicId">Help topic attached to specified control to help manager.</param>
        /// <param name="controlAction">Action to be invoked on control add to tab page.</param>
        public void AddPage(Control control, string pageTitle, HelpTopicId helpTopicId, Action<Control> controlAction)
        {
            var tabPage = new TabPageAdv();
            tabPage.ThemesEnabled = true;
            tabPage.Text = pageTitle;

            control.Dock = DockStyle.Fill;
            if (controlAction != null)
            {
                // The action runs after docking is set and before the control is placed on its tab
                // page.
                controlAction(control);
            }
            tabPage.Controls.Add(control);

            control.Dock = DockStyle.Fill;
            m_TabControlAdv.TabPages.Add(tabPage);
            
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(tabPage, helpTopicId);

            //Control should be better a parameter of set function of help manager
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(control, helpTopicId);
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Set by the Cancel button. Closing then discards every page without asking.
            if (m_Cancel)
                {
                    DiscardChanges();
                    return;
                }

                // Only direct children of each tab page are checked. The prompt appears only when
                // one of them has unsaved changes, as when the form is closed from the title bar.
                if (!m_TabControlAdv.TabPages.OfType<TabPageAdv>().Any(page => page.Controls.OfType<ISavableControl>().Any(item => item.NeedsSaving)))
                    return;

                DialogResult result = MessageBox.Show(
                    this,
                    Resources.SaveChangesText, Application.ProductName,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1);

                if (result == DialogResult.Yes)
                {
                    if (!SaveChanges())
                    {
                        // The save failed or was refused, so the form stays open.
                        e.Cancel = true;
                    }
                }
                else if (result == DialogResult.No)
                {
                    DiscardChanges();
                }
                else
                {
                    // Cancel
                    e.Cancel = true;
                }
        }

        private void OnOK(object sender, EventArgs e)
        {
            // Captured before saving, because a control that has saved may stop reporting
            // NeedsSaving.
            PropertyModified = m_TabControlAdv.TabPages.OfType<TabPageAdv>().Any(
                            page => page.Controls.OfType<ISavableControl>().Any(item => item.NeedsSaving));
            // The dialog closes with OK only after the pages are saved (set here, not by the button,
            // so that the closing check runs after the save); a failed save keeps it open.
            if (SaveChanges())
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void OnTabControlSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_TabControlAdv.SelectedTab != null)
            {
                // Selecting the page moves focus into the newly shown tab.
                m_TabControlAdv.SelectedTab.Select();
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            m_Cancel = true;
            DialogResult = DialogResult.Cancel;
        }

        private void DiscardChanges()
        {
            if (m_DataItem != null)
            {
                var discardableControls = new List<IDiscardableControl>();
                foreach (TabPageAdv control in m_TabControlAdv.TabPages)
                {
                    discardableControls.AddRange(control.Controls.OfType<IDiscardableControl>());
                }

                if (discardableControls.Count > 0)
                {
                    foreach (IDiscardableControl control in discardableControls)
                    {
                        control.Discard();
                    }
                }
            }
        }

        private bool SaveChanges()
        {
            // With no data item from the parameterless constructor there is nothing to save, and
            // the dialog closes as if saved.
            if (m_DataItem == null)
                return true;

            var securityTabPage = m_TabControlAdv.TabPages.OfType<TabPageAdv>().FirstOrDefault(s => s.Controls.OfType<FolderAccess>().Any());
            if (securityTabPage != null)
            {
                var control = securityTabPage.Controls[0] as FolderAccess;
                // This check runs before the NeedsSaving filter, so it applies even when the
                // security page is unchanged. Failing it keeps the dialog open.
                if (!control.CheckBlankRoles())
                    return false;
            }

            var controlsToSave = new List<ISavableControl>();
            foreach (TabPageAdv control in m_TabControlAdv.TabPages)
            {
                controlsToSave.AddRange(control.Controls.OfType<ISavableControl>().Where(item => item.NeedsSaving));
            }

            // If nothing changed, the dialog closes as successful without a sign-off prompt.
            if (controlsToSave.Count == 0)
                return true;

            FolderAccess folderAccess = controlsToSave.OfType<FolderAccess>().FirstOrDefault();
            // The user is warned before saving access settings that would lock them out. Answering
            // No saves nothing and keeps the dialog open.
            if (folderAccess != null && folderAccess.IsCurrentUserLockedOutAndCannotBreakLock)
            {
                var val = MessageBox.Show(Resources.AccessLockOut, Application.ProductName,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (val != DialogResult.Yes)
                    return false;
            }

            try
            {
                return SaveControls(controlsToSave);
            }
            catch (Exception exc)
            {
                ChromeleonExceptionHandler.ReportError(exc.GetMeaningfulDataException());
                return false;
            }
        }

        private bool SaveControls(IEnumerable<ISavableControl> savableControls)
        {
            var actionIds = new List<string>();
            var savableControlsList = new List<ISavableControl>();
            foreach (ISavableControl control in savableControls)
            {
                if (control.NeedsSaving)
                {
                    savableControlsList.Add(control);

                    IList<string> writePrivilegeIds;
                    IList<string> actionIdsForCommenting;

                    control.GetSaveInfo(out writePrivilegeIds, out actionIdsForCommenting);

                    if (writePrivilegeIds != null)
                    {
                        foreach (string privilegeId in writePrivilegeIds)
                        {
                            // All privilege checks for all controls run before the transaction
                            // opens and before any control saves.
                            AccessCheck.CheckPrivilege(m_DataItem, privilegeId);
                        }
                    }

                    if (actionIdsForCommenting != null)
                    {
                        actionIds.AddRange(actionIdsForCommenting);
                    }
                }
            }

            if (savableControlsList.Any())
            {
                // A new cache transaction opens only for a server data source whose item is not
                // already in a transaction context. Otherwise scope is null, no sign-off is asked
                // and nothing is completed here.
                using (var scope = (m_DataItem.DataSource.Type == DataSourceType.Chromeleon7Database)
                            && (!ItemCache.TransactionContext.HasTransactionContext(m_DataItem))
                            ? new CacheTransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate)
                            : null)
                {
                    string transactionComment = null;
                    if (scope != null)
                    {
                        // Sign-off is asked once, for the action ids of all pages, before any
                        // control saves. Refusing returns before any Save runs, and the scope is
                        // disposed without Complete.
                        var result = ContainedObjectsHelper.AuthorizeAndCommentByActionId(m_DataItem, actionIds, this);
                        if (!result.IsAuthorized)
                            return false;

                        transactionComment = result.Comment;
                    }

                    foreach (ISavableControl control in savableControlsList)
                    {
                        control.Save();
                    }

                    if (scope != null)
                    {
                        if (!string.IsNullOrEmpty(transactionComment))
                            TransactionHelper.SetTransactionComment(Transaction.Current, transactionComment);

                        // If a control's Save throws, Complete is skipped. SaveChanges then
                        // reports the error and returns false, so the dialog stays open.
                        scope.Complete();
                    }
                }

                var discoveryUpdate = m_DataItem.DataSource as IDataSourceDiscoveryUpdateTriggerable;
                if (discoveryUpdate != null)
                {
                    // This runs after the scope is disposed, and also when no scope was opened.
                    discoveryUpdate.TriggerDiscoveryUpdate();
                }
            }
            return true;
        }
    }
}
