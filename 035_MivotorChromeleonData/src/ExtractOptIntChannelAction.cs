/*
 * Holds the settings of an extract-optimum-integration-channel action: a spectral field name, a
 * source channel, a result channel and a bandwidth, plus an interpolation flag and two legacy
 * double values. Setters raise change notifications only on real changes. The display table, both
 * serialization forms, the hash, Clone and Update all cover the three names and the bandwidth. The
 * channel and field lists expose the names for lookups by the helper interfaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Serialization;
namespace Mivotor.Chromeleon.Data
{
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class ExtractOptIntChannelAction : IRCAction, IActionChannelHelper, IActionSpectralFieldHelper
	{
		private StringValue m_SpectralFieldName;
		private StringValue m_OriginalChannel;
		private StringValue m_ResultChannel;
		private int m_Bandwidth;
		private bool m_UseInterpolation;		
		private static List<Type> m_KnownTypeList;

		/// <summary>
		/// These are plain auto-properties without notification; no method here reads or writes
		/// them.
		/// </summary>
		public double LegacyDetectorRangeMax { get; set; }
		public double LegacyFactor { get; set; }

		public StringValue SpectralFieldName
		{
			get
			{
				return m_SpectralFieldName;
			}
			set
			{
				// Replaced when either side is null or the Value texts differ; an equal Value
				// keeps the old instance and raises no notification.
				if (m_SpectralFieldName == null || value == null || m_SpectralFieldName.Value != value.Value)
				{
					m_SpectralFieldName = value;
					OnPropertyChanged("SpectralFieldName");
				}
			}
		}
		public StringValue OriginalChannel
		{
			get
			{
				return m_OriginalChannel;
			}
			set
			{
				if (m_OriginalChannel == null || value == null || m_OriginalChannel.Value != value.Value)
				{
					m_OriginalChannel = value;
					OnPropertyChanged("OriginalChannel");
				}
			}
		}
		public StringValue ResultChannel
		{
			get
			{
				return m_ResultChannel;
			}
			set
			{
				if (m_ResultChannel == null || value == null || m_ResultChannel.Value != value.Value)
				{
					m_ResultChannel = value;
					OnPropertyChanged("ResultChannel");
				}
			}
		}
	
		public int Bandwidth
		{
			get
			{
				return m_Bandwidth;
			}
			set
			{				
				// Any integer is accepted, including negative values; only a change raises a
				// notification.
				if (m_Bandwidth != value)
				{
					m_Bandwidth = value;
					OnPropertyChanged("Bandwidth");
				}
			}
		}
		public bool UseInterpolation
		{
			get
			{
				return m_UseInterpolation;
			}
			set
			{
				if (m_UseInterpolation != value)
				{
					m_UseInterpolation = value;
					OnPropertyChanged("UseInterpolation");
				}
			}
		}
	
		public ExtractOptIntChannelAction()
		{
			SpectralFieldName = new StringValue();
			OriginalChannel = new StringValue();
			ResultChannel = new StringValue();
			// The zero bandwidth and the false flag equal the field defaults, so these two
			// assignments raise no notification.
			Bandwidth = 0;
			UseInterpolation = false;
		}
		/// <summary>
		/// Bandwidth is the only number taken; UseInterpolation keeps its default false.
		/// </summary>
		public ExtractOptIntChannelAction(StringValue spectralFieldName, StringValue originalChannel, StringValue resultChannel,  int bandwidth)
		{
			SpectralFieldName = spectralFieldName;
			OriginalChannel = originalChannel;
			ResultChannel = resultChannel;			
			Bandwidth = bandwidth;			
		}
		private static IEnumerable<Type> GetKnownTypes()
		{
			// The list is built on the first call, and that same static list is returned
			// afterwards.
			if (m_KnownTypeList == null)
			{
				m_KnownTypeList = new List<Type>();

				m_KnownTypeList.Add(typeof(StringValue));
			}
			return m_KnownTypeList;
		}
		public override StringValue Name
		{
			get
			{
				return new StringValue(new TypeString(255, ProcessingMethodResources.IRCActionName_ExtractOptimumIntegrationChannel, false, true, false));
			}
		}
		public override IRCActionType ActionType
		{
			get
			{
				return IRCActionType.ExtractOptInt;
			}
		}
		public override OrderedDictionary DisplayProperties
		{
			get
			{
				OrderedDictionary orderedDictionary = new OrderedDictionary();
				// The table has four entries in this order: spectral field, source channel, result
				// channel, bandwidth.
				orderedDictionary.Add(ProcessingMethodResources.IRC_SpectralFieldName, new IRCDisplayProperties(SpectralFieldName));
				orderedDictionary.Add(ProcessingMethodResources.IRC_OriginalChannel, new IRCDisplayProperties(OriginalChannel));
				orderedDictionary.Add(ProcessingMethodResources.IRC_ResultChannel, new IRCDisplayProperties(ResultChannel));				
				orderedDictionary.Add(ProcessingMethodResources.IRC_Bandwidth, new IRCDisplayProperties(Bandwidth));				
				return orderedDictionary;
			}
		}
		public override void WriteTo(ICmFormattedSerializationTarget target)
		{
			base.WriteTo(target);

			// Writes under resource labels, with the bandwidth as ToString text; ReadFrom reads
			// the plain form instead.
			target.WriteProperty(ProcessingMethodResources.IRC_SpectralFieldName, SpectralFieldName);

			target.WriteProperty(ProcessingMethodResources.IRC_OriginalChannel, OriginalChannel);
			target.WriteProperty(ProcessingMethodResources.IRC_ResultChannel, ResultChannel);			
			target.WriteProperty(ProcessingMethodResources.IRC_Bandwidth, Bandwidth.ToString());

		}
		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);

			// Goes through the setters, so loading raises notifications; the keys must match those
			// in the plain WriteTo below.
			SpectralFieldName = source.ReadKnownObject<StringValue>("SpectralFieldName", true);
			OriginalChannel = source.ReadKnownObject<StringValue>("OriginalChannel", true);
			ResultChannel = source.ReadKnownObject<StringValue>("ResultChannel", true);
			
			int iTemp;
			source.ReadInteger("Bandwidth", out iTemp, true);
			Bandwidth = iTemp;
			
		}

		public override void WriteTo(ICmSerializationTarget target)
		{
			base.WriteTo(target);

			target.WriteObject("SpectralFieldName", SpectralFieldName);
			target.WriteObject("OriginalChannel", OriginalChannel);
			target.WriteObject("ResultChannel", ResultChannel);			
			target.WriteInteger("Bandwidth", Bandwidth);
		
		}

		public override void AddToHash(IHashWriter writer)
		{
			// Order is name, spectral field, source channel, result channel, bandwidth; reordering
			// any of these changes the hash.
			writer.WriteObject(Name);
			writer.WriteObject(SpectralFieldName);
			writer.WriteObject(OriginalChannel);
			writer.WriteObject(ResultChannel);			
			writer.WriteInt(Bandwidth);
		}

		public override object Clone()
		{
			// All three StringValue properties must be non-null, since Clone is called on each.
			return new ExtractOptIntChannelAction(
				SpectralFieldName.Clone() as StringValue,
				OriginalChannel.Clone() as StringValue, 
				ResultChannel.Clone() as StringValue, 
				Bandwidth);
		}

		public override void Update(IRCAction other)
		{
			var eicAction = other as ExtractOptIntChannelAction;

			// Ignores null or any other action type; channel and field instances are shared with
			// the other action, not cloned.
			if (eicAction != null)
			{
				SpectralFieldName = eicAction.SpectralFieldName;
				OriginalChannel = eicAction.OriginalChannel;
				ResultChannel = eicAction.ResultChannel;				
				Bandwidth = eicAction.Bandwidth;
			}
		}

		public List<string> GetActionChannelList()
		{
			List<string> actionChannelList = new List<string>();
			// Lists the source channel, then the result channel; the spectral field name has its
			// own list below.
			actionChannelList.Add(OriginalChannel);
			actionChannelList.Add(ResultChannel);
			return actionChannelList;
		}

		public List<string> GetActionSpectralFieldList()
		{
			List<string> actionSpectralFieldList = new List<string>();
			actionSpectralFieldList.Add(SpectralFieldName);
			return actionSpectralFieldList;
		}

	}
}
