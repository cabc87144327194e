// Part of the GCONVERT2Lib stand-in: writes an AIA (ANDI) chromatography file as a GAML document.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace GCONVERT2Lib
{
    internal static class AiaToGaml
    {
        private const string GamlNamespace = "http://www.gaml.org/2004/GAML";

        public static void Write(NetCdfFile file, string sourcePath, string targetPath)
        {
            NetCdfVariable ordinates = file.Variable("ordinate_values");
            if (ordinates == null)
            {
                throw new System.Runtime.InteropServices.COMException(
                    Path.GetFileName(sourcePath) + " holds no AIA chromatogram (ordinate_values).", unchecked((int)0x80004005));
            }
            double[] y = ordinates.Numbers;
            double[] minutes = RetentionMinutes(file, y.Length);

            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(targetPath, settings))
            {
                writer.WriteStartElement("GAML", GamlNamespace);
                writer.WriteAttributeString("version", "1.20");
                writer.WriteAttributeString("name", Path.GetFileNameWithoutExtension(sourcePath));

                writer.WriteStartElement("experiment", GamlNamespace);
                writer.WriteAttributeString("name", Text(file, "sample_name") ?? Path.GetFileNameWithoutExtension(sourcePath));
                DateTimeOffset injected;
                if (TryParseStamp(Text(file, "injection_date_time_stamp"), out injected))
                {
                    writer.WriteElementString("collectdate", GamlNamespace, XmlConvert.ToString(injected));
                }
                foreach (var attribute in file.Attributes)
                {
                    WriteParameter(writer, attribute.Key, attribute.Value);
                }
                foreach (var scalar in file.Variables.Where(v => v.Dimensions.Length == 0))
                {
                    WriteParameter(writer, scalar.Name, scalar.Values);
                }

                writer.WriteStartElement("trace", GamlNamespace);
                writer.WriteAttributeString("name", Text(file, "detector_name") ?? "Detector");
                writer.WriteAttributeString("technique", "CHROM");
                writer.WriteStartElement("Xdata", GamlNamespace);
                writer.WriteAttributeString("units", "MINUTES");
                writer.WriteAttributeString("label", "Time");
                WriteValues(writer, minutes);
                writer.WriteStartElement("Ydata", GamlNamespace);
                writer.WriteAttributeString("units", Text(file, "detector_unit") ?? string.Empty);
                writer.WriteAttributeString("label", Text(file, "detector_name") ?? "Signal");
                WriteValues(writer, y);
                WritePeaks(writer, file);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The times of the points in minutes: the stored retention values, or else the delay plus
        /// a sampling interval per point (AIA times are in seconds unless retention_unit says minutes).
        /// </summary>
        private static double[] RetentionMinutes(NetCdfFile file, int count)
        {
            double toMinutes = (Text(file, "retention_unit") ?? "seconds").Trim().StartsWith("min", StringComparison.OrdinalIgnoreCase) ? 1.0 : 1.0 / 60.0;
            NetCdfVariable times = file.Variable("raw_data_retention");
            if (times != null && times.Numbers.Length >= count)
            {
                return times.Numbers.Take(count).Select(t => t * toMinutes).ToArray();
            }
            double interval = Number(file, "actual_sampling_interval", 1.0);
            double delay = Number(file, "actual_delay_time", 0.0);
            return Enumerable.Range(0, count).Select(i => (delay + i * interval) * toMinutes).ToArray();
        }

        private static void WritePeaks(XmlWriter writer, NetCdfFile file)
        {
            NetCdfVariable retention = file.Variable("peak_retention_time");
            if (retention == null || retention.Numbers.Length == 0)
            {
                return;
            }
            double toMinutes = (Text(file, "retention_unit") ?? "seconds").Trim().StartsWith("min", StringComparison.OrdinalIgnoreCase) ? 1.0 : 1.0 / 60.0;
            string[] names = file.Variable("peak_name") != null ? file.Variable("peak_name").Strings : new string[0];
            double[] heights = file.Variable("peak_height") != null ? file.Variable("peak_height").Numbers : new double[0];
            double[] areas = file.Variable("peak_area") != null ? file.Variable("peak_area").Numbers : new double[0];
            writer.WriteStartElement("peaktable", GamlNamespace);
            writer.WriteAttributeString("name", "Peaks");
            for (int i = 0; i < retention.Numbers.Length; i++)
            {
                writer.WriteStartElement("peak", GamlNamespace);
                writer.WriteAttributeString("number", (i + 1).ToString(CultureInfo.InvariantCulture));
                if (i < names.Length && names[i].Length > 0)
                {
                    writer.WriteAttributeString("name", names[i]);
                }
                if (i < areas.Length)
                {
                    WriteParameter(writer, "peak_area", new[] { areas[i] });
                }
                writer.WriteElementString("peakXvalue", GamlNamespace, XmlConvert.ToString(retention.Numbers[i] * toMinutes));
                writer.WriteElementString("peakYvalue", GamlNamespace, XmlConvert.ToString(i < heights.Length ? heights[i] : 0.0));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteParameter(XmlWriter writer, string name, object value)
        {
            writer.WriteStartElement("parameter", GamlNamespace);
            writer.WriteAttributeString("group", "AIA");
            writer.WriteAttributeString("name", name);
            writer.WriteAttributeString("label", name);
            var numbers = value as double[];
            writer.WriteString(numbers != null ? string.Join(" ", numbers.Select(XmlConvert.ToString)) : Convert.ToString(value, CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        private static void WriteValues(XmlWriter writer, double[] values)
        {
            var bytes = new byte[values.Length * 8];
            for (int i = 0; i < values.Length; i++)
            {
                byte[] item = BitConverter.GetBytes(values[i]);
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(item);
                }
                Array.Copy(item, 0, bytes, i * 8, 8);
            }
            writer.WriteStartElement("values", GamlNamespace);
            writer.WriteAttributeString("format", "FLOAT64");
            writer.WriteAttributeString("byteorder", "INTEL");
            writer.WriteAttributeString("numvalues", values.Length.ToString(CultureInfo.InvariantCulture));
            writer.WriteString(Convert.ToBase64String(bytes));
            writer.WriteEndElement();
        }

        /// <summary>A text global attribute, or a character variable's text; null where absent or empty.</summary>
        private static string Text(NetCdfFile file, string name)
        {
            object value;
            string text = file.Attributes.TryGetValue(name, out value) ? value as string : null;
            if (text == null && file.Variable(name) != null)
            {
                text = file.Variable(name).Values as string;
            }
            text = text == null ? null : text.TrimEnd('\0', ' ');
            return string.IsNullOrEmpty(text) ? null : text;
        }

        /// <summary>A number from a scalar variable or a global attribute.</summary>
        private static double Number(NetCdfFile file, string name, double fallback)
        {
            NetCdfVariable variable = file.Variable(name);
            if (variable != null && variable.Numbers.Length > 0)
            {
                return variable.Numbers[0];
            }
            object value;
            var numbers = file.Attributes.TryGetValue(name, out value) ? value as double[] : null;
            return numbers != null && numbers.Length > 0 ? numbers[0] : fallback;
        }

        /// <summary>AIA time stamps: YYYYMMDDhhmmss, optionally followed by the offset ±hhmm.</summary>
        private static bool TryParseStamp(string stamp, out DateTimeOffset value)
        {
            value = default(DateTimeOffset);
            if (stamp == null || stamp.Length < 14)
            {
                return false;
            }
            DateTime local;
            if (!DateTime.TryParseExact(stamp.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out local))
            {
                return false;
            }
            TimeSpan offset = TimeSpan.Zero;
            string zone = stamp.Substring(14).Trim();
            if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-'))
            {
                offset = new TimeSpan(int.Parse(zone.Substring(1, 2), CultureInfo.InvariantCulture), int.Parse(zone.Substring(3, 2), CultureInfo.InvariantCulture), 0);
                if (zone[0] == '-')
                {
                    offset = offset.Negate();
                }
            }
            value = new DateTimeOffset(local, offset);
            return true;
        }
    }
}
