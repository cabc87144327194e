/*
 * Adapts an ILinkTarget to the IChangeCommandTarget command protocol so that link controls can
 * query and change its link settings. MayExecute decides, by command id, whether a command is
 * enabled, disabled or hidden. Execute applies a command to the ChromatogramLinkSettings looked up
 * in the target's LinkSettingsCollection and raises StatusChanged with "LinkSettingsChanged".
 * QueryStatus exposes the settings for a given source type and the target's environment.
 * MayExecute and Execute both overwrite m_ChromatogramLinkSettings with the settings they last
 * looked up, and the ChromatogramLinkSettings property returns that value.
 */
using System;

using Mivotor.Common.LogicUtil.Commands;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
	public class LinkTargetChangeCommandTargetHelper : IChangeCommandTarget
	{
		#region Member variables

		private ILinkTarget m_LinkTarget;

		/// <summary>
		/// Holds the settings found by the most recent lookup in MayExecute or Execute. It is null
		/// before any lookup, and after a lookup whose entry was not ChromatogramLinkSettings.
		/// </summary>
		private ChromatogramLinkSettings m_ChromatogramLinkSettings;

		#endregion

		#region Constructor

		public LinkTargetChangeCommandTargetHelper(ILinkTarget linkTarget)
		{
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}

			m_LinkTarget = linkTarget;

			// Subscribing a no-op handler keeps StatusChanged non-null, so NotifyStatusChanged can
			// raise it without a null check.
			this.StatusChanged += ForwardStatusChanged;
		}

		#endregion

		#region Properties

		public ChromatogramLinkSettings ChromatogramLinkSettings
		{
			get { return m_ChromatogramLinkSettings; }
		}

		public ILinkTarget LinkTarget
		{
			get { return m_LinkTarget; }
		}

		#endregion

		#region Functions

		/// <summary>
		/// Returns true only when a known command id found chromatogram settings and changed them.
		/// Unknown ids and missing settings fall through to false, and no event is raised.
		/// </summary>
		public bool Execute(IChangeCommand command)
		{
			ChangeCommand<bool> lChangeCommand;
			ChangeLinkSourceCommand lChangeLinkSourceCommand;
			
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			switch (command.CommandId)
			{
				// The three option commands always read the Chromatogram entry and expect command
				// to be a ChangeCommand<bool> carrying the new flag value.
				case "ChangeLinkByChromatogramOverlays_Chromatogram":
					m_ChromatogramLinkSettings = m_LinkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
					if (m_ChromatogramLinkSettings != null)
					{
						lChangeCommand = command as ChangeCommand<bool>;
						m_ChromatogramLinkSettings.LinkByChromatogramOverlays = lChangeCommand.Value;

						this.NotifyStatusChanged("LinkSettingsChanged");
						return true;
					}
					break;
				case "ChangeLinkByChromatogramZoomArea_Chromatogram":
					m_ChromatogramLinkSettings = m_LinkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
					if (m_ChromatogramLinkSettings != null)
					{
						lChangeCommand = command as ChangeCommand<bool>;
						m_ChromatogramLinkSettings.LinkByChromatogramZoomArea = lChangeCommand.Value;

						this.NotifyStatusChanged("LinkSettingsChanged");
						return true;
					}
					break;
				case "ChangeLinkByMultiplePeakSelection_Chromatogram":
					m_ChromatogramLinkSettings = m_LinkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
					if (m_ChromatogramLinkSettings != null)
					{
						lChangeCommand = command as ChangeCommand<bool>;
						m_ChromatogramLinkSettings.LinkByMultiplePeakSelection = lChangeCommand.Value;

						this.NotifyStatusChanged("LinkSettingsChanged");
						return true;
					}
					break;
				// For this command, the settings entry is chosen by the command's own
				// LinkSourceType, and its Value is stored as the linked source id. A Value that is
				// not a string stores null.
				case "ChangeLinkedSource":
					lChangeLinkSourceCommand = command as ChangeLinkSourceCommand;
					if (lChangeLinkSourceCommand != null)
					{
						m_ChromatogramLinkSettings = m_LinkTarget.LinkSettingsCollection[lChangeLinkSourceCommand.LinkSourceType] as ChromatogramLinkSettings;
						if (m_ChromatogramLinkSettings != null)
						{
							m_ChromatogramLinkSettings.LinkedSourceId = lChangeLinkSourceCommand.Value as string;

							this.NotifyStatusChanged("LinkSettingsChanged");
							return true;
						}
					}
					break;
			}

			return false;
		}

		/// <summary>
		/// This explicit interface form discards the bool result, so callers going through
		/// IChangeCommandTarget cannot tell whether the command was handled.
		/// </summary>
		void IChangeCommandTarget.Execute(IChangeCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			this.Execute(command);
		}

		/// <summary>
		/// Option commands are enabled only when chromatogram settings exist and support that
		/// option. Unknown ids return Hide, so that another target may take them.
		/// </summary>
		public MayExecuteResult MayExecute(IChangeCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			switch (command.CommandId)
			{
				// A ChangeLinkSourceCommand is enabled when its source type has chromatogram
				// settings. Any other command with this id is enabled when the collection has at
				// least one entry of any type.
				case "ChangeLinkedSource":
					ChangeLinkSourceCommand lChangeLinkSourceCommand = command as ChangeLinkSourceCommand;
					if (lChangeLinkSourceCommand != null)
					{
						m_ChromatogramLinkSettings = m_LinkTarget.LinkSettingsCollection[lChangeLinkSourceCommand.LinkSourceType] as ChromatogramLinkSettings;
						if (m_ChromatogramLinkSettings != null)
						{
							return MayExecuteResult.OK;
						}
					}
					else
					{
						
						if (m_LinkTarget.LinkSettingsCollection.Any())
						{
							return MayExecuteResult.OK;
						}
					}
					return MayExecuteResult.ShowDisabled;
				// Each option command needs chromatogram settings, and IsLinkOptionSupported must
				// also accept that specific option.
				case "ChangeLinkByChromatogramZoomArea_Chromatogram":
					m_ChromatogramLinkSettings = m_LinkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
					if (m_ChromatogramLinkSettings != null && m_ChromatogramLinkSettings.IsLinkOptionSupported(ChromatogramLinkOptions.ChromatogramZoomArea))
					{
						return MayExecuteResult.OK;
					}
					return MayExecuteResult.ShowDisabled;
				case "ChangeLinkByChromatogramOverlays_Chromatogram":
					m_ChromatogramLinkSettings = m_LinkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
					if (m_ChromatogramLinkSettings != null && m_ChromatogramLinkSettings.IsLinkOptionSupported(ChromatogramLinkOptions.ChromatogramOverlays))
					{
						return MayExecuteResult.OK;
					}
					return MayExecuteResult.ShowDisabled;
				case "ChangeLinkByMultiplePeakSelection_Chromatogram":
					m_ChromatogramLinkSettings = m_LinkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
					if (m_ChromatogramLinkSettings == null || !m_ChromatogramLinkSettings.IsLinkOptionSupported(ChromatogramLinkOptions.MultiplePeakSelection))
					{
						return MayExecuteResult.ShowDisabled;
					}

					// Even when the option is supported, it is disabled if all of these hold: an
					// environment exists, its active category is not data processing, linking is
					// activated, and the target is not linked to an interactive link source. For
					// example, with linking on and a non-interactive source outside data
					// processing, the result is ShowDisabled.
					if (m_LinkTarget.Environment != null &&
						!(m_LinkTarget.Environment.ActiveCategory is DataProcessingCategory) &&
						m_ChromatogramLinkSettings.IsLinkingActivated &&
						!DataPresentationContextHelper.IsLinkedToInteractiveLinkSource(m_LinkTarget))
					{
						return MayExecuteResult.ShowDisabled;
					}

					return MayExecuteResult.OK;
			}

			return MayExecuteResult.Hide;
		}

		public object QueryStatus(string statusId, object parameter)
		{
			if (string.IsNullOrEmpty(statusId))
			{
				throw new ArgumentNullException("statusId");
			}

			switch (statusId)
			{
				// The parameter is unboxed to LinkSourceType to index the collection, so a boxed
				// value of another type throws InvalidCastException.
				case "LinkSettings":
					if (parameter == null)
					{
						throw new ArgumentNullException("parameter");
					}

					return m_LinkTarget.LinkSettingsCollection[(LinkSourceType)parameter];
				case "Environment":
					return m_LinkTarget.Environment;
				// Unknown status ids return null rather than throwing.
				default:
					return null;
			}
		}

		#endregion

		#region IStatusQueryable Members

		public event EventHandler<StatusChangedEventArgs> StatusChanged;

		#endregion

		#region Private Methods

		private static void ForwardStatusChanged(object sender, StatusChangedEventArgs e)
		{
			// no-op
		}

		private void NotifyStatusChanged(string statusId)
		{
			// Subscribers that react to "LinkSettingsChanged", such as
			// ChromatogramLinkToolStripMenuItem, refresh from this call.
			this.StatusChanged(this, new StatusChangedEventArgs(statusId));
		}

		#endregion
	}
}
