/*
 * Describes one chromatogram in an overlay as a type that tells which parts are fixed, with an
 * optional injection and channel. The constructor checks that the parts each type needs are
 * present. Equals, GetHashCode and ToString look only at the parts the type fixes: the injection
 * by reference and the channel by name, ignoring case. A single CurrentChromatogram instance is
 * created lazily and shared.
 */
using System;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
	/// <summary>
	/// Represents a chromatogram overlay item, including
	/// all information required to obtain the chromatogram
	/// in form of a channel in an injection.
	/// </summary>
	public class ChromatogramOverlayItem
	{
		/// <summary>
		/// These are set only by the constructor and have no setters, so an item does not change
		/// after it is built.
		/// </summary>
		ChromatogramOverlayItemType m_OverlayType = ChromatogramOverlayItemType.CurrentChromatogram;
		IInjection m_Injection = null;
		IChannel m_Channel = null;

		/// <summary>
		/// Creates a new ChromatogramOverlayItem
		/// </summary>
		/// <param name="overlayType">Type of overlay</param>
		/// <param name="injection">Injection</param>
		/// <param name="channel">Channel</param>
		/// <exception cref="System.ArgumentException">Invalid context.</exception>
		/// <exception cref="System.ArgumentNullException">Missing injection or channel name.</exception>
		public ChromatogramOverlayItem(ChromatogramOverlayItemType overlayType, IInjection injection,
			IChannel channel)
		{
			// Each case below sets these flags and then jumps into the CurrentChromatogram case,
			// which holds the only null checks.
			bool needInjection = false;
			bool needChannelName = false;

			switch (overlayType)
			{
				// Any value that matches none of the four cases, such as an integer cast to the
				// enum, is rejected here.
				default:
					throw new ArgumentException();

				// This type needs only the injection, so a null channel is allowed.
				case ChromatogramOverlayItemType.CurrentChannelFixedInjection:
					needInjection = true;
					goto case ChromatogramOverlayItemType.CurrentChromatogram;

				case ChromatogramOverlayItemType.FixedChannelCurrentInjection:
					needChannelName = true;
					goto case ChromatogramOverlayItemType.CurrentChromatogram;

				case ChromatogramOverlayItemType.FixedChromatogram:
					needInjection = true;
					needChannelName = true;
					goto case ChromatogramOverlayItemType.CurrentChromatogram;

				// For CurrentChromatogram itself both flags stay false, so null injection and
				// channel pass, which is how the CurrentChromatogram property builds its instance.
				case ChromatogramOverlayItemType.CurrentChromatogram:
					if (needInjection && injection == null)
						throw new ArgumentNullException("injection");

					if (needChannelName)
					{
						// A channel with a null or empty name counts as missing, because Equals,
						// GetHashCode and ToString read ChannelName for these types without a null
						// check.
						if (channel == null || String.IsNullOrEmpty(channel.ChannelName))
							throw new ArgumentNullException("channel");
					}
					break;
			}

			// Parts the type does not need are still stored and returned by the properties. For
			// example, an injection passed with FixedChannelCurrentInjection stays on the item but
			// plays no part in Equals or GetHashCode.
			m_OverlayType = overlayType;
			m_Injection = injection;
			m_Channel = channel;
		}

		/// <summary>
		/// Type of the overlay, i.e. which portions are dependent of the
		/// depicted chromatogram.
		/// </summary>
		public ChromatogramOverlayItemType OverlayType
		{
			get { return m_OverlayType; }
		}

		/// <summary>
		/// Fixed injection, if any
		/// </summary>
		public IInjection Injection
		{
			get { return m_Injection; }
		}

		/// <summary>
		/// Fixed channel device, if any
		/// </summary>
		public IChannel Channel
		{
			get { return m_Channel; }
		}

        /// <summary>
        /// Fixed channel name, if any
        /// </summary>
        public string ChannelName
        {
            get
            {
                if (m_Channel == null)
                    return null;

                return m_Channel.ChannelName;
            }
        }

		/// <summary>
		/// Current chromatogram overlay
		/// </summary>
		public static ChromatogramOverlayItem CurrentChromatogram
		{
			get
			{
				// Two threads can both see null here and each create an instance. Those instances
				// still compare equal, since only the type is compared for CurrentChromatogram.
				if (m_CurrentChromatogram == null)
				{
					m_CurrentChromatogram = new ChromatogramOverlayItem(
						ChromatogramOverlayItemType.CurrentChromatogram,
						null,
						null
					);
				}

				return m_CurrentChromatogram;
			}
		}
		static ChromatogramOverlayItem m_CurrentChromatogram = null;

		public override bool Equals(object obj)
		{
			ChromatogramOverlayItem other = obj as ChromatogramOverlayItem;
			if (other == null)
				return false;

			if (m_OverlayType != other.m_OverlayType)
				return false;

			if (m_OverlayType == ChromatogramOverlayItemType.FixedChromatogram ||
				m_OverlayType == ChromatogramOverlayItemType.CurrentChannelFixedInjection)
			{
				// Injections are compared by reference, so two different objects for the same
				// injection are not equal.
				if (m_Injection != other.m_Injection)
					return false;
			}

			if (m_OverlayType == ChromatogramOverlayItemType.FixedChromatogram ||
				m_OverlayType == ChromatogramOverlayItemType.FixedChannelCurrentInjection)
			{
				// For these types the constructor made sure both channels are non-null, so their
				// names can be read directly.
				if (String.Compare(m_Channel.ChannelName, other.m_Channel.ChannelName, true,
							System.Globalization.CultureInfo.InvariantCulture) != 0)
				{
					return false;
				}
			}

			return true;
		}

		public override int GetHashCode()
		{
			// The key uses the same parts as Equals, in upper case to match the case-insensitive
			// name comparison. For FixedChannelCurrentInjection with channel "uv_1" it is
			// "FixedChannelCurrentInjection:UV_1:".
			string hashCode = m_OverlayType.ToString() + ":";
			
			if (m_OverlayType == ChromatogramOverlayItemType.FixedChromatogram ||
				m_OverlayType == ChromatogramOverlayItemType.CurrentChannelFixedInjection)
			{
				hashCode += m_Injection.Url.ToString().ToUpperInvariant() + ":";
			}
			
			if (m_OverlayType == ChromatogramOverlayItemType.FixedChromatogram ||
				m_OverlayType == ChromatogramOverlayItemType.FixedChannelCurrentInjection)
			{
				hashCode += m_Channel.ChannelName.ToUpperInvariant() + ":";
			}
			
			return hashCode.GetHashCode();
		}

		public override string ToString()
		{
			// For example, FixedChromatogram gives "FixedChromatogram, " followed by the
			// injection's text, ", " and the channel name.
			string description = m_OverlayType.ToString();
			if (m_OverlayType == ChromatogramOverlayItemType.FixedChromatogram ||
				m_OverlayType == ChromatogramOverlayItemType.CurrentChannelFixedInjection)
			{
				description += ", ";
				description += m_Injection.ToString();
			}

			if (m_OverlayType == ChromatogramOverlayItemType.FixedChromatogram ||
				m_OverlayType == ChromatogramOverlayItemType.FixedChannelCurrentInjection)
			{
				description += ", ";
				description += m_Channel.ChannelName;
			}

			return description;
		}
	}
}
