using System.Drawing;

using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
	{
	/// <summary>
	/// Helper class for setting image values in the Navigator.
	/// </summary>
	public static class NavigationImageHelper
		{
		#region public methods

		/// <summary>
		/// Sets the overlaid image within the specified control.
		/// </summary>
		/// <param name="overlayButton">The overlay button.</param>
		/// <param name="overlaid">if set to <c>true</c> [overlaid].</param>
		/// <returns>True if the image is changed, otherwise false.</returns>
		public static bool SetOverlaidImage( RichListBoxItemButton overlayButton, bool overlaid )
			{
			if( overlaid )
				{
				// The '!=' here compares references, not pixels. It works only because
				// NavigationImages hands back the same cached instance on every call, so an
				// unchanged state is reported as no change.
				if( overlayButton.EnabledImage != NavigationImages.RemoveChannelOverlay )
					{
					overlayButton.EnabledImage = NavigationImages.RemoveChannelOverlay;
					// Returning true lets the caller repaint or refresh only when the button image
					// really changed.
					return true;
					}
				}
			else
				{
				// A button that is not overlaid shows the add image, the same state that
				// SetOverlayButtonDefaultImages sets up.
				if( overlayButton.EnabledImage != NavigationImages.AddChannelOverlay )
					{
					overlayButton.EnabledImage = NavigationImages.AddChannelOverlay;
					return true;
					}
				}
			// The image already matched the requested state, so nothing was assigned.
			return false;
			}

		/// <summary>
		/// Set the image with the default images.
		/// </summary>
		/// <param name="overlayButton">The overlay button.</param>
		public static void SetOverlayButtonDefaultImages( RichListBoxItemButton overlayButton )
			{
			// This is the initial, not-overlaid state. It matches what SetOverlaidImage(button,
			// false) would set, so a later call with false reports no change.
			overlayButton.EnabledImage = NavigationImages.AddChannelOverlay;
			overlayButton.DisabledImage = NavigationImages.AddChannelOverlay_Disabled;
			}

		/// <summary>
		/// Gets the not available image.
		/// </summary>
		/// <value>The not available image.</value>
		public static Image NotAvailableImage
			{
			get { return NavigationImages.NotAvailable; }
			}

		#endregion public methods
		}
	}
