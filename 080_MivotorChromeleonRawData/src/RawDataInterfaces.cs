// The raw data interfaces the data interfaces (019) name; 036 implements them.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.RawData
{
    public struct DataPoint
    {
    }

    public interface IDataPointList
    {
    }

    public interface IDataPointInterpolation
    {
    }

    public interface ISignalReader
    {
    }

    public interface ISignalMetadata
    {
    }

    public interface ISpectrum
    {
    }

    public interface IMassSpectrum : ISpectrum
    {
    }

    public interface ISpectralFieldReader
    {
    }

    public interface ISpectralFieldMetadata
    {
    }

    public interface ISignalExtractionParameters
    {
    }

    public interface IMSSignalExtractionParameters : ISignalExtractionParameters
    {
    }

    public class MSSignalExtractionParameters : IMSSignalExtractionParameters
    {
        public MSSignalExtractionParameters(MSTraceType traceType)
        {
            TraceType = traceType;
        }

        public MSTraceType TraceType { get; private set; }

        public string AutoFilter { get; set; }

        public double? FragmentMass { get; set; }

        public bool IncludeReference { get; set; }

        public List<MassRange> WriteableMassRanges { get; set; }
    }

    public class MassRange
    {
        public MassRange(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; private set; }

        public double High { get; private set; }
    }

    public interface ISmoothingParameters
    {
    }

    public interface IMSRawMetadata
    {
    }

    public enum SmoothingAlgorithm
    {
    }

    public enum MSTraceType
    {
        SIM
    }
}
