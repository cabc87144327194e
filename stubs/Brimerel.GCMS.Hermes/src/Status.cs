// Stands in for the GC vendor library's status pages (Brimerel.GCMS.Hermes.Controls.Status): plain user controls;
// the main page's buttons ask the form to act.
using System;
using System.Windows.Forms;

namespace Brimerel.GCMS.Hermes.Controls.Status
{
    public interface IStatusControl
    {
        void SetConfig(HermesConfig config);
        void UpdateStatus(HermesStatus status);
        void ClearStatus(bool clearAll);
    }

    /// <summary>A status page; the stand-in pages show no values.</summary>
    public class StatusControl : UserControl, IStatusControl
    {
        public void SetConfig(HermesConfig config) { }
        public void UpdateStatus(HermesStatus status) { }
        public void ClearStatus(bool clearAll) { }
    }

    public class MainStatusControl : StatusControl
    {
        public enum ButtonID
        {
            Start,
            Stop,
            Diag,
            Leak,
            Maintenance,
            Powertrace,
            ZeroFront,
            ZeroBack
        }

        public class ButtonIDEventArgs : EventArgs
        {
            public ButtonIDEventArgs(ButtonID buttonID) { ButtonID = buttonID; }

            public ButtonID ButtonID { get; private set; }
        }

        public event EventHandler<ButtonIDEventArgs> ButtonClicked;

        public MainStatusControl()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill };
            foreach (ButtonID id in Enum.GetValues(typeof(ButtonID)))
            {
                var button = new Button { Name = id.ToString(), Text = id.ToString() };
                button.Click += (sender, e) => ButtonClicked?.Invoke(this, new ButtonIDEventArgs(id));
                buttons.Controls.Add(button);
            }
            Controls.Add(buttons);
        }
    }

    public class DetectorStatusControl : StatusControl { }

    public class TemperatureStatusControl : StatusControl { }

    public class FlowStatusControl : StatusControl { }

    public class PressureStatusControl : StatusControl { }
}
