using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>
    /// The dialog that edits the parameters of a variable call with the editor control the
    /// variable's parameter description names, above OK and Cancel; OK is enabled while the editor
    /// can commit.
    /// </summary>
    public class ParameterEditorWrapperDialog : Form
    {
        private readonly BaseParameterEditorControl m_Editor;
        private readonly Button m_OK;

        private ParameterEditorWrapperDialog(BaseParameterEditorControl editor, string title)
        {
            m_Editor = editor;
            m_Editor.Location = new Point(8, 8);
            m_OK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            int width = Math.Max(m_Editor.Width + 16, 2 * cancel.Width + 24);
            ClientSize = new Size(width, m_Editor.Height + cancel.Height + 24);
            cancel.Location = new Point(width - cancel.Width - 8, ClientSize.Height - cancel.Height - 8);
            m_OK.Location = new Point(cancel.Left - m_OK.Width - 8, cancel.Top);
            m_Editor.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            Controls.AddRange(new Control[] { m_Editor, m_OK, cancel });
            AcceptButton = m_OK;
            CancelButton = cancel;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            m_OK.Enabled = m_Editor.CanCommit;
            m_Editor.CanCommitChanged += (sender, e) => m_OK.Enabled = m_Editor.CanCommit;
        }

        /// <summary>The editor control type of the variable's parameters; null when there is none.</summary>
        public static Type GetEditorControlType(IReportVariableDescription description)
        {
            if (description == null || description.ParameterDescription == null)
                return null;
            return description.ParameterDescription.EditorControlType;
        }

        /// <summary>A dialog with the editor of the called variable, prepared for the parameters' container.</summary>
        public static ParameterEditorWrapperDialog Create(VariableCall call, IParameterContainer parameters)
        {
            if (call == null)
                throw new ArgumentNullException(nameof(call));
            Type editorType = GetEditorControlType(call.Variable);
            if (editorType == null)
                throw new InvalidOperationException("The variable has no parameter editor.");
            var editor = (BaseParameterEditorControl)Activator.CreateInstance(editorType);
            editor.InitializeFor(call.Variable, parameters == null ? null : parameters.GetType());
            return new ParameterEditorWrapperDialog(editor, call.Variable.Name ?? call.Variable.Id);
        }

        /// <summary>The parameters shown; read back with the user's values.</summary>
        public IParameterContainer EditedParameters
        {
            get { return m_Editor.Parameters; }
            set { m_Editor.Parameters = value; }
        }

        public bool AllowFormulaCustomization
        {
            get { return m_Editor.AllowFormulaCustomization; }
            set { m_Editor.AllowFormulaCustomization = value; }
        }

        /// <summary>Gives the editor the context of the call and the formula node that called it.</summary>
        public void SetContext(VariableCall call, IFormulaTreeNode triggerFormulaNode)
        {
            m_Editor.SetContext(call == null ? null : call.Context, triggerFormulaNode);
        }

        /// <summary>Tells the user that the arguments written could not be read (the editor shows the defaults).</summary>
        public void ShowInvalidArgumentsMessage()
        {
            MessageBox.Show(this, "The arguments of the variable are not valid; the editor shows its default values.", Text,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
