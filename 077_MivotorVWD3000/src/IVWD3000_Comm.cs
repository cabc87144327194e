/*
 * Declares communication with a driver: attaching, connecting, sending commands by identifier with
 * optional integer or string values, starting and stopping channels, reading a hex file's firmware
 * version, and downloading firmware.
 */
using Mivotor.Chromeleon.Symbols;
using System;

namespace Mivotor.VWD3000
{
    internal interface IVWD3000_Comm
    {

        void Attach(Driver drv);
        void Detach();
        void Connect();
        void Disconnect();

        void Send(string id);
        void Send(string id, Int32 value);
        void Send(string id, String value);

        void StartChannel(RetentionTime retentionTime, Object channel);

        void StopChannel(Object channel);

        string FirmwareVersionHexFile(String filename);

        void PerformDownload(String filename);
    }
}
