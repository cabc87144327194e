/*
 * Turns PrinterSettings into a base64 string and back, by writing a fixed sequence of fields with
 * BinaryWriter and reading them with BinaryReader in the same order. A leading format version
 * guards the layout. An IsValid flag decides whether the default page's settings follow.
 * PrinterSettingsCloner reuses the round trip to make an independent copy.
 */
using System;
using System.Drawing.Printing;
using System.IO;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>
    /// Printer settings as a base64 text (electronic reports keep the settings they were printed with):
    /// the printer, copies, collation, duplex, page range and, where the printer is known (its page settings
    /// can be read only then), the default page's orientation, colour, paper and margins.
    /// </summary>
    public static class PrinterSettingsSerializer
    {
        /// <summary>
        /// Written first and checked first when reading; any change to the field order on either
        /// side has to change this value and both methods together.
        /// </summary>
        private const int FormatVersion = 1;

        public static string ConvertToBase64(PrinterSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(FormatVersion);
                writer.Write(settings.PrinterName ?? string.Empty);
                // Copies is written as a short, which is why the reader reads it with ReadInt16.
                writer.Write(settings.Copies);
                writer.Write(settings.Collate);
                writer.Write((int)settings.Duplex);
                writer.Write((int)settings.PrintRange);
                writer.Write(settings.FromPage);
                writer.Write(settings.ToPage);
                // The flag records whether the page section follows. When the printer is not
                // valid, the stream ends here.
                writer.Write(settings.IsValid);
                if (!settings.IsValid)
                {
                    writer.Flush();
                    return Convert.ToBase64String(stream.ToArray());
                }

                PageSettings page = settings.DefaultPageSettings;
                writer.Write(page.Landscape);
                writer.Write(page.Color);
                // The paper name, kind, width and height are written separately, so the reader can
                // rebuild the PaperSize and restore its kind through RawKind.
                writer.Write(page.PaperSize.PaperName ?? string.Empty);
                writer.Write((int)page.PaperSize.Kind);
                writer.Write(page.PaperSize.Width);
                writer.Write(page.PaperSize.Height);
                writer.Write(page.Margins.Left);
                writer.Write(page.Margins.Right);
                writer.Write(page.Margins.Top);
                writer.Write(page.Margins.Bottom);
                writer.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// A null string throws ArgumentNullException and text that is not base64 throws
        /// FormatException, both from Convert.FromBase64String. A different leading version also
        /// throws FormatException.
        /// </summary>
        public static PrinterSettings ConvertFromBase64(string base64)
        {
            using (var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(base64))))
            {
                if (reader.ReadInt32() != FormatVersion)
                    throw new FormatException("Unknown printer settings format.");

                var settings = new PrinterSettings();
                string printerName = reader.ReadString();
                // An empty stored name leaves the new PrinterSettings on the machine's default
                // printer.
                if (printerName.Length > 0)
                    settings.PrinterName = printerName;
                settings.Copies = reader.ReadInt16();
                settings.Collate = reader.ReadBoolean();
                settings.Duplex = (Duplex)reader.ReadInt32();
                settings.PrintRange = (PrintRange)reader.ReadInt32();
                settings.FromPage = reader.ReadInt32();
                settings.ToPage = reader.ReadInt32();
                // The page section is skipped when it was not written, and also when the named
                // printer is not valid on this machine; in both cases the settings are returned
                // without page values.
                if (!reader.ReadBoolean() || !settings.IsValid)
                    return settings;

                PageSettings page = settings.DefaultPageSettings;
                page.Landscape = reader.ReadBoolean();
                page.Color = reader.ReadBoolean();
                string paperName = reader.ReadString();
                var paperKind = (PaperKind)reader.ReadInt32();
                int width = reader.ReadInt32();
                int height = reader.ReadInt32();
                page.PaperSize = new PaperSize(paperName, width, height) { RawKind = (int)paperKind };
                // The four values are read in the order left, right, top, bottom, which is both
                // the writing order and the Margins constructor's parameter order.
                page.Margins = new Margins(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
                return settings;
            }
        }
    }

    /// <summary>Copies printer settings so that changes to the copy leave the original as it is.</summary>
    public static class PrinterSettingsCloner
    {
        /// <summary>
        /// The copy holds only the fields the serializer writes. When the source printer is not
        /// valid, no page settings are carried over.
        /// </summary>
        public static PrinterSettings ClonePrinterSettings(PrinterSettings settings)
        {
            return PrinterSettingsSerializer.ConvertFromBase64(PrinterSettingsSerializer.ConvertToBase64(settings));
        }
    }
}
