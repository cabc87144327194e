/*
 * Holds the metadata for MS raw data as a serializable data contract and writes it to a hash
 * writer. The two enum values live in serialization adapters that their properties create on first
 * write, so a missing adapter reads back as a fixed default. Most fields carry the condition
 * "!SerializeForDatabase", while the name, the structured metadata and the hold periods carry
 * none. The copy constructor, which Clone also uses, rebuilds the metadata list from new
 * MetadataItem copies. It puts the source's HoldPeriod elements into a new list and takes the
 * source's extension data object by reference.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.RawData.MS
{
	[CmDataContract("MSRawMetadata")]
	public class MSRawMetadataDatabasePart : ICmExtensibleDataObject, IHashable
	{
		#region Fields

		[CmDataMemberAttribute("Name")]
		private string m_Name;

		[CmDataMemberAttribute("RawSpectraKind", Condition = "!SerializeForDatabase")]
		private EnumSerializationAdapter<RawSpectraKind> m_RawSpectraKind;
		/// <summary>
		/// A null adapter reads as UnknownEnumValue. The setter creates the adapter on the first
		/// write and afterwards changes its Value in place.
		/// </summary>
		public RawSpectraKind RawSpectraKind
		{
			get
			{
				if (m_RawSpectraKind == null)
					return RawSpectraKind.UnknownEnumValue;
				return m_RawSpectraKind.Value;
			}
			set
			{
				if (m_RawSpectraKind == null)
					m_RawSpectraKind = new EnumSerializationAdapter<RawSpectraKind>(value);
				else
					m_RawSpectraKind.Value = value;
			}
		}

		[CmDataMemberAttribute("IsTimeContinuous", Condition = "!SerializeForDatabase")]
		private bool m_IsTimeContinuous;

		[CmDataMemberAttribute("IsFinished", Condition = "!SerializeForDatabase")]
		private bool m_IsFinished;

		[CmDataMemberAttribute("DetectorType", Condition = "!SerializeForDatabase")]
		private EnumSerializationAdapter<DetectorType> m_DetectorType;
		/// <summary>
		/// Same lazy adapter pattern as RawSpectraKind, except that a null adapter reads as Mass.
		/// </summary>
		public DetectorType DetectorType
		{
			get
			{
				if (m_DetectorType == null)
					return DetectorType.Mass;
				return m_DetectorType.Value;
			}
			set
			{
				if (m_DetectorType == null)
					m_DetectorType = new EnumSerializationAdapter<DetectorType>(value);
				else
					m_DetectorType.Value = value;
			}
		}

		[CmDataMemberAttribute("DetectorDevice", Condition = "!SerializeForDatabase")]
		private string m_DetectorDevice;

		[CmDataMemberAttribute("DriverId", Condition = "!SerializeForDatabase")]
		private string m_DriverId;

		/// <summary>
		/// KnownType names MetadataItem because the list is typed by the interface, and the copy
		/// code only ever stores MetadataItem instances.
		/// </summary>
		[CmDataMemberAttribute("StructuredSpectrumMetadata", KnownType = typeof(MetadataItem))]
		private List<IMetadataItem> m_StructuredSpectrumMetadata;

		[CmDataMemberAttribute("HoldPeriods", KnownType = typeof(HoldPeriod))]
		private List<HoldPeriod> m_HoldPeriods;

		#endregion

		#region Constructors

		/// <summary>
		/// Going through the properties rather than the fields makes sure both adapters exist. Both
		/// flags start as true, and both lists start empty, not null.
		/// </summary>
		public MSRawMetadataDatabasePart()
		{
			RawSpectraKind = RawSpectraKind.UnknownEnumValue;
			m_IsTimeContinuous = true;
			m_IsFinished = true;
			DetectorType = DetectorType.Mass;

			InitStructuredSpectrumMetadataList(null);
			InitHoldPeriodList();
		}

		public MSRawMetadataDatabasePart(MSRawMetadataDatabasePart source)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			
			// Reading through the source's properties means a source with null adapters still
			// gives this copy adapters holding the default values.
			RawSpectraKind = source.RawSpectraKind;
			m_IsTimeContinuous = source.IsTimeContinuous;
			m_Name = source.Name;
			m_IsFinished = source.IsFinished;

			DetectorType = source.DetectorType;
			m_DetectorDevice = source.DetectorDevice;
			m_DriverId = source.DriverId;

			// Here m_StructuredSpectrumMetadata is still null, so the init method allocates a list
			// sized to the source and fills it with copies of each item.
			InitStructuredSpectrumMetadataList(source.m_StructuredSpectrumMetadata);

			// HoldPeriods returns null only when the source's list is null. In that case the copy
			// gets a fresh empty list.
			if (source.HoldPeriods == null)
			{
				InitHoldPeriodList();
			}
			else
			{
				m_HoldPeriods = new List<HoldPeriod>(source.HoldPeriods);
			}

			// The extension data is shared by reference, not copied, and it is assigned only when
			// the source has some.
			CmExtensionDataObject sourceExtData = ((ICmExtensibleDataObject) source).ExtensionData;
			if (sourceExtData != null)
				((ICmExtensibleDataObject) this).ExtensionData = sourceExtData;
		}

		#endregion

		#region Properties

		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		public bool IsTimeContinuous
		{
			get
			{
				return m_IsTimeContinuous;
			}
			set
			{
				m_IsTimeContinuous = value;
			}
		}

		public bool IsFinished
		{
			get
			{
				return m_IsFinished;
			}
			set
			{
				m_IsFinished = value;
			}
		}

		public string DetectorDevice
		{
			get
			{
				return m_DetectorDevice;
			}
			set
			{
				m_DetectorDevice = value;
			}
		}

		public string DriverId
		{
			get
			{
				return m_DriverId;
			}
			set
			{
				m_DriverId = value;
			}
		}
		
		/// <summary>
		/// This never returns null, because a missing list is created first. The wrapper is live,
		/// so items added later through AddToStructuredSpectrumMetadata appear in it.
		/// </summary>
		public ReadOnlyCollection<IMetadataItem> StructuredSpectrumMetadata
		{
			get
			{
				if (m_StructuredSpectrumMetadata == null)
					InitStructuredSpectrumMetadataList(null);

				return m_StructuredSpectrumMetadata.AsReadOnly();
			}
		}

		/// <summary>
		/// Unlike StructuredSpectrumMetadata, this passes a null list through as null instead of
		/// creating one.
		/// </summary>
		public ReadOnlyCollection<HoldPeriod> HoldPeriods
		{
			get
			{
				if (m_HoldPeriods == null)
					return null;

				return m_HoldPeriods.AsReadOnly();
			}
		}

		#endregion

		#region Methods

		public void AddToStructuredSpectrumMetadata(IMetadataItem item)
		{
			if (m_StructuredSpectrumMetadata == null)
				InitStructuredSpectrumMetadataList(null);

			m_StructuredSpectrumMetadata.Add(item);
		}

		#region ICloneable Members

		public virtual object Clone()
		{
			MSRawMetadataDatabasePart clone = new MSRawMetadataDatabasePart(this);
			return clone;
		}

		#endregion

		/// <summary>
		/// This returns the raw adapter, which is null if DetectorType was never set.
		/// </summary>
		internal EnumSerializationAdapter<DetectorType> DetectorTypeSerializationAdapter { get { return m_DetectorType; } }

		#endregion

		#region Private Methods

		/// <summary>
		/// An existing list is reused and cleared, not replaced. With null input the result is an
		/// empty list, and each source item otherwise becomes a new MetadataItem.
		/// </summary>
		private void InitStructuredSpectrumMetadataList(ICollection<IMetadataItem> sourceItems)
		{
			if (m_StructuredSpectrumMetadata == null)
			{
				if (sourceItems == null)
					m_StructuredSpectrumMetadata = new List<IMetadataItem>();
				else
					m_StructuredSpectrumMetadata = new List<IMetadataItem>(sourceItems.Count);
			}
			else
			{
				m_StructuredSpectrumMetadata.Clear();
			}
			if (sourceItems != null)
			{
				foreach (IMetadataItem sourceItem in sourceItems)
				{
					MetadataItem newItem = new MetadataItem(sourceItem); // copy constructor copies ExtensionData
					m_StructuredSpectrumMetadata.Add(newItem);
				}
			}
		}

		private void InitHoldPeriodList()
		{
			if (m_HoldPeriods == null)
			{
				m_HoldPeriods = new List<HoldPeriod>();
			}
		}
		#endregion

		#region ICmDataObject Members

		public CmExtensionDataObject ExtensionData
		{
			get;
			set;
		}

        #endregion

        #region IHashable Members

		/// <summary>
		/// The write order is part of the hash, so reordering these calls changes it. Name and
		/// ExtensionData are left out, so parts differing only in those hash the same. Each
		/// metadata item contributes only its ShortName.
		/// </summary>
		public void AddToHash(IHashWriter writer)
        {
			writer.WriteBool(IsTimeContinuous);
			writer.WriteBool(IsFinished);
			writer.WriteEnum(DetectorType);
			writer.WriteString(DetectorDevice);
			writer.WriteString(DriverId);
			writer.WriteEnum(RawSpectraKind);
			writer.WriteElements(StructuredSpectrumMetadata, s => s.ShortName);
			writer.WriteUnsorted(HoldPeriods);
        }

        #endregion
    }
}
