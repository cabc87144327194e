/*
 * Shows a navigator row carrying an "add channel" button with a drop-down arrow. Clicking that
 * button opens a context menu just below it. The menu is built on first use, and each time it
 * opens it shows only the channel types that the current sample's data supports.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	internal class AddChannelNavigatorItem : NavigatorItem
	{
		/// <summary>
		/// Created once in the constructor and put among the row's tail controls; OnItemClicked
		/// identifies clicks on it by comparing e.Control with this same instance.
		/// </summary>
		private readonly RichListBoxItemButtonAdv m_AddChannelButton;
		/// <summary>
		/// Null until the DropDownMenu getter first runs, which also creates both menu items below;
		/// the Opening handler relies on that order.
		/// </summary>
		private ContextMenuStrip m_DropDownMenu;
		private ToolStripMenuItem m_MenuItemCreateMSChannel;
		private ToolStripMenuItem m_MenuItemCreateUVChannel;

		public AddChannelNavigatorItem(IDataPresentationEnvironment environment, NavigatorCaptionItem parent)
			: base(environment, parent)
		{
			m_AddChannelButton = new RichListBoxItemButtonAdv
			{
				EnabledImage = Resources.AddChannel_16x16,
				Text = Resources.AddChannel,
				Font = parent.ItemFont,
				Height = 18,
				Width = 120,
				DrawDropDownArrow = true,
				FrameColorHovered = Color.FromArgb(116, 160, 125),
				BackgroundColorHovered = Color.FromArgb(190, 225, 249),
				Enabled = true,
				ToolTipText = Resources.AddChannel
			};
			TailControls.Add(m_AddChannelButton);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// The field is assigned only after the base constructor returns, so a font change
			// raised during base construction would find it still null.
			if (m_AddChannelButton != null)
				m_AddChannelButton.Font = Parent.ItemFont;
		}

		protected override void OnItemClicked(RichListBoxItemEventArgs e)
		{
			base.OnItemClicked(e);

			// Only a button click on this particular button opens the menu; any other click on the
			// row is handled by the base class alone.
			if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick &&
			    m_AddChannelButton != null && e.Control == m_AddChannelButton)
			{
				ShowDropDownMenu();
			}
		}

		private void ShowDropDownMenu()
		{
			if (m_AddChannelButton == null)
				return;

			// The button's DrawRectangle is offset by the row's bounds in the owner list; e.g. row
			// at (0,40) and button at (4,1) with height 16 places the menu at (4,57), the button's
			// lower-left corner.
			int index = Owner.Items.IndexOf(this);
			var bounds = Owner.GetItemRectangle(index);

			var drawRectangle = m_AddChannelButton.DrawRectangle;

			DropDownMenu.Show(
				Owner,
				new Point(
					bounds.X + drawRectangle.X,
					bounds.Y + drawRectangle.Y + drawRectangle.Height),
				ToolStripDropDownDirection.BelowRight);
		}

		public ContextMenuStrip DropDownMenu
		{
			get
			{
				if (m_DropDownMenu == null)
				{
					m_DropDownMenu = new ContextMenuStrip();
					m_DropDownMenu.Opening += m_DropDownMenu_Opening;

					m_MenuItemCreateMSChannel = new ToolStripMenuItem("Add MS channel");
					m_MenuItemCreateMSChannel.Click += MenuItemCreateMSChannel_Click;
					m_DropDownMenu.Items.Add(m_MenuItemCreateMSChannel);

					m_MenuItemCreateUVChannel = new ToolStripMenuItem("Add UV channel");
					m_MenuItemCreateUVChannel.Click += MenuItemCreateUVChannel_Click;
					m_DropDownMenu.Items.Add(m_MenuItemCreateUVChannel);
				}
				return m_DropDownMenu;
			}
		}

		/// <summary>
		/// Visibility is recomputed on every opening, so it follows sample changes. With no current
		/// sample both items are hidden; UV appears if any spectral field has an absorbance
		/// detector, and MS if the sample reports MS data.
		/// </summary>
		private void m_DropDownMenu_Opening(object sender, CancelEventArgs e)
		{
			var currentInjection = ContextHelper.CurrentSample;
			bool hasUV = false;
			bool hasMS = false;
			if (currentInjection != null)
			{
				foreach (var field in currentInjection.SpectralFields)
				{
					if (field.Metadata.DetectorType == DetectorType.Absorbance)
					{
						hasUV = true;
					}
				}
				if (currentInjection.HasMsData())
				{
					hasMS = true;
				}
			}

			m_MenuItemCreateMSChannel.Visible = hasMS;
			m_MenuItemCreateUVChannel.Visible = hasUV;
		}

		private void MenuItemCreateMSChannel_Click(object sender, EventArgs e)
		{
		}

		private void MenuItemCreateUVChannel_Click(object sender, EventArgs e)
		{
		}
	}
}
