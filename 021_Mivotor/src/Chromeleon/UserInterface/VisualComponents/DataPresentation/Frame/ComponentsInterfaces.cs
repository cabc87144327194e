using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;

using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Utilities;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.CommonControls.Printing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;

using System.ComponentModel;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// An object that is identified by a type id.
    /// </summary>
    public interface IObjectWithTypeId
	{
		string ObjectTypeID
		{
			get;
		}
	}

	/// <summary>
	/// An entry to the object communication of DataPresentationEnvironment.
	/// </summary>
	public interface IDataPresentationObject : IObjectWithTypeId
	{
		/// <summary>
		/// Attaches an instance of the communication environment to the given DP object.
		/// </summary>
		void Initialize(IDataPresentationEnvironment environment);

		/// <summary>
		/// Contains the current hidden state of the given DP object.
		/// </summary>
		HiddenState HiddenState
		{
			get;
			set;
		}

		/// <summary>
		/// Provides access to a presenter implementation of the given DP object.
		/// </summary>
		Control Window
		{
			get;
		}

		/// <summary>
		/// Contains the current focus state of the given DP object.
		/// </summary>
		bool IsActive
		{
			get;
		}
		
		/// <summary>
		/// Provides an opportunity to update the enabled state and the check
		/// box state (if any set) of a given CommonUICommand.
		/// </summary>
		bool UpdateCommandUI(CommonUICommandInfo commandUI);

		/// <summary>
		/// Provides an opportunity to execute the given CommonUICommand.
		/// </summary>
		bool ExecuteCommonUICommand(CommonUICommandType commandType);
		
		/// <summary>
		/// Writes this object's visualization in formatted form to the target, like the matching
		/// method on categories.
		/// </summary>
		void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target);
	}

	/// <summary>
	/// Prints data presentation objects.
	/// </summary>
	public interface IDataPresentationObjectPrintEngine
	{
		/// <summary>
		/// Prints the given object.
		/// </summary>
		bool Print(IPrintableDataPresentationObject presentationObject, IDataPresentationContext context);

		/// <summary>
		/// Prints the given object without further user interaction.
		/// </summary>
		bool QuickPrint(IPrintableDataPresentationObject presentationObject, IDataPresentationContext context);

		/// <summary>
		/// Shows a print preview of the given object.
		/// </summary>
		bool PrintPreview(IPrintableDataPresentationObject presentationObject, IDataPresentationContext context);
	}

	/// <summary>
	/// An entry to the plot pen management of DataPresentationEnvironment.
	/// </summary>
	public interface IPlotPenProvider
	{
		/// <summary>
		/// Specifies the type of the plot.
		/// </summary>
		string PlotType
		{
			get;
		}
		
		/// <summary>
		/// Provides access to the current plot settings collection.
		/// </summary>
		IDictionary<string, Pen> Pens
		{
			get;
		}
	}

	/// <summary>
	/// A data presentation object that can be printed.
	/// </summary>
	public interface IPrintableDataPresentationObject
	{
		/// <summary>
		/// Allows for left-sided page header preparations.
		/// </summary>
		string LeftHeader
		{
			get;
		}

		/// <summary>
		/// Allows for right-sided page header preparations.
		/// </summary>
		string RightHeader
		{
			get;
		}

		/// <summary>
		/// Specifies the page orientation to be used for printing.
		/// </summary>
		PageOrientation PageOrientation
		{
			get;
		}

		/// <summary>
		/// Provides a job name to be presented along with the printout.
		/// </summary>
		string PrintJobName
		{
			get;
		}

		/// <summary>
		/// Provides menu settings for the purpose of printing.
		/// </summary>
		PrintMenuCommandInfo MenuCommandInfo
		{
			get;
		}

		/// <summary>
		/// Prepares a document for printing, provided the conditions are fine.
		/// </summary>
		bool Prepare(IPrintDocument printDocument);

		/// <summary>
		/// Checks whether the object is OK for printing.
		/// </summary>
		bool CanPrint();
	}

	/// <summary>
	/// An object presented in the printer layout.
	/// </summary>
	public interface IPrinterLayoutPresentationObject : IDisposable, ICM6Deserializable, IChangeCommandTarget, ICmFormattedSerializable
	{
		/// <summary>
		/// An entry to the communication environment of a related DP object.
		/// </summary>
		IDataPresentationEnvironment Environment
		{
			get;
			set;
		}

		/// <summary>
		/// A tracking system reference of the undo processing.
		/// </summary>
		Guid UndoRedoId
		{
			get;
			set;
		}

		/// <summary>
		/// Creates the printer layout controls of the DP object.
		/// </summary>
		IPrinterLayoutObjectControls CreatePrinterLayoutObjectControls();

		/// <summary>
		/// Provides access to the target modification state of the DP object.
		/// </summary>
		bool IsModified
		{
			get;
			set;
		}

		/// <summary>
		/// Provides access to the target visibility state of the DP object.
		/// </summary>
		bool Visible
		{
			get;
			set;
		}

		/// <summary>
		/// Checks whether the DP object supports the given autorepeat type.
		/// </summary>
		bool SupportsAutorepeating(AutorepeatType autorepeatType);

		/// <summary>
		/// Occurs when the modification state changes.
		/// </summary>
		event EventHandler ModifiedChanged;
	}

	/// <summary>
	/// An entry to the plot printing process of DataPresentationEnvironment.
	/// </summary>
	public interface IPrinterLayoutPresentationPlot : IPrinterLayoutPresentationObject
	{
		/// <summary>
		/// Provides a plot image rendered within the given width and height in pixels.
		/// </summary>
		Bitmap RenderToBitmap(int width, int height);

		/// <summary>
		/// Provides a plot image as a metafile of the given width and height.
		/// </summary>
		Metafile RenderToMetafile(int width, int height);

		/// <summary>
		/// Processes a paste request for the clipboard plot settings.
		/// </summary>
		bool ApplyPlotSettingsFromClipboard(ClipboardData clipboardData);

		/// <summary>
		/// Provides a plot type supported by the DP object.
		/// </summary>
		string PlotType
		{
			get;
		}

		/// <summary>
		/// Provides context-sensitive help topic for printer layout presentation plot.
		/// </summary>
		HelpTopicId HelpTopicId
		{
			get;
		}

		/// <summary>
		/// Occurs when the plot has changed.
		/// </summary>
		event EventHandler PlotChanged;
	}

    /// <summary>
    /// Items are addressed by index for display and binding names, and by binding name for controls
    /// and help topics.
    /// </summary>
    public interface IPropertyWindowManager
    {
        /// <summary>
        /// Occurs when a change to the list is detected.
        /// </summary>
        event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Returns the number of items in the manager.
        /// </summary>
        int ItemCount { get; }

        /// <summary>
        /// Returns the display name for specified index.
        /// </summary>
        string GetDisplayName(int index);

        /// <summary>
        /// Returns the binding name for the specified property window item.
        /// </summary>
        string GetBindingName(int index);

        /// <summary>
        /// Returns the control for the specified property window element.
        /// </summary>
        Control GetControl(string bindingName);

        /// <summary>
        /// Returns the context-sensitive HelpTopicId for specified binding name.
        /// </summary>
        HelpTopicId GetHelpTopicId(string bindingName);
    }
}
