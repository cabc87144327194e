using System;
using System.Drawing;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// A high level DP environment object.
    /// </summary>
    public interface IDataPresentationCategory : IObjectWithTypeId
	{
		/// <summary>
		/// A backward reference to the environment.
		/// </summary>
		IDataPresentationEnvironment Environment
		{
			// Settable so the environment can attach itself to a category after the category is
			// constructed.
			get;
			set;
		}

		/// <summary>
		/// Provides a label for the presented object.
		/// </summary>
		String Name
		{
			get;
		}

		/// <summary>
		/// Provides an icon for the presented object.
		/// </summary>
		Icon Icon
		{
			get;
		}

		/// <summary>
		/// Provides a matching key to the help system.
		/// </summary>
		HelpTopicId HelpId
		{
			get;
		}

		/// <summary>
		/// Activates the given environment object.
		/// </summary>
		void Activate();

		/// <summary>
		/// Deactivates the given environment object.
		/// </summary>
		void Deactivate();

		/// <summary>
		/// Creates a pane for the given environment object.
		/// </summary>
		bool ShowPane(string objectId, bool multipleAllowed);

		/// <summary>
		/// Removes a pane for the given environment object or hide all panes at the same time.
		/// </summary>
		bool HidePane(string objectId, bool hideAll);

		/// <summary>
		/// Saves the visualization status to the given target.
		/// </summary>
		void SaveVisualizationStatusTo(ICmSerializationTarget target);

		/// <summary>
		/// Loads the visualization status from the given source.
		/// </summary>
		void LoadVisualizationStatusFrom(ICmSerializationSource source);

		/// <summary>
		/// Adds the formatted visualization to the given target.
		/// </summary>
		void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target);

		/// <summary>
		/// Provides an opportunity to update the enabled state and the check box state of a given CommonUICommand.
		/// </summary>
		bool UpdateCommandUI(CommonUICommandInfo commandUI);

		/// <summary>
		/// Provides an opportunity to execute the given CommonUICommand.
		/// </summary>
		bool ExecuteCommonUICommand(CommonUICommandType commandType);
	}
}
