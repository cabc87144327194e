// Stands in for the file layer of the vendor raw file library (BrimerelFisher.Foundation.IO, not
// served by any registry): reads this stand-in's own raw file format.
using System;

namespace BrimerelFisher.Foundation.IO
{
    public class RawFile : IDisposable
    {
        public RawFile(string fileName)
        {
            throw new NotImplementedException();
        }

        public bool IsOpen { get; private set; }

        public bool IsError { get; private set; }

        public int ErrorCode { get; private set; }

        public string ErrorMessage { get; private set; }

        public void Close()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            Close();
        }

        public int GetPrevScanIndex(int scanNumber, ScanFilter filter)
        {
            throw new NotImplementedException();
        }

        public int GetNextScanIndex(int scanNumber, ScanFilter filter)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>Chromatogram traces: per trace the times, intensities and scan numbers of its points.</summary>
    public class ChromatogramData
    {
        public ChromatogramData(int traceCount)
        {
            PositionsArray = new double[traceCount][];
            IntensitiesArray = new double[traceCount][];
            ScanNumbersArray = new int[traceCount][];
            for (int i = 0; i < traceCount; i++)
            {
                SetReadingCount(i, 0);
            }
        }

        public int Length
        {
            get { return PositionsArray.Length; }
        }

        public double[][] PositionsArray { get; private set; }

        public double[][] IntensitiesArray { get; private set; }

        public int[][] ScanNumbersArray { get; private set; }

        /// <summary>Sizes trace <paramref name="trace"/> to <paramref name="count"/> points, keeping those it has.</summary>
        public void SetReadingCount(int trace, int count)
        {
            PositionsArray[trace] = Resize(PositionsArray[trace], count);
            IntensitiesArray[trace] = Resize(IntensitiesArray[trace], count);
            ScanNumbersArray[trace] = Resize(ScanNumbersArray[trace], count);
        }

        private static T[] Resize<T>(T[] values, int count)
        {
            var result = new T[count];
            if (values != null)
            {
                Array.Copy(values, result, Math.Min(count, values.Length));
            }
            return result;
        }
    }
}
