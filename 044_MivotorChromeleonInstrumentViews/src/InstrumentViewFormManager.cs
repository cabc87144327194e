/*
 * Keeps one InstrumentViewForm per instrument object through a single shared manager, reusing an
 * open form or creating and registering a new one, then applying the caller's display options
 * before showing it.
 */
using System;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;

namespace Mivotor.Chromeleon.InstrumentViews
{
	internal class InstrumentViewFormManager : FormManager<InstrumentViewForm>
	{
		private static object m_LockObject = new object();
		private static InstrumentViewFormManager m_Instance;

		/// <summary>
		/// The lock ensures that concurrent first reads create only one manager, and HasInstance is
		/// set only when that instance is built.
		/// </summary>
		public static InstrumentViewFormManager Instance
		{
			get
			{
				lock ( m_LockObject )
				{
					if ( m_Instance == null )
					{
						m_Instance = new InstrumentViewFormManager();
						HasInstance = true;
					}
				}
				return m_Instance;
			}
		}

		public void ShowInstrumentView( IInstrument instrument, string defaultTabName,
			InstrumentView.ToolbarVisibilityOptions toolbarVisibility,
			InstrumentView.TabVisibilityOptions tabVisibility,
			string overlayName )
		{
			if ( instrument == null )
			{
				throw new ArgumentNullException( "instrument" );
			}

			// == on the interface compares references, so two distinct objects for the same
			// instrument get separate forms.
			InstrumentViewForm instrumentViewForm = FindForm( item => item.Instrument == instrument );
			if ( instrumentViewForm == null )
			{
				instrumentViewForm = new InstrumentViewForm
				{
					Instrument = instrument,
				};
				AddForm( instrumentViewForm );
			}

			// These options are applied on every call, so they overwrite the settings of a reused
			// form.
			instrumentViewForm.DefaultTabName = defaultTabName;
			instrumentViewForm.ToolbarVisibility = toolbarVisibility;
			instrumentViewForm.TabVisibility = tabVisibility;

			ShowForm( instrumentViewForm );

			// The overlay name is set only after ShowForm returns, unlike the other options.
			instrumentViewForm.OverlayName = overlayName;
		}
	}
}
