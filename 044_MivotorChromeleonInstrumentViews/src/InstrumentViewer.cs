/*
 * Carries out the instrument-viewer interface by handing instrument logs and instrument views to
 * their form managers, filling in default options for the view.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.InstrumentViews
{
	public class InstrumentViewer : IInstrumentViewer
	{
		public void ShowInstrumentLog( IAuditTrail instrumentLog, string title )
		{
			InstrumentLogFormManager.Instance.ShowInstrumentLog( instrumentLog, title );
		}

		/// <summary>
		/// Missing tab and overlay names are passed on as empty strings.
		/// </summary>
		public void ShowInstrumentView( IInstrument instrument )
		{
			ShowInstrumentView( instrument, string.Empty, string.Empty );
		}

		public void ShowInstrumentView( IInstrument instrument, string defaultTabName )
		{
			ShowInstrumentView( instrument, defaultTabName, string.Empty );
		}

		public void ShowInstrumentView( IInstrument instrument, string defaultTabName, string overlayName )
		{
			// Shows every toolbar item and every tab except Status.
			InstrumentViewFormManager.Instance.ShowInstrumentView( instrument, defaultTabName,
				InstrumentView.ToolbarVisibilityOptions.All,
				InstrumentView.TabVisibilityOptions.Home
				| InstrumentView.TabVisibilityOptions.Device
				| InstrumentView.TabVisibilityOptions.SmartX
				| InstrumentView.TabVisibilityOptions.AuditRealTime
				| InstrumentView.TabVisibilityOptions.AuditHistorical
				| InstrumentView.TabVisibilityOptions.Queue
				| InstrumentView.TabVisibilityOptions.MSFilter
				| InstrumentView.TabVisibilityOptions.ePanelEdit,
				overlayName
			);
		}
	}
}
