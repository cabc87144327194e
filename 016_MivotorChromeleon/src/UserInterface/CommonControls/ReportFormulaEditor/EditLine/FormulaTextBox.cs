using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// A one-line editor of a report formula: a text box bound to a <see cref="FormulaLineViewModel"/>.
    /// Enter, or leaving the editor (to a control that is not one of its focus controls) after a change,
    /// commits the line. Help asked for by the model is raised as the control's HelpRequested.
    /// </summary>
    public class FormulaTextBox : UserControl
    {
        private readonly TextBox m_TextBox;
        private readonly List<Control> m_FocusControls = new List<Control>();
        private FormulaLineViewModel m_Model;
        private bool m_Updating;

        public FormulaTextBox()
        {
            m_TextBox = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
            m_TextBox.TextChanged += OnInnerTextChanged;
            m_TextBox.KeyDown += OnInnerKeyDown;
            m_TextBox.KeyUp += (sender, e) => UpdateCaret();
            m_TextBox.MouseUp += (sender, e) => UpdateCaret();
            m_TextBox.Leave += OnInnerLeave;
            Controls.Add(m_TextBox);
            Height = m_TextBox.PreferredHeight;
            Model = new FormulaLineViewModel();
        }

        /// <summary>Raised when the user committed a changed formula.</summary>
        public event EventHandler FormulaChanged;

        /// <summary>The text box the formula is typed in.</summary>
        public TextBox InnerControl
        {
            get { return m_TextBox; }
        }

        /// <summary>The line the editor shows and edits.</summary>
        public FormulaLineViewModel Model
        {
            get { return m_Model; }
            set
            {
                if (m_Model != null)
                    m_Model.PropertyChanged -= OnModelPropertyChanged;
                if (m_Model != null)
                    m_Model.HelpRequested -= OnModelHelpRequested;
                m_Model = value ?? new FormulaLineViewModel();
                m_Model.PropertyChanged += OnModelPropertyChanged;
                m_Model.HelpRequested += OnModelHelpRequested;
                ShowModelText();
            }
        }

        /// <summary>The report object the formula is computed for.</summary>
        public IReportObject Context
        {
            get { return m_Model.Context; }
            set { m_Model.Context = value; }
        }

        /// <summary>Where the custom formulas the formula may name are kept.</summary>
        public ICustomFormulaSource CustomFormulaSource { get; set; }

        public CustomFormulaSourceManager CustomFormulaSourceManager { get; set; }

        /// <summary>Whether a button opening the formula editor dialog is offered (kept: that dialog is not in the first commit).</summary>
        public bool OpenDialogButtonVisible { get; set; }

        /// <summary>Whether the formula may not be changed.</summary>
        public bool ReadOnly
        {
            get { return m_TextBox.ReadOnly; }
            set { m_TextBox.ReadOnly = value; }
        }

        public override string Text
        {
            get { return m_TextBox.Text; }
            set { m_TextBox.Text = value; }
        }

        /// <summary>The color of the formula's text.</summary>
        public Color TextColor
        {
            get { return m_TextBox.ForeColor; }
            set { m_TextBox.ForeColor = value; }
        }

        /// <summary>A control (e.g. a dialog the editor opens) to which the focus may go without committing the line.</summary>
        public void AddFocusControl(Control control)
        {
            if (control != null && !m_FocusControls.Contains(control))
                m_FocusControls.Add(control);
        }

        public void RemoveFocusControl(Control control)
        {
            m_FocusControls.Remove(control);
        }

        /// <summary>Commits the line when the user changed it.</summary>
        public void Commit()
        {
            if (!m_Model.IsTextChanged)
                return;
            m_Model.CommitFormula();
            FormulaChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ShowModelText()
        {
            m_Updating = true;
            try
            {
                if (m_TextBox.Text != m_Model.Text)
                    m_TextBox.Text = m_Model.Text;
                m_TextBox.ReadOnly = m_Model.IsReadOnly;
            }
            finally
            {
                m_Updating = false;
            }
        }

        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "Text" || e.PropertyName == "IsReadOnly") && !m_Updating)
                ShowModelText();
        }

        private void OnModelHelpRequested(object sender, HelpTopicEventArgs e)
        {
            OnHelpRequested(new HelpEventArgs(PointToScreen(Point.Empty)));
        }

        private void OnInnerTextChanged(object sender, EventArgs e)
        {
            if (m_Updating)
                return;
            m_Updating = true;
            try
            {
                m_Model.Text = m_TextBox.Text;
                UpdateCaret();
            }
            finally
            {
                m_Updating = false;
            }
        }

        private void UpdateCaret()
        {
            m_Model.CaretPosition = m_TextBox.SelectionStart;
        }

        private void OnInnerKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Commit();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void OnInnerLeave(object sender, EventArgs e)
        {
            foreach (Control control in m_FocusControls)
            {
                if (control.ContainsFocus)
                    return;
            }
            Commit();
        }
    }
}
