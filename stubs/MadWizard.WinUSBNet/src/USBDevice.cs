// Stand-in for the MadWizard.WinUSBNet library (WinUSB device access), which no registry serves.
// This machine has no WinUSB driver: enumeration finds no device and opening one fails with a
// USBException, so the A2D driver falls back to what its callers do without hardware.
using System;
using System.Collections;
using System.Collections.Generic;

namespace MadWizard.WinUSBNet
{
    /// <summary>Error raised by a USB operation.</summary>
    public class USBException : Exception
    {
        public USBException(string message) : base(message) { }
    }

    /// <summary>Information on a device found by enumeration.</summary>
    public class USBDeviceInfo
    {
        public USBDeviceInfo(string devicePath) { DevicePath = devicePath; }
        public string DevicePath { get; private set; }
    }

    /// <summary>The descriptor of an opened device.</summary>
    public class USBDeviceDescriptor
    {
        public int PID { get; internal set; }
        public string SerialNumber { get; internal set; }
    }

    /// <summary>One endpoint of an opened device.</summary>
    public class USBPipe
    {
        public USBPipe(byte address) { Address = address; }
        public byte Address { get; private set; }
        public int Read(byte[] buffer) { throw new USBException("Pipe read failed: no WinUSB device."); }
        public void Write(byte[] buffer) { throw new USBException("Pipe write failed: no WinUSB device."); }
        public void Abort() { }
    }

    /// <summary>The endpoints of an opened device, by address.</summary>
    public class USBPipeCollection : IEnumerable<USBPipe>
    {
        private readonly Dictionary<byte, USBPipe> m_Pipes = new Dictionary<byte, USBPipe>();
        public USBPipe this[byte pipeAddress]
        {
            get
            {
                USBPipe pipe;
                if (!m_Pipes.TryGetValue(pipeAddress, out pipe))
                    throw new IndexOutOfRangeException("No pipe with this address.");
                return pipe;
            }
        }
        public IEnumerator<USBPipe> GetEnumerator() { return m_Pipes.Values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A WinUSB device. Without a WinUSB driver no device can be opened.</summary>
    public class USBDevice : IDisposable
    {
        public USBDevice(USBDeviceInfo deviceInfo)
        {
            throw new USBException("Failed to open device " + deviceInfo.DevicePath + ": no WinUSB driver on this machine.");
        }

        ~USBDevice() { Dispose(false); }

        public USBDeviceDescriptor Descriptor { get; private set; }
        public USBPipeCollection Pipes { get; private set; }

        /// <summary>Finds the devices registered under an interface GUID: none here.</summary>
        public static USBDeviceInfo[] GetDevices(Guid guid) { return new USBDeviceInfo[0]; }

        public void ControlIn(byte requestType, byte request, int value, int index, byte[] buffer, int length)
        {
            throw new USBException("Control transfer failed: no WinUSB device.");
        }

        public void ControlOut(byte requestType, byte request, int value, int index, byte[] buffer, int length)
        {
            throw new USBException("Control transfer failed: no WinUSB device.");
        }

        public void ControlOut(byte requestType, byte request, int value, int index)
        {
            ControlOut(requestType, request, value, index, new byte[0], 0);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}
