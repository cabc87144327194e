/*
 * Asks one question that stands for several items and records which of five answers was picked.
 * AddButton wires each button so that its click stores its own PromptDialogResult in PromptResult
 * and sets DialogResult, which closes a form shown with ShowDialog. Cancel maps to
 * DialogResult.Cancel and every other answer maps to OK, so callers read PromptResult for the
 * detail. Prompt sets the question label, and YesButtonText and NoButtonText rename a button
 * together with its "to All" partner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>The answer a <see cref="PromptDialog"/> was given.</summary>
    internal enum PromptDialogResult
    {
        Yes,
        YesToAll,
        No,
        NoToAll,
        Cancel
    }

    /// <summary>
    /// Asks a question that stands for several items: yes or no for this one, for all of them, or cancel.
    /// The yes and no buttons take the texts given (their "to all" buttons add " to All"). Written from
    /// the callers in 038 (saving associated files over existing ones).
    /// </summary>
    internal class PromptDialog : Form
    {
        private readonly Label m_Label = new Label();
        private readonly Button m_Yes = new Button();
        private readonly Button m_YesToAll = new Button();
        private readonly Button m_No = new Button();
        private readonly Button m_NoToAll = new Button();
        private readonly Button m_Cancel = new Button();

        public PromptDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // Starts as Cancel so that closing the window from its title bar, without clicking any
            // button, reads as Cancel.
            PromptResult = PromptDialogResult.Cancel;

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 1, Dock = DockStyle.Fill, Padding = new Padding(8) };
            m_Label.AutoSize = true;
            // A zero height with AutoSize makes the label wrap at 480 pixels and grow downward as
            // far as the text needs.
            m_Label.MaximumSize = new Size(480, 0);
            m_Label.Margin = new Padding(3, 3, 3, 12);
            layout.Controls.Add(m_Label, 0, 0);
            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.LeftToRight, Anchor = AnchorStyles.Right };
            AddButton(buttons, m_Yes, "Yes", PromptDialogResult.Yes);
            AddButton(buttons, m_YesToAll, "Yes to All", PromptDialogResult.YesToAll);
            AddButton(buttons, m_No, "No", PromptDialogResult.No);
            AddButton(buttons, m_NoToAll, "No to All", PromptDialogResult.NoToAll);
            AddButton(buttons, m_Cancel, "Cancel", PromptDialogResult.Cancel);
            layout.Controls.Add(buttons, 0, 1);
            Controls.Add(layout);
            // Enter clicks Yes and Escape clicks Cancel, so both keys go through the handlers
            // AddButton attaches.
            AcceptButton = m_Yes;
            CancelButton = m_Cancel;
        }

        /// <summary>The question.</summary>
        public string Prompt
        {
            get { return m_Label.Text; }
            set { m_Label.Text = value; }
        }

        public string YesButtonText
        {
            get { return m_Yes.Text; }
            set
            {
                m_Yes.Text = value;
                // Rewrites the "to All" partner as well, so setting "Overwrite" gives "Overwrite"
                // and "Overwrite to All" and replaces the constructor's "Yes to All".
                m_YesToAll.Text = value + " to All";
            }
        }

        public string NoButtonText
        {
            get { return m_No.Text; }
            set
            {
                m_No.Text = value;
                m_NoToAll.Text = value + " to All";
            }
        }

        /// <summary>The answer (Cancel while none was given).</summary>
        public PromptDialogResult PromptResult { get; private set; }

        private void AddButton(FlowLayoutPanel panel, Button button, string text, PromptDialogResult result)
        {
            button.Text = text;
            button.AutoSize = true;
            button.Click += (sender, e) =>
            {
                PromptResult = result;
                // Any DialogResult other than None closes the modal form.
                DialogResult = result == PromptDialogResult.Cancel ? DialogResult.Cancel : DialogResult.OK;
            };
            panel.Controls.Add(button);
        }
    }
}
