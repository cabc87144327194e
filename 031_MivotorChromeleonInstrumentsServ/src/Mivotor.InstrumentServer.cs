using System;
using System.Collections.Generic;
using System.IO;

namespace Mivotor.Chromeleon.Instruments.Server {
    internal class InstrumentMethodTimetable {

        /// <summary>
        /// Represents a single timetable entry
        /// </summary>
        private struct Entry {
            /// <summary>
            /// Time of the entry
            /// </summary>
            public int Ticks;

            /// <summary>
            /// Property targeted by the entry
            /// </summary>
            public int PropertyOffset;

            /// <summary>
            /// Value of the entry
            /// </summary>
            public double Value;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="ticks">Time of the entry</param>
            /// <param name="propertyOffset">Property targeted by the entry</param>
            /// <param name="value">Value of the entry</param>
            public Entry(int ticks, int propertyOffset, double value) {
                Ticks = ticks;
                PropertyOffset = propertyOffset;
                Value = value;
            }

            /// <summary>
            /// Writes an entry to a binary stream
            /// </summary>
            /// <param name="writer">Stream to write to</param>
            public void WriteTo(BinaryWriter writer) {
                writer.Write(Ticks);
                writer.Write(PropertyOffset);
                writer.Write(Value);
            }
        }

        private IntPtr m_Device;
        /// <summary>
        /// Stays InvalidProperty when the matching constructor argument is null, and is written to
        /// the header as that value.
        /// </summary>
        private int m_CurveProperty = InvalidProperty, m_ConstantProperty = InvalidProperty;
        private List<Entry> m_Entries = new List<Entry>();

        /// <summary>
        /// Marks an unset curve or constant property in the header data.
        /// </summary>
        private const int InvalidProperty = int.MinValue;

        /// <summary>
        /// Creates a new timetable object
        /// </summary>
        /// <param name="device">Device the timetable controls</param>
        /// <param name="curveProperty">Property which makes the instrument switch into curve mode</param>
        /// <param name="constantProperty">Property that is set with the actual value by the instrument</param>
        public InstrumentMethodTimetable(SymbolReference device, SymbolReference curveProperty, SymbolReference constantProperty) {
            // The device reference must name the device itself, not one of its commands or
            // properties.
            if ((device == null) || (device.IsCommand || device.IsProperty)) {
                throw new ArgumentException("Must be a valid device", "device");
            }

            m_Device = device.Device;

            if (curveProperty != null) {
                if (!curveProperty.IsProperty || (curveProperty.Device != m_Device)) {
                    throw new ArgumentException("Must be a property of the device owning the timetable", "curveProperty");
                }

                m_CurveProperty = curveProperty.Offset;
            }

            if (constantProperty != null) {
                if (!constantProperty.IsProperty || (constantProperty.Device != m_Device)) {
                    throw new ArgumentException("Must be a property of the device owning the timetable", "constantProperty");
                }

                m_ConstantProperty = constantProperty.Offset;
            }
        }

        /// <summary>
        /// Adds a new entry to the timetable
        /// </summary>
        /// <param name="ticks">Time of the entry</param>
        /// <param name="property">Property targeted by the entry</param>
        /// <param name="value">Value set by the entry</param>
        public virtual void AddEntry(int ticks, SymbolReference property, double value) {
            // Every entry must target a property of the device this timetable was built for.
            if ((property == null) || !property.IsProperty || (property.Device != m_Device)) {
                throw new ArgumentException("Must be a property of the device owning the timetable", "property");
            }

            // Keeps the list sorted by ticks, which HasEntry relies on to stop early. Equal ticks
            // are allowed, so several properties can change at one time, e.g. ticks 10, 10, 25.
            if ((m_Entries.Count > 0) && (ticks < m_Entries[m_Entries.Count - 1].Ticks)) {
                throw new ArgumentException("Must not be less than the ticks of the previous entry", "ticks");
            }

            // Must run after the ordering check. Because ticks is then at least the last entry's
            // time, HasEntry only has to look at the entries sharing the newest time.
            if (HasEntry(ticks, property)) {
                throw new ArgumentException("Cannot have two entries for the same property at the same time");
            }

            m_Entries.Add(new Entry(ticks, property.Offset, value));
        }

        /// <summary>
        /// Checks if there is already an entry targeting this property at the specified time
        /// </summary>
        /// <param name="ticks">Time to check for</param>
        /// <param name="property">Property being targeted</param>
        /// <returns>True if there is already an entry</returns>
        public virtual bool HasEntry(int ticks, SymbolReference property) {
            if ((property == null) || !property.IsProperty || (property.Device != m_Device)) {
                throw new ArgumentException("Must be a property of the device owning the timetable", "property");
            }

            int propertyOffset = property.Offset;

            // Entries are appended in non-decreasing tick order, so the scan walks back from the
            // newest entry and stops at the first one earlier than ticks. Only entries at the same
            // time can collide.
            for (int entryIdx = m_Entries.Count - 1; (entryIdx >= 0) && (m_Entries[entryIdx].Ticks >= ticks); entryIdx--) {
                if ((m_Entries[entryIdx].Ticks == ticks) && (m_Entries[entryIdx].PropertyOffset == propertyOffset)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a byte array that the instrument engine can read. 
        /// </summary>
        /// <returns>Data to pass to instrument engine</returns>
        public byte[] Data() {
            byte[] result;

            using (MemoryStream stream = new MemoryStream()) {
                using (BinaryWriter writer = new BinaryWriter(stream)) {
                    // The header layout is device, curve property, constant property, entry count,
                    // each written as a 4-byte little-endian integer, then the entries. Reordering
                    // these writes changes the block the engine reads.
                    writer.Write((Int32)m_Device);
                    writer.Write(m_CurveProperty);
                    writer.Write(m_ConstantProperty);
                    writer.Write(m_Entries.Count);

                    foreach (Entry entry in m_Entries) {
                        entry.WriteTo(writer);
                    }
                }

                // Read after the writer is disposed so everything it wrote is in the array.
                // MemoryStream.ToArray still works once the stream is closed.
                result = stream.ToArray();
            }

            return result;
        }
    }
}
