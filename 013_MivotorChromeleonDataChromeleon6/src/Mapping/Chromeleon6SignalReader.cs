using System;
using System.Diagnostics;
using System.IO;
using CM6SDKLib;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    class Chromeleon6SignalReader : SignalReaderBaseWithPoints
    {
        private readonly string m_Channel;

        private string Channel { get { return m_Channel; } }

        /// <summary>
        /// Reads metadata and all data points eagerly. The raw-data COM object is released in the
        /// finally block on both success and failure.
        /// </summary>
        public Chromeleon6SignalReader(ICmObjLocation rawFileDir, CmRawDataReadMode readMode)
        {
            ICmRawData rawFile = null;

            try
            {
                if (rawFileDir == null)
                {
                    throw new ArgumentNullException("rawFileDir");
                }

                // The channel is read before RawData() is called because metadata mapping needs
                // it.
                m_Channel = rawFileDir.Channel;

                rawFile = rawFileDir.RawData();
                rawFile.ReadMode = readMode;

                InitMetadata(rawFile);
                ExtractDataPointsAndComputeStatisticalValues(rawFile);
            }
            catch (Exception ex)
            {
                // The warning is traced and the exception rethrown unchanged. This includes the
                // ArgumentNullException for a null rawFileDir.
                Trace.TraceWarning("Chromeleon6SignalReader Constructor Exception:\r\n" + ex.Message);
                throw;
            }
            finally
            {
                MappingHelper.SafeReleaseComObject(rawFile);
            }
        }

        private void InitMetadata(ICmRawData rawFile)
        {
            SignalMapper.MapMetadata(rawFile, Channel, WritableMetadata);
        }

        private void ExtractDataPointsAndComputeStatisticalValues(CM6SDKLib.ICmRawData rawFile)
        {
            // Supported file format versions are decoded from the raw byte array. Any other
            // version falls back to points decoded by the SDK.
            if (Chromeleon6RawDataDecoder.IsSupportedFileFormatVersion(rawFile.FileFormatVersion))
            {
                ExtractDataPointsFromCm6BinaryData(rawFile);
            }
            else
            {
                ExtractDataPointsFromSdkDecodedDataPoints(rawFile);
            }

            //fill in specific StatisticalValues, scale them and make them readonly
            InitStatisticalValuesAndCheckPoints();
        }

        /// <summary>
        /// one BS-point is inserted just before and one right after the actual data-points (data coming from SDK is the difference
        /// between these two extra points)
        /// </summary>
        private void ExtractDataPointsFromSdkDecodedDataPoints(ICmRawData rawFile)
        {
            //We need exactly two additional points before and after the TimeStart and TimeEnd,
            //as mentioned above. We are adding one second extra before and one second extra after
            //to make sure that we cover the requirement.
            const int extraTimeInSeconds = 1;
            // For example, with TimeStart 0.5 and TimeEnd 10 the requested range is -0.5 to 11.
            double timeStart = rawFile.TimeStart - extraTimeInSeconds;
            double timeEnd = rawFile.TimeEnd + extraTimeInSeconds;

            int resultNoPoints;
            double[] resultTime;
            double[] resultValue;
            rawFile.GetRawDataRange(
                out resultNoPoints, out resultTime, out resultValue,
                timeStart, timeEnd);

            double[] rawFileTime = resultTime;
            double[] rawFileValue = resultValue;

            // The rawdata can be null if:
            // 1) it is compressed.
            // 2) the file does not exist.
            if (rawFileTime == null || rawFileValue == null ||
                rawFileTime.Length != rawFileValue.Length)
            {
                //No valid raw-data found
                throw new InvalidDataException(Resources.ErrorInvalidRawDataPoints);
            }

            // resultNoPoints drives the loop, while the check above compares only the two array
            // lengths with each other.
            DataPointListCapacity = resultNoPoints;
            DataPoint p = new DataPoint();
            for (int i = 0; i < resultNoPoints; i++)
            {
                p.X = rawFileTime[i];
                p.Y = rawFileValue[i];
                DataPoints.Add(p);
            }
        }

        private void ExtractDataPointsFromCm6BinaryData(ICmRawData rawFile)
        {
            byte[] data = rawFile.ByteArray;
            var decoder = new Chromeleon6RawDataDecoder(new BinaryReader(new MemoryStream(data)));

            //set capacity to prevent redundant memory allocation time
            DataPointListCapacity = decoder.NumberOfPointsHint;

            // The first point is always added before any end-of-data check, and the last point
            // read is added before the loop stops.
            decoder.MoveToFirstPoint();

            do
            {
                DataPoints.Add(decoder.CurrentPoint);
                decoder.ReadNextPoint();
            } while (!decoder.IsEndOfDataPoints);
        }
    }
}
