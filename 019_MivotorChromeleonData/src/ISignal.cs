using Mivotor.Chromeleon.RawData;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Interface of a data src peak signal
	/// </summary>
	public interface ISignal : IParentItem, INotifyPropertyChanged, ISerializableBinaryData
	{
		/// <summary>
		/// Reader giving access to the signal data points.
		/// </summary>
		ISignalReader SignalReader { get; }
		/// <summary>
		/// Gets the metadata of the signal.
		/// </summary>
		/// <value>The metadata.</value>
		ISignalMetadata Metadata { get; }
		/// <summary>
		/// Gets the chromatogram the signal belongs to.
		/// </summary>
		/// <value>The chromatogram.</value>
		IChromatogram Chromatogram { get; }

		/// <summary>
		/// Returns a persistent clone of this signal accessor object.
		/// </summary>
		ISignal MakePersistent();
	}
}
