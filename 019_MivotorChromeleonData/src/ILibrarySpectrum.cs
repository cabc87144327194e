using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;

using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// CA1710 fires because the base spectrum type is a collection of data points. The name is kept
    /// without a Collection suffix on purpose.
    /// </summary>
    [SuppressMessage( "Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "A spectrum is a list of data points" )]
    public interface ILibrarySpectrum : ISelfContainedSpectrum
    {
        /// <summary>
        /// Title, Comment, ExtremumCount, the retention indices, DetectorSerialNumber and
        /// SolventComposition can be set. The acquisition date, extraction details, original
        /// injection, instrument and method name are read-only here. Comment, ExtremumCount,
        /// KovatsIndex, RetentionIndex, SolventComposition and OriginalInjection may be null.
        /// </summary>
        string Title { get; set; }
        /// <summary>
        /// the user comments for this spectrum, could be null
        /// </summary>
        string Comment { get; set; }
        /// <summary>
        /// the number of extremum, could be null
        /// </summary>
        int? ExtremumCount { get; set; }
        /// <summary>
        /// the precise exact time that this spectrum generated
        /// </summary>
        DateTimeOffset AcquisitionDate { get; }
        /// <summary>
        /// the date when the library is extracted or imported
        /// </summary>
        DateTimeOffset ExtractDate { get; }
        /// <summary>
        /// the user who extracts this library spectrum
        /// </summary>
        string ExtractUser { get; }
        /// <summary>
        /// the original item from which this library spectrum is created, could be null
        /// </summary>
        IInjection OriginalInjection { get; }
        /// <summary>
        /// the uri for the original injection
        /// </summary>
        Uri OriginalInjectionUrl { get; }
        /// <summary>
        /// retention index for GCMS, could be null
        /// </summary>
        double? KovatsIndex { get; set; }
        /// <summary>
        /// retention index for LCMS, could be null
        /// </summary>
        double? RetentionIndex { get; set; }
        /// <summary>
        /// the detector serial number at the time of aquisition
        /// </summary>
        string DetectorSerialNumber { get; set; }
        /// <summary>
        /// the instrument configuration name at the time of aquisition
        /// </summary>
        string Instrument { get; }
        /// <summary>
        /// the instrument method name at the time of aquisition
        /// </summary>
        string InstrumentMethodName { get; }
        /// <summary>
        /// the effluent composition for LCMS, could be null
        /// </summary>
        string SolventComposition { get; set; }
    }
}
