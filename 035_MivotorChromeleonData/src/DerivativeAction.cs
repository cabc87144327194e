/*
 * Holds the settings of a derivative processing action: a source channel, a result channel and a
 * derivative order that the setter limits to 1 or 2. The properties feed the display table, two
 * serialization forms, hashing, cloning, updating and the channel list. ReadFrom reads the keys
 * the plain WriteTo writes, and the order it reads passes through the same range check as any
 * other assignment.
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
	public class DerivativeAction : IRCAction, IActionChannelHelper
	{
		private StringValue m_OriginalChannel;
		private StringValue m_ResultChannel;
		private int m_Derivative;
		private static List<Type> m_KnownTypeList;
		public StringValue OriginalChannel
		{
			get
			{
				return m_OriginalChannel;
			}
			set
			{
				// Replaces the channel when either side is null or the Value texts differ; an
				// equal Value keeps the old instance and raises no notification.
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
		public int Derivative
		{
			get
			{
				return m_Derivative;
			}
			set
			{
				// The range check runs only on a change: the field starts at 0, so the
				// three-argument constructor given 0 leaves the order at 0 without an exception.
				if (m_Derivative != value)
				{
					if (value == 1 || value == 2)
					{
						m_Derivative = value;
					}
					else
					{
						// Any other value throws before the field or the notification changes; for
						// example, 3 read from a stored action makes ReadFrom fail.
						throw new ArgumentOutOfRangeException(string.Format("{0}", "ARG0"), ProcessingMethodResources.IRCActionError_Derivative1or2);
					}
					OnPropertyChanged("Derivative");
				}
			}
		}
		public DerivativeAction()
		{
			OriginalChannel = new StringValue();
			ResultChannel = new StringValue();
			// Moves the order from its initial 0 to 1 through the checked setter.
			Derivative = 1;
		}
		public DerivativeAction(StringValue originalChannel, StringValue resultChannel, int derivative)
		{
			OriginalChannel = originalChannel;
			ResultChannel = resultChannel;
			Derivative = derivative;
		}
		private static IEnumerable<Type> GetKnownTypes()
		{
			// The list is built on the first call, and that same static list is returned
			// afterwards.
			if (m_KnownTypeList == null)
			{
				m_KnownTypeList = new List<Type>()
				{
					typeof(StringValue)
				};
			}
			return m_KnownTypeList;
		}
		public override StringValue Name
		{
			get
			{
				return new StringValue(new TypeString(255, ProcessingMethodResources.IRCActionName_Derivative, false, true, false));
			}
		}
		public override IRCActionType ActionType
		{
			get
			{
				return IRCActionType.Derivative;
			}
		}
		public override OrderedDictionary DisplayProperties
		{
			get
			{
				OrderedDictionary orderedDictionary = new OrderedDictionary();
				orderedDictionary.Add(ProcessingMethodResources.IRC_OriginalChannel, new IRCDisplayProperties(OriginalChannel));
				orderedDictionary.Add(ProcessingMethodResources.IRC_ResultChannel, new IRCDisplayProperties(ResultChannel));
				orderedDictionary.Add(ProcessingMethodResources.IRC_Derivative, new IRCDisplayProperties(Derivative));
				return orderedDictionary;
			}
		}
		public override void WriteTo(ICmFormattedSerializationTarget target)
		{
			base.WriteTo(target);
			target.WriteProperty(ProcessingMethodResources.IRC_OriginalChannel, OriginalChannel);
			target.WriteProperty(ProcessingMethodResources.IRC_ResultChannel, ResultChannel);
			target.WriteProperty(ProcessingMethodResources.IRC_Derivative, Derivative.ToString());
		}
		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);
			OriginalChannel = source.ReadKnownObject<StringValue>("OriginalChannel", true);
			ResultChannel = source.ReadKnownObject<StringValue>("ResultChannel", true);

			int iTemp;
			// A stored value outside 1 and 2 makes the Derivative setter below throw.
			source.ReadInteger("Derivative", out iTemp, true);
			Derivative = iTemp;
		}
		public override void WriteTo(ICmSerializationTarget target)
		{
			base.WriteTo(target);
			target.WriteObject("OriginalChannel", OriginalChannel);
			target.WriteObject("ResultChannel", ResultChannel);
			target.WriteInteger("Derivative", m_Derivative);
		}
		public override void AddToHash(IHashWriter writer)
		{
			writer.WriteObject(Name);
			writer.WriteObject(OriginalChannel);
			writer.WriteObject(ResultChannel);
			// The order is hashed as an int after the name and both channels, so changing it
			// changes the hash.
			writer.WriteInt(Derivative);
		}
		public override object Clone()
		{
			// Copies the field rather than the property, and needs both channels non-null, since
			// Clone is called on each.
			return new DerivativeAction(
				OriginalChannel.Clone() as StringValue, 
				ResultChannel.Clone() as StringValue, m_Derivative);
		}
		public override void Update(IRCAction other)
		{
			var derivativeAction = other as DerivativeAction;

			// Ignores null or any other action type; channel instances are shared with the other
			// action, not cloned.
			if (derivativeAction != null)
			{
				OriginalChannel = derivativeAction.OriginalChannel;
				ResultChannel = derivativeAction.ResultChannel;
				Derivative = derivativeAction.Derivative;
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
