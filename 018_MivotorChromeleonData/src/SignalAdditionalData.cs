/*
 * Holds extra per-signal data: smoothing and MS extraction parameters, two identifiers, metadata
 * items and signal events. ReadFrom and WriteTo exchange four of these under the same named keys,
 * while the two list fields carry their own data-member attributes. A flag records that the object
 * needs writing to the database. Reading from a source or marking the object dirty raises that
 * flag, and no member here clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class SignalAdditionalData : ICmSerializable, ICmExtensibleDataObject, IHashable
	{
		private const string SmoothingSerializationKey = "Smoothing";
		[Mivotor.Common.Serialization.CmDataMember(MemberName = MetadataItemsSerializationKey)]
		private List<MetadataItem> m_MetadataItems;
		private const string MsSignalExtractionParametersSerializationKey = "MSSignalExtractionParameters";
		private const string ComponentCopiedIdSerializationKey = "ComponentKey";
		private const string TraceIdSerializationKey = "TraceKey";
		private const string MetadataItemsSerializationKey = "MetadataItems";
		
		private const string SignalEventsSerializationKey = "SignalEvents";
		

		private bool m_IsDirty = false;
		private MSSignalExtractionParameters m_MsSignalExtractionParameters;
		private SmoothingParameters m_SmoothingParameters;
		private Guid? m_ComponentCopiedId;
		private Guid? m_TraceId;
		[Mivotor.Common.Serialization.CmDataMember(MemberName = SignalEventsSerializationKey, IsRequired = false, KnownType = typeof(SignalEvent))]
		private List<SignalEvent> m_SignalEvents;

		internal bool IsSerializationToDatabaseRequired { get; private set; }

		public SignalAdditionalData()
		{
			IsSerializationToDatabaseRequired = false;

			SubscribeToEvents();
		}

		/// <summary>
		/// Copies five values. The SignalEvents list is shared with other, not duplicated.
		/// MetadataItems, IsDirty and ExtensionData keep their defaults.
		/// </summary>
		public SignalAdditionalData(SignalAdditionalData other)
		{
			this.IsSerializationToDatabaseRequired = other.IsSerializationToDatabaseRequired;
			this.m_MsSignalExtractionParameters = other.m_MsSignalExtractionParameters;
			this.m_SmoothingParameters = other.SmoothingParameters;
			this.m_ComponentCopiedId = other.ComponentCopiedId;
			this.m_TraceId = other.TraceId;
			this.m_SignalEvents = other.SignalEvents;
		}


		/// <summary>
		/// Built on first call and then reused. It lists the types the serializer may meet in this
		/// object. The class attribute refers to GetKnownTypes by name, so renaming the method
		/// breaks that link.
		/// </summary>
		private static List<Type> s_KnownTypeList;
		private static IEnumerable<Type> GetKnownTypes()
		{
			if (s_KnownTypeList == null)
			{
				s_KnownTypeList = new List<Type>
				{
					typeof(MetadataItem),
					typeof(MSSignalExtractionParameters),
					typeof(SmoothingParameters),
					typeof(SignalEvent)
				};
			}
			return s_KnownTypeList;
		}

		#region ICmSerializable Members
		/// <summary>
		/// Walks the named sub-sources and sets each matching property. Unknown names are skipped,
		/// and absent keys leave the current value. Afterwards the object is marked as needing
		/// database serialization.
		/// </summary>
		public void ReadFrom(ICmSerializationSource source)
		{
			UnsubscribeFromEvents();

			var subSources = source.SubSources;
			foreach (var subSource in subSources)
			{
				if (subSource.Name == SmoothingSerializationKey)
				{
					SmoothingParameters = subSource.ReadKnownObject<SmoothingParameters>(String.Empty, true);
				}
				else if (subSource.Name == MsSignalExtractionParametersSerializationKey)
				{
					MsSignalExtractionParameters = subSource.ReadKnownObject<MSSignalExtractionParameters>(String.Empty, true);
				}
				else if (subSource.Name == ComponentCopiedIdSerializationKey)
				{
					ComponentCopiedId = subSource.ReadKnownObject<Guid?>(String.Empty, true);
				}
				else if (subSource.Name == TraceIdSerializationKey)
				{
					TraceId = subSource.ReadKnownObject<Guid?>(String.Empty, false);
				}
			}

			SubscribeToEvents();
			IsSerializationToDatabaseRequired = true;
		}

		public void WriteTo(ICmSerializationTarget target)
		{
			// When the SerializeWholeSignal condition is defined, nothing is written. Otherwise
			// the four keyed values go out under the names ReadFrom expects.
			var wholeSignalAsked = (target.Conditions.GetDefinedValue("SerializeWholeSignal") != null);

			if (!wholeSignalAsked)
			{
				target.WriteObject(SmoothingSerializationKey, m_SmoothingParameters);
				target.WriteObject(MsSignalExtractionParametersSerializationKey, m_MsSignalExtractionParameters);
				target.WriteObject(ComponentCopiedIdSerializationKey, m_ComponentCopiedId);
				target.WriteObject(TraceIdSerializationKey, m_TraceId);
			}
		}
		#endregion

		#region ICmExtensibleDataObject Members
		public CmExtensionDataObject ExtensionData { get; set; }
		#endregion


		#region IHashable Members
		/// <summary>
		/// Adds nothing, so instances contribute nothing to a hash, whatever their contents.
		/// </summary>
		public void AddToHash(IHashWriter writer)
		{
		}
		#endregion

		/// <summary>
		///  Indicates whether the object has been modified (and it's state is not persisted to the database)
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return m_IsDirty;
			}
			// Setting true also raises IsSerializationToDatabaseRequired; setting false leaves
			// that flag as it is.
			internal set
			{
				m_IsDirty = value;
				if (m_IsDirty)
				{
					IsSerializationToDatabaseRequired = true;
				}
			}
		}

		public MSSignalExtractionParameters MsSignalExtractionParameters
		{
			get
			{
				return m_MsSignalExtractionParameters;
			}
			internal set
			{
				m_MsSignalExtractionParameters = value;
			}
		}

		public SmoothingParameters SmoothingParameters
		{
			get
			{
				return m_SmoothingParameters;
			}
			internal set
			{
				m_SmoothingParameters = value;
			}
		}

		public Guid? ComponentCopiedId
		{
			get
			{
				return m_ComponentCopiedId;
			}
			internal set
			{
				m_ComponentCopiedId = value;
			}
		}

		public Guid? TraceId
		{
			get
			{
				return m_TraceId;
			}
			internal set
			{
				m_TraceId = value;
			}
		}

		public List<MetadataItem> MetadataItems
		{
			get { return m_MetadataItems; }
			internal set { m_MetadataItems = value; }
		}

		public List<SignalEvent> SignalEvents
		{
			get { return m_SignalEvents; }
			internal set { m_SignalEvents = value; }
		}


		private void UnsubscribeFromEvents()
		{
		}

		private void SubscribeToEvents()
		{

		}

		/// <summary>
		/// Any property change marks the object dirty, and so also requires database serialization.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			IsDirty = true;
		}
	}
}
