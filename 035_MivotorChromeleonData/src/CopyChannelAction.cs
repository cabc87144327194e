/*
 * Holds the settings of a copy-channel processing action: a source channel and a result channel,
 * both StringValue. The two properties feed the display table, two serialization forms, hashing,
 * cloning, updating from another action and the channel list. ReadFrom reads the keys that the
 * plain WriteTo writes, while the formatted WriteTo uses resource labels instead.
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
	/// <summary>
	/// The attribute names GetKnownTypes as a string, so renaming that method means changing this
	/// text too.
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class CopyChannelAction : IRCAction, IActionChannelHelper
	{
		private StringValue m_OriginalChannel;
		private StringValue m_ResultChannel;
		private static List<Type> m_KnownTypeList;
		public StringValue OriginalChannel
		{
			get
			{
				return m_OriginalChannel;
			}
			set
			{
				// A change counts when either side is null or the Value texts differ; a new
				// instance with the same Value is dropped without a notification.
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
		public CopyChannelAction()
		{
			OriginalChannel = new StringValue();
			ResultChannel = new StringValue();
		}
		public CopyChannelAction(StringValue originalChannel, StringValue resultChannel)
		{
			OriginalChannel = originalChannel;
			ResultChannel = resultChannel;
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
				return new StringValue(new TypeString(255, ProcessingMethodResources.IRCActionName_CopyChannel, false, true, false));
			}
		}
		public override IRCActionType ActionType
		{
			get
			{
				return IRCActionType.CopyChannel;
			}
		}
		public override OrderedDictionary DisplayProperties
		{
			get
			{
				OrderedDictionary orderedDictionary = new OrderedDictionary();
				orderedDictionary.Add(ProcessingMethodResources.IRC_OriginalChannel, new IRCDisplayProperties(OriginalChannel));
				orderedDictionary.Add(ProcessingMethodResources.IRC_ResultChannel, new IRCDisplayProperties(ResultChannel));
				return orderedDictionary;
			}
		}
		public override void WriteTo(ICmFormattedSerializationTarget target)
		{
			base.WriteTo(target);
			target.WriteProperty(ProcessingMethodResources.IRC_OriginalChannel, OriginalChannel);
			target.WriteProperty(ProcessingMethodResources.IRC_ResultChannel, ResultChannel);
		}
		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);

			// Goes through the setters, so loading raises change notifications; the keys must
			// match those in the plain WriteTo below.
			OriginalChannel = source.ReadKnownObject <StringValue>("OriginalChannel", true);
			ResultChannel = source.ReadKnownObject <StringValue>("ResultChannel", true);
		}
		public override void WriteTo(ICmSerializationTarget target)
		{
			base.WriteTo(target);

			target.WriteObject("OriginalChannel", OriginalChannel);
			target.WriteObject("ResultChannel", ResultChannel);
		}
		public override void AddToHash(IHashWriter writer)
		{
			// Order is name, original, result; reordering these changes the hash.
			writer.WriteObject(Name);
			writer.WriteObject(OriginalChannel);
			writer.WriteObject(ResultChannel);
		}
		public override object Clone()
		{
			// Both channels must be non-null here, since Clone is called on each.
			return new CopyChannelAction(OriginalChannel.Clone() as StringValue, ResultChannel.Clone() as StringValue);
		}
		public override void Update(IRCAction other)
		{
			var derivativeAction = other as CopyChannelAction;

			// Only another CopyChannelAction is taken over; null or any other action type leaves
			// this one unchanged. Channel instances are assigned, not cloned, so both actions then
			// share them.
			if (derivativeAction != null)
			{
				OriginalChannel = derivativeAction.OriginalChannel;
				ResultChannel = derivativeAction.ResultChannel;
			}
		}
		public List<string> GetActionChannelList()
		{
			List<string> actionChannelList = new List<string>();
			actionChannelList.Add(OriginalChannel);
			actionChannelList.Add(ResultChannel);
			return actionChannelList;
		}
	}
}
