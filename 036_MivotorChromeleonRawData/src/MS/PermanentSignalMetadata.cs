/*
 * Plain record of per-signal metadata. Every member except HoldPeriods is an auto-property that
 * can be set freely, with no checks and no defaults beyond the type defaults.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Mivotor.Chromeleon.RawData.MS
{
	public class PermanentSignalMetadata
	{
		public double LegacyDetectorRangeMax { get; set; }

		public double LegacyFactor { get; set; }

		public string ChannelName { get; set; }

		public bool IsEvaluated { get; set; }

		public bool IsContinuous { get; set; }

		public bool IsVirtualChannel { get; set; }

		public bool IsOnlineExtract { get; set; }

		public IMSSignalExtractionParameters MSSignalExtractionParameters { get; set; }

		public ISmoothingParameters SmoothingParameters { get; set; }

		public Guid? ComponentCopiedId { get; set; }

		public Guid? TraceId { get; set; }

		public string Label { get; set; }

		public string User { get; set; }

		public List<IMetadataItem> MetadataItems { get; set; }

		/// <summary>
		/// Callers get only a read-only view. The backing list is created empty with the object
		/// and, being readonly, can never be swapped for another list.
		/// </summary>
		public ReadOnlyCollection<HoldPeriod> HoldPeriods { get { return m_HoldPeriods.AsReadOnly(); } }
		private readonly List<HoldPeriod> m_HoldPeriods = new List<HoldPeriod>();

		/// <summary>
		/// Unlike HoldPeriods, this collection can be replaced wholesale and starts out null.
		/// </summary>
		public ReadOnlyCollection<ISignalEvent> SignalEvents { get; set; }
	}
}
