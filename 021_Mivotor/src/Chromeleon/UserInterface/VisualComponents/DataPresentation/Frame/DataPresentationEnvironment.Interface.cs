using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
	/// <summary>
	/// Specifies auto-repeat features of DP environment.
	/// </summary>
	public enum AutorepeatType
	{
		/// <summary>
		/// Repeats the currently selected injections only.
		/// </summary>
		RepeatInjections,

		/// <summary>
		/// Repeats the selected injection or injections for each currently selected channel.
		/// </summary>
		RepeatChannels,

		/// <summary>
		/// Repeats the selected injection or injections for each currently selected channel for each currently selected component.
		/// </summary>
		RepeatComponents,

		/// <summary>
		/// Repeats the selected injection or injections for each currently selected channel for each currently selected peak.
		/// </summary>
		RepeatPeaks,

		/// <summary>
		/// Groups by injections.
		/// </summary>
		GroupInjections,

		/// <summary>
		/// Groups by channels.
		/// </summary>
		GroupChannels,

		/// <summary>
		/// Groups by components.
		/// </summary>
		GroupComponents,

		/// <summary>
		/// Groups by peaks.
		/// </summary>
		GroupPeaks
    }

	/// <summary>
	/// An entry to the commanding process environment of the Data Presentation Frame.
	/// </summary>
	public interface IDataPresentationEnvironment
	{
		/// <summary>
		/// Joins the presented DP object into the communication environment.
		/// </summary>
		void Hello(IDataPresentationObject dataPresentationObject);

		/// <summary>
		/// Provides the context of the data objects presented in the environment.
		/// </summary>
		IDataPresentationContext Context
		{
			get;
		}

		/// <summary>
		/// General notification event.
		/// </summary>
		event EventHandler<FrameNotification.EventArgs> Notify;

		/// <summary>
		/// Prepares a general notification event to be sent to all subscribers.
		/// </summary>
		void SendNotification(FrameNotification notification);

		/// <summary>
		/// Joins each major GUI object together.
		/// </summary>
		IEnumerable<IDataPresentationCategory> Categories
		{
			get;
		}

		/// <summary>
		/// Provides access to the curently active major GUI object.
		/// </summary>
		IDataPresentationCategory ActiveCategory
		{
			get;
			set;
		}

		/// <summary>
		/// Joins each presented DP object.
		/// </summary>
		IEnumerable<IDataPresentationObject> Objects
		{
			get;
		}

		/// <summary>
		/// Provides access to the currently active DP object.
		/// </summary>
		IDataPresentationObject ActiveObject
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the currently active link source container.
		/// </summary>
		ILinkSourceContainer ActiveLinkSourceContainer
		{
			get;
		}

		/// <summary>
		/// Processes an error on the environment level.
		/// </summary>
		void HandleError(IDataPresentationObject sender, Exception error, bool critical);

		/// <summary>
		/// Provides access to the main viewing pane.
		/// </summary>
		IDataPresentationViewPane MainViewPane
		{
			get;
		}
		
		/// <summary>
		/// Provides access to the frame controls.
		/// </summary>
		IDataPresentationFrameControls FrameControls
		{
			get;
		}
		
		/// <summary>
		/// Provides access to the property window of DataPresentationFrame.
		/// </summary>
		IDataPresentationPropertyWindow PropertyWindow
		{
			get;
		}

		/// <summary>
		/// Provides access to the visualization data of the presented DP objects.
		/// </summary>
		IDataPresentationVisualizationData VisualizationData
		{
			get;
		}

		/// <summary>
		/// Provides access to the data items of the environment.
		/// </summary>
		IDataPresentationDataItems DataItems
		{
			get;
		}

		/// <summary>
		/// Provides access to the undo/redo processing of the Data Presentation Frame.
		/// </summary>
		IMultiUndoRedo UndoRedo
		{
			get;
		}

		/// <summary>
		/// Provides an opportunity to track the process state transition of the Data Presentation Frame.
		/// </summary>
		IDataPresentationEnvironmentState State
		{
			get;
		}

        /// <summary>
        /// Provides access to third party extensions.
        /// </summary>
        IThirdPartyExtensions ThirdParty
		{
			get;
		}
	}

	/// <summary>
	/// Specifies current process state of DataPresentationFrame on the environment level.
	/// </summary>
	public enum EnvironmentState
	{
		/// <summary>
		/// None is the default value of the enum before any studio state has been set.
		/// </summary>
		None,
		StudioInitializing,
		StudioRunning,
		StudioClosing
    }
}
