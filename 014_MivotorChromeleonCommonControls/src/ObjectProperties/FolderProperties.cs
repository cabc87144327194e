/*
 * Shows a folder's properties: a general section, a lock checkbox and a grid counting the folder's
 * items per type. The constructor stores the folder and decides whether the lock checkbox can be
 * used. OnLoad starts a background worker with the folder's Url; the worker builds the count list
 * and the completion handler binds it to the grid and hides the progress image. Save and
 * GetSaveInfo act only when the checkbox differs from the folder's current Locked value.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    public partial class FolderProperties : UserControl, ISavableControl
    {
        #region Constructors

        public FolderProperties()
        {
            InitializeComponent();

            // Attached here rather than in the designer code; Dispose detaches it again.
            m_GridListFolderItem.Grid.DrawCellDisplayText += OnGridDrawCellDisplayText;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FolderProperties(IFolder folder)
            : this()
        {
            if (folder == null)
                throw new ArgumentNullException("folder");

            Folder = folder;
            m_GeneralProperties.DataItem = folder;
            m_Locked.Checked = folder.Locked;

            // A folder that is the recycle bin or lies inside it never gets a usable lock
            // checkbox. SetLockControl reads m_Locked.Checked, so it must run after the checkbox
            // is set from folder.Locked above.
            if (RecycleBin.IsRecycleBin(folder) || RecycleBin.IsInRecycleBin(folder))
            {
                m_Locked.Enabled = false;
            }
            else
            {
                SetLockControl();
            }
        }

        #endregion Constructors

        #region Properties

        [Browsable(false)]
        public IFolder Folder { get; private set; }

        #endregion Properties

        #region Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!DesignMode && (Folder != null))
            {
                // The worker gets only the Url and looks the folder up again through its own cache
                // on the worker thread.
                m_BackgroundWorkerStatistics.RunWorkerAsync(Folder.Url);
            }
        }

        private void OnStatisticsDoWork(object sender, DoWorkEventArgs e)
        {
            Uri url = e.Argument as Uri;
            if (url != null && !IsDisposed)
            {
                using (ItemCache cache = new ItemCache())
                {
                    // Makes this cache current so that TryExists and GetItem below resolve through
                    // it; it is reset to null before the cache is disposed.
                    ItemCache.Current = cache;

                    if (ItemCache.TryExists(url))
                    {
                        IFolder folder = ItemCache.GetItem(url) as IFolder;
                        if (folder != null)
                        {
                            try
                            {
                                // Rows are ordered by type key and show the type's plural name
                                // with its count, e.g. statistics {2: 5, 1: 3} give the type-1 row
                                // first. Any failure, including a key missing from KnownTypes, is
                                // caught and leaves the result null.
                                e.Result = folder.GetStatistics().OrderBy(pair => pair.Key).Select(pair => new { TypeName = ItemTypeCollection.KnownTypes[pair.Key].PluralName, Quantity = pair.Value }).ToList();
                            }
                            catch
                            {
                                e.Result = null;
                            }
                        }
                    }

                    ItemCache.Current = null;
                }
            }
        }

        private void OnStatisticsCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On a null result, cancellation or error the grid stays empty and the progress image
            // stays visible.
            if (!IsDisposed && !e.Cancelled && e.Error == null && e.Result != null)
            {
                m_GridListFolderItem.DataSource = e.Result;
                m_PictureBoxProgress.Visible = false;
            }
        }

        void OnGridDrawCellDisplayText(object sender, GridDrawCellDisplayTextEventArgs e)
        {
            // Row 0 is the header row; columns 1 and 2 are the type name and count columns.
            if ((e.RowIndex == 0) && (e.ColIndex == 1))
            {
                e.DisplayText = Properties.Resources.ObjectTypeColumnName;
            }
            if ((e.RowIndex == 0) && (e.ColIndex == 2))
            {
                e.DisplayText = Properties.Resources.CountColumnName;
                // No need to override anything else.
                return;
            }

            // Only data cells of the count column reach here, since the count header returned
            // above.
            if (e.ColIndex == 2)
            {
                e.Style.HorizontalAlignment = GridHorizontalAlignment.Right; // Scientific numbers are right-aligned
            }
        }

        /// <summary>
        /// Decides whether the lock checkbox is enabled and, when it is not, may store the reason
        /// as its tooltip.
        /// </summary>
        private void SetLockControl()
        {
            // Folder can not be locked if parent is already locked
            if (Folder.Parent != null && Folder.Parent.Locked)
            {
                m_Locked.Enabled = false;
                return;
            }
            // The user needs the privilege for the opposite of the current state: UnlockFolder
            // when checked, LockFolder when unchecked.
            m_Locked.Enabled = m_Locked.Checked && AccessCheck.HasPrivilege(Folder, "UnlockFolder")
                               || !m_Locked.Checked && AccessCheck.HasPrivilege(Folder, "LockFolder");
            if (m_Locked.Enabled)
            {
                // The action check is consulted only for an unlocked folder, that is before
                // locking; its Reason becomes the tooltip of the disabled checkbox.
                CanPerformResult result = (!Folder.Locked) ? DataItemActionChecker.CanPerform(Folder, DataItemAction.Lock) : null ;
                if ((result != null) && (!result.Success))
                {
                    m_Locked.Enabled = false;
                    m_ToolTip.SetToolTip(m_Locked, result.Reason);
                }
            }
        }

        /// <summary>
        /// A disabled checkbox shows no tooltip on its own, so the panel's mouse moves show it by
        /// hand. Tag records that it is shown, so Show runs once on entering the checkbox and Hide
        /// once on leaving it.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!m_Locked.Enabled)
            {
                Control child = m_GradientPanel.GetChildAtPoint(e.Location);
                if (m_ToolTip.Tag == null && child == m_Locked)
                {
                    string txt = m_ToolTip.GetToolTip(m_Locked);
                    if (!string.IsNullOrEmpty(txt))
                    {
                        m_ToolTip.Show(txt, m_Locked, 1, m_Locked.Height + 1);
                        m_ToolTip.Tag = m_Locked;
                        return;
                    }
                }
                else if (m_ToolTip.Tag != null && child != m_Locked)
                {
                    m_ToolTip.Hide(m_Locked);
                    m_ToolTip.Tag = null;
                }
            }
        }  

        private void OnLockStateChanged(object sender, System.EventArgs e)
        {
        }

       
        private void OnGridResize(object sender, EventArgs e)
        {
            // The count column keeps the last 90 pixels; e.g. a 300-pixel grid gives column 1 a
            // width of 210.
            m_GridListFolderItem.Grid.ColWidths[1] = m_GridListFolderItem.Width - 90;
        }

        #region ISavableControl

        /// <summary>
        /// Writes the lock state back only when the checkbox differs from the folder's value.
        /// </summary>
        public void Save()
        {
            if (IsLockedChanged)
            {
                Folder.Locked = m_Locked.Checked;
            }
        }

        private IConsoleProxy m_DataItemActionChecker;

        /// <summary>
        /// Resolved from the ServiceLocator on first use and cleared in Dispose.
        /// </summary>
        private IConsoleProxy DataItemActionChecker
        {
            get
            {
                if (m_DataItemActionChecker == null)
                {
                    m_DataItemActionChecker = ServiceLocator.GetService<IConsoleProxy>();
                }
                return m_DataItemActionChecker;
            }
        }

        private bool IsLockedChanged
        {
            // False when no folder was given, as with the parameterless constructor.
            get { return (Folder != null) && !(Folder.Locked == m_Locked.Checked); }
        }

        [Browsable(false)]
        public bool NeedsSaving { get { return IsLockedChanged; } }

        /// <summary>
        /// Both lists are empty when the lock state is unchanged; otherwise each gets one entry
        /// matching the direction of the change.
        /// </summary>
        [Browsable(false)]
        public void GetSaveInfo(out IList<string> privilegeIds, out IList<string> privilegedActionIds)
        {
            privilegeIds = new List<string>();
            privilegedActionIds = new List<string>();
            if (IsLockedChanged)
            {
                if (m_Locked.Checked)
                {
                    privilegeIds.Add("LockFolder");

                    privilegedActionIds.Add(PrivilegedActions.Folder.ReadOnlyOn);
                }
                else
                {
                    privilegeIds.Add("UnlockFolder");

                    privilegedActionIds.Add(PrivilegedActions.Folder.ReadOnlyOff);

                }
            }
        }

        #endregion ISavableControl

        #endregion Methods

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_DataItemActionChecker = null;
                if (m_GridListFolderItem != null)
                {
                    // Detaches the handler attached in the parameterless constructor.
                    m_GridListFolderItem.Grid.DrawCellDisplayText -= OnGridDrawCellDisplayText;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion Dispose
    }
}
