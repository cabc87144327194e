/*
 * Turns one or two USBNotifier instances, each registered on the given control for an A2D GUID,
 * into Arrival and Removal events of its own. Both notifiers feed the same pair of private
 * handlers. These pass the sender and USBEvent on unchanged when a subscriber is attached, and
 * only when the event's path matches if a device path was supplied. Dispose unhooks and disposes
 * whichever notifiers exist.
 */
using System;
using System.Windows.Forms;
using MadWizard.WinUSBNet;

namespace Brimerel.A2D
{
    /// <summary>
    /// Detects arrival or removal of A2D devices via USBNotifier.
    ///	</summary>
    public class A2DNotifier : IDisposable
    {
        public event USBEventHandler Arrival;
        public event USBEventHandler Removal;

        /// <summary>
        /// Null when built from DeviceTypes, which lets every event through the filter.
        /// </summary>
        private readonly string m_DevicePath = null;

        private USBNotifier m_A2DDriverNotifier = null;
        private USBNotifier m_A2DLoaderNotifier = null;

        /// <summary>
        /// Registers only on the driver GUID, so a device at this path that is awaiting firmware
        /// raises no event here.
        /// </summary>
        public A2DNotifier(Control control, string devicePath)
        {
            this.m_DevicePath = devicePath;

            // create USB notifier for A2D driver GUID
            this.m_A2DDriverNotifier = new USBNotifier(control, A2DDevice.A2DDriverGuid);
            this.m_A2DDriverNotifier.Arrival += this.OnA2DArrival;
            this.m_A2DDriverNotifier.Removal += this.OnA2DRemoval;
        }

        /// <summary>
        /// With neither flag set no notifier is created and no event is ever raised.
        /// </summary>
        public A2DNotifier(Control control, DeviceTypes types)
        {
            // create USB notifier for A2D driver GUID
            if ((types & DeviceTypes.WithFirmware) != 0)
            {
                this.m_A2DDriverNotifier = new USBNotifier(control, A2DDevice.A2DDriverGuid);
                this.m_A2DDriverNotifier.Arrival += this.OnA2DArrival;
                this.m_A2DDriverNotifier.Removal += this.OnA2DRemoval;
            }

            if ((types & DeviceTypes.AwaitingFirmware) != 0)
            {
                this.m_A2DLoaderNotifier = new USBNotifier(control, A2DDevice.A2DLoaderGuid);
                this.m_A2DLoaderNotifier.Arrival += this.OnA2DArrival;
                this.m_A2DLoaderNotifier.Removal += this.OnA2DRemoval;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void OnA2DArrival(object sender, USBEvent evt)
        {
            // The comparison ignores case under the invariant culture, so paths that differ only
            // in letter case still match.
            if (this.Arrival != null)
                if (this.m_DevicePath == null ||
                    String.Compare(this.m_DevicePath, evt.DevicePath, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    this.Arrival(sender, evt);
        }

        private void OnA2DRemoval(object sender, USBEvent evt)
        {
            if (this.Removal != null)
                if (this.m_DevicePath == null ||
                    String.Compare(this.m_DevicePath, evt.DevicePath, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    this.Removal(sender, evt);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (this.m_A2DDriverNotifier != null)
            {
                this.m_A2DDriverNotifier.Arrival -= this.OnA2DArrival;
                this.m_A2DDriverNotifier.Removal -= this.OnA2DRemoval;
                this.m_A2DDriverNotifier.Dispose();
                // Nulling the field makes a repeated Dispose skip this notifier.
                this.m_A2DDriverNotifier = null;
            }

            if (this.m_A2DLoaderNotifier != null)
            {
                this.m_A2DLoaderNotifier.Arrival -= this.OnA2DArrival;
                this.m_A2DLoaderNotifier.Removal -= this.OnA2DRemoval;
                this.m_A2DLoaderNotifier.Dispose();
                this.m_A2DLoaderNotifier = null;
            }
        }
    }
}
