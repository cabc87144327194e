/*
 * A property page that lists the link targets linked to the command target's current link source
 * and lets the user unlink selected ones. Setting ChangeCommandTarget subscribes to status changes
 * and rebuilds the list. Each list item carries its ILinkTarget in Tag, which Unlink reads back.
 * Unlink runs from the button or the Delete key, wraps its commands in one undo/redo scope, then
 * rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public partial class LinkedObjectsPropertiesControl : UserControl
    {
        public LinkedObjectsPropertiesControl()
        {
            InitializeComponent();
        }

        public virtual IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_ChangeCommandTarget;
            }
            set
            {
                // Detaching from the previous target prevents refreshes triggered by a target this
                // page no longer shows.
                if (m_ChangeCommandTarget != null)
                    m_ChangeCommandTarget.StatusChanged -= OnChangeCommandTarget_StatusChanged;
                m_ChangeCommandTarget = value;
                if (m_ChangeCommandTarget != null)
                    m_ChangeCommandTarget.StatusChanged += OnChangeCommandTarget_StatusChanged;
                UpdateControls();
            }
        }

        private void UpdateControls()
        {
            if (ChangeCommandTarget == null)
                return;

            // The list is cleared before the environment and source are checked, so every early
            // return below leaves an empty list rather than stale targets.
            listView.Items.Clear();

            IDataPresentationEnvironment env = ChangeCommandTarget.QueryStatus(LinkSourceCommands.QueryId_Environment) as IDataPresentationEnvironment;
            if (env == null || env.ActiveLinkSourceContainer == null)
                return;

            ILinkSource linkSource = ChangeCommandTarget.QueryStatus(LinkSourceCommands.QueryId_CurrentLinkSource) as ILinkSource;
            if (linkSource == null)
                return;

            // A null result from GetLinkedTargets also leaves the list empty.
            IEnumerable<ILinkTarget> linkedTargets = env.ActiveLinkSourceContainer.GetLinkedTargets(linkSource);
            if (linkedTargets == null)
                return;

            foreach (ILinkTarget linkTarget in linkedTargets)
            {
                ListViewItem item = new ListViewItem(linkTarget.Name);
                item.Tag = linkTarget;
                listView.Items.Add(item);
            }
        }

        private void Unlink()
        {
            if (ChangeCommandTarget == null)
                return;

            IDataPresentationEnvironment env = ChangeCommandTarget.QueryStatus(LinkSourceCommands.QueryId_Environment) as IDataPresentationEnvironment;
            ILinkSource linkSource = ChangeCommandTarget.QueryStatus(LinkSourceCommands.QueryId_CurrentLinkSource) as ILinkSource;
            if (env == null || linkSource == null)
                return;

            // The scope is opened on the environment's undo/redo with the remove-link caption. It
            // wraps every command executed for the whole selection.
            using (new UndoRedoCommandScope(env.UndoRedo, Resources.ChangeCommand_RemoveLink, Resources.ChangeCommand_RemoveLink))
            {
                foreach (ListViewItem item in listView.SelectedItems)
                {
                    ILinkTarget linkTarget = item.Tag as ILinkTarget;
                    if (linkTarget == null)
                        continue;

                    // Only the target's settings entries linked to the current source are
                    // cleared; links to other sources stay.
                    foreach (ILinkSettings linkSettings in linkTarget.LinkSettingsCollection)
                    {
                        // Entries are matched by id only; the entry's own LinkSourceType is passed
                        // on to the command.
                        if (linkSettings.LinkedSourceId != linkSource.Id)
                            continue;
                        IChangeCommand command = LinkSettingsCommands.CreateChangeLinkSourceCommand(linkSettings.LinkSourceType, linkSettings.LinkedSourceId, string.Empty);
                        // A command the target refuses is skipped without notice. The remaining
                        // entries and targets are still processed.
                        if (linkTarget.MayExecute(command) == MayExecuteResult.OK)
                            linkTarget.Execute(command);
                    }
                }
            }

            // Runs after the scope is disposed, so the list is rebuilt from what GetLinkedTargets
            // returns once the changes are done.
            UpdateControls();
        }

        private void OnChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Unlike the ribbon control, this page ignores link settings status changes; only a
            // target-list change triggers a refresh.
            if (e.StatusId == "CommandTargetListChanged")
                UpdateControls();
        }

        private void buttonUnlink_Click(object sender, EventArgs e)
        {
            Unlink();
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                Unlink();
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The button tracks the selection count. The Delete key calls Unlink regardless, and
            // with nothing selected the loop simply executes no command.
            buttonUnlink.Enabled = listView.SelectedItems.Count > 0;
        }

        #region Private Fields
        private IChangeCommandTarget m_ChangeCommandTarget;
        #endregion
    }
}
