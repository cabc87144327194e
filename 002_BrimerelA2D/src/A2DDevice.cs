/*
 * Drives an analogue-acquisition USB device that also has relays, inputs, buttons, an LCD and
 * LEDs, reaching it through WinUSB control transfers and pipe reads. Static helpers list attached
 * devices by interface GUID, open one by serial number, or load firmware into a device that has
 * none. Subscribing to an event starts background threads: one polls device state and another
 * reads the button pipe, and both queue status blocks. A third thread reads sample packets for
 * each channel, and an event thread calls the user's handlers. Every USB call retries up to ten
 * times before setting a shared disconnection event, and Dispose stops all threads through one
 * shared terminate event.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using MadWizard.WinUSBNet;

using Brimerel.A2D.Properties;

namespace Brimerel.A2D
{
    /// <summary>
    /// Represents an instance of an A2D or RIF2 device.
    /// </summary>
    public class A2DDevice : USBDevice, IA2DDevice, IA2DDeviceBase
    {
        //  Old v1 and v2 kit products ID's
        internal const int USBV20_PRODUCT_ID = 0x20;
        internal const int USBV30_PRODUCT_ID = 0x30;
        internal const int USBV40_PRODUCT_ID = 0x40;
        internal const int USBV50_PRODUCT_ID = 0x50;
        /// <summary>
        /// Each firmware-running product ID is its loader ID plus one, so 0x20 becomes 0x21.
        /// HasFirmware and A2DVersion rely on this pairing.
        /// </summary>
        internal const int RIF2_PRODUCT_ID_V2 = USBV20_PRODUCT_ID + 1;
        internal const int RIF2_PRODUCT_ID_V3 = USBV30_PRODUCT_ID + 1;
        internal const int RIF2_PRODUCT_ID_V4 = USBV40_PRODUCT_ID + 1;
        internal const int RIF2_PRODUCT_ID_V5 = USBV50_PRODUCT_ID + 1;
        /// <summary>
        /// The register that A2D8051Reset writes to hold or release the device CPU. CpuCsRegister
        /// picks the first value below version 4 and the second from version 4 on.
        /// </summary>
        internal const int CPUCS_REG_V1V2 = 0x7F92;
        internal const int CPUCS_REG_V3 = unchecked(0xE600);
        /// <summary>
        /// A2DDownloadIntelHex treats record addresses up to this value as internal and anything
        /// above it as external.
        /// </summary>
        internal const int MAX_INTERNAL_ADDRESS = 0x3FFF;
        /// <summary>
        /// These load commands go to the device as control requests while firmware is being
        /// written, not to running firmware.
        /// </summary>
        internal const int ANCHOR_LOAD_INTERNAL = 0xA0;
        internal const int ANCHOR_LOAD_EXTERNAL = 0xA3;
        /// <summary>
        /// Vendor request codes that the running firmware understands. Each is passed as the
        /// request byte of a control transfer by VendorRead or VendorWrite.
        /// </summary>
        internal const int RIF2_GET_RELAYS = 0xF0;
        internal const int RIF2_SET_RELAYS = 0xF1;
        internal const int RIF2_SET_RANGE = 0xF2;
        internal const int RIF2_GET_ACQSTATE2 = 0xF3;
        internal const int RIF2_SET_ACQSTATE = 0xF4;
        internal const int RIF2_GET_ACQSTATE = 0xF5;
        internal const int RIF2_GET_INPUTS = 0xF6;
        internal const int RIF2_GET_CALIBRATION = 0xF7;
        internal const int RIF2_SET_LED = 0xF8;
        internal const int RIF2_SET_CALIBRATION = 0xF9;
        internal const int RIF2_SET_JOURNAL = 0xFA;
        internal const int RIF2_SET_ACQRATE = 0xFB;
        internal const int RIF2_GET_BUTTONS = 0xFC;
        internal const int RIF2_GET_FIRMWARE_VER = 0xFD;
        internal const int RIF2_SET_RESET_DEVICE = 0xFE;
        internal const int RIF2_SET_LCD = 0xFF;
        internal const int RIF2_LCD_MAXLEN = 16;
        internal const int RIF2_LCD_TERM = 0x99;
        internal const int RIF2_ANALOG_BLOCK_SIZE = 1024;
        internal const int RIF2_FIRMWARE_VERSION_LEN = 6;
        /// <summary>
        /// These follow the USB bmRequestType layout: bit 7 selects device-to-host, and 0x40 in
        /// bits 5–6 marks a vendor request. That makes VENDOR_DEVICE 0x40 for writes and
        /// VENDOR_HOST 0xC0 for reads.
        /// </summary>
        internal const int REQUEST_DIRECTION_HOST = 0x80;
        internal const int REQUEST_DIRECTION_DEVICE = 0x00;
        internal const int REQUEST_TYPE_VENDOR = 0x40;
        internal const int REQUEST_RECIPIENT_DEVICE = 0x00;
        internal const byte REQUEST_TYPE_VENDOR_DEVICE = REQUEST_TYPE_VENDOR | REQUEST_RECIPIENT_DEVICE;
        internal const byte REQUEST_TYPE_VENDOR_HOST = REQUEST_TYPE_VENDOR | REQUEST_DIRECTION_HOST;
        /// <summary>
        /// Each USB helper retries up to this many times and then sets the disconnection event.
        /// GetDevice uses the connect limit as its number of enumeration passes.
        /// </summary>
        private const int MaxAllowedReadFailures = 10;
        private const int MaxAllowedWriteFailures = 10;
        private const int MaxAllowedConnectFailures = 10;

        #region Private fields

        /// <summary>
        /// Entries are added by failed writes and by out-of-sequence samples. ErrorLog hands the
        /// whole list to the caller and swaps in an empty one.
        /// </summary>
        private List<string> m_ListErrorLogs = new List<string>();

        /// <summary>
        /// Each thread is created once by StartMonitorThreads and joined by Dispose. A field left
        /// null means that thread was never started.
        /// </summary>
        private Thread m_Analogue1Thread;
        private Thread m_Analogue2Thread;
        /// <summary>
        /// Guards m_StatusBlock, the block the event thread is currently publishing.
        /// </summary>
        private readonly object m_StatusBlockSync = new object();
        /// <summary>
        /// Guards m_StatusBlockQueue and m_PreviousStatusBlock. Both the status-polling thread and
        /// the button thread chain new blocks from the previous one.
        /// </summary>
        private readonly object m_StatusBlockQueueSync = new object();

        private StatusEventHandler m_StatusChangedEventHandler;
        /// <summary>
        /// Set whenever a changed status block is queued, which wakes MonitorEvents to drain the
        /// queue.
        /// </summary>
        private readonly AutoResetEvent m_StatusChangedEvent = new AutoResetEvent(false);
        private Thread m_StatusThread;

        private DataEventHandler m_DataAvailableEventHandler;
        private DisconnectionHandler m_DisconnectionEventHandler;

        private Thread m_EventThread;

        private int m_PipeReadFailureCount;
        /// <summary>
        /// m_StatusBlock is what Status returns. m_PreviousStatusBlock is the newest block built,
        /// and each new block is constructed from it so changes can be detected. The queue holds
        /// built blocks until the event thread publishes them.
        /// </summary>
        private StatusMonitorBlock m_StatusBlock = new StatusMonitorBlock();
        private StatusMonitorBlock m_PreviousStatusBlock = new StatusMonitorBlock();
        private Queue<StatusMonitorBlock> m_StatusBlockQueue = new Queue<StatusMonitorBlock>();

        /// <summary>
        /// These events are shared with both channels. Either channel signals data available, and
        /// any USB helper signals disconnection.
        /// </summary>
        private readonly AutoResetEvent m_DataAvailableEvent = new AutoResetEvent(false);
        private readonly AutoResetEvent m_DisconnectionEvent = new AutoResetEvent(false);
        private readonly object m_EventhandlerSync = new object();
        /// <summary>
        /// A manual-reset event, so once Dispose sets it, every thread that checks it sees it as
        /// signalled and leaves its loop.
        /// </summary>
        private readonly ManualResetEvent m_TerminateEvent = new ManualResetEvent(false);

        /// <summary>
        /// Scratch buffer for the single-byte reads behind Relays, Inputs, Buttons and the channel
        /// acquisition state.
        /// </summary>
        private readonly byte[] m_OneByteBuffer = new byte[1];
        private Thread m_ButtonThread;
        private readonly string m_DevicePath;

        public static readonly string A2DDriverGuid = "{F0870E31-6DEF-40c9-A169-DA7CCBE057B7}";
        public static readonly string A2DLoaderGuid = "{7C870C65-02B6-4bec-8E44-529DAA6DDE1E}";

        private string m_LastScreen;
        private CalibrationData? m_CalibrationData;
        private IA2DChannel m_Channel1, m_Channel2;

        #endregion

        /// <summary>
        /// Initializes a new instance of the A2DDevice class and prepares it for use.
        /// The caller is responsible for calling Dispose when it has finished using the
        /// A2DDevice instance.
        /// </summary>
        /// <param name="info">The USBDeviceInfo instance representing this device.</param>
        /// <seealso cref="USBDeviceInfo"/>
        public A2DDevice(USBDeviceInfo info)
            : base(info)
        {
            // Only the path is kept here. Descriptor, Pipes and the transfer methods come from the
            // USBDevice base constructor.
            m_DevicePath = info.DevicePath;
        }

        /// <summary>
        /// Disposes of all resources used by this instance.
        /// </summary>
        /// <param name="disposing">True to dispose managed objects as well as unmanaged.</param>
        protected override void Dispose(bool disposing)
        {
            //  Signal our threads to shut down.
            m_TerminateEvent.Set();
            //  Abort all endpoint operations so threads blocking on I/O will return.
            USBPipeCollection pipes = Pipes;
            // Aborting every pipe makes any thread blocked in a pipe Read return with an
            // exception. Each loop then sees the terminate event and exits, which lets the Join
            // calls below finish. The events are closed only after the joins because the threads
            // wait on them.
            if(pipes != null)
                foreach(USBPipe pipe in pipes)
                    try { pipe.Abort(); }
                    catch(USBException) { }
            //  Transfer control to our threads so they can terminate cleanly.
            if(m_EventThread != null)
                m_EventThread.Join();
            if(m_Analogue1Thread != null)
                m_Analogue1Thread.Join();
            if(m_Analogue2Thread != null)
                m_Analogue2Thread.Join();
            if(m_StatusThread != null)
                m_StatusThread.Join();
            if(m_ButtonThread != null)
                m_ButtonThread.Join();
            //  Now that we've absolutely stopped using events close them.
            if(m_DisconnectionEvent != null)
                m_DisconnectionEvent.Close();
            if(m_StatusChangedEvent != null)
                m_StatusChangedEvent.Close();
            if(m_TerminateEvent != null)
                m_TerminateEvent.Close();
            if(m_DataAvailableEvent != null)
                m_DataAvailableEvent.Close();
            // The base device is released last, after no thread can issue further transfers.
            base.Dispose(disposing);
        }

        #region Public methods - static

        /// <summary>
        /// Gets an array containing the USBDeviceInfo for any A2D devices with no firmware.
        /// </summary>
        /// <returns>
        /// An array of USBDeviceInfo containing the information about
        /// each A2D device. If no devices are found, an empty array is returned.
        /// </returns>
        public static USBDeviceInfo[] GetDevicesAwaitingFirmware()
        {
            // Devices without firmware enumerate under the loader interface GUID. Devices running
            // firmware use the driver GUID below.
            return GetDevices(new Guid(A2DLoaderGuid));
        }

        /// <summary>
        /// Gets an array containing the USBDeviceInfo for any A2D devices that already have firmware.
        /// </summary>
        /// <returns>
        /// An array of USBDeviceInfo containing the information about
        /// each A2D device. If no devices are found, an empty array is returned.
        /// </returns>
        public static USBDeviceInfo[] GetDevicesWithFirmware()
        {
            return GetDevices(new Guid(A2DDriverGuid));
        }

        /// <summary>
        /// Gets an array containing the USBDeviceInfo for any A2D devices attached to the system including
        /// any without firmware.
        /// </summary>
        /// <returns>
        /// An array of USBDeviceInfo containing the information about
        /// each A2D device. If no devices are found, an empty array is returned.
        /// </returns>
        public static USBDeviceInfo[] GetDevices()
        {
            // The result lists devices awaiting firmware first, then devices with firmware. Two
            // empty lists give an empty array.
            USBDeviceInfo[] awaitingFirmware = GetDevicesAwaitingFirmware();
            USBDeviceInfo[] withFirmware = GetDevicesWithFirmware();
            USBDeviceInfo[] devices = new USBDeviceInfo[awaitingFirmware.Length + withFirmware.Length];
            Array.Copy(awaitingFirmware, 0, devices, 0, awaitingFirmware.Length);
            Array.Copy(withFirmware, 0, devices, awaitingFirmware.Length, withFirmware.Length);
            return devices;
        }

        /// <summary>
        /// Gets an A2DDevice instance corresponding to an A2D with firmware and a particular serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number of the device to search for.</param>
        /// <returns>An A2DDevice instance or null if no device was found. The caller is responsible for calling Dispose
        /// when they have finished using the A2DDevice instance.</returns>
        public static IA2DDevice GetDevice(string serialNumber)
        {
            A2DDevice device = null;
            // The device list is rescanned up to ten times. This covers devices that throw
            // USBException while being opened. The loop ends as soon as one match is held.
            for(int numberOfTries = 0; device == null && (numberOfTries < MaxAllowedConnectFailures); ++numberOfTries)
            {
                foreach(USBDeviceInfo di in A2DDevice.GetDevicesWithFirmware())
                {
                    try
                    {
                        // Each candidate is opened to read its serial number from the descriptor.
                        // A non-matching one is disposed and the variable is cleared, so only the
                        // matching instance survives.
                        device = new A2DDevice(di);
                        if(serialNumber == device.SerialNumber)
                            break;
                        device.Dispose();
                        device = null;
                    }
                    catch(USBException)
                    {
                        // A device that fails to open is skipped after a 1 ms pause, and the scan
                        // moves on to the next entry.
                        Thread.Sleep(1);
                    }
                }
            }
            return device;
        }

        /// <summary>
        /// Gets an A2DDevice instance corresponding to an A2D with firmware and a particular serial number intended for
        /// demonstration purposes with no attached hardware.
        /// </summary>
        /// <param name="replayStream1">A Stream containing the previously recorded sequence to play back over the usb channel during channel 1 device I/O.
        /// Can be null.</param>
        /// <param name="replayStream2">A Stream containing the previously recorded sequence to play back over the usb channel during channel 2 device I/O.
        /// Can be null.</param>
        /// <returns>An A2DDevice instance or null if no device was found. The caller is responsible for calling Dispose
        /// when they have finished using the A2DDevice instance.</returns>
        public static IA2DDevice GetDemoDevice(FileStream replayStream1, FileStream replayStream2)
        {
            // The demo device plays back the given streams, either of which may be null, in place
            // of real hardware. It uses the simulation resource and no attached device.
            return new A2DDemoDevice(Resources.Simulation, replayStream1, replayStream2);
        }

        /// <summary>
        /// Gets a List of serial numbers associated with all A2D devices (with firmware) attached to the system.
        /// </summary>
        /// <returns>A List of serial numbers. Each serial number is a string. The order of items in the
        /// List corresponds to the order in the array of USBDeviceInfo returned by the GetDevicesWithFirmware function.
        /// If no devices are found, an empty list is returned.</returns>
        public static List<string> ListAllSerialNumbers()
        {
            // No device is opened here. Each serial number is cut out of the PnP path by
            // SerialNumberFromPath, so devices in use are still listed.
            USBDeviceInfo[] info = GetDevicesWithFirmware();
            List<string> devices = new List<string>(info.Length);
            foreach(USBDeviceInfo di in info)
                devices.Add(SerialNumberFromPath(di.DevicePath));
            return devices;
        }


        /// <summary>
        /// Gets a List of serial numbers associated with devices that are available. A device that is in use and
        /// has cached firmware, will not be included in this list.
        /// </summary>
        /// <returns>A List of serial numbers. Each serial number is a string. The order of items in the
        /// List corresponds to the order in the array of USBDeviceInfo returned by the GetDevicesWithFirmware function.
        /// If no devices are found, an empty list is returned.</returns>
        public static List<string> ListAvailableSerialNumbers()
        {
            // Each device is opened, its serial number is read, and it is disposed. Any device
            // whose open throws USBException is left out of the list.
            USBDeviceInfo[] info = GetDevicesWithFirmware();
            List<string> devices = new List<string>();
            foreach(USBDeviceInfo di in info)
            {
                try
                {
                    A2DDevice device = new A2DDevice(di);
                    devices.Add(device.SerialNumber);
                    device.Dispose();
                }
                catch(USBException) { }
            }

            return devices;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the PnP device path for the device.
        /// </summary>
        public string DevicePath
        {
            get
            {
                return m_DevicePath;
            }
        }

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        public string SerialNumber
        {
            // Read from the USB device descriptor, not parsed from the path.
            get { return Descriptor.SerialNumber; }
        }

        /// <summary>
        /// Gets or sets the current LED colour.
        /// </summary>
        public LedColours LED
        {
            get
            {
                // With two channels, each channel's LED flag is one input. Channel 1 alone gives
                // Green, channel 2 alone gives Red, both give Amber, and neither gives Off. With
                // one channel only Off or Green can result.
                if(Channel2 != null)
                {
                    if(Channel1.LED && !Channel2.LED) return LedColours.Green;
                    if(!Channel1.LED && Channel2.LED) return LedColours.Red;
                    if(Channel1.LED && Channel2.LED) return LedColours.Amber;
                    return LedColours.Off;
                }
                if(!Channel1.LED) return LedColours.Off;
                return LedColours.Green;
            }
            set
            {
                // The enum value is sent as the control-transfer value. Channel LED changes come
                // through here when A2DChannel.LED writes the recomputed colour.
                VendorWrite(RIF2_SET_LED, (ushort)value);
            }
        }

        #region Relays

        /// <summary>
        /// Gets or sets the open/closed state of Relay 1.
        /// </summary>
        public bool Relay1
        {
            // The getter tests one bit of the relay byte read back from the device. The setter
            // writes a command value: for Relay1, true sends 0x88 and false sends 0x08.
            get { return (Relays & 0x08) != 0; }
            set { Relays = value ? 0x88 : 0x08; }
        }

        /// <summary>
        /// Gets or sets the open/closed state of Relay 2.
        /// </summary>
        public bool Relay2
        {
            get { return (Relays & 0x10) != 0; }
            set { Relays = value ? 0x90 : 0x10; }
        }

        /// <summary>
        /// Gets or sets the open/closed state of Relay 3.
        /// </summary>
        public bool Relay3
        {
            get { return (Relays & 0x20) != 0; }
            set { Relays = value ? 0xA0 : 0x20; }
        }

        /// <summary>
        /// Gets or sets the open/closed state of Relay 4.
        /// </summary>
        public bool Relay4
        {
            get { return (Relays & 0x40) != 0; }
            set { Relays = value ? 0xC0 : 0x40; }
        }

        /// <summary>
        /// Gets or sets the open/closed state of Relay 5.
        /// </summary>
        public bool Relay5
        {
            get { return (Relays & 0x01) != 0; }
            // For relays 5–8 the command values differ from those for 1–4. In each pair the true
            // value is the false value plus 0x80, for example 0x89 and 0x09 here. The getter tests
            // bits 0–2 and 7.
            set { Relays = value ? 0x89 : 0x09; }
        }

        /// <summary>
        /// Gets or sets the open/closed state of Relay 6.
        /// </summary>
        public bool Relay6
        {
            get { return (Relays & 0x02) != 0; }
            set { Relays = value ? 0x91 : 0x11; }
        }

        /// <summary>
        /// Gets or sets the open/closed state of Relay 7.
        /// </summary>
        public bool Relay7
        {
            get { return (Relays & 0x04) != 0; }
            set { Relays = value ? 0xA1 : 0x21; }
        }

        /// <summary>
        /// Gets or sets the open/closed state of Relay 8.
        /// </summary>
        public bool Relay8
        {
            get { return (Relays & 0x80) != 0; }
            set { Relays = value ? 0xC1 : 0x41; }
        }

        /// <summary>
        /// Gets or sets the bitmap representing the current status of all 8 Relays.
        /// </summary>
        private int Relays
        {
            get
            {
                // If every retry fails, VendorRead returns without throwing, so the value returned
                // is whatever the shared buffer then holds.
                VendorRead(RIF2_GET_RELAYS, m_OneByteBuffer);
                return m_OneByteBuffer[0];
            }
            set
            {
                VendorWrite(RIF2_SET_RELAYS, (ushort)value);
            }
        }

        #endregion

        #region Inputs

        /// <summary>
        /// Gets the state of Input 1.
        /// </summary>
        public bool Input1
        {
            get { return (Inputs & 0x01) != 0; }
        }

        /// <summary>
        /// Gets the state of Input 2.
        /// </summary>
        public bool Input2
        {
            get { return (Inputs & 0x02) != 0; }
        }

        /// <summary>
        /// Gets the state of Input 3.
        /// </summary>
        public bool Input3
        {
            get { return (Inputs & 0x04) != 0; }
        }

        /// <summary>
        /// Gets the state of Input 4.
        /// </summary>
        public bool Input4
        {
            get { return (Inputs & 0x08) != 0; }
        }

        /// <summary>
        /// Gets the state of Input 5.
        /// </summary>
        public bool Input5
        {
            get { return (Inputs & 0x10) != 0; }
        }

        /// <summary>
        /// Gets the state of Input 6.
        /// </summary>
        public bool Input6
        {
            get { return (Inputs & 0x20) != 0; }
        }

        /// <summary>
        /// Gets the state of Input 7.
        /// </summary>
        public bool Input7
        {
            get { return (Inputs & 0x40) != 0; }
        }

        /// <summary>
        /// Gets the state of Input 8.
        /// </summary>
        public bool Input8
        {
            // The constant equals 0x80, so this tests bit 7 of the input byte.
            get { return (Inputs & A2DDevice.REQUEST_DIRECTION_HOST) != 0; }
        }

        /// <summary>
        /// Gets the bitmap representing the current status of all 8 inputs
        /// within the range zero to 255 with Bit 0 being Input1, Bit 1 being Input2 etc.
        /// </summary>
        private int Inputs
        {
            get
            {
                // One control read returns all eight inputs, and each Input property reads the
                // device again.
                VendorRead(RIF2_GET_INPUTS, m_OneByteBuffer);
                return m_OneByteBuffer[0];
            }
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Gets whether the Start button is pressed.
        /// </summary>
        public bool StartButtonPressed
        {
            get { return (Buttons & 0x01) != 0; }
        }

        /// <summary>
        /// Gets whether the Stop button is pressed.
        /// </summary>
        public bool StopButtonPressed
        {
            get { return (Buttons & 0x02) != 0; }
        }

        /// <summary>
        /// Gets whether the Left button is pressed.
        /// </summary>
        public bool LeftButtonPressed
        {
            get { return (Buttons & 0x04) != 0; }
        }

        /// <summary>
        /// Gets whether the Right button is pressed.
        /// </summary>
        public bool RightButtonPressed
        {
            get { return (Buttons & 0x08) != 0; }
        }

        /// <summary>
        /// Gets whether the Start button of channel 1 is pressed.
        /// </summary>
        public bool StartChannel1ButtonPressed
        {
            get { return (Buttons & 0x10) != 0; }
        }

        /// <summary>
        /// Gets whether the Stop button of channel 1 is pressed.
        /// </summary>
        public bool StopChannel1ButtonPressed
        {
            get { return (Buttons & 0x20) != 0; }
        }

        /// <summary>
        /// Gets whether the Start button of channel 2 is pressed.
        /// </summary>
        public bool StartChannel2ButtonPressed
        {
            get { return (Buttons & 0x40) != 0; }
        }

        /// <summary>
        /// Gets whether the Stop button of channel 2 is pressed.
        /// </summary>
        public bool StopChannel2ButtonPressed
        {
            get { return (Buttons & 0x80) != 0; }
        }

        /// <summary>
        /// Gets the bitmap representing the current state of all buttons.
        /// </summary>
        private int Buttons
        {
            get
            {
                // On devices below version 5, bits 0 and 1 are copied into bits 4 and 5. The
                // channel 1 start and stop flags then mirror Start and Stop, so 0x01 becomes 0x11.
                // MonitorButtons applies the same mapping to pipe data.
                VendorRead(RIF2_GET_BUTTONS, m_OneByteBuffer);
                if(A2DVersion < 5)
                    m_OneByteBuffer[0] |= (byte)((m_OneByteBuffer[0] & 0x3) << 4);
                return m_OneByteBuffer[0];
            }
        }

        private USBPipe ButtonPipe
        {
            get
            {
                // Version 4 and later report buttons on endpoint 0x82, and earlier versions on
                // 0x83.
                if(A2DVersion >= 4)
                    return Pipes[0x82];
                return Pipes[0x83];
            }
        }

        #endregion

        /// <summary>
        /// Returns true if the device reports a product ID of a device with firmware loaded, otherwise false.
        /// </summary>
        public bool HasFirmware
        {
            // True only for the four loader-plus-one product IDs, so a device still running its
            // loader, or an unknown ID, reports false.
            get { return Descriptor.PID == RIF2_PRODUCT_ID_V2 || Descriptor.PID == RIF2_PRODUCT_ID_V3 || Descriptor.PID == RIF2_PRODUCT_ID_V4 || Descriptor.PID == RIF2_PRODUCT_ID_V5; }
        }

        /// <summary>
        /// Gets the version of firmware this device has downloaded.
        /// If an empty String is returned this indicates the device has no firmware.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                // Six bytes are read and each is turned into one char with no trimming, so the
                // string is always six characters long.
                byte[] readBuffer = new byte[RIF2_FIRMWARE_VERSION_LEN];

                VendorRead(RIF2_GET_FIRMWARE_VER, readBuffer);
                StringBuilder buffer = new StringBuilder();
                for(int index = 0; index < readBuffer.Length; ++index)
                    buffer.Append((char)readBuffer[index]);
                return buffer.ToString();
            }
        }

        /// <summary>
        /// Gets the current text being displayed on the LCD display.
        /// </summary>
        public string Screen
        {
            get { return m_LastScreen ?? string.Empty; }

            set
            {
                // An unchanged string is never sent again. The comparison uses the cached text,
                // not the display, so m_LastScreen is updated before the write.
                if(value != Screen)
                {
                    m_LastScreen = value;
                    // From version 4 on, 32 bytes are sent by control transfer, space-padded and
                    // cut at 32 characters. Each char is narrowed to one byte.
                    if(A2DVersion >= 4) //  Covers v4 and v5
                    {
                        byte[] buffer = new byte[RIF2_LCD_MAXLEN + RIF2_LCD_MAXLEN];
                        for(int i = 0; i < buffer.Length; ++i)
                            buffer[i] = (i < value.Length) ? (byte)value[i] : (byte)' ';
                        VendorWrite(RIF2_SET_LCD, buffer);
                    }
                    else
                    {
                        // Older devices take 34 bytes on OUT pipe 0x01. The terminator byte sits
                        // at positions 16 and 33, and text fills 0–15 and 17–32. For example,
                        // "HELLO" fills positions 0–4, and spaces fill the rest around the
                        // terminators.
                        byte[] buffer = new byte[RIF2_LCD_MAXLEN + RIF2_LCD_MAXLEN + 2];
                        int inputIndex = 0;

                        for(int outputIndex = 0; outputIndex < buffer.Length; ++outputIndex)
                        {
                            // inputIndex advances only on text positions, so character 16 of the
                            // string lands in output position 17, just after the first terminator.
                            if(outputIndex == RIF2_LCD_MAXLEN || outputIndex == (RIF2_LCD_MAXLEN + RIF2_LCD_MAXLEN + 1))
                                buffer[outputIndex] = RIF2_LCD_TERM;
                            else
                            {
                                buffer[outputIndex] = (inputIndex < value.Length) ? (byte)value[inputIndex] : (byte)' ';
                                ++inputIndex;
                            }
                        }
                        PipeWrite(Pipes[0x01], buffer);
                    }
                }
            }
        }

        #region Calibration info properties

        /// <summary>
        /// Gets the calibration data for the device.
        /// </summary>
        public CalibrationData Calibration
        {
            get
            {
                // The calibration block is read once and cached. Any calibration page or journal
                // write clears the cache so the next access reads the device again.
                if(m_CalibrationData == null)
                {
                    // A two-channel device returns 448 bytes and a single-channel one 320.
                    // CalibrationData parses whichever size is given.
                    byte[] buffer = new byte[(Channel2 != null) ? 448 : 320];
                    VendorRead(RIF2_GET_CALIBRATION, buffer);
                    m_CalibrationData = new CalibrationData(buffer);
                }
                return (CalibrationData)m_CalibrationData;
            }
            set
            {
                // Pages are written one by one. Each write clears the cache, and pages 5 and 6 are
                // ignored by SetCalibrationPage when there is no second channel. The journal is
                // written last.
                CalibrationPage1 = value.Page1;
                CalibrationPage2 = value.Page2;
                CalibrationPage3 = value.Page3;
                CalibrationPage4 = value.Page4;
                CalibrationPage5 = value.Page5;
                CalibrationPage6 = value.Page6;
                JournalData = value.JournalData;
            }
        }

        /// <summary>
        /// Gets or sets the calibration details for Page One.
        /// </summary>
        public DSCommCalibDetails CalibrationPage1
        {
            get { return Calibration.Page1; }
            set { SetCalibrationPage(value, 1); }
        }

        /// <summary>
        /// Gets or sets the calibration details for Page Two.
        /// </summary>
        public DSCommCalibDetails CalibrationPage2
        {
            get { return Calibration.Page2; }
            set { SetCalibrationPage(value, 2); }
        }

        /// <summary>
        /// Gets or sets the calibration details for Page Three.
        /// </summary>
        public DSCommCalibDetails CalibrationPage3
        {
            get { return Calibration.Page3; }
            set { SetCalibrationPage(value, 3); }
        }

        /// <summary>
        /// Gets or sets the calibration details for Page Four.
        /// </summary>
        public DSCommCalibDetails CalibrationPage4
        {
            get { return Calibration.Page4; }
            set { SetCalibrationPage(value, 4); }
        }

        /// <summary>
        /// Gets or sets the calibration details for Page five.
        /// </summary>
        public DSCommCalibDetails CalibrationPage5
        {
            get { return Calibration.Page5; }
            set { SetCalibrationPage(value, 5); }
        }

        /// <summary>
        /// Gets or sets the calibration details for Page six.
        /// </summary>
        public DSCommCalibDetails CalibrationPage6
        {
            get { return Calibration.Page6; }
            set { SetCalibrationPage(value, 6); }
        }

        /// <summary>
        /// Sets the text to record as a journal entry for the device.
        /// </summary>
        private byte[] JournalData
        {
            set
            {
                // The journal always goes out as 64 bytes: shorter data is zero-filled and longer
                // data is cut at 64 bytes.
                byte[] buffer = new byte[4 * RIF2_LCD_MAXLEN];

                int count = 0;
                foreach(byte val in value)
                {
                    if(count >= buffer.Length)
                        break;
                    buffer[count] = val;
                    ++count;
                }

                VendorWrite(RIF2_SET_JOURNAL, buffer);
                m_CalibrationData = null;
            }
        }

        /// <summary>
        /// Gets or sets the journal string stored in the device.
        /// </summary>
        public string Journal
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Each stored byte becomes one char with nothing trimmed, so any zero padding
                // comes back as '\0' characters.
                foreach(byte value in Calibration.JournalData)
                    sb.Append((char)value);
                return sb.ToString();
            }
            set
            {
                // Each char is narrowed to one byte, and the JournalData setter then fits the
                // result into 64 bytes.
                byte[] data = new byte[value.Length];
                for(int index = 0; index < value.Length; ++index)
                    data[index] = (byte)value[index];
                JournalData = data;
            }
        }

        private string ErrorLogEntry
        {
            set
            {
                lock(m_ListErrorLogs)
                    m_ListErrorLogs.Add(value);
            }
        }

        public List<string> ErrorLog
        {
            get
            {
                // The accumulated entries are returned and a fresh list starts, so each call
                // yields only the entries logged since the previous call.
                lock(m_ListErrorLogs)
                {
                    List<string> errorLog = m_ListErrorLogs;
                    m_ListErrorLogs = new List<string>();
                    return errorLog;
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Gets the most recent status block of the device.
        /// </summary>
        public StatusMonitorBlock Status
        {
            get
            {
                StatusMonitorBlock status;
                // This is the block the event thread last published. While handlers run it matches
                // the block passed to OnStatusChange.
                lock(m_StatusBlockSync)
                    status = m_StatusBlock;
                return status;
            }
        }

        /// <summary>
        /// Gets a specific instance of IA2DChannel to represent the first analogue voltage acquisition channel.
        /// </summary>
        public IA2DChannel Channel1
        {
            get
            {
                // Created on first use. It shares the device's data, disconnection and terminate
                // events so its reader thread stops with the device.
                if(m_Channel1 == null)
                    m_Channel1 = new A2DChannel(this, 0, m_DataAvailableEvent, m_DisconnectionEvent, m_TerminateEvent);
                return m_Channel1;
            }
        }

        /// <summary>
        /// Gets a specific instance of IA2DChannel to represent the second analogue voltage acquisition channel.
        /// Note that only version 5 devices have two channels, all others will return null.
        /// </summary>
        public IA2DChannel Channel2
        {
            get
            {
                // Stays null below version 5. Many members test Channel2 != null to decide whether
                // the device has two channels.
                if(m_Channel2 == null && A2DVersion >= 5)
                    m_Channel2 = new A2DChannel(this, 1, m_DataAvailableEvent, m_DisconnectionEvent, m_TerminateEvent);
                return m_Channel2;
            }
        }

        #endregion

        #region Public events

        /// <summary>
        /// Called when data is available to read.
        /// </summary>
        public event DataEventHandler OnDataAvailable
        {
            add
            {
                lock(m_EventhandlerSync)
                {
                    // Threads start on the first subscription to either this event or
                    // OnStatusChange, and only when the device has firmware. Removing handlers
                    // does not stop them.
                    StartMonitorThreads();
                    m_DataAvailableEventHandler += value;
                }
            }
            remove
            {
                lock(m_EventhandlerSync)
                    m_DataAvailableEventHandler -= value;
            }
        }

        /// <summary>
        /// Called when the device's status changes.
        /// </summary>
        public event StatusEventHandler OnStatusChange
        {
            add
            {
                lock(m_EventhandlerSync)
                {
                    StartMonitorThreads();
                    m_StatusChangedEventHandler += value;
                }
            }
            remove
            {
                lock(m_EventhandlerSync)
                    m_StatusChangedEventHandler -= value;
            }
        }

        /// <summary>
        /// Called when the device is disconnected prematurely (not via a call to Dispose).
        /// This event would typically be used to reset the host application to a known state
        /// prior to attempting communication with the device again.
        /// </summary>
        /// <remarks>
        /// This event is only raised once for a disconnected device. After a disconnection, attempts
        /// to use the device lead to undefined results.
        /// </remarks>
        public event DisconnectionHandler OnDisconnection
        {
            add
            {
                lock(m_EventhandlerSync)
                    m_DisconnectionEventHandler += value;
            }
            remove
            {
                lock(m_EventhandlerSync)
                    m_DisconnectionEventHandler -= value;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initialises the device, also enabling dual-channel acquisition.
        /// </summary>
        public void Initialise()
        {
            // A device still running its loader is left untouched.
            if(HasFirmware)
            {
                // Channel 2 is enabled first so that its configuration writes below reach an
                // active channel.
                EnableChannel2();

                // Each channel is stopped, its LED turned off, and set to 1 V and 10 Hz. Setting
                // VoltageRange also computes the calibration that CalibrateAcquiredPoint uses.
                Channel1.IsAcquiring = false;
                Channel1.LedState = LedStates.Off;
                Channel1.VoltageRange = VoltageRanges.OneV;
                Channel1.AcquisitionRate = AcquisitionRates.TenHz;

                if(Channel2 != null)
                {
                    Channel2.IsAcquiring = false;
                    Channel2.LedState = LedStates.Off;
                    Channel2.VoltageRange = VoltageRanges.OneV;
                    Channel2.AcquisitionRate = AcquisitionRates.TenHz;
                }
            }
        }

        /// <summary>
        /// Writes the Serial number to a firmwareless device
        /// </summary>
        /// <param name="serialNumber">the serial number for the device</param>
        public void WriteSerialNumber(byte[] serialNumber)
        {
            // Sends the given bytes as the data of the SET_RESET_DEVICE vendor request.
            VendorWrite(RIF2_SET_RESET_DEVICE, serialNumber);
        }

        /// <summary>
        /// Downloads the firmware to the device. This only needs to be called once no matter
        /// how many instances of this class are instantiated.
        /// </summary>
        public void DownloadFirmware()
        {
            // Below version 5 the CPU is held in reset (1) while the loader is written and then
            // released (0). The loader then accepts the external-address writes made for the main
            // image.
            if(A2DVersion < 5)
            {
                A2D8051Reset(1);
                A2DDownloadIntelHex(A2DFirmware.FirmwareLoader);
                A2D8051Reset(0);
            }
            // Any version other than 3, 4 or 5, including the -1 of an unknown ID, receives the
            // version 2 image.
            if(A2DVersion == 5)
                A2DDownloadImgHex(A2DFirmware.FirmwareV5);
            else if(A2DVersion == 4)
                A2DDownloadIntelHex(A2DFirmware.FirmwareV4);
            else if(A2DVersion == 3)
                A2DDownloadIntelHex(A2DFirmware.FirmwareV3);
            else
                A2DDownloadIntelHex(A2DFirmware.FirmwareV2);
            // A reset pulse, 1 then 0, starts the newly written image on pre-version-5 devices.
            if(A2DVersion < 5)
            {
                A2D8051Reset(1);
                A2D8051Reset(0);
            }
        }

        /// <summary>
        /// Downloads firmware to the device from an image file.
        /// Only valid for V5.
        /// </summary>
        /// <param name="fileName">The filename of the firmware file</param>
        public void DownloadFirmwareImage(string fileName)
        {
            // Other versions ignore the call.
            if(A2DVersion == 5)
                A2DDownloadImg(fileName);
        }
        
        #endregion

        #region Private functions

        /// <summary>
        /// Enables the device to use 2 channels of acquisition.
        /// </summary>
        private void EnableChannel2()
        {
            // Value 0x80 on the acquisition-rate request enables the second channel. The request
            // is sent only to version 5 devices that have firmware.
            if(HasFirmware && A2DVersion >= 5)
                VendorWrite(RIF2_SET_ACQRATE, REQUEST_DIRECTION_HOST);
        }

        private void StartMonitorThreads()
        {
            if(HasFirmware)
            {
                // Each thread is created only if its field is null, so repeat subscriptions start
                // nothing twice. The caller holds m_EventhandlerSync.
                if(m_EventThread == null)
                {
                    m_EventThread = new Thread(new ThreadStart(MonitorEvents));
                    m_EventThread.Name = "MonitorEvents";
                    m_EventThread.Start();
                }
                if(m_Analogue1Thread == null)
                {
                    m_Analogue1Thread = new Thread(new ThreadStart(Channel1.MonitorAnalogue));
                    m_Analogue1Thread.Name = "Channel1.MonitorAnalogue";
                    m_Analogue1Thread.Start();
                }
                // The second reader thread exists only on two-channel devices.
                if(Channel2 != null && m_Analogue2Thread == null)
                {
                    m_Analogue2Thread = new Thread(new ThreadStart(Channel2.MonitorAnalogue));
                    m_Analogue2Thread.Name = "Channel2.MonitorAnalogue";
                    m_Analogue2Thread.Start();
                }
                if(m_StatusThread == null)
                {
                    m_StatusThread = new Thread(new ThreadStart(MonitorStatus));
                    m_StatusThread.Name = "MonitorStatus";
                    m_StatusThread.Start();
                }
                if(m_ButtonThread == null)
                {
                    m_ButtonThread = new Thread(new ThreadStart(MonitorButtons));
                    m_ButtonThread.Name = "MonitorButtons";
                    m_ButtonThread.Start();
                }
            }
        }

        private void MonitorEvents()
        {
            // WaitAny returns the lowest index among signalled handles. Terminate sits at index 0,
            // so it takes priority, and a result of 0 ends the loop.
            WaitHandle[] waitHandles = new WaitHandle[4];
            waitHandles[0] = m_TerminateEvent;
            waitHandles[1] = m_StatusChangedEvent;
            waitHandles[2] = m_DataAvailableEvent;
            waitHandles[3] = m_DisconnectionEvent;
            int handle;

            while((handle = WaitHandle.WaitAny(waitHandles)) > 0)
            {
                switch(handle)
                {
                    case 1:
                        // The whole queue is swapped out under its lock, so producers can keep
                        // adding while handlers run. If nothing is queued, an empty local queue is
                        // used.
                        Queue<StatusMonitorBlock> blockQueue = new Queue<StatusMonitorBlock>();
                        lock(m_StatusBlockQueueSync)
                            if(m_StatusBlockQueue.Count > 0)
                            {
                                blockQueue = m_StatusBlockQueue;
                                m_StatusBlockQueue = new Queue<StatusMonitorBlock>();
                            }
                        while(blockQueue.Count > 0)
                        {
                            // m_StatusBlock is updated before each handler call, so a handler
                            // reading Status sees the same block it was passed. Blocks are
                            // delivered in the order they were queued.
                            lock(m_StatusBlockSync)
                                m_StatusBlock = blockQueue.Dequeue();
                            if(m_StatusChangedEventHandler != null)
                                m_StatusChangedEventHandler(this, Status);
                        }
                        break;
                    // Both channels share this event, so one call may cover data from either
                    // channel. Handlers run on this thread.
                    case 2:
                        if(m_DataAvailableEventHandler != null)
                            m_DataAvailableEventHandler(this);
                        break;
                    // The handler is called each time the event is signalled.
                    case 3:
                        if(m_DisconnectionEventHandler != null)
                            m_DisconnectionEventHandler(this);
                        break;
                    default:
                        break;
                }
            }
        }

        private void MonitorStatus()
        {
            do
            {
                // One pass takes at least 150 ms of sleeps inside UpdateStatusBlock plus a 50 ms
                // wait, so state is polled about every 200 ms or more. The same pass steps each
                // channel's LED blinking.
                UpdateStatusBlock();
                if(Channel1 != null)
                    Channel1.CheckLED();
                if(Channel2 != null)
                    Channel2.CheckLED();
            } while(!m_TerminateEvent.WaitOne(50, false));
        }

        private void UpdateStatusBlock()
        {
            try
            {
                // Channel 2's LED state is read from the field, so the property does not create a
                // channel here. A single-channel device passes null.
                LedStates? ledStateChannel2 = (m_Channel2 != null) ? m_Channel2.LedState : null;
                // The three reads are spaced 50 ms apart.
                int relays = Relays;
                Thread.Sleep(50);
                int inputs = Inputs;
                Thread.Sleep(50);
                int buttons = Buttons;
                Thread.Sleep(50);
                string screen = Screen;
                LedColours led = LED;
                // The new block is built from the previous one, and only a block reporting a
                // change is queued. The button thread chains from the same previous block under
                // this lock, so neither thread loses the other's updates.
                lock(m_StatusBlockQueueSync)
                {
                    m_PreviousStatusBlock = new StatusMonitorBlock(m_PreviousStatusBlock, relays, inputs, buttons, screen, led, m_Channel1.LedState, ledStateChannel2);
                    if(m_PreviousStatusBlock.SomethingChanged)
                    {
                        m_StatusBlockQueue.Enqueue(m_PreviousStatusBlock);
                        m_StatusChangedEvent.Set();
                    }
                }
            }
            catch(USBException) { }
        }

        public void MonitorButtons()
        {
            byte[] buttonBuffer = new byte[1];
            do
            {
                // A read that fails or returns nothing leaves the status untouched, and the loop
                // checks the terminate event without waiting.
                int bytesRead = ReadButtonData(buttonBuffer);
                if(bytesRead > 0)
                {
                    // Same bit copy as in Buttons: on pre-version-5 devices bits 0–1 also set bits
                    // 4–5.
                    if(A2DVersion < 5)
                        buttonBuffer[0] |= (byte)((buttonBuffer[0] & 0x3) << 4);
                    lock(m_StatusBlockQueueSync)
                    {
                        m_PreviousStatusBlock = new StatusMonitorBlock(m_PreviousStatusBlock, buttonBuffer[0]);
                        if(m_PreviousStatusBlock.SomethingChanged)
                        {
                            m_StatusBlockQueue.Enqueue(m_PreviousStatusBlock);
                            m_StatusChangedEvent.Set();
                        }
                    }
                }
            } while(!m_TerminateEvent.WaitOne(0, false));
        }

        private int ReadButtonData(byte[] buttonBuffer)
        {
            try
            {
                // Blocks until the device sends a button report. Dispose aborts the pipe to break
                // this wait.
                int bytesRead = ButtonPipe.Read(buttonBuffer);
                m_PipeReadFailureCount = 0;
                return bytesRead;
            }
            catch(USBException)
            {
                // The counter resets only on a successful read. Once ten consecutive failures have
                // occurred, each further failure sets the disconnection event again.
                if(++m_PipeReadFailureCount >= MaxAllowedReadFailures)
                {
                    m_DisconnectionEvent.Set();
                    Thread.Sleep(1);
                }
                else
                    Thread.Sleep(1);
                return 0;
            }
        }

        private void SetCalibrationPage(DSCommCalibDetails page, int pageNumber)
        {
            // Pages 1–4 can always be written, and pages 5 and 6 only on two-channel devices.
            // Other page numbers are ignored.
            if(pageNumber <= 4 || (Channel2 != null && pageNumber <= 6))
            {
                // The page is serialized into a 64-byte buffer and sent with pageNumber - 1 as the
                // request index, so page 1 goes out as index 0.
                byte[] data = new byte[8 * 8];
                int offset = 0;

                page.ToBytes(data, ref offset);

                VendorWrite(RIF2_SET_CALIBRATION, 0, (ushort)(pageNumber - 1), data);
                m_CalibrationData = null;
            }
        }

        private void A2DDownloadImg(string filename)
        {
            using(Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                // An empty file writes nothing. Otherwise the whole file is read into memory and
                // parsed by DownloadFwToRam.
                uint length = (uint)stream.Length;
                if(length > 0)
                {
                    byte[] inputBuffer = new byte[length];
                    stream.Read(inputBuffer, 0, (int)length);
                    DownloadFwToRam(ref inputBuffer, ref length);
                }
            }
        }

        private void DownloadBufferToDevice(ref byte[] buf, ref uint buflen, uint downloadAddress)
        {
            // A 32-bit address is split across the request value (low 16 bits) and index (high 16
            // bits). For example, 0x00401234 is sent as value 0x1234 and index 0x0040.
            ControlOut(REQUEST_TYPE_VENDOR_DEVICE, ANCHOR_LOAD_INTERNAL, (int)(ushort)(downloadAddress & 0xFFFF), (int)(ushort)(downloadAddress >> 16), buf, (int)buflen);
        }

        private void CYWB_BL_4_BYTES_COPY(out uint output, ref byte[] input, ref uint index)
        {
            // Explicitly convert these values to unsigned integer values so
            // that the correct value is held irrespective of endian issues
            output = input[index];
            // Assembles four bytes as a little-endian value, so bytes 0x10 0x00 0x00 0x00 give 16.
            // The index is not advanced, and callers add 4 themselves.
            output |= ((uint)input[index + 1]) << 8;
            output |= ((uint)input[index + 2]) << 16;
            output |= ((uint)input[index + 3]) << 24;
        }

        private void DownloadFwToRam(ref byte[] inputBuffer, ref uint buflen)
        {
            byte[] localBuf = new byte[2048];
            uint i = 0;

            // The image must begin with the bytes 'C' and 'Y'. The next two header bytes are
            // skipped.
            if((inputBuffer[i] != 'C') || (inputBuffer[i + 1] != 'Y'))
                throw new BadImageFormatException("Missing file signature");

            i = 4; // Move passed the file header

            while(true)
            {
                uint dLen = 0;

                // Each section starts with a 4-byte length counted in 32-bit words and a 4-byte
                // load address. A zero length ends the section list.
                CYWB_BL_4_BYTES_COPY(out dLen, ref inputBuffer, ref i); // Fetch the length of the data region
                i += 4;

                // Words become bytes by shifting left 2, so 0x300 words are 3072 bytes.
                uint l = dLen << 2;     // Convert words into bytes
                if(l == 0)              // If the data length is 0 this signifies end of firmware image
                    break;              // Therefore exit loop

                uint addr = 0;
                CYWB_BL_4_BYTES_COPY(out addr, ref inputBuffer, ref i );    // Get the memory address
                i += 4;
                uint lTemp = l;
                uint addrTemp = addr;

                while(lTemp > 0)        // Keep going until all the data is downloaded to the device
                {
                    // Data goes out in chunks of at most 2048 bytes. The 3072-byte example is sent
                    // as 2048 bytes at addr, then 1024 bytes at addr + 2048.
                    uint thisLen = 2048;

                    if(lTemp < 2048)
                        thisLen = lTemp;

                    // A chunk longer than the whole file is rejected before copying.
                    if(thisLen > buflen)    // Check for buffer overrun
                        throw new BadImageFormatException("Strange buffer length condition...?");

                    for(uint j = 0; j < thisLen; j++)
                        localBuf[j] = inputBuffer[i + j];

                    // Each chunk is written three times to the same address.
                    for(uint k = 1; k <= 3; k++)
                        DownloadBufferToDevice(ref localBuf, ref thisLen, addrTemp);

                    // The device address, the file position and the bytes remaining all advance by
                    // the chunk length. A position past the end of the file is rejected.
                    addrTemp += thisLen;
                    i += thisLen;
                    lTemp -= thisLen;

                    if(i > buflen)                  // Check for buffer overrun
                        throw new BadImageFormatException("Incorrect image length");

                }
            }

            // After the end marker come a 4-byte run vector and a 4-byte flags word.
            uint runVector = 0;
            CYWB_BL_4_BYTES_COPY(out runVector, ref inputBuffer, ref i );   // Fetch the Run Vector
            i += 4;
            uint flags = 0;
            CYWB_BL_4_BYTES_COPY(out flags, ref inputBuffer, ref i );       // Get image type flags
            i += 4;

            // After a one-second pause, a zero-length write to the run vector address is sent.
            // That is the last request of the download.
            Thread.Sleep(1000);

            byte[] dummyBuffer = new byte[1];
            uint dataLen = 0;

            DownloadBufferToDevice(ref dummyBuffer, ref dataLen, runVector);
        }

        private void A2DDownloadImgHex(A2DFirmware.IntelHexRecord[] firmware)
        {
            for(int i = 0; i < firmware.Length; ++i)
            {
                // Records with no data are preceded by a one-second pause. They are still sent, as
                // zero-length writes.
                if(firmware[i].Data.Length == 0)
                    Thread.Sleep(1000);
                // The record address is split across value and index as in DownloadBufferToDevice.
                ControlOut(REQUEST_TYPE_VENDOR_DEVICE, ANCHOR_LOAD_INTERNAL, (int)(ushort)(firmware[i].Address & 0xFFFF), (int)(ushort)(firmware[i].Address >> 16), firmware[i].Data,
                           firmware[i].Data.Length);
            }
        }

        private void A2DDownloadIntelHex(A2DFirmware.IntelHexRecord[] firmware)
        {
            // External-address records are written first, while the CPU runs the loader. The CPU
            // is then held in reset so that internal-address records can be written with the
            // internal load command. Releasing the reset is left to the caller.
            A2DDownloadIntelHex(firmware, false);
            A2D8051Reset(1);
            A2DDownloadIntelHex(firmware, true);
        }

        private void A2DDownloadIntelHex(A2DFirmware.IntelHexRecord[] firmware, bool internalAddresses)
        {
            // Internal records use command 0xA0 and external ones 0xA3.
            byte command = (internalAddresses) ? (byte)ANCHOR_LOAD_INTERNAL : (byte)ANCHOR_LOAD_EXTERNAL;
            for(int index = 0; index < firmware.Length; ++index)
            {
                // Only leading records of type 0 are used, and the first record of any other type
                // ends the pass.
                if(firmware[index].Type != 0)
                    break;
                // Each pass skips records from the other region. An address of 0x3FFF counts as
                // internal and 0x4000 as external.
                if(IsInternalRam((ushort)firmware[index].Address) != internalAddresses)
                    continue;
                VendorWrite(command, (ushort)(firmware[index].Address & 0xFFFF), 0, firmware[index].Data);
            }
        }

        private void A2D8051Reset(int resetBit)
        {
            // The single data byte written to the CPU control register is the reset bit, 1 to hold
            // and 0 to release.
            byte[] buffer = {(byte)resetBit};
            VendorWrite(ANCHOR_LOAD_INTERNAL, (ushort)CpuCsRegister, 0, buffer);
        }

        private static bool IsInternalRam(ushort address)
        {
            return (address <= MAX_INTERNAL_ADDRESS);
        }

        public int A2DVersion
        {
            get
            {
                int ver = -1;
                // Both the loader ID and the firmware ID of a generation give the same version, so
                // 0x40 and 0x41 both give 4. Unknown IDs give -1.
                switch(Descriptor.PID)
                {
                    case USBV20_PRODUCT_ID:
                    case RIF2_PRODUCT_ID_V2:
                        ver = 2;
                        break;
                    case USBV30_PRODUCT_ID:
                    case RIF2_PRODUCT_ID_V3:
                        ver = 3;
                        break;
                    case USBV40_PRODUCT_ID:
                    case RIF2_PRODUCT_ID_V4:
                        ver = 4;
                        break;
                    case USBV50_PRODUCT_ID:
                    case RIF2_PRODUCT_ID_V5:
                        ver = 5;
                        break;
                }
                return ver;
            }
        }

        int CpuCsRegister
        {
            get
            {
                // Versions below 4, including -1, use the older register address.
                if(A2DVersion < 4)
                    return CPUCS_REG_V1V2;
                return CPUCS_REG_V3;
            }
        }

        private void VendorRead(byte command, byte[] buffer)
        {
            int failureCount = 0;
            // Up to ten control reads are tried with 1 ms pauses. After the tenth failure the
            // disconnection event is set and the method returns without throwing, so callers
            // continue with the buffer as it stands.
            while(failureCount < MaxAllowedReadFailures)
            {
                try
                {
                    ControlIn(REQUEST_TYPE_VENDOR_HOST, command, 0, 0, buffer, buffer.Length);
                    break;
                }
                catch(USBException)
                {
                    if(++failureCount >= MaxAllowedReadFailures)
                    {
                        m_DisconnectionEvent.Set();
                        Thread.Sleep(1);
                    }
                    else
                        Thread.Sleep(1);
                }
            }
        }

        private void VendorWrite(byte command, ushort value)
        {
            int failureCount = 0;
            while(failureCount < MaxAllowedWriteFailures)
            {
                try
                {
                    // A write with no data stage: the command parameter travels in the request
                    // value.
                    ControlOut(REQUEST_TYPE_VENDOR_DEVICE, command, value, 0);
                    break;
                }
                catch(USBException e)
                {
                    // Only the final failure is logged, with its exception message. The
                    // disconnection event is then set and the method returns without throwing.
                    if(++failureCount >= MaxAllowedWriteFailures)
                    {
                        ErrorLogEntry = string.Format(Resources.USBWriteException_Format, e.Message);
                        m_DisconnectionEvent.Set();
                        Thread.Sleep(1);
                    }
                    else
                        Thread.Sleep(1);
                }
            }
        }

        private void VendorWrite(byte command, byte[] buffer)
        {
            // Sends the buffer as the data stage, with value and index both zero.
            VendorWrite(command, 0, 0, buffer);
        }

        private void VendorWrite(byte command, ushort value, ushort index, byte[] buffer)
        {
            int failureCount = 0;
            while(failureCount < MaxAllowedWriteFailures)
            {
                try
                {
                    // Used for vendor commands and for firmware loading. Loading passes the target
                    // address in value.
                    ControlOut(REQUEST_TYPE_VENDOR_DEVICE, command, value, index, buffer, buffer.Length);
                    break;
                }
                catch(USBException e)
                {
                    if(++failureCount >= MaxAllowedWriteFailures)
                    {
                        ErrorLogEntry = string.Format(Resources.USBWriteException_Format, e.Message);
                        m_DisconnectionEvent.Set();
                        Thread.Sleep(1);
                    }
                    else
                        Thread.Sleep(1);
                }
            }
        }

        private void PipeWrite(USBPipe pipe, byte[] buffer)
        {
            int failureCount = 0;
            while(failureCount < MaxAllowedWriteFailures)
            {
                try
                {
                    // Same retry and disconnect rule as the control writes, but it writes to a
                    // bulk pipe and logs with the pipe-write message format.
                    pipe.Write(buffer);
                    break;
                }
                catch(USBException e)
                {
                    if(++failureCount >= MaxAllowedWriteFailures)
                    {
                        ErrorLogEntry = string.Format(Resources.USBPipeWriteException_Format, e.Message);
                        m_DisconnectionEvent.Set();
                        Thread.Sleep(1);
                    }
                    else
                        Thread.Sleep(1);
                }
            }
        }

        private static string SerialNumberFromPath(string path)
        {
            // The serial number is the text between the last two '#' characters of the path, so
            // "a#b#SN01#c" yields "SN01".
            int endIndex = path.LastIndexOf("#", StringComparison.InvariantCultureIgnoreCase);
            int startIndex = path.LastIndexOf("#", endIndex - 1, StringComparison.InvariantCultureIgnoreCase) + 1;
            return path.Substring(startIndex, endIndex - startIndex);
        }

        #endregion

        /// <summary>
        /// One acquisition channel of the device. MonitorAnalogue runs on its own thread, reads
        /// sample packets from the channel's pipe, and checks sample sequence numbers. It averages
        /// raw values in groups set by the acquisition rate and queues the results for
        /// AcquiredPoints. Commands for the channel go through the owning device's vendor helpers
        /// with the channel index encoded in the request value. The LED blink timing is advanced by
        /// the device's status thread calling CheckLED.
        /// </summary>
        public class A2DChannel : IA2DChannel
        {
            #region Private fields

            private readonly A2DDevice m_A2D;
            private readonly int m_ChannelIndex;

            /// <summary>
            /// Blink periods for the two blink states, and how long the LED stays lit in each
            /// period.
            /// </summary>
            private readonly TimeSpan m_TwoSeconds = new TimeSpan(0, 0, 0, 2);
            private readonly TimeSpan m_OneSecond = new TimeSpan(0, 0, 0, 1);
            private readonly TimeSpan m_LedOnPeriod = new TimeSpan(0, 0, 0, 0, 300);
            private readonly TimeSpan m_ZeroSeconds = new TimeSpan(0, 0, 0, 0);

            private bool m_LastLed;
            private LedStates m_LedState;
            private DateTime m_NextLedOnTime;
            private DateTime m_NextLedOffTime;
            private TimeSpan m_LedFlashPeriod;

            /// <summary>
            /// Null until a rate is first set. The getter reports Low meanwhile, and the setter
            /// then always sends the first rate.
            /// </summary>
            private DeviceDataRates? m_LastA2DDataRate;
            private AcquisitionModes m_AcquisitionMode;

            private AcquisitionRates m_LastAcqRate = AcquisitionRates.TenHz;
            private VoltageRanges m_LastVoltageRange = VoltageRanges.OneV;
            private List<int[]> m_AcquiredPoints = new List<int[]>();
            private readonly AutoResetEvent m_DataAvailableEvent;
            private readonly object m_AcqRateSync = new object();

            private bool m_PipeAborting;

            private int m_PipeReadFailureCount;
            /// <summary>
            /// How many raw samples are averaged into one output point. It is set with the data
            /// rate under m_AcqRateSync and read by the reader thread.
            /// </summary>
            private int m_BunchSize = 1;
            private int m_AvgCount;
            private int m_AvgAccumulator;
            /// <summary>
            /// -1 means no sample has been seen since the last reset, so the next sample's number
            /// is taken as the start of the sequence.
            /// </summary>
            private int m_NSequence = -1;
            private int m_OutOfSequencePointCount;

            /// <summary>
            /// ReadAnalogueData still accepts data for one second after this time.
            /// </summary>
            private DateTime m_TimeAcquisitionStopped = DateTime.Now;
            private CalculatedCalibration m_CalculatedCalibration;
            private bool m_AcquiringStarted;
            private readonly ManualResetEvent m_TerminateEvent;
            private readonly AutoResetEvent m_DisconnectionEvent;
            private readonly byte[] m_OneByteBuffer = new byte[1];

            #endregion

            internal A2DChannel(A2DDevice a2D, int channelIndex, AutoResetEvent dataAvailableEvent,
                                AutoResetEvent disconnectionEvent, ManualResetEvent terminateEvent)
            {
                m_A2D = a2D;
                m_ChannelIndex = channelIndex;
                m_TerminateEvent = terminateEvent;
                m_DisconnectionEvent = disconnectionEvent;
                m_DataAvailableEvent = dataAvailableEvent;

                // With a zero flash period CheckLED does nothing, so the LED stays in whatever
                // state was last set.
                m_LedFlashPeriod = m_ZeroSeconds;
            }

            #region Properties

            public LedStates LedState
            {
                get { return m_LedState; }
                set
                {
                    m_LedState = value;
                    // Off and On set the LED at once. The blink states only arm CheckLED, which
                    // turns the LED on at the next whole second after next. Set at 12:00:05.300,
                    // for example, it adds 1700 ms and first lights at 12:00:07.000.
                    switch(value)
                    {
                        case LedStates.Off:
                        default:
                            m_LedFlashPeriod = m_ZeroSeconds;
                            LED = false;
                            break;

                        case LedStates.On:
                            m_LedFlashPeriod = m_ZeroSeconds;
                            LED = true;
                            break;

                        case LedStates.RapidBlink:
                            m_LedFlashPeriod = m_OneSecond;
                            m_NextLedOnTime = DateTime.Now;
                            m_NextLedOnTime = m_NextLedOnTime.AddMilliseconds(2000 - m_NextLedOnTime.Millisecond);
                            break;

                        case LedStates.SlowBlink:
                            m_LedFlashPeriod = m_TwoSeconds;
                            m_NextLedOnTime = DateTime.Now;
                            m_NextLedOnTime = m_NextLedOnTime.AddMilliseconds(2000 - m_NextLedOnTime.Millisecond);
                            break;
                    }
                }
            }

            public bool LED
            {
                get { return m_LastLed; }
                private set
                {
                    m_LastLed = value;
                    // Storing the flag and then assigning the device's LED to itself recomputes
                    // the combined colour from both channels and sends it to the device.
                    m_A2D.LED = m_A2D.LED;
                }
            }

            public bool IsAcquiring
            {
                get
                {
                    // Each channel has its own acquisition-state read request.
                    byte command = (m_ChannelIndex == 0) ? (byte)RIF2_GET_ACQSTATE : (byte)RIF2_GET_ACQSTATE2;
                    m_A2D.VendorRead(command, m_OneByteBuffer);
                    return m_OneByteBuffer[0] != 0;
                }
                set
                {
                    // Bit 1 holds the channel index and bit 0 the on/off state, so channel 1 start
                    // is 0x03 and channel 0 stop is 0x00.
                    int data = (m_ChannelIndex << 1) | ((value) ? 0x01 : 0x00);
                    // Start is sent only if the device reports the channel idle. Averaging and
                    // queued points are cleared first so that stale data is not mixed in.
                    if(value && !IsAcquiring)
                    {
                        ResetAcquisition();
                        m_AcquiringStarted = true;
                        m_A2D.VendorWrite(RIF2_SET_ACQSTATE, (ushort)data);
                    }
                    else if(!value)
                    {
                        m_AcquiringStarted = false;
                        m_TimeAcquisitionStopped = DateTime.Now;
                        m_A2D.VendorWrite(RIF2_SET_ACQSTATE, (ushort)data);
                        // Reassigning the current rate resets averaging and sequence tracking. The
                        // rate itself is sent only if it differs from the last one sent.
                        AcquisitionRate = AcquisitionRate;
                    }
                }
            }

            public AcquisitionModes AcquisitionMode
            {
                get { return m_AcquisitionMode; }
                set
                {
                    m_AcquisitionMode = value;
                    if(m_A2D.A2DVersion >= 5)
                    {
                        // Value is channel index in bit 1, mode in bits 4 and up, and 0x80. Mode
                        // value 1 on channel 0 gives 0x90. Before version 5 the mode is only
                        // stored.
                        int data = ((m_ChannelIndex << 1) | ((int)m_AcquisitionMode << 4) | A2DDevice.REQUEST_DIRECTION_HOST);
                        m_A2D.VendorWrite(RIF2_SET_ACQSTATE, (ushort)data);
                    }
                }
            }

            private int[] AcquiredPointsBlock
            {
                set
                {
                    // A null block is ignored. Each stored block raises the shared data-available
                    // event that MonitorEvents turns into OnDataAvailable.
                    if(value != null)
                        lock(m_AcquiredPoints)
                        {
                            m_AcquiredPoints.Add(value);
                            m_DataAvailableEvent.Set();
                        }
                }
            }

            public List<int[]> AcquiredPoints
            {
                get
                {
                    lock(m_AcquiredPoints)
                    {
                        // The pending blocks are handed over and a new list is started, so each
                        // block is returned once.
                        List<int[]> points = m_AcquiredPoints;
                        m_AcquiredPoints = new List<int[]>();
                        return points;
                    }
                }
            }

            private DeviceDataRates A2DDataRate
            {
                get
                {
                    if(m_LastA2DDataRate == null)
                        return DeviceDataRates.Low;
                    return m_LastA2DDataRate.GetValueOrDefault();
                }
                set
                {
                    if(!m_LastA2DDataRate.HasValue || m_LastA2DDataRate != value)
                    {
                        // The current pipe is captured before the change because AnaloguePipe
                        // depends on the data rate.
                        USBPipe currentPipe = AnaloguePipe;
                        m_LastA2DDataRate = value;
                        // Channel index in bit 4 and rate in the low bits. For example, channel 1
                        // with rate value 2 sends 0x12.
                        int dataRate = (m_ChannelIndex << 4) | (ushort)value;

                        m_A2D.VendorWrite(RIF2_SET_ACQRATE, (ushort)dataRate);

                        // If the new rate maps to another endpoint, the old pipe is aborted so the
                        // reader thread blocked on it returns. The flag lets that failure be taken
                        // as expected, and the 200 ms pause gives the reader time to switch.
                        if(currentPipe.Address != AnaloguePipe.Address)
                        {
                            m_PipeAborting = true;
                            currentPipe.Abort();
                            Thread.Sleep(200);
                        }
                    }
                }
            }

            public AcquisitionRates AcquisitionRate
            {
                get { return m_LastAcqRate; }
                set
                {
                    lock(m_AcqRateSync)
                    {
                        // Each rate pairs a device data rate with an averaging count. At 10 Hz,
                        // for example, 25 raw samples at the Low device rate are averaged into one
                        // point, and at 1000 Hz every raw sample is kept.
                        switch(value)
                        {
                            case AcquisitionRates.OneHz:
                                m_BunchSize = 250;
                                A2DDataRate = DeviceDataRates.Low;
                                break;
                            case AcquisitionRates.TwoPointFiveHz:
                                m_BunchSize = 100;
                                A2DDataRate = DeviceDataRates.Low;
                                break;
                            case AcquisitionRates.FiveHz:
                                m_BunchSize = 50;
                                A2DDataRate = DeviceDataRates.Low;
                                break;
                            case AcquisitionRates.TenHz:
                                m_BunchSize = 25;
                                A2DDataRate = DeviceDataRates.Low;
                                break;
                            case AcquisitionRates.TwentyFiveHz:
                                m_BunchSize = 10;
                                A2DDataRate = DeviceDataRates.Low;
                                break;
                            case AcquisitionRates.FiftyHz:
                                m_BunchSize = 5;
                                A2DDataRate = DeviceDataRates.Low;
                                break;
                            case AcquisitionRates.OneHundredHz:
                                m_BunchSize = 5;
                                A2DDataRate = DeviceDataRates.Medium;
                                break;
                            case AcquisitionRates.OneHundredAndTwentyFiveHz:
                                m_BunchSize = 2;
                                A2DDataRate = DeviceDataRates.Low;
                                break;
                            case AcquisitionRates.TwoHundredAndFiftyHz:
                                m_BunchSize = 1;
                                A2DDataRate = DeviceDataRates.Low;
                                break;
                            case AcquisitionRates.FiveHundredHz:
                                m_BunchSize = 1;
                                A2DDataRate = DeviceDataRates.Medium;
                                break;
                            case AcquisitionRates.OneThousandHz:
                                m_BunchSize = 1;
                                A2DDataRate = DeviceDataRates.High;
                                break;
                        }
                        // Averaging restarts so that no partial group from the old bunch size
                        // carries into the new one.
                        ResetAveraging();
                        m_LastAcqRate = value;
                    }
                }
            }

            public double AcquisitionRateHz
            {
                get
                {
                    switch(AcquisitionRate)
                    {
                        case AcquisitionRates.OneHz: return 1.0;
                        case AcquisitionRates.TwoPointFiveHz: return 2.5;
                        case AcquisitionRates.FiveHz: return 5.0;
                        case AcquisitionRates.TenHz: return 10.0;
                        case AcquisitionRates.TwentyFiveHz: return 25.0;
                        case AcquisitionRates.FiftyHz: return 50.0;
                        case AcquisitionRates.OneHundredHz: return 100.0;
                        case AcquisitionRates.OneHundredAndTwentyFiveHz: return 125.0;
                        case AcquisitionRates.TwoHundredAndFiftyHz: return 250.0;
                        case AcquisitionRates.FiveHundredHz: return 500.0;
                        case AcquisitionRates.OneThousandHz: return 1000.0;
                    }
                    return 1.0;
                }
                set
                {
                    // Only the listed rates, within 0.001, are accepted. Any other value leaves
                    // the rate unchanged. The getter returns 1.0 for a rate not in its list.
                    if(Math.Abs(value - 1.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.OneHz;
                    else if(Math.Abs(value - 2.5) < 0.001)
                        AcquisitionRate = AcquisitionRates.TwoPointFiveHz;
                    else if(Math.Abs(value - 5.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.FiveHz;
                    else if(Math.Abs(value - 10.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.TenHz;
                    else if(Math.Abs(value - 25.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.TwentyFiveHz;
                    else if(Math.Abs(value - 50.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.FiftyHz;
                    else if(Math.Abs(value - 100.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.OneHundredHz;
                    else if(Math.Abs(value - 125.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.OneHundredAndTwentyFiveHz;
                    else if(Math.Abs(value - 250.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.TwoHundredAndFiftyHz;
                    else if(Math.Abs(value - 500.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.FiveHundredHz;
                    else if(Math.Abs(value - 1000.0) < 0.001)
                        AcquisitionRate = AcquisitionRates.OneThousandHz;
                }
            }

            public VoltageRanges VoltageRange
            {
                get { return m_LastVoltageRange; }
                set
                {
                    // Channel index in bit 4 and range value in the low bits. The new range also
                    // selects which calibration is used for later points.
                    int voltageRange = (m_ChannelIndex << 4) | ((ushort)value);
                    m_A2D.VendorWrite(RIF2_SET_RANGE, (ushort)voltageRange);
                    m_LastVoltageRange = value;
                    CalculateCalibration();
                }
            }

            public int VoltageRangeV
            {
                get
                {
                    switch(VoltageRange)
                    {
                        case VoltageRanges.OneV:
                        default: return 1;
                        case VoltageRanges.TwoV: return 2;
                        case VoltageRanges.FiveV: return 5;
                        case VoltageRanges.TenV: return 10;
                    }
                }
                set
                {
                    switch(value)
                    {
                        case 1:
                        // Any count of volts not listed falls back to 1 V, so 3 selects OneV.
                        default: VoltageRange = VoltageRanges.OneV; break;
                        case 2: VoltageRange = VoltageRanges.TwoV; break;
                        case 5: VoltageRange = VoltageRanges.FiveV; break;
                        case 10: VoltageRange = VoltageRanges.TenV; break;
                    }
                }
            }

            private USBPipe AnaloguePipe
            {
                get
                {
                    if(m_ChannelIndex == 0)
                        return (m_A2D.A2DVersion >= 4) || (A2DDataRate == DeviceDataRates.Low) ? m_A2D.Pipes[0x81] : m_A2D.Pipes[0x82];
                    return m_A2D.Pipes[0x86];
                }
            }

            public DSCommCalibDetails CalibrationPage1
            {
                // Channel 0 uses device pages 1–3 and channel 1 uses pages 4–6.
                get { return m_ChannelIndex == 0 ? m_A2D.Calibration.Page1 : m_A2D.Calibration.Page4; }
                set { m_A2D.SetCalibrationPage(value, m_ChannelIndex == 0 ? 1 : 4); }
            }

            public DSCommCalibDetails CalibrationPage2
            {
                get { return m_ChannelIndex == 0 ? m_A2D.Calibration.Page2 : m_A2D.Calibration.Page5; }
                set { m_A2D.SetCalibrationPage(value, m_ChannelIndex == 0 ? 2 : 5); }
            }

            public DSCommCalibDetails CalibrationPage3
            {
                get { return m_ChannelIndex == 0 ? m_A2D.Calibration.Page3 : m_A2D.Calibration.Page6; }
                set { m_A2D.SetCalibrationPage(value, m_ChannelIndex == 0 ? 3 : 6); }
            }

            public DSCommCalibDetails CalibrationPage4
            {
                get { return m_A2D.Calibration.Page4; }
                set
                {
                    // The write is made only for channel 0 on pre-version-5 devices, and is
                    // otherwise ignored. The getter always returns device page 4.
                    if(m_ChannelIndex == 0 && m_A2D.A2DVersion < 5)
                        m_A2D.SetCalibrationPage(value, 4);
                }
            }

            public DSCommCalibRange CurrentCalibrationRange
            {
                get
                {
                    // Chooses the entry for the current range from this channel's first
                    // calibration page.
                    switch(VoltageRange)
                    {
                        case VoltageRanges.OneV:
                        default: return CalibrationPage1.Range1V;
                        case VoltageRanges.TwoV: return CalibrationPage1.Range2V;
                        case VoltageRanges.FiveV: return CalibrationPage1.Range5V;
                        case VoltageRanges.TenV: return CalibrationPage1.Range10V;
                    }
                }
            }

            public bool StartChannelPressed
            {
                get { return m_ChannelIndex == 0 ? m_A2D.StartChannel1ButtonPressed : m_A2D.StartChannel2ButtonPressed; }
            }

            public bool StopChannelPressed
            {
                get { return m_ChannelIndex == 0 ? m_A2D.StopChannel1ButtonPressed : m_A2D.StopChannel2ButtonPressed; }
            }

            #endregion

            public void CheckLED()
            {
                // Called about every 200 ms from the device's status thread, so blink edges are
                // accurate only to that interval.
                if(m_LedFlashPeriod.Ticks > 0)
                {
                    if(DateTime.Now > m_NextLedOnTime)
                    {
                        LED = true;
                        m_NextLedOnTime = DateTime.Now.Add(m_LedFlashPeriod);
                        // Each lit phase schedules the next switch-on one flash period later and
                        // the switch-off 300 ms later. Slow blink is thus 300 ms on in every 2 s.
                        m_NextLedOffTime = DateTime.Now.Add(m_LedOnPeriod);
                    }
                    if(DateTime.Now > m_NextLedOffTime)
                        LED = false;
                }
            }

            public void MonitorAnalogue()
            {
                WaitHandle[] waitHandles = new WaitHandle[2];
                waitHandles[0] = m_TerminateEvent;
                waitHandles[1] = m_DisconnectionEvent;

                // One buffer per device data rate: 256 bytes at Low, 512 at Medium and 1024 at
                // High.
                byte[] buffer100 = new byte[256];
                byte[] buffer500 = new byte[512];
                byte[] buffer1000 = new byte[RIF2_ANALOG_BLOCK_SIZE];

                List<int> pointBufferList = new List<int>(256);

                do
                {
                    int bunchSize;
                    byte[] packetBuffer;
                    // The bunch size and buffer are read together under the rate lock, so one
                    // packet is never handled with a mix of old and new settings.
                    lock(m_AcqRateSync)
                    {
                        bunchSize = m_BunchSize;
                        switch(A2DDataRate)
                        {
                            case DeviceDataRates.Low:
                                packetBuffer = buffer100;
                                break;

                            case DeviceDataRates.Medium:
                                packetBuffer = buffer500;
                                break;

                            default:
                            case DeviceDataRates.High:
                                packetBuffer = buffer1000;
                                break;
                        }
                    }

                    int bytesRead = ReadAnalogueData(packetBuffer);

                    if(bytesRead > 0)
                    {
                        ProcessDataPacket(bytesRead, packetBuffer, bunchSize, pointBufferList);

                        // Points are queued only when the packet produced some. A copy is queued
                        // because the list is reused for the next packet.
                        if(pointBufferList.Count > 0)
                            AcquiredPointsBlock = pointBufferList.ToArray();
                    }
                    
                } while(WaitHandle.WaitAny(waitHandles, 0, false) == WaitHandle.WaitTimeout);
            }

            private int ReadAnalogueData(byte[] packetBuffer)
            {
                try
                {
                    int bytesRead = AnaloguePipe.Read(packetBuffer);
                    // Data is kept while acquisition is on. The failure count resets only when
                    // data is kept.
                    if(m_AcquiringStarted || m_TimeAcquisitionStopped.AddMilliseconds(1000) >= DateTime.Now)
                    {
                        m_PipeReadFailureCount = 0;
                        return bytesRead;
                    }
                    //  Discard data arriving more than 1 second after the acquisition was stopped
                    return 0;
                }
                catch(USBException)
                {
                    // A failure caused by the rate setter's pipe abort is not counted. It restarts
                    // averaging and sequence tracking because samples from the old pipe may be
                    // lost.
                    if(m_PipeAborting)
                    {
                        m_PipeAborting = false;
                        ResetAveraging();
                    }
                    else if(++m_PipeReadFailureCount >= MaxAllowedReadFailures)
                    {
                        m_DisconnectionEvent.Set();
                        Thread.Sleep(1);
                    }
                    else
                        Thread.Sleep(1);
                    return 0;
                }
            }

            private void ProcessDataPacket(int bytesRead, byte[] packetBuffer, int bunchSize, List<int> pointBufferList)
            {
                pointBufferList.Clear();

                // Each sample is 4 bytes. Trailing bytes that do not make up a whole sample are
                // ignored.
                int nPoints = bytesRead / 4;
                for(int index = 0; index < nPoints; ++index)
                {

                    int offset = index * 4;
                    uint deviceValue = 0;                           //  pt0
                    // The four bytes are assembled little-endian. The top byte is the sample's
                    // sequence number and the low three hold the value.
                    deviceValue |= packetBuffer[offset++];          //  pt3
                    deviceValue |= ((uint) packetBuffer[offset++]) << 8 ;       //  pt2
                    deviceValue |= ((uint) packetBuffer[offset++]) << 16;       //  pt1
                    deviceValue |= ((uint) packetBuffer[offset]) << 24; //  n

                    // These two exact patterns skip sequence checking and averaging. They are
                    // byte-reversed and passed on unchanged: 0xFFFFFF7F becomes int.MaxValue and
                    // 0x00000080 becomes int.MinValue.
                    if(deviceValue == 0xFFFFFF7F || deviceValue == 0x00000080)
                        pointBufferList.Add(DevicePointToInt32(deviceValue));
                    else
                    {
                        // Every other sample is checked for sequence order and then averaged. A
                        // point is added only when a full group of bunchSize samples has been
                        // collected, so the group can span packets.
                        CheckPointIsInSequence(deviceValue);
                        int devicePoint = DevicePointToPointVal(deviceValue);
                        int averaged;
                        if(DataPointAveraged(devicePoint, bunchSize, out averaged))
                            pointBufferList.Add(averaged);
                    }
                }                    
            }

            private void CheckPointIsInSequence(uint devicePoint)
            {
                ++m_OutOfSequencePointCount;
                // The top byte is the sequence number. The expected number wraps from 255 to 1,
                // never 0, so after 255 the next expected number is 1.
                uint pointNumber = (devicePoint & 0xFF000000) >> 24;
                if(m_NSequence == -1)
                    m_NSequence = (int)pointNumber;
                else if(++m_NSequence > Byte.MaxValue)
                    m_NSequence = 1;
                bool inSequence = m_NSequence == pointNumber;
                // A mismatch is logged with the expected number, the received number and the
                // sample count, and tracking then restarts from the received number.
                if(!inSequence)
                {
                    m_A2D.ErrorLogEntry = string.Format(Resources.DataOutOfSequence_Format, (byte)m_NSequence, (byte)devicePoint, m_OutOfSequencePointCount);
                    m_NSequence = (int)pointNumber;
                }
            }

            private int DevicePointToInt32(uint deviceValue)
            {
                // Reverses the byte order: byte 0 moves to bits 24–31, and so on.
                uint result = (deviceValue & 0xFF) << 24;
                result |= (deviceValue & 0xFF00) << 8;
                result |= (deviceValue & 0xFF0000) >> 8;
                result |= (deviceValue & 0xFF000000) >> 24;
                return (int)result;
            }

            private int DevicePointToPointVal(uint deviceValue)
            {
                // Bytes 0 and 2 of the value are swapped. The 24-bit result is sign-extended by
                // shifting left then right by 8. Bytes 0x00 0x01 0x02 give 0x000102 = 258, and
                // bytes 0xFF 0xFF 0xFE give 0xFFFFFE = -2.
                deviceValue &= 0xFFFFFF;
                byte first = (byte)((deviceValue & 0x00FF0000) >> 16);
                byte second = (byte)(deviceValue & 0x000000FF);
                deviceValue &= 0x0000FF00;
                deviceValue |= ((uint)second << 16);
                deviceValue |= first;
                int pointValue = ((int)deviceValue) << 8;
                pointValue = pointValue >> 8;
                return pointValue;
            }

            private bool DataPointAveraged(int pointValue, int bunchSize, out int averagedValue)
            {
                bool averaged = false;
                averagedValue = 0;
                // The accumulator and count persist between calls and packets and are cleared only
                // after a full group or by ResetAveraging.
                m_AvgAccumulator += pointValue;
                ++m_AvgCount;
                if(m_AvgCount >= bunchSize)
                {
                    // The mean is cut toward zero by the int cast, so values 1, 2 and 2 average to
                    // 1.
                    averagedValue = (int)(((double)m_AvgAccumulator) / ((double)m_AvgCount));
                    m_AvgAccumulator = 0;
                    m_AvgCount = 0;
                    averaged = true;
                }
                return averaged;
            }

            private void CalculateCalibration()
            {
                // Full scale is the range in volts times 1000, so FiveV gives 5000. It is combined
                // with the calibration limits for that range.
                DSCommCalibRange calibration = CurrentCalibrationRange;
                m_CalculatedCalibration = new CalculatedCalibration(VoltageRangeV * 1000, calibration.PosMax, calibration.PosMin, calibration.NegMax, calibration.NegMin);
            }
            private void ResetAveraging()
            {
                // Resets sequence tracking so the next sample starts a new sequence, and drops any
                // part-filled averaging group.
                m_NSequence = -1;
                m_OutOfSequencePointCount = 0;
                m_AvgCount = 0;
                m_AvgAccumulator = 0;
            }

            public void ResetAcquisition()
            {
                m_PipeReadFailureCount = 0;
                ResetAveraging();
                lock(m_AcquiredPoints)
                {
                    // Reading AcquiredPoints swaps in an empty list, so pending blocks are
                    // discarded. The lock is re-entrant, so nesting it is allowed. The
                    // data-available event is then cleared, and since it is shared it is cleared
                    // for both channels.
                    AcquiredPoints.GetEnumerator();
                    m_DataAvailableEvent.Reset();
                }
            }

            public double CalibrateAcquiredPoint(int uncalibratedData)
            {
                // Uses the calibration computed when VoltageRange was last assigned.
                return m_CalculatedCalibration.CalibrateDataPointOffsetAndScale(uncalibratedData);
            }
        }
    }
}
