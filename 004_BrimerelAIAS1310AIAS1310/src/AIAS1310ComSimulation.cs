/*
 * Stands in for the serial autosampler by answering the same seven-character frames in memory:
 * '#', then a two-digit command id, then four digits. Reads of the form "#0000XX" and writes of
 * the form "#XXvvvv" go to the register table when it holds the id, and to the SimulatedDevice
 * otherwise. Action and status ids always go to the device. Nothing is answered before Open, and
 * one lock covers both register access and device calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// Communication with the simulated autosampler: actions and status go to the SimulatedDevice;
    /// the parameter registers are kept here, written by set commands and read by get commands.
    /// </summary>
    public class AIAS1310ComSimulation : IAIAS1310Communication
    {
        private readonly string m_Name;
        private readonly SimulatedDevice m_Device = new SimulatedDevice();
        private readonly Dictionary<CommandId, UInt16> m_Registers = new Dictionary<CommandId, UInt16>();
        private bool m_IsOpen;

        /// <summary>
        /// The register table decides which ids the simulation accepts as parameters; an id that is
        /// not in it gets the device's error answer.
        /// </summary>
        public AIAS1310ComSimulation(string name, UInt16 maxSamplePosition)
        {
            m_Name = name;
            m_Registers[CommandId.MaxPosition] = maxSamplePosition;
            m_Registers[CommandId.Position] = 1;
            m_Registers[CommandId.Volume] = 10;
            m_Registers[CommandId.AirVolume] = 0;
            m_Registers[CommandId.PreInjectDelayTime] = 1;
            m_Registers[CommandId.PostInjectDelayTime] = 0;
            m_Registers[CommandId.WashCycles] = 0;
            m_Registers[CommandId.FillStrokes] = 0;
            m_Registers[CommandId.DrawSpeed] = 0;
            m_Registers[CommandId.NeedleDepth] = 0;
            m_Registers[CommandId.MountedSide] = 0;
            m_Registers[CommandId.SupportFakeInjection] = 0;
            m_Registers[CommandId.ModeDualInjectionSynchronization] = 0;
            // wash settings: vial * 100 + cycles, answered as "0vcc"
            m_Registers[CommandId.PreInjectWash] = 0;
            m_Registers[CommandId.PostInjectWash] = 0;
            // revision 05, version 03: firmware 03.05
            m_Registers[CommandId.FirmwareVersion] = 503;
        }

        public string Name()
        {
            return m_Name;
        }

        public bool Close()
        {
            m_IsOpen = false;
            return true;
        }

        public bool Open()
        {
            m_IsOpen = true;
            return true;
        }

        public bool IsOpen()
        {
            return m_IsOpen;
        }

        public void Flush()
        {
        }

        public ECommunicationResult SendReceiveCmd(string cmd, out string sResponse)
        {
            sResponse = string.Empty;
            // Open and Close only flip this flag, so every request before Open gets NotConnected.
            if (!m_IsOpen)
            {
                return ECommunicationResult.NotConnected;
            }
            if ((cmd == null) || (cmd.Length != 7) || (cmd[0] != '#'))
            {
                return ECommunicationResult.CorruptRequest;
            }
            // The lock serializes callers, so a write and a read of the same register cannot
            // interleave and the device sees one request at a time.
            lock (m_Registers)
            {
                UInt16 value;
                // The two digits after '#' pick the command. For a read frame they are "00", and
                // the real id comes from the last two digits instead.
                CommandId id = (CommandId)UInt16.Parse(cmd.Substring(1, 2), CultureInfo.InvariantCulture);
                if (cmd.StartsWith("#0000", StringComparison.Ordinal))
                {
                    // read request "#0000XX"
                    id = (CommandId)UInt16.Parse(cmd.Substring(5, 2), CultureInfo.InvariantCulture);
                    if (m_Registers.TryGetValue(id, out value))
                    {
                        sResponse = Answer(id, value);
                    }
                    else
                    {
                        // The device reads the request from this field, so the field is set before
                        // the device builds its answer.
                        m_Device.m_sRequest = cmd;
                        sResponse = m_Device.GetMemory();
                    }
                    return ECommunicationResult.Acknowledged;
                }
                switch (id)
                {
                    case CommandId.Stop:
                        sResponse = m_Device.SendStandby();
                        break;
                    case CommandId.Inject:
                        sResponse = m_Device.SendInject();
                        break;
                    case CommandId.Wash:
                        sResponse = m_Device.SendWash();
                        break;
                    case CommandId.Recalibrate:
                        sResponse = m_Device.SendRecalibrate();
                        break;
                    case CommandId.Status:
                        sResponse = m_Device.GetStatus();
                        break;
                    // These ids are answered with their stored value and the digits of the frame
                    // are ignored, so a frame cannot write them.
                    case CommandId.MaxPosition:
                    case CommandId.FirmwareVersion:
                    case CommandId.MountedSide:
                        sResponse = Answer(id, m_Registers[id]);
                        break;
                    default:
                        if (m_Registers.ContainsKey(id))
                        {
                            // write request "#XXvvvv": stored and echoed
                            m_Registers[id] = UInt16.Parse(cmd.Substring(3, 4), CultureInfo.InvariantCulture);
                            sResponse = cmd;
                        }
                        else
                        {
                            m_Device.m_sRequest = cmd;
                            sResponse = m_Device.GenerateResponseError();
                        }
                        break;
                }
            }
            // Every well-formed frame is acknowledged, including those the device answers with an
            // error.
            return ECommunicationResult.Acknowledged;
        }

        /// <summary>
        /// Formats a register as an answer frame, with the id in two digits and the value in four,
        /// so id 7 with value 10 gives "#070010". A value above 9999 makes the frame longer than
        /// seven characters.
        /// </summary>
        private static string Answer(CommandId id, UInt16 value)
        {
            return "#" + ((int)id).ToString("00", CultureInfo.InvariantCulture) + value.ToString("0000", CultureInfo.InvariantCulture);
        }
    }
}
