/*
 * Holds the settings of an extract-from-3D processing action: a spectral field name, a result
 * channel, a scan value, a bandwidth and an interpolation flag, plus two legacy double values.
 * Setters raise change notifications only on real changes. The properties feed the display table,
 * two serialization forms, hashing, cloning, updating and two name lists. ScanValue is stored
 * under the key Wavelength in the plain form and under the scan label in the formatted one.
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
	public class ExtractFrom3DAction : IRCAction, IActionChannelHelper, IActionSpectralFieldHelper
	{
		private StringValue m_SpectralFieldName;
		private StringValue m_ResultChannel;
		private int m_ScanValue;
		private int m_Bandwidth;
		private bool m_UseInterpolation;
		private static List<Type> m_KnownTypeList;

		/// <summary>
		/// These are plain auto-properties with no notification. WriteTo, ReadFrom, Clone, Update
		/// and AddToHash here do not touch them, so a clone or a reloaded action has them at 0.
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
				// keeps the old instance silently.
				if (m_SpectralFieldName == null || value == null || m_SpectralFieldName.Value != value.Value)
				{
					m_SpectralFieldName = value;
					OnPropertyChanged("SpectralFieldName");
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
		public int ScanValue
		{
			get
			{
				return m_ScanValue;
			}
			set
			{
				// ScanValue, Bandwidth and UseInterpolation notify only on a real change and
				// accept any value, including negative numbers.
				if (m_ScanValue != value)
				{
					m_ScanValue = value;
					OnPropertyChanged("ScanValue");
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

		public ExtractFrom3DAction()
		{
			SpectralFieldName = new StringValue();
			ResultChannel = new StringValue();
			// Only ScanValue raises a notification here, moving from 0 to 200; Bandwidth and
			// UseInterpolation are set to the defaults they already hold.
			ScanValue = 200;
			Bandwidth = 0;
			UseInterpolation = false;
		}
		public ExtractFrom3DAction(StringValue spectralFieldName, StringValue resultChannel, int wavelength, int bandwidth, bool useInterpolation)
		{
			SpectralFieldName = spectralFieldName;
			ResultChannel = resultChannel;
			ScanValue = wavelength;
			Bandwidth = bandwidth;
			UseInterpolation = useInterpolation;
		}
		private static IEnumerable<Type> GetKnownTypes()
		{
			if (m_KnownTypeList == null)
			{
				// The list is built on the first call, and that same static list is returned
				// afterwards.
				m_KnownTypeList = new List<Type>();

				m_KnownTypeList.Add(typeof(StringValue));
			}
			return m_KnownTypeList;
		}
		public override StringValue Name
		{
			get
			{
				return new StringValue(new TypeString(255, ProcessingMethodResources.IRCActionName_ExtractFrom3D, false, true, false));
			}
		}
		public override IRCActionType ActionType
		{
			get
			{
				return IRCActionType.ExtractFrom3D;
			}
		}
		public override OrderedDictionary DisplayProperties
		{
			get
			{
				OrderedDictionary orderedDictionary = new OrderedDictionary();
				orderedDictionary.Add(ProcessingMethodResources.IRC_SpectralFieldName, new IRCDisplayProperties(SpectralFieldName));
				orderedDictionary.Add(ProcessingMethodResources.IRC_ResultChannel, new IRCDisplayProperties(ResultChannel));
				// The table has five entries in this order: field, result channel, scan,
				// bandwidth, interpolation.
				orderedDictionary.Add(ProcessingMethodResources.IRC_Scan, new IRCDisplayProperties(ScanValue));
				orderedDictionary.Add(ProcessingMethodResources.IRC_Bandwidth, new IRCDisplayProperties(Bandwidth));
				orderedDictionary.Add(ProcessingMethodResources.IRC_UseInterpolation, new IRCDisplayProperties(UseInterpolation));
				return orderedDictionary;
			}
		}
		public override void WriteTo(ICmFormattedSerializationTarget target)
		{
			base.WriteTo(target);

			target.WriteProperty(ProcessingMethodResources.IRC_SpectralFieldName, SpectralFieldName);
			target.WriteProperty(ProcessingMethodResources.IRC_ResultChannel, ResultChannel);
			// The formatted form writes the numbers and the flag as ToString text under resource
			// labels; ReadFrom does not read this form.
			target.WriteProperty(ProcessingMethodResources.IRC_Scan, ScanValue.ToString());
			target.WriteProperty(ProcessingMethodResources.IRC_Bandwidth, Bandwidth.ToString());
			target.WriteProperty(ProcessingMethodResources.IRC_UseInterpolation, UseInterpolation.ToString());
		}
		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);

			SpectralFieldName = source.ReadKnownObject<StringValue>("SpectralFieldName", true);
			ResultChannel = source.ReadKnownObject<StringValue>("ResultChannel", true);

			int iTemp;
			// The key is Wavelength, matching what the plain WriteTo writes for ScanValue; one
			// variable is reused for both integers.
			source.ReadInteger("Wavelength", out iTemp, true);
			ScanValue = iTemp;
			source.ReadInteger("Bandwidth", out iTemp, true);
			Bandwidth = iTemp;
			bool bTemp;
			source.ReadBoolean("UseInterpolation", out bTemp, true);
			UseInterpolation = bTemp;
		}

		public override void WriteTo(ICmSerializationTarget target)
		{
			base.WriteTo(target);

			target.WriteObject("SpectralFieldName", SpectralFieldName);
			target.WriteObject("ResultChannel", ResultChannel);
			target.WriteInteger("Wavelength", ScanValue);
			target.WriteInteger("Bandwidth", Bandwidth);
			target.WriteBoolean("UseInterpolation", UseInterpolation);
		}

		public override void AddToHash(IHashWriter writer)
		{
			// Order is name, result channel, scan, bandwidth, interpolation; reordering any of
			// these changes the hash.
			writer.WriteObject(Name);
			writer.WriteObject(ResultChannel);
			writer.WriteInt(ScanValue);
			writer.WriteInt(Bandwidth);
			writer.WriteBool(UseInterpolation);
		}

		public override object Clone()
		{
			// Both StringValue properties must be non-null, since Clone is called on each; the
			// numbers and the flag are copied as values.
			return new ExtractFrom3DAction(SpectralFieldName.Clone() as StringValue, ResultChannel.Clone() as StringValue, ScanValue, Bandwidth, UseInterpolation);
		}

		public override void Update(IRCAction other)
		{
			var wlProfileAction = other as ExtractFrom3DAction;

			// Ignores null or any other action type; StringValue instances are shared with the
			// other action rather than cloned.
			if (wlProfileAction != null)
			{
				SpectralFieldName = wlProfileAction.SpectralFieldName;
				ResultChannel = wlProfileAction.ResultChannel;
				ScanValue = wlProfileAction.ScanValue;
				Bandwidth = wlProfileAction.Bandwidth;
				UseInterpolation = wlProfileAction.UseInterpolation;
			}
		}

		public List<string> GetActionChannelList()
		{
			// Only the result channel is listed here; the spectral field name goes into its own
			// list below.
			List<string> actionChannelList = new List<string>();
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
