/*
 * Hosts a text box and a "..." button that are laid out by hand: the text box takes the width left
 * of the button. The button is as wide as the text box's preferred height, or 24 pixels, whichever
 * is larger. The control's Text is the text box's text, and every change to it, typed or set, is
 * passed on as EmailAddressChanged. The button opens a user picker and merges the picked addresses
 * or names into the existing entries without duplicates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.Notifications
{
    /// <summary>
    /// A text box for a ';'-separated list of e-mail addresses or user names, with a button that
    /// picks users from the user list (their addresses, or their names where names are allowed).
    /// </summary>
    public class EmailUserNameControl : UserControl
    {
        private readonly TextBox m_TextBox;
        private readonly Button m_BrowseButton;
        private bool m_ShowUserBrowseButton = true;

        public EmailUserNameControl()
        {
            m_TextBox = new TextBox { Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            m_BrowseButton = new Button { Text = "...", Anchor = AnchorStyles.Right | AnchorStyles.Top, UseVisualStyleBackColor = true };
            Controls.Add(m_TextBox);
            Controls.Add(m_BrowseButton);
            m_TextBox.TextChanged += (sender, e) => OnEmailAddressChanged(e);
            m_BrowseButton.Click += OnBrowse;
            // The height follows the text box, so the control fits exactly one line.
            Size = new Size(200, m_TextBox.PreferredHeight);
            LayoutParts();
        }

        /// <summary>Raised when the text changes.</summary>
        public event EventHandler EmailAddressChanged;

        /// <summary>The ';'-separated recipients.</summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return m_TextBox.Text; }
            set { m_TextBox.Text = value ?? string.Empty; }
        }

        /// <summary>Whether an empty list is accepted.</summary>
        [DefaultValue(false)]
        public bool AllowEmptyValue { get; set; }

        /// <summary>Whether only e-mail addresses are accepted (else user names too).</summary>
        [DefaultValue(false)]
        public bool OnlyAllowEmailAddresses { get; set; }

        /// <summary>Whether the button that picks users is shown.</summary>
        [DefaultValue(true)]
        public bool ShowUserBrowseButton
        {
            get { return m_ShowUserBrowseButton; }
            set
            {
                m_ShowUserBrowseButton = value;
                m_BrowseButton.Visible = value;
                LayoutParts();
            }
        }

        protected virtual void OnEmailAddressChanged(EventArgs e)
        {
            var handler = EmailAddressChanged;
            if (handler != null)
                handler(this, e);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            LayoutParts();
        }

        private void LayoutParts()
        {
            // Guards against a layout pass that runs before both parts are created.
            if (m_TextBox == null || m_BrowseButton == null)
                return;
            // For example, at 200 wide with a preferred height of 20, the button is 24 wide at x
            // 176 and the text box is 174 wide, leaving a 2-pixel gap. With the button hidden, the
            // text box takes all 200. Math.Max(0, ...) keeps the width from going negative on a
            // control narrower than the button.
            int buttonWidth = m_ShowUserBrowseButton ? Math.Max(24, m_TextBox.PreferredHeight) : 0;
            m_BrowseButton.SetBounds(ClientSize.Width - buttonWidth, 0, buttonWidth, m_TextBox.PreferredHeight);
            m_TextBox.SetBounds(0, 0, Math.Max(0, ClientSize.Width - buttonWidth - (buttonWidth > 0 ? 2 : 0)), m_TextBox.PreferredHeight);
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (var dialog = new SelectUserDialog())
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // Users without an address, or without a name where names are taken, are skipped.
                var picked = dialog.SelectedUsers.Select(user => OnlyAllowEmailAddresses ? user.EmailAddress : user.Name)
                    .Where(entry => !string.IsNullOrEmpty(entry));
                var present = Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim())
                    .Where(entry => entry.Length > 0).ToList();
                foreach (string entry in picked)
                {
                    // Checking against the growing list also drops a user picked twice in one
                    // selection.
                    if (!present.Contains(entry, StringComparer.CurrentCultureIgnoreCase))
                        present.Add(entry);
                }
                Text = string.Join(";", present);
            }
        }
    }
}
