/*
 * Presents a choice between single-line and multi-line output as an OutputFormatOption and raises
 * ValueChanged when it changes. User clicks go through OnListOptionChanged into the property
 * setter; the setter stores the value, rechecks the matching radio button in BindControls and
 * raises the event, with m_Binding keeping that recheck from re-entering the handler.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
    using Mivotor.Common.Controls;
    using Mivotor.Common.Utilities;
    using System;
    using System.Windows.Forms;

    public partial class OutputOptionControl : UserControl
    {
        private OutputFormatOption m_OutputFormatOption;
        private bool m_Binding = false;

        private readonly EventManager m_ValueChangedManager = new EventManager();

        public OutputOptionControl()
        {
            InitializeComponent();

            // Checked before the handlers are attached, so this initial state raises nothing and
            // leaves m_OutputFormatOption at its field default.
            m_RadioButtonSingleLineList.Checked = true;

            // hook up the events...
            m_RadioButtonSingleLineList.CheckChanged += OnListOptionChanged;
            m_RadioButtonMultiLine.CheckChanged += OnListOptionChanged;
        }

        public OutputFormatOption OutputFormatOption
        {
            get
            {
                return m_OutputFormatOption;
            }
            set
            {
                // Equal values are ignored, so repeated CheckChanged calls that map to the current
                // option raise nothing.
                if (value != m_OutputFormatOption)
                {
                    m_OutputFormatOption = value;
                    this.BindControls();
                    m_ValueChangedManager.RaiseEvent(this);
                }
            }
        }

        public event EventHandler ValueChanged
        {
            add { m_ValueChangedManager.Add(value); }
            remove { m_ValueChangedManager.Remove(value); }
        }

        private void OnListOptionChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                // Only the multi-line button is read: any state in which it is unchecked counts as
                // SingleLine.
                this.OutputFormatOption = m_RadioButtonMultiLine.Checked
                    ? OutputFormatOption.MultiLine
                    : OutputFormatOption.SingleLine;
            }
        }

        private void BindControls()
        {
            m_Binding = true;

            // Any option other than SingleLine checks the multi-line button.
            if (m_OutputFormatOption == OutputFormatOption.SingleLine)
            {
                m_RadioButtonSingleLineList.Checked = true;
            }
            else
            {
                m_RadioButtonMultiLine.Checked = true;
            }

            m_Binding = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Make sure we unhook...
            if (disposing)
            {
                if (m_RadioButtonSingleLineList != null)
                {
                    m_RadioButtonSingleLineList.CheckChanged -= OnListOptionChanged;
                }

                if (m_RadioButtonMultiLine != null)
                {
                    m_RadioButtonMultiLine.CheckChanged -= OnListOptionChanged;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
