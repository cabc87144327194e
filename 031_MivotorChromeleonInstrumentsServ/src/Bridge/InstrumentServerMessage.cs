// The bridge to the real-time kernel: a message of the pipes between the instrument controller's threads and
// the kernel. It has a type, the instrument it concerns, the pipe its answer goes to, named parameters (kept
// as invariant text) and a payload of bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Mivotor.Chromeleon.Instruments.Server.Bridge
{
    /// <summary>
    /// Parameters are ordered name/value text pairs, and typed setters and getters convert through
    /// invariant text. Dispose only drops the payload reference.
    /// </summary>
    public sealed class InstrumentServerMessage : IDisposable
    {
        /// <summary>
        /// A list rather than a dictionary keeps the order in which names were first set, and
        /// ParameterNames, ToBytes and ToString all follow it. Set keeps names unique, but
        /// FromBytes adds pairs as read, so duplicates from the bytes survive and lookups return
        /// the first one.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> m_Parameters = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Null means no payload; Payload() and PayloadSize treat null as empty.
        /// </summary>
        private byte[] m_Payload;

        public InstrumentServerMessage()
        {
        }

        public InstrumentServerMessage(string type)
        {
            Type = type;
        }

        public InstrumentServerMessage(string type, string instrument)
        {
            Type = type;
            Instrument = instrument;
        }

        /// <summary>What the message asks or tells.</summary>
        public string Type { get; set; }

        /// <summary>The instrument the message concerns (null when none).</summary>
        public string Instrument { get; set; }

        /// <summary>The id of the (temporary) pipe the answer is sent to (null when none).</summary>
        public string ResponsePipeId { get; set; }

        /// <summary>The names of the parameters, in the order they were set.</summary>
        public IEnumerable<string> ParameterNames { get { return m_Parameters.Select(p => p.Key); } }

        #region Parameters

        public bool ContainsParameter(string name)
        {
            return m_Parameters.Any(p => p.Key == name);
        }

        public void RemoveParameter(string name)
        {
            m_Parameters.RemoveAll(p => p.Key == name);
        }

        /// <summary>
        /// An existing name is replaced at its own index, so order is kept. A null value is stored,
        /// and it reads back exactly like a missing parameter.
        /// </summary>
        private void Set(string name, string value)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            int index = m_Parameters.FindIndex(p => p.Key == name);
            if (index >= 0)
                m_Parameters[index] = new KeyValuePair<string, string>(name, value);
            else
                m_Parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetParameter(string name, string value) { Set(name, value); }
        /// <summary>
        /// Written as "1"/"0", which ParameterValueAsBool reads back as true/false.
        /// </summary>
        public void SetParameter(string name, bool value) { Set(name, value ? "1" : "0"); }
        public void SetParameter(string name, int value) { Set(name, value.ToString(CultureInfo.InvariantCulture)); }
        public void SetParameter(string name, long value) { Set(name, value.ToString(CultureInfo.InvariantCulture)); }
        /// <summary>
        /// The "R" format round-trips, so parsing returns the same double; for example 0.1 is
        /// written as "0.1" and not as a longer digit string.
        /// </summary>
        public void SetParameter(string name, double value) { Set(name, value.ToString("R", CultureInfo.InvariantCulture)); }
        /// <summary>
        /// OriginalString keeps the text as given, relative URIs included, and ParameterValueAsUri
        /// accepts RelativeOrAbsolute to match.
        /// </summary>
        public void SetParameter(string name, Uri value) { Set(name, value == null ? null : value.OriginalString); }
        public void SetParameter(string name, Guid value) { Set(name, value.ToString()); }
        /// <summary>
        /// The "o" form carries the offset, and ParameterValueAsDateTimeOffset parses it with
        /// RoundtripKind.
        /// </summary>
        public void SetParameter(string name, DateTimeOffset value) { Set(name, value.ToString("o", CultureInfo.InvariantCulture)); }

        /// <summary>The parameter's text; null when the message lacks it (or it was set to null).</summary>
        public string ParameterValue(string name)
        {
            // A linear search that returns the first match; names are compared ordinally and
            // case-sensitively.
            foreach (KeyValuePair<string, string> parameter in m_Parameters)
            {
                if (parameter.Key == name)
                    return parameter.Value;
            }
            return null;
        }

        public bool ParameterValue(string name, bool defaultValue)
        {
            bool? value = ParameterValueAsBool(name);
            // A missing value, an empty value or unreadable text all give defaultValue.
            return value ?? defaultValue;
        }

        public int ParameterValue(string name, int defaultValue)
        {
            int? value = ParameterValueAsInt(name);
            return value ?? defaultValue;
        }

        public long ParameterValue(string name, long defaultValue)
        {
            long value;
            // TryParse of null fails, so a missing parameter falls to defaultValue just as in the
            // other overloads.
            return long.TryParse(ParameterValue(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public double ParameterValue(string name, double defaultValue)
        {
            double? value = ParameterValueAsDouble(name);
            return value ?? defaultValue;
        }

        public bool? ParameterValueAsBool(string name)
        {
            string text = ParameterValue(name);
            // Both missing and empty yield null rather than false.
            if (string.IsNullOrEmpty(text))
                return null;
            if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase))
                return true;
            if (text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase))
                return false;
            long number;
            // Any other integer counts as true unless it is zero, so "2" and "-1" give true; text
            // such as "yes" gives null.
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number != 0 : null;
        }

        public int? ParameterValueAsInt(string name)
        {
            int value;
            // Text outside the int range, such as "3000000000", also gives null, although
            // ParameterValueAsInt64 accepts it.
            return int.TryParse(ParameterValue(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : null;
        }

        public long? ParameterValueAsInt64(string name)
        {
            long value;
            return long.TryParse(ParameterValue(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : null;
        }

        public double? ParameterValueAsDouble(string name)
        {
            double value;
            // NumberStyles.Float allows a sign, a decimal point and an exponent but no group
            // separators, so "1e3" gives 1000 and "1,000" gives null.
            return double.TryParse(ParameterValue(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : null;
        }

        /// <summary>The parameter as a number, or (when the message lacks it) the value of another parameter.</summary>
        public double? ParameterValueAsDouble(string name, string alternativeName)
        {
            // The alternative is also consulted when the first parameter is present but is not a
            // number.
            return ParameterValueAsDouble(name) ?? ParameterValueAsDouble(alternativeName);
        }

        public Uri ParameterValueAsUri(string name)
        {
            string text = ParameterValue(name);
            Uri uri;
            // Relative text is accepted, so a bare word yields a relative Uri rather than null.
            return string.IsNullOrEmpty(text) || !Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out uri) ? null : uri;
        }

        /// <summary>The parameter as a Guid; Guid.Empty when the message lacks it.</summary>
        public Guid ParameterValueAsGuid(string name)
        {
            Guid value;
            // A missing parameter and malformed text both give Guid.Empty, the same as a stored
            // empty Guid.
            return Guid.TryParse(ParameterValue(name), out value) ? value : Guid.Empty;
        }

        public DateTimeOffset? ParameterValueAsDateTimeOffset(string name)
        {
            string text = ParameterValue(name);
            DateTimeOffset value;
            // First tries the text form that SetParameter(DateTimeOffset) writes.
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
                return value;
            long fileTime;
            // Failing that, an integer is read as a Windows file time (100-nanosecond ticks since
            // 1601 UTC), and FromFileTime returns it at the local offset.
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out fileTime)
                ? DateTimeOffset.FromFileTime(fileTime) : null;
        }

        #endregion

        #region Payload

        /// <summary>The bytes the message carries besides its parameters (an empty array when none).</summary>
        public byte[] Payload()
        {
            // With no payload, a fresh empty array is returned on each call; otherwise the stored
            // array itself is returned, so writing into it changes the message.
            return m_Payload ?? new byte[0];
        }

        public void SetPayload(byte[] payload)
        {
            m_Payload = payload;
        }

        public int PayloadSize { get { return m_Payload == null ? 0 : m_Payload.Length; } }

        /// <summary>The bytes the message takes in a pipe.</summary>
        public int SerializedSize { get { return ToBytes().Length; } }

        #endregion

        #region Transfer

        /// <summary>
        /// Each text is a presence flag, then for non-null text a length-prefixed UTF-8 string. The
        /// layout is three header texts, an Int32 count, the name/value pairs, an Int32 size and
        /// the payload bytes. FromBytes reads in exactly this order, so both must change together.
        /// </summary>
        internal byte[] ToBytes()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                WriteText(writer, Type);
                WriteText(writer, Instrument);
                WriteText(writer, ResponsePipeId);
                writer.Write(m_Parameters.Count);
                foreach (KeyValuePair<string, string> parameter in m_Parameters)
                {
                    WriteText(writer, parameter.Key);
                    WriteText(writer, parameter.Value);
                }
                // The size is written even when it is zero, so the reader always finds an Int32
                // here.
                writer.Write(PayloadSize);
                if (m_Payload != null)
                    writer.Write(m_Payload);
                // Flushes the writer's buffer into the stream before ToArray copies it.
                writer.Flush();
                return stream.ToArray();
            }
        }

        internal static InstrumentServerMessage FromBytes(byte[] bytes)
        {
            using (var reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
            {
                // Constructor arguments are evaluated left to right and the initializer runs
                // afterwards, which reads Type, Instrument and then ResponsePipeId, matching the
                // write order.
                var message = new InstrumentServerMessage(ReadText(reader), ReadText(reader)) { ResponsePipeId = ReadText(reader) };
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                    message.m_Parameters.Add(new KeyValuePair<string, string>(ReadText(reader), ReadText(reader)));
                int size = reader.ReadInt32();
                // A size of 0 leaves the payload null, so an empty payload comes back as none. If
                // the bytes end early, ReadBytes returns fewer bytes than size.
                if (size > 0)
                    message.m_Payload = reader.ReadBytes(size);
                return message;
            }
        }

        private static void WriteText(BinaryWriter writer, string text)
        {
            // The flag tells null from an empty string, which the string write alone would not.
            writer.Write(text != null);
            if (text != null)
                writer.Write(text);
        }

        private static string ReadText(BinaryReader reader)
        {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        #endregion

        public void Dispose()
        {
            // The message stays usable after this; Payload() then returns an empty array.
            m_Payload = null;
        }

        public override string ToString()
        {
            // With type "Run", instrument "A", parameter x=1 and a 12-byte payload this gives "Run
            // [A] x=1 (12 bytes)"; a null value appears as "x=".
            var text = new StringBuilder(Type ?? "(no type)");
            if (Instrument != null)
                text.Append(" [").Append(Instrument).Append(']');
            foreach (KeyValuePair<string, string> parameter in m_Parameters)
                text.Append(' ').Append(parameter.Key).Append('=').Append(parameter.Value);
            if (PayloadSize > 0)
                text.Append(" (").Append(PayloadSize.ToString(CultureInfo.InvariantCulture)).Append(" bytes)");
            return text.ToString();
        }
    }
}
