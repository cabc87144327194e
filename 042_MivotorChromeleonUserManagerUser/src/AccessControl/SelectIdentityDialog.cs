/*
 * Lets the user pick one identity from the access groups and users handed in through the two
 * properties. The list is built in OnLoad, so both properties must be set before the dialog is
 * shown, and a null collection simply adds nothing. OK is enabled only while an item is selected,
 * and a double click on a selected item closes the dialog with OK. SelectedIdentity then reads the
 * identity from the selected item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AccessControl
{
    /// <summary>
    /// Picks one user or access group for an access control list: the access groups first, then the
    /// users, each by name.
    /// </summary>
    internal class SelectIdentityDialog : Form
    {
        private readonly RichListBox m_ListBox;
        private readonly Button m_ButtonOK;

        public SelectIdentityDialog()
        {
            m_ListBox = new RichListBox { Dock = DockStyle.Fill, IntegralHeight = false, SelectionMode = SelectionMode.One };
            m_ButtonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Enabled = false };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = m_ButtonOK.Height + 16 };
            buttons.Controls.Add(m_ButtonOK);
            buttons.Controls.Add(cancel);

            Text = "Select User or Group";
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(300, 320);
            // The buttons are placed from the panel's width at this point; their right and bottom
            // anchors then keep that distance to the corner as docking resizes the panel.
            cancel.Location = new Point(buttons.Width - cancel.Width - 8, 8);
            m_ButtonOK.Location = new Point(cancel.Left - m_ButtonOK.Width - 8, 8);
            // The fill list is added before the bottom panel because docking lays out the last
            // added control first, so the panel takes its strip and the list fills what remains.
            Controls.Add(m_ListBox);
            Controls.Add(buttons);
            AcceptButton = m_ButtonOK;
            CancelButton = cancel;

            m_ListBox.SelectedIndexChanged += (sender, e) => m_ButtonOK.Enabled = m_ListBox.SelectedItem != null;
            m_ListBox.MouseDoubleClick += (sender, e) =>
            {
                if (m_ListBox.SelectedItem != null)
                    DialogResult = DialogResult.OK;
            };
        }

        /// <summary>The access groups offered.</summary>
        public IEnumerable<AccessGroup> AllAccessGroups { get; set; }

        /// <summary>The users offered.</summary>
        public IEnumerable<UserData> AllUsers { get; set; }

        /// <summary>The user or access group picked.</summary>
        public IIdentity SelectedIdentity
        {
            get
            {
                var item = m_ListBox.SelectedItem as IdentityItem;
                // Null when nothing is selected or the selected item is not an IdentityItem.
                return item == null ? null : item.Identity;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var items = new List<IdentityItem>();
            if (AllAccessGroups != null)
                items.AddRange(AllAccessGroups.Select(group => new IdentityItem(group, IdentityType.Group)));
            if (AllUsers != null)
                items.AddRange(AllUsers.Select(user => new IdentityItem(user, IdentityType.User)));
            // Groups and users are merged into one list before sorting, so a single comparer
            // decides the whole order.
            items.Sort(IdentityItem.CreateComparer(true, true));
            m_ListBox.Items.Clear();
            foreach (IdentityItem item in items)
                m_ListBox.Items.Add(item);
        }
    }
}
