using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
	/// <summary>
	/// Chromatogram to be overlayed as it appears in the list of
	/// overlayed chromatograms.
	/// </summary>
	public class OverlayedChromatogram
	{
		/// <summary>
		/// ChromatogramOverlayItem object used to generate the 
		/// overlayed chromatogram.
		/// </summary>
		public ChromatogramOverlayItem OverlayItem
		{
			// Identifies the overlay entry this chromatogram was produced from.
			set; get;
		}

		/// <summary>
		/// Chromatogram to be added to the overlay.
		/// </summary>
		public IChromatogram Chromatogram
		{
			set; get;
		}

		/// <summary>
		/// Injection for channel.
		/// </summary>
		public IInjection Injection
		{
			// The overlay order sorts by this injection's position in its containing list.
			set; get;
		}

        /// <summary>
        /// Name of the channel, if any.
        /// </summary>
        public string ChannelName
        {
            get
            {
                // Returns null without a channel, which the overlay order sorts before named
                // channels.
                if (Channel == null)
                    return null;

                return Channel.ChannelName;
            }
        }

		/// <summary>
		/// Channel of the chromatogram.
		/// </summary>
		public IChannel Channel
		{
			set; get;
		}
	}
}
