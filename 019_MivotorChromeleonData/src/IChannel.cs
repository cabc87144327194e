using Mivotor.Chromeleon.RawData;
using System;

namespace Mivotor.Chromeleon.Data
{
	public interface IChannel
	{
		/// <summary>
		/// Gets the name of the detector channel.
		/// Detector channel names are those like "Channel 1", "Channel 2", ... "PDA 300nm", ...
		/// If there are more than two channels, then some wavelengths will have been averaged,
		/// signals like "Channel 1 800-1000nm" mean that all wavelength from 800 to 1000nm have
		/// been averaged. To be more accurate, the wavelengths between 800 and 1000 were at least
		/// slightly different and thus are not *exactly* averaged, but it is a good approximation.
		/// </summary>
		string ChannelName { get; }

		/// <summary>
		/// If this ME was created by copying another ME, this property contains that other ME's
		/// internal ID, so it can be somewhat traced back where it came from.
		/// </summary>
		Guid? ComponentCopiedId { get; } // cross references chromeleon component data item

		/// <summary>
		/// This property is primarily used for MS chromatograms. Because chromatograms in Chromleon 7 may
		/// contain several channels, each channel may pertain to another common trace, and hence the
		/// connection between the chromatogram channel and the common trace is important.
		/// </summary>
		Guid? TraceId { get; }

		/// <summary>
		/// The signal extraction parameters. This is how the ME was obtained from its source data.
		/// </summary>
		ISignalExtractionParameters SignalExtractionParameters { get; }
		/// <summary>
		/// Extraction parameters for mass spectrometry channels, next to the general ones above.
		/// </summary>
		IMSSignalExtractionParameters MSSignalExtractionParameters { get; }

		/// <summary>
		/// The parmaters used for signal smoothing. This is how the ME was exported and/or how
		/// it is to be instantiated.
		/// </summary>
		ISmoothingParameters SmoothingParameters { get; }

	}
}
