using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Chromeleon.Tests.DataImport
{
    /// <summary>
    /// Small files of the formats the import plug-ins read, written for the tests: an AIA (ANDI)
    /// chromatogram in netCDF classic, a GAML document, a ChemStation signal file, and raw and
    /// sequence files of the MS raw-file stand-in. Each holds the chromatogram <see cref="Times"/> (minutes) / <see cref="Values"/>.
    /// </summary>
    internal static class ImportTestFiles
    {
        public static readonly double[] Times = { 0.1, 0.2, 0.3, 0.4, 0.5 };
        public static readonly double[] Values = { 1, 2, 10, 3, 1 };
        public const string SampleName = "Std 1";
        public const string Position = "RA7";
        public static readonly DateTimeOffset Injected = new DateTimeOffset(2024, 1, 2, 10, 30, 0, TimeSpan.FromHours(1));

        /// <summary>An AIA chromatogram: times from a 6 s interval after a 6 s delay, in seconds as AIA keeps them.</summary>
        public static void WriteAia(string path)
        {
            WriteAia(path, SampleName, "20240102103000+0100");
        }

        /// <summary>An AIA chromatogram of the sample injected at the time stamp (YYYYMMDDhhmmss±hhmm).</summary>
        public static void WriteAia(string path, string sampleName, string injectionStamp)
        {
            var file = new List<byte>(Encoding.ASCII.GetBytes("CDF")) { 1 };
            Action<int> int32 = v => file.AddRange(Enumerable.Reverse(BitConverter.GetBytes(v)));
            Action pad = () => { while (file.Count % 4 != 0) file.Add(0); };
            Action<string> name = s => { int32(s.Length); file.AddRange(Encoding.ASCII.GetBytes(s)); pad(); };
            int32(0);
            int32(10); int32(1); name("point_number"); int32(Values.Length);
            var attributes = new Dictionary<string, string>
            {
                { "sample_name", sampleName }, { "autosampler_position", Position }, { "sample_type", "standard" },
                { "injection_date_time_stamp", injectionStamp }, { "detector_name", "UV 254" },
                { "detector_unit", "mAU" }, { "retention_unit", "seconds" },
            };
            int32(12); int32(attributes.Count);
            foreach (var attribute in attributes)
            {
                name(attribute.Key); int32(2); int32(attribute.Value.Length);
                file.AddRange(Encoding.ASCII.GetBytes(attribute.Value)); pad();
            }
            // Three float variables: two scalars and the ordinate values; their begins follow the header.
            var variables = new[] { Tuple.Create("actual_sampling_interval", 0), Tuple.Create("actual_delay_time", 0), Tuple.Create("ordinate_values", 1) };
            var begins = new List<int>();
            int32(11); int32(variables.Length);
            foreach (var variable in variables)
            {
                name(variable.Item1); int32(variable.Item2);
                if (variable.Item2 == 1) int32(0);
                int32(0); int32(0); int32(5); int32(variable.Item2 == 1 ? 4 * Values.Length : 4);
                begins.Add(file.Count); int32(0);
            }
            int offset = file.Count;
            for (int i = 0; i < begins.Count; i++)
            {
                byte[] begin = Enumerable.Reverse(BitConverter.GetBytes(offset)).ToArray();
                for (int k = 0; k < 4; k++) file[begins[i] + k] = begin[k];
                offset += variables[i].Item2 == 1 ? 4 * Values.Length : 4;
            }
            foreach (float value in new float[] { 6, 6 }.Concat(Values.Select(v => (float)v)))
                file.AddRange(Enumerable.Reverse(BitConverter.GetBytes(value)));
            File.WriteAllBytes(path, file.ToArray());
        }

        /// <summary>A GAML document with one experiment; its times in seconds.</summary>
        public static void WriteGaml(string path)
        {
            Func<IEnumerable<double>, string> values = numbers => Convert.ToBase64String(numbers.SelectMany(BitConverter.GetBytes).ToArray());
            File.WriteAllText(path,
                "<GAML version='1.20' xmlns='http://www.gaml.org/2004/GAML'><experiment name='exp'>" +
                "<collectdate>2024-01-02T10:30:00+01:00</collectdate>" +
                "<parameter name='Sample Name'>" + SampleName + "</parameter><parameter name='Vial'>" + Position + "</parameter>" +
                "<parameter name='Sample Type'>Blank</parameter>" +
                "<trace name='UV 254' technique='CHROM'><Xdata units='SECONDS' label='Time'>" +
                "<values format='FLOAT64' byteorder='INTEL' numvalues='5'>" + values(Times.Select(t => t * 60)) + "</values>" +
                "<Ydata units='mAU' label='Absorbance'><values format='FLOAT64' byteorder='INTEL' numvalues='5'>" + values(Values) + "</values></Ydata>" +
                "</Xdata></trace></experiment></GAML>");
        }

        /// <summary>
        /// A ChemStation signal file (format 179): the run's texts in its header, the first and last
        /// time (ms), the factor of the stored values (2 stored a unit) and the values as doubles.
        /// </summary>
        public static void WriteChemStationSignal(string path)
        {
            var file = new byte[0x1800 + 8 * Values.Length];
            Action<int, byte[]> put = (offset, bytes) => Array.Copy(bytes, 0, file, offset, bytes.Length);
            Func<byte[], byte[]> bigEndian = bytes => Enumerable.Reverse(bytes).ToArray();
            Action<int, string> text = (offset, s) => { file[offset] = (byte)s.Length; put(offset + 1, Encoding.Unicode.GetBytes(s)); };
            put(0, new byte[] { 3, (byte)'1', (byte)'7', (byte)'9' });
            put(0x11A, bigEndian(BitConverter.GetBytes((float)(Times[0] * 60000))));
            put(0x11E, bigEndian(BitConverter.GetBytes((float)(Times[Times.Length - 1] * 60000))));
            text(0x35A, SampleName);
            text(0x758, "analyst");
            text(0x957, Injected.ToString("dd-MMM-yy, HH:mm:ss", CultureInfo.InvariantCulture));
            text(0xA0E, "DEF_LC.M");
            text(0x104C, "mAU");
            text(0x1075, "DAD1 A, Sig=254,4 Ref=360,100");
            put(0x127C, bigEndian(BitConverter.GetBytes(0.5)));
            for (int i = 0; i < Values.Length; i++)
                put(0x1800 + 8 * i, BitConverter.GetBytes(Values[i] * 2));
            File.WriteAllBytes(path, file);
        }

        /// <summary>A raw file of the stand-in's format: a UV detector with two channels a scan (channel A holds the values).</summary>
        public static void WriteRaw(string path)
        {
            var scans = Times.Select((t, i) => string.Format(CultureInfo.InvariantCulture,
                "<Scan Time='{0}'><Segment Low='0' High='2' Positions='1 2' Intensities='{1} {2}'/></Scan>", t, Values[i], Values[i] / 2));
            File.WriteAllText(path,
                "<RawFile Version='1' Created='2024-01-02T10:30:00' Creator='analyst'>" +
                "<Sample Name='" + SampleName + "' Vial='" + Position + "' Type='Blank' Comment='imported'/>" +
                "<Device Type='UV' Name='UV detector'>" + string.Concat(scans) + "</Device></RawFile>");
        }

        /// <summary>A sequence file of the stand-in's format naming one raw file (without its extension) beside it.</summary>
        public static void WriteSequence(string path, string rawFile)
        {
            File.WriteAllText(path, "<Sequence><Row RawFile='" + rawFile + "' SampleName='" + SampleName + "' Vial='" + Position + "' Type='Blank'/></Sequence>");
        }
    }
}
