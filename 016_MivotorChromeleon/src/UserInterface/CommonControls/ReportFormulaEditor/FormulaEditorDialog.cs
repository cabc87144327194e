using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>
    /// The dialog that edits a report formula (and its format) in a <see cref="FormulaEditorControl"/>;
    /// OK checks the formula and keeps the dialog open while it is wrong.
    /// </summary>
    public class FormulaEditorDialog : Form
    {
        private readonly FormulaEditorControl m_Editor;

        /// <param name="customFormulaSource">Custom formulas the formula may use (may be null).</param>
        /// <param name="customFormulaSourceManager">Further sources of custom formulas (may be null).</param>
        public FormulaEditorDialog(ICustomFormulaSource customFormulaSource, CustomFormulaSourceManager customFormulaSourceManager)
        {
            ICustomFormulaSource[] sources = new[] { customFormulaSource }
                .Concat(customFormulaSourceManager != null ? customFormulaSourceManager.GetSources() : Enumerable.Empty<ICustomFormulaSource>())
                .ToArray();
            m_Editor = new FormulaEditorControl(sources) { Dock = DockStyle.Fill };
            var buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = buttonOK.Height + 16 };
            buttonCancel.Location = new Point(buttons.Width - buttonCancel.Width - 8, 8);
            buttonOK.Location = new Point(buttonCancel.Left - buttonOK.Width - 8, 8);
            buttons.Controls.Add(buttonOK);
            buttons.Controls.Add(buttonCancel);
            Text = "Formula";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(460, 240);
            Controls.Add(m_Editor);
            Controls.Add(buttons);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            buttonOK.Click += (sender, e) =>
            {
                if (m_Editor.Check() != null)
                    DialogResult = DialogResult.None;
            };
        }

        /// <summary>The editor: formula, format, context and what may be chosen.</summary>
        public FormulaEditorControl Editor
        {
            get { return m_Editor; }
        }
    }
}
