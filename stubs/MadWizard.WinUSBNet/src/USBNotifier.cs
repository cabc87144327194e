// Stand-in for the MadWizard.WinUSBNet device notifier (arrival/removal messages sent to a window).
// No WinUSB device exists on this machine, so no event is ever raised.
using System;
using System.Windows.Forms;

namespace MadWizard.WinUSBNet
{
    public class USBEvent : EventArgs
    {
        public USBEvent(string devicePath) { DevicePath = devicePath; }
        public string DevicePath { get; private set; }
    }

    public delegate void USBEventHandler(object sender, USBEvent e);

    public class USBNotifier : IDisposable
    {
        public event USBEventHandler Arrival;
        public event USBEventHandler Removal;

        public USBNotifier(Control control, string guidString)
        {
        }

        public void Dispose() { }
    }
}
