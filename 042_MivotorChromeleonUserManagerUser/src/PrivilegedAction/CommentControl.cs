using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction
{
    /// <summary>
    /// The comment part of the authorization/comment dialog: a combo box to type a comment or pick one of
    /// the recent comments.
    /// </summary>
    public class CommentControl : UserControl
    {
        private readonly Label m_LabelComment = new Label();
        private readonly ComboBox m_ComboBoxComment = new ComboBox();

        public event EventHandler CommentChanged;

        public CommentControl()
        {
            m_LabelComment.Text = "Comment:";
            m_LabelComment.Dock = DockStyle.Top;
            m_LabelComment.AutoSize = true;
            m_ComboBoxComment.Dock = DockStyle.Top;
            m_ComboBoxComment.DropDownStyle = ComboBoxStyle.DropDown;
            m_ComboBoxComment.TextChanged += (sender, e) => CommentChanged?.Invoke(this, EventArgs.Empty);
            Controls.Add(m_ComboBoxComment);
            Controls.Add(m_LabelComment);
            if (!DesignMode)
                m_ComboBoxComment.Items.AddRange(RecentComments.GetRecentComments().Cast<object>().ToArray());
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<IPrivilegedAction> PrivilegedActions { get; set; }

        [Browsable(false)]
        public string Comment
        {
            get { return m_ComboBoxComment.Text.Trim(); }
            set { m_ComboBoxComment.Text = value; }
        }

        public bool IsCommentRequired => PrivilegedActions != null && PrivilegedActions.Any(item => item != null && item.CommentRequired);

        public bool IsCommentValid => !string.IsNullOrEmpty(Comment);

        public void SaveRecentComments()
        {
            if (IsCommentValid)
                RecentComments.SaveToRecentComments(Comment);
        }
    }
}
