// Written from its caller in 044 (QueuePanel.StopQueue): asks how the instrument's running queue stops - after the
// running sequence, paused after the running injection, or at once (088's StopOption).
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentViews.Properties;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Built entirely in code: a top-down panel holds the three radio buttons and then a row with
    /// OK and Cancel. AutoSize with GrowAndShrink sizes the dialog to fit its contents.
    /// </summary>
    internal class StopOptionForm : Form
    {
        /// <summary>
        /// All three buttons share one parent panel, so WinForms keeps exactly one of them checked;
        /// StopOption reads them.
        /// </summary>
        private readonly RadioButton m_RadioButtonNone;
        private readonly RadioButton m_RadioButtonPauseQueue;
        private readonly RadioButton m_RadioButtonStopNow;

        public StopOptionForm(IInstrument instrument)
        {
            // Rejected here because the dialog's title is taken from the instrument's name.
            if (instrument == null)
                throw new ArgumentNullException("instrument");
            Text = instrument.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // Checked by default, so pressing OK without a change yields StopOption.None.
            m_RadioButtonNone = new RadioButton { Name = "m_RadioButtonNone", Text = Resources.StopOptionNone, AutoSize = true, Checked = true };
            m_RadioButtonPauseQueue = new RadioButton { Name = "m_RadioButtonPauseQueue", Text = Resources.StopOptionPauseQueue, AutoSize = true };
            m_RadioButtonStopNow = new RadioButton { Name = "m_RadioButtonStopNow", Text = Resources.StopOptionStopNow, AutoSize = true };
            // The DialogResult on each button closes the modal dialog with that result, so no
            // click handler is needed.
            var buttonOk = new Button { Name = "m_ButtonOk", Text = Resources.OK, AutoSize = true, DialogResult = DialogResult.OK };
            var buttonCancel = new Button { Name = "m_ButtonCancel", Text = Resources.Cancel, AutoSize = true, DialogResult = DialogResult.Cancel };
            // RightToLeft flow: Cancel, added first, sits rightmost and OK sits to its left.
            var buttons = new FlowLayoutPanel { Name = "m_PanelButtons", AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOk);
            var layout = new FlowLayoutPanel { Name = "m_PanelOptions", AutoSize = true, FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill, Padding = new Padding(8) };
            layout.Controls.Add(m_RadioButtonNone);
            layout.Controls.Add(m_RadioButtonPauseQueue);
            layout.Controls.Add(m_RadioButtonStopNow);
            layout.Controls.Add(buttons);
            Controls.Add(layout);
            // Enter presses OK and Esc presses Cancel.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
        }

        /// <summary>How the queue stops: the option the user chose.</summary>
        public StopOption StopOption
        {
            get
            {
                // Checked states are tested in the order StopNow, then PauseQueue; with neither
                // checked the result is None.
                if (m_RadioButtonStopNow.Checked)
                    return StopOption.StopNow;
                return m_RadioButtonPauseQueue.Checked ? StopOption.PauseQueue : StopOption.None;
            }
        }
    }
}
