using Mivotor.Common;

namespace Mivotor.Chromeleon.RawData.MS
{
	/// <summary>
	/// Metadata about a MS signal stored in the database.
	/// </summary>
	public class SignalMetadataDatabasePart
	{
		#region public properties
		/// <summary>
		/// Number of transactions in the file referencing this metadata.
		/// </summary>
		public long OwnerMetadataTransactionNumber { get; set; }

		/// <summary>
		/// True if all points were recieved from the detector.
		/// </summary>
		public bool IsFinished { get; set; }

		/// <summary>
		/// Name of the signal reader that created the signal.
		/// </summary>
		public string DetectorDevice { get; set; }

		/// <summary>
		/// Id of the driver connecting the software and the detector.
		/// </summary>
		public string DriverId { get; set; }
		#endregion
	}
}
