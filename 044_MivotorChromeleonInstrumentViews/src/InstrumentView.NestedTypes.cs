/*
 * Supplies the static settings and helper types that the InstrumentView control shares across its
 * partial files. It holds colours, a regex, and timeout and size constants, plus two per-user
 * configuration dictionaries under the "Instruments" section: preferred panels keyed by Uri and
 * splitter values keyed by int. It also defines a scoped value swapper, a message-bar controller
 * that turns base-class hooks into public events, and the flag enums that choose which tabs and
 * toolbar items the view shows.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
	public partial class InstrumentView : UserControl
	{
		#region Constants
		private static readonly String m_ControlNamePrefix = "m_";
		private static readonly Color m_TabPageBackColor = Color.FromArgb( 233, 241, 250 );
		/// <summary>
		/// Matches any single character that is not a word character, so in "Pump 1" it matches
		/// only the space.
		/// </summary>
		private static readonly Regex m_TagRegex = new Regex( @"[^\w]" );

		private static Image m_UpdateProgressImage = Resources.UpdateProgress;
		#endregion Constants

		#region Static Fields
		private static readonly String m_SystemPath = "System.";
		/// <summary>
		/// Lazy defers building the dictionary until Value is first read, and the default Lazy mode
		/// builds it only once across threads; keys are compared with UriHelper.UriComparer rather
		/// than default Uri equality.
		/// </summary>
		private static Lazy<CmConfigurationDictionary<Uri, string>> m_PreferredPanels = new Lazy<CmConfigurationDictionary<Uri, string>>( () => new CmConfigurationDictionary<Uri, string>( "Instruments", "PreferredPanels", CmConfigurationType.User, UriHelper.UriComparer ) );
		/// <summary>
		/// Unlike the preferred-panel dictionary, this one is built eagerly when the type is first
		/// initialised.
		/// </summary>
		private static CmConfigurationDictionary<int, double> m_HomePanelPreferences = new CmConfigurationDictionary<int, double>( "Instruments", "HomePanelSplitter", CmConfigurationType.User );
		#endregion

		#region Classes
		/// <summary>
		/// Holds an overlay panel together with a flag; it has no logic, and callers set and read
		/// both members.
		/// </summary>
		private class OverlayManager
		{
			public bool ShouldRestoreVisible { get; set; }
			public FauxTranslucentPanel Overlay { get; set; }
		}

		/// <summary>
		/// Applies newValue in the constructor and writes back currentValue on Dispose, for use in
		/// a using block. For example, new ValueChanger&lt;bool&gt;(flag, v =&gt; flag = v, true)
		/// sets flag to true until disposal, then restores the old value. The restored value is
		/// whatever the caller passed in, not a value the class reads itself. Disposing twice
		/// restores it twice.
		/// </summary>
		private class ValueChanger<T> : IDisposable
		{
			Action<T> m_SetValue;
			T m_PreviousValue;
			public ValueChanger( T currentValue, Action<T> setValue, T newValue )
			{
				m_SetValue = setValue;
				m_PreviousValue = currentValue;
				// The setter runs here, so the new value is already in force when the using body
				// starts.
				m_SetValue( newValue );
			}
			public void Dispose()
			{
				m_SetValue( m_PreviousValue );
			}

		}

		/// <summary>
		/// Each of the three base-class override hooks raises its own event through a
		/// DataEventManager, passing this controller as sender.
		/// </summary>
		private class InstrumentMultiMessageBarController : MultiMessageBarController
		{
			private readonly DataEventManager<NotificationItem> m_OnNotificationChanged;
			public event EventHandler<DataEventArgs<NotificationItem>> OnNotificationChanged
			{
				add { m_OnNotificationChanged.Add( value ); }
				remove { m_OnNotificationChanged.Remove( value ); }
			}

			private readonly DataEventManager<NotificationLinkClickedEventArgs> m_OnLinkClicked;
			public event EventHandler<DataEventArgs<NotificationLinkClickedEventArgs>> OnLinkClicked
			{
				add { m_OnLinkClicked.Add( value ); }
				remove { m_OnLinkClicked.Remove( value ); }
			}

			private readonly DataEventManager<UserResponseEventArgs> m_OnButtonClicked;
			public event EventHandler<DataEventArgs<UserResponseEventArgs>> OnButtonClicked
			{
				add { m_OnButtonClicked.Add( value ); }
				remove { m_OnButtonClicked.Remove( value ); }
			}

			public InstrumentMultiMessageBarController( MessageBar messageBar )
				: base( messageBar )
			{
				m_OnNotificationChanged = new DataEventManager<NotificationItem>();
				m_OnLinkClicked = new DataEventManager<NotificationLinkClickedEventArgs>();
				m_OnButtonClicked = new DataEventManager<UserResponseEventArgs>();
			}

			protected override void OnNotificationItemChanged( NotificationItem item )
			{
				m_OnNotificationChanged.RaiseEvent( item, this );
			}

			protected override void OnNotificationLinkClicked( NotificationLinkClickedEventArgs e )
			{
				m_OnLinkClicked.RaiseEvent( e, this );
			}

			protected override void OnUserResponded( UserResponseEventArgs e )
			{
				m_OnButtonClicked.RaiseEvent( e, this );
			}
		}
		#endregion

		private static readonly TimeSpan m_DefaultTimeout = TimeSpan.FromMinutes( 2 );
		private static readonly TimeSpan m_DefaultProgressTimeout = TimeSpan.FromSeconds( 10 );

		#region Constants

		private static readonly Int32 m_MinimumStartupAuditTrailHeight = 200;
		private static readonly Int32 m_MinimumStartupPlotWidth = 250;

		private static readonly String m_MostRecentPanelSetSetting = "MostRecentPanelSet";
		private static readonly String m_LastUsedPanelSetSetting = "LastUsedPanelSetType";

		#endregion Constants

		#region Flags (must follow instance field declarations)
		/// <summary>
		/// Each tab has its own bit, so a selection is an OR of members; All covers bits 0x001
		/// through 0x100, which is 0x1FF.
		/// </summary>
		[Flags]
		public enum TabVisibilityOptions
		{
			None = 0x000,
			Home = 0x001,
			Device = 0x002,
			SmartX = 0x004,
			AuditRealTime = 0x008,
			AuditHistorical = 0x010,
			Queue = 0x020,
			MSFilter = 0x040,
			ePanelEdit = 0x080,
			Status = 0x100,
			All = Home | Device | SmartX | AuditRealTime | AuditHistorical | Queue | MSFilter | ePanelEdit | Status
		}

		/// <summary>
		/// SmartXGroup names SmartShutdown and SmartStandby before they are declared, which C#
		/// allows in enums. All spans bits 0 to 13, so it equals 0x3FFF.
		/// </summary>
		[Flags]
		public enum ToolbarVisibilityOptions
		{
			None = 0,
			LauncheWorkflow = 1 << 0,
			StartupUseQueue = 1 << 1,
			StartupUseMethod = 1 << 2,
			SmartXGroup = StartupUseQueue | StartupUseMethod | SmartShutdown | SmartStandby,
			SmartShutdown = 1 << 3,
			SmartStandby = 1 << 4,
			TakeControl = 1 << 5,
			ReleaseControl = 1 << 6,
			MonitorBaseline = 1 << 7,
			MonitorBaselinePreferences = 1 << 8,
			Command = 1 << 9,
			Detach = 1 << 10,
			PanelSet = 1 << 11,
			Consumables = 1 << 12,
			Troubleshooting = 1 << 13,
			CommandGroup = TakeControl | ReleaseControl | MonitorBaseline | MonitorBaselinePreferences | Command,
			PanelSetGroup = Detach | PanelSet,
			All = LauncheWorkflow | SmartXGroup
					| CommandGroup | PanelSetGroup
					| Consumables | Troubleshooting
		}
		#endregion Flags (must follow instance field declarations)
	}
}
