/*
 * Gathers per-channel disabled flags for each component, then turns them into a calibration
 * condition. AddRestriction fills one bool array per channel name, indexed like the component
 * list, and Build reads those arrays afterwards. Build adds one entry per component that has any
 * disabled channel, and the all-channels flag takes precedence.
 */
using System;
using System.Collections.Generic;
using System.Security;

using Mivotor.Chromeleon.Data;

using Wintellect.PowerCollections;


namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	/// <summary>
	/// Helper to build calibration conditions for Cm6.
	/// </summary>
	internal class Chromeleon6CalibrationConditionBuilder
	{
		#region Fields

		readonly IComponentList m_Components;

		/// <summary>
		/// Mapping of channel name 2 indexes of component where the channel is disabled.
		/// </summary>
		readonly IDictionary<string, bool[]> m_ChannelToComponentDisabledFlags;
		#endregion

		#region Properties

		IEnumerable<string> KnownChannels
		{
			get { return m_ChannelToComponentDisabledFlags.Keys; }
		}
		#endregion

		#region Initialization

		public Chromeleon6CalibrationConditionBuilder(IComponentList components)
		{
			m_Components = components;
			m_ChannelToComponentDisabledFlags = new Dictionary<string, bool[]>();
			// The all-channels entry is created up front because Build queries it for every
			// component, and IsDisabled would otherwise throw for the missing key.
			GetOrCreateComponentDisabledFlags("All_Channels");
		}
		#endregion

		#region Helpers

		bool[] GetOrCreateComponentDisabledFlags(string channelName)
		{
			bool[] flags;
			if (!m_ChannelToComponentDisabledFlags.TryGetValue(channelName, out flags))
			{
				// The array is sized from the component count, so its indexes match positions in
				// m_Components.
				flags = new bool[m_Components.Count];
				m_ChannelToComponentDisabledFlags[channelName] = flags;
			}
			return flags;
		}

		bool IsDisabled(int componentIndex, string channelName)
		{
			// Throws KeyNotFoundException for a channel never registered; callers only pass names
			// that are already keys.
			var flags = m_ChannelToComponentDisabledFlags[channelName];
			return flags[componentIndex];
		}

		Set<string> GetDisabledChannelsOfComponent(int componentIndex)
		{
			var disabledChannels = new Set<string>();
			foreach (string channelName in KnownChannels)
			{
				if ((!channelName.Equals("All_Channels")) && IsDisabled(componentIndex, channelName))
					disabledChannels.Add(channelName);
			}
			return disabledChannels;
		}
		#endregion

		#region Accessors

		public void AddRestriction(string componentName, string channelName)
		{
			// Every matching component is flagged, so duplicate names are all disabled, and a name
			// with no match still registers the channel with all flags false.
			var flags = GetOrCreateComponentDisabledFlags(channelName);
			for (int i = 0; i < m_Components.Count; i++)
			{
				var currentComponent = m_Components[i];
				if (currentComponent.Name.Value.Equals(componentName))
					flags[i] = true; // Disable the channel if a component name matches.
			}
		}

		public ICalibrationCondition Build()
		{
			var condition = new CalibrationCondition();
			for (int i = 0; i < m_Components.Count; i++)
			{
				if (IsDisabled(i, "All_Channels"))
				{
					condition.DisabledChannelsPerComponent.Add(
						new ComponentRestriction(m_Components[i]),
						new ChannelRestriction(true));
				}
				else
				{
					// Example: after AddRestriction("X", "UV_VIS_1") with X at index 2, this
					// yields {"UV_VIS_1"} for i = 2 and an empty set for other indexes.
					var restrictedChannels = GetDisabledChannelsOfComponent(i);
					if (restrictedChannels.Count > 0)
					{
						condition.DisabledChannelsPerComponent.Add(
							new ComponentRestriction(m_Components[i]),
							new ChannelRestriction(new List<string>(restrictedChannels)));
					}
				}
			}
			return condition;
		}
		#endregion
	}
}
