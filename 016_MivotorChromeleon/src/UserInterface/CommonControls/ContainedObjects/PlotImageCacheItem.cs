/*
 * Holds a thumbnail as PNG bytes together with the two ranges and the data update time it was
 * drawn for, and turns all of it into one byte array and back. Serialize writes each range as a
 * set flag and two doubles, then the update time as a 64-bit binary value, then the image length
 * and the image bytes. Deserialize reads the same fields in the same order, so the two must change
 * together. IsValid compares a stored entry against the current ranges and update time to tell
 * whether the image can still be used.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Mivotor.Common.Plotting;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    /// <summary>
    /// A rendered chromatogram thumbnail (as PNG bytes) with the time and signal ranges it was drawn
    /// for and the time its data was last updated; stored in the plot image cache as bytes.
    /// </summary>
    internal class PlotImageCacheItem
    {
        /// <summary>
        /// The image is encoded once here; the passed Image is neither kept nor disposed by this
        /// class.
        /// </summary>
        public PlotImageCacheItem(Image thumbnail, Range timeRange, Range signalRange, DateTime dataLastUpdated)
            : this(ToPng(thumbnail), timeRange, signalRange, dataLastUpdated)
        {
        }

        private PlotImageCacheItem(byte[] imageData, Range timeRange, Range signalRange, DateTime dataLastUpdated)
        {
            ImageData = imageData;
            TimeRange = timeRange;
            SignalRange = signalRange;
            DataLastUpdated = dataLastUpdated;
        }

        public byte[] ImageData { get; }

        public Range TimeRange { get; }

        public Range SignalRange { get; }

        public DateTime DataLastUpdated { get; }

        /// <summary>
        /// Whether the image was drawn for these ranges from data of this update time.
        /// </summary>
        public bool IsValid(Range timeRange, Range signalRange, DateTime dataLastUpdated)
        {
            // Doubles and times are compared exactly, so any change to a range bound or to the
            // update time makes the entry invalid.
            return SameRange(TimeRange, timeRange) && SameRange(SignalRange, signalRange) && DataLastUpdated == dataLastUpdated;
        }

        public byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                WriteRange(writer, TimeRange);
                WriteRange(writer, SignalRange);
                writer.Write(DataLastUpdated.ToBinary());
                // The length prefix lets Deserialize read exactly the image bytes. Example: a
                // 1000-byte PNG gives 17 + 17 + 8 + 4 + 1000 = 1046 bytes in all.
                writer.Write(ImageData.Length);
                writer.Write(ImageData);
                // Flushed so every written byte is in the stream before it is copied out.
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static PlotImageCacheItem Deserialize(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                Range timeRange = ReadRange(reader);
                Range signalRange = ReadRange(reader);
                DateTime dataLastUpdated = DateTime.FromBinary(reader.ReadInt64());
                // If the data ends early, ReadBytes returns fewer bytes instead of throwing,
                // whereas the fixed-size reads before it throw EndOfStreamException.
                byte[] imageData = reader.ReadBytes(reader.ReadInt32());
                return new PlotImageCacheItem(imageData, timeRange, signalRange, dataLastUpdated);
            }
        }

        private static bool SameRange(Range first, Range second)
        {
            return first.IsEmpty == second.IsEmpty && first.Minimum == second.Minimum && first.Maximum == second.Maximum;
        }

        private static void WriteRange(BinaryWriter writer, Range range)
        {
            // Minimum and Maximum are written even for an empty range, so every range takes the
            // same 17 bytes.
            writer.Write(!range.IsEmpty);
            writer.Write(range.Minimum);
            writer.Write(range.Maximum);
        }

        private static Range ReadRange(BinaryReader reader)
        {
            bool isSet = reader.ReadBoolean();
            double minimum = reader.ReadDouble();
            double maximum = reader.ReadDouble();
            // An unset range comes back as Range.Empty; its stored bounds are read only to move
            // past them.
            return isSet ? new Range(minimum, maximum) : Range.Empty;
        }

        private static byte[] ToPng(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
