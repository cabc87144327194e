/*
 * Exposes InstrumentView as a console object: it creates the control on demand, reports its
 * supported features, and routes console feature calls to the view or to the instrument navigator.
 * Closing is confirmed with the user when reporting is enabled on any instruments.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;

namespace Mivotor.Chromeleon.InstrumentViews
{
	public class InstrumentViewConsoleObject : ConsoleObjectBase
	{
		private InstrumentView m_InstrumentView;


		/// <summary>
		/// Creates the view on the first read using the console environment; every later read
		/// returns the same instance.
		/// </summary>
		protected override Control Control
		{
			get
			{
				if ( m_InstrumentView == null )
				{
					m_InstrumentView = new InstrumentView( ConsoleEnvironment );
				}
				return m_InstrumentView;
			}
		}


		protected override ConsoleObjectId ObjectId
		{
			get { return ConsoleObjectId.InstrumentView; }
		}


		protected override ConsoleFeatures SupportedFeatures
		{
			get
			{
				return ConsoleFeatures.Refresh
					| ConsoleFeatures.ImportFrom
					| ConsoleFeatures.SelectPreviousPane
					| ConsoleFeatures.SelectNextPane;
			}
		}

		public InstrumentViewConsoleObject( IConsoleEnvironment consoleEnvironment )
			: base( consoleEnvironment )
		{
			
		}

		/// <summary>
		/// Each argument is cast to String, so a non-string element throws InvalidCastException
		/// when ToArray enumerates it.
		/// </summary>
		protected override void ImportFrom( params object[] arguments )
		{
			m_InstrumentView.ImportPanel( arguments.Cast<String>().ToArray() );
		}

		/// <summary>
		/// Passes the same arguments to the InstrumentView object's ImportFrom feature through
		/// ConsoleHelper instead of calling the view directly.
		/// </summary>
		protected override void ImportExternalData( params object[] arguments )
		{
			ConsoleHelper.InvokeObjectFeature( ConsoleEnvironment, ConsoleObjectId.InstrumentView, ConsoleFeatures.ImportFrom, arguments );
		}

		protected override void Refresh( params object[] arguments )
		{
			m_InstrumentView.RebuildView();
		}

		protected override void SendTo( params object[] arguments )
		{
			m_InstrumentView.ExportPanel();
		}

		/// <summary>
		/// Both pane-navigation directions select the instrument navigator object.
		/// </summary>
		protected override void SelectPreviousPane( params object[] arguments )
		{
			ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject( ConsoleObjectId.InstrumentNavigator );
		}

		protected override void SelectNextPane( params object[] arguments )
		{
			ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject( ConsoleObjectId.InstrumentNavigator );
		}

		/// <summary>
		/// Closing goes ahead when no instruments have reporting enabled or the user answers Yes.
		/// With a count of 3, the warning text is formatted with 3, and answering No returns false
		/// to block the close.
		/// </summary>
		protected override bool CanClose( CloseReason reason )
		{
			int instrumentsWithReportingEnabled = ReportSetupControl.InstrumentsWithReportingEnabled();
			if ( instrumentsWithReportingEnabled > 0 )
			{
				String message = String.Format( CultureInfo.CurrentCulture, Resources.WarningWithReportingEnabled, instrumentsWithReportingEnabled );
				if ( MessageBox.Show( message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.No )
				{
					return false;
				}
			}
			return true;
		}

		protected override void SelectItem( params object[] arguments )
		{
			// Only the first argument is used, as a tab name; an empty argument list does nothing. A tab
			// of a view still connecting is hidden: it is shown when the view is built.
			if ( arguments.Length > 0 )
			{
				// Going through Control instead of the field makes sure the view exists before the
				// tab name is set.
				var instrumentView = (InstrumentView)Control;
				instrumentView.DefaultTabName = arguments.First().ToString();
				instrumentView.TrySwitchToTab( arguments.First().ToString() );
			}
		}
	}
}
