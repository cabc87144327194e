// Part of the DS2KRIOLib stand-in: reading the stand-in raw data files by identifier
// ("<file>!<sample>,<injection>,<channel>!<data descriptor>"), shared by the raw data libraries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace DS2KRIOLib
{
    public static class RawDataStore
    {
        private const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>The file of the identifier, whose root must be <paramref name="rootName"/>.</summary>
        public static XElement Load(string identifier, string rootName)
        {
            string path = FilePart(identifier);
            if (!File.Exists(path))
                throw new COMException(string.Format(CultureInfo.InvariantCulture, "The raw data file {0} does not exist.", path), E_FAIL);
            XElement root;
            try
            {
                root = XDocument.Load(path).Root;
            }
            catch (System.Xml.XmlException e)
            {
                throw new COMException(string.Format(CultureInfo.InvariantCulture, "{0} is not a {1} file: {2}", Path.GetFileName(path), rootName, e.Message), E_FAIL);
            }
            if (root == null || root.Name.LocalName != rootName)
                throw new COMException(string.Format(CultureInfo.InvariantCulture, "{0} is not a {1} file.", Path.GetFileName(path), rootName), E_FAIL);
            return root;
        }

        /// <summary>The root opened for the identifier.</summary>
        public static XElement Opened(IDictionary<string, XElement> open, string identifier)
        {
            XElement root;
            if (!open.TryGetValue(identifier, out root))
                throw new COMException("The raw data is not open.", E_FAIL);
            return root;
        }

        /// <summary>The element of that name for the identifier's data descriptor.</summary>
        public static XElement Select(XElement root, string name, string identifier)
        {
            string descriptor = Descriptor(identifier);
            XElement element = root.Elements(name).FirstOrDefault(e => string.Equals((string)e.Attribute("descriptor") ?? string.Empty, descriptor, StringComparison.OrdinalIgnoreCase));
            if (element == null)
                throw new COMException(string.Format(CultureInfo.InvariantCulture, "The raw data holds no {0} for \"{1}\".", name, descriptor), E_FAIL);
            return element;
        }

        public static double Attribute(XElement element, string name, double defaultValue)
        {
            var attribute = element.Attribute(name);
            return attribute == null ? defaultValue : double.Parse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static double[] Numbers(string text)
        {
            return Tokens(text).Select(t => double.Parse(t, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>Points written as "x,y" pairs.</summary>
        public static RawDataPointsClass Pairs(string text)
        {
            var pairs = Tokens(text).Select(t => t.Split(',')).ToArray();
            if (pairs.Any(p => p.Length != 2))
                throw new COMException("A point is not written as \"x,y\".", E_FAIL);
            return new RawDataPointsClass(
                pairs.Select(p => double.Parse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray(),
                pairs.Select(p => double.Parse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray());
        }

        /// <summary>Spectra written as &lt;Spectrum time="seconds"&gt; elements of "wavelength,value" pairs.</summary>
        public static RawDataSpectraClass Spectra(XElement spectra)
        {
            return new RawDataSpectraClass(spectra.Elements("Spectrum").Select(s => new KeyValuePair<double, IRawDataTrace>(
                Attribute(s, "time", 0), new RawDataTraceClass(Pairs(s.Value), 1))));
        }

        private static string FilePart(string identifier)
        {
            int end = identifier.IndexOf('!');
            string path = end < 0 ? identifier : identifier.Substring(0, end);
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static string Descriptor(string identifier)
        {
            string[] parts = identifier.Split('!');
            return parts.Length < 3 ? string.Empty : parts[2];
        }

        private static IEnumerable<string> Tokens(string text)
        {
            return (text ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
