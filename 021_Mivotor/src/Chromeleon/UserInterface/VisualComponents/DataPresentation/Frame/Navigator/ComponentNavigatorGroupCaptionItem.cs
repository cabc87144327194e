using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>
	/// RichListBoxItem used for group captions in the navigator
	/// </summary>
	public class ComponentNavigatorGroupCaptionItem : NavigatorGroupCaptionItem
	{
		#region Fields

		private List<ComponentData> m_ComponentData;  // See property ComponentData
		private Font m_ChannelItemFont;
		#endregion Fields


		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent item</param>
		public ComponentNavigatorGroupCaptionItem(NavigatorCaptionItem parent) : base(parent)
		{
		}

		#endregion Constructor


		#region Properties

		/// <summary>
		/// The components shown as sub items of this group
		/// </summary>
		public IEnumerable<ComponentData> ComponentData
		{
			get
			{
				// The list is created lazily so callers never see null; reading it before any
				// assignment yields an empty group.
				if (m_ComponentData == null)
					m_ComponentData = new List<ComponentData>(); 
				return m_ComponentData;
			}
			set 
			{
				// The incoming sequence is copied, so later changes to the caller's collection do
				// not alter the shown items; a null value throws here.
				m_ComponentData = new List<ComponentData>(value);
				SyncSubItems();
			}
		}

		public Font ChannelItemFont
		{
			get
			{
				return m_ChannelItemFont;
			}
			set
			{
				m_ChannelItemFont = value;
				foreach (var item in this.SubItems.OfType<ComponentNavigatorItem>())
				{
					item.Font = m_ChannelItemFont;
				}
				// Nested group captions pass the font on to their own component items recursively.
				foreach (var item in this.SubItems.OfType<ComponentNavigatorGroupCaptionItem>())
				{
						item.ChannelItemFont = m_ChannelItemFont;
				}
			}
		}
		#endregion Properties


		#region Private Methods

		/// <summary>
		/// Update the sub item.
		/// <para>The group is closed while the sub items are rebuilt and reopened afterwards.</para>
		/// </summary>
		private void SyncSubItems()
		{
			// The group is closed before its sub items are cleared and reopened after they are
			// rebuilt, so an open group never shows disposed items.
			bool wasGroupOpen = IsGroupOpen;

			if (wasGroupOpen)
				CloseGroup();

			ClearAndDisposeSubItems();

			// Every component item gets an overlay button, so the overlay, range and Ctrl+A paths
			// in ComponentNavigatorItem are always available here.
			bool hasOverlayButton = true;

			foreach (ComponentData data in ComponentData)
			{
				ComponentNavigatorItem item = new ComponentNavigatorItem(Environment, data, hasOverlayButton, this);
				item.Font = ChannelItemFont;
				this.SubItems.Add(item);
			}

			if (wasGroupOpen)
				OpenGroup();
		}

		#endregion Private Methods
	}
}
