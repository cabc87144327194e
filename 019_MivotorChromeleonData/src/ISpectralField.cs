using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Interface of a dats src spectral field
	/// </summary>
	public interface ISpectralField : IDataItem, INotifyPropertyChanged, ISerializableBinaryData
	{
		/// <summary>
		/// Gets spectral field meta data.
		/// </summary>
		ISpectralFieldMetadata Metadata { get; }

		/// <summary>
		/// Gets the list of retention time. This list will hold the archived
		/// retention times for the stored spectral field data.
		/// </summary>
		/// <value>The retention time list.</value>
		List<double> RetentionTimes { get; }
		
		/// <summary>
		/// Gets the encoded spectrum at index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns></returns>
		byte[] GetSpectrum(int index);

		///<summary>
		///Gets a collection of encoded spectra at given indexes.
		///</summary>
		///<param name="indexes">The indexes for which to retrieve data.</param>
		///<returns></returns>
		IEnumerable<byte[]> GetSpectra(IEnumerable<int> indexes);

		///<summary>
		///Adds the spotted encoded spectrum along with its retention time to the archived data.
		///</summary>
		///<param name="data">The spectrum.</param>
		///<param name="retentionTime">The retention time of the spectrum.</param>
		void AddSpectrum(byte[] data, double retentionTime);

		/// <summary>
		/// Returns the spectral field reader.
		/// </summary>
		ISpectralFieldReader SpectralFieldReader { get; }
	}
}
