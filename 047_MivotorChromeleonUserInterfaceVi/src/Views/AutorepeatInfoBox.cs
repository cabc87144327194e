/*
 * Checks whether an autorepeat area's configuration is supported and, if not, puts the reason in a
 * label next to an info icon. CheckAutorepeatSettings clears the label. It then picks checks from
 * the repeat type and whether grouping is enabled, and runs them in order until one fails. Each
 * helper asks the description through QueryStatus with a string key. Each helper also writes its
 * own message to the label before returning, so when the result is false the label holds the
 * message of the check that failed. The hosting view shows the box only when the result is false.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	public partial class AutorepeatInfoBox : UserControl
	{
		public AutorepeatInfoBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Checks if there is a conflict when customer wants to link zoom area to each other
		/// </summary>
		private bool ExistsLinkConflicts(IAutoRepeatAreaDescription autorepeatAreaDescription)
		{
			// The status comes back as an object and is unboxed to bool, so a null or non-bool
			// status throws instead of returning false.
			bool isLinkConflict = (bool)autorepeatAreaDescription.QueryStatus("AutorepeatAreaExistsLinkByZoomArea", null);

			// The message is written whatever the result, because it only becomes visible when
			// CheckAutorepeatSettings returns false.
			labelInfoText.Text = Resources.AutorepeatingLinkConflict_ZoomArea;

			return isLinkConflict;
		}

		/// <summary>
		/// Checks if the given autorepeating type is possible
		/// </summary>
		private bool SupportAutorepeating(IAutoRepeatAreaDescription autorepeatAreaDescription, AutorepeatType repeatType)
		{
			// The requested type is passed as the query argument, so one status key answers for
			// all eight repeat and group variants.
			bool isSupported = (bool)autorepeatAreaDescription.QueryStatus("AutorepeatAreaSupportAutorepeating", repeatType);

			// The Repeat cases use the RepeatObjects template and the Group cases use the
			// GroupObjects template, with the object noun inserted. For example, GroupPeaks
			// formats the GroupObjects template with the Peaks noun. An unlisted value leaves the
			// label as it was.
			switch (repeatType)
			{
				case AutorepeatType.RepeatInjections:
					labelInfoText.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AutorepeatingNotSupported_RepeatObjects, Resources.AutorepeatObjectType_Injections);
					break;
				case AutorepeatType.RepeatChannels:
					labelInfoText.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AutorepeatingNotSupported_RepeatObjects, Resources.AutorepeatObjectType_Channels);
					break;
				case AutorepeatType.RepeatComponents:
					labelInfoText.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AutorepeatingNotSupported_RepeatObjects, Resources.AutorepeatObjectType_Components);
					break;
				case AutorepeatType.RepeatPeaks:
					labelInfoText.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AutorepeatingNotSupported_RepeatObjects, Resources.AutorepeatObjectType_Peaks);
					break;
				case AutorepeatType.GroupInjections:
					labelInfoText.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AutorepeatingNotSupported_GroupObjects, Resources.AutorepeatObjectType_Injections);
					break;
				case AutorepeatType.GroupChannels:
					labelInfoText.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AutorepeatingNotSupported_GroupObjects, Resources.AutorepeatObjectType_Channels);
					break;
				case AutorepeatType.GroupComponents:
					labelInfoText.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AutorepeatingNotSupported_GroupObjects, Resources.AutorepeatObjectType_Components);
					break;
				case AutorepeatType.GroupPeaks:
					labelInfoText.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AutorepeatingNotSupported_GroupObjects, Resources.AutorepeatObjectType_Peaks);
					break;
			}

			return isSupported;
		}

		/// <summary>
		/// Returns true when repeating is off, when the type matches none of the four branches, or
		/// when every check chosen for the type passes. The first failing check returns false and
		/// leaves its message in the label.
		/// </summary>
		public bool CheckAutorepeatSettings(IAutoRepeatAreaDescription autorepeatAreaDescription)
		{
			// Clear text
			this.labelInfoText.Text = String.Empty;

			// Autorepeating is OFF
			if (autorepeatAreaDescription.AutoRepeatType == AutoRepeatType.DoNotRepeat)
				return true;

			// Autorepeat channels
			if (autorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatChannels)
			{
				// When grouping is on, the group variant of the type is checked instead of the
				// repeat variant, never both.
				if (autorepeatAreaDescription.AutoRepeatGroupSettings.IsGroupingEnabled)
				{
					if (!this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.GroupChannels))
						return false;
				}
				else
				{
					if (!this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.RepeatChannels))
						return false;
				}
			}
			// Autorepeat injection
			else if (autorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatInjections)
			{
				if (autorepeatAreaDescription.AutoRepeatGroupSettings.IsGroupingEnabled)
				{
					if (!this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.GroupInjections))
						return false;
				}
				else
				{
					if (!this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.RepeatInjections))
						return false;

					// The && short-circuits, so channel support is queried only when channel
					// repeating is combined in. It runs only after the injection check has passed,
					// so the label ends with the channel message if this check fails.
					if (autorepeatAreaDescription.CombineWithChannelRepeating && !this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.RepeatChannels))
						return false;
				}
			}
			// Autorepeat components
			else if (autorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatComponents)
			{
				if (autorepeatAreaDescription.AutoRepeatGroupSettings.IsGroupingEnabled)
				{
					if (!this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.GroupComponents))
						return false;

					// For grouped components, the link check runs only after group support has
					// passed. A true result means a conflict and fails the whole check.
					if (this.ExistsLinkConflicts(autorepeatAreaDescription))
						return false;
				}
				else
				{
					if (!this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.RepeatComponents))
						return false;

					if (autorepeatAreaDescription.CombineWithChannelRepeating && !this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.RepeatChannels))
						return false;
				}
			}
			// Autorepeat peaks
			else if (autorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatPeaks)
			{
				if (autorepeatAreaDescription.AutoRepeatGroupSettings.IsGroupingEnabled)
				{
					if (!this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.GroupPeaks))
						return false;

					// This is the same order as for grouped components: support first, then link
					// conflicts.
					if (this.ExistsLinkConflicts(autorepeatAreaDescription))
						return false;
				}
				else
				{
					if (!this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.RepeatPeaks))
						return false;

					if (autorepeatAreaDescription.CombineWithChannelRepeating && !this.SupportAutorepeating(autorepeatAreaDescription, AutorepeatType.RepeatChannels))
						return false;
				}
			}

			// The label may still hold a message from the last passing check here. It is not seen,
			// because the caller hides the box on true.
			return true;
		}
	}
}
