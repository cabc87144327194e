using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// This is the data view console object implementing context menu for console data pane view
    /// </summary>
    public class DataViewConsoleObject : ConsoleObjectBase
    {
        private SequenceEditorConsoleView m_SequenceEditorConsoleView;

        /// <summary>
        /// Gets the underlying control for this console object.
        /// </summary>
        protected override Control Control
        {
            get
            {
                // The view is created on first access to Control. Other members use the field
                // directly and rely on Control having been read first.
                if (m_SequenceEditorConsoleView == null)
                {
                    m_SequenceEditorConsoleView = new SequenceEditorConsoleView(ConsoleEnvironment);
                }
                return m_SequenceEditorConsoleView;
            }
        }

        /// <summary>
        /// Gets the id of the console object.
        /// </summary>
        protected override ConsoleObjectId ObjectId
        {
            get { return ConsoleObjectId.DataView; }
        }

        /// <summary>
        /// Gets the features supported by this view.
        /// </summary>
        protected override ConsoleFeatures SupportedFeatures
        {
            get
            {
                // A recycle bin selection offers only Refresh; every edit, import and export
                // command is withheld.
                if (RecycleBin.IsRecycleBin(ConsoleEnvironment.SelectedDataItem))
                {
                    return ConsoleFeatures.Refresh;
                }

                var result = ConsoleFeatures.Refresh | ConsoleFeatures.ImportFrom;

                // Export is offered only for a sequence, and edit commands also need the sequence
                // to be editable.
                if (ConsoleEnvironment.SelectedDataItem is ISequence)
                {
                    result |= ConsoleFeatures.SendTo;
                    if (ConsoleHelper.IsDataEditable(ConsoleEnvironment.SelectedDataItem))
                    {
                        result |= ConsoleFeatures.CreateSpectralLibrary | ConsoleFeatures.CreateViewSettings | ConsoleFeatures.StartSequence;
                    }
                }
                
                // Open in studio and Save As are withheld for legacy data.
                if (!ConsoleHelper.IsDataLegacy(ConsoleEnvironment.SelectedDataItem))
                {
                    result |= ConsoleFeatures.OpenStudio | ConsoleFeatures.SaveAs;
                }

                //Add custom commands provided by sequence editor
                if (m_SequenceEditorConsoleView.EnableCopy)
                {
                    result |= ConsoleFeatures.Copy;
                }

                if (m_SequenceEditorConsoleView.EnableCut)
                {
                    result |= ConsoleFeatures.Cut;
                }

                if (m_SequenceEditorConsoleView.EnableDelete)
                {
                    result |= ConsoleFeatures.Delete;
                }

                if (m_SequenceEditorConsoleView.EnableRename)
                {
                    result |= ConsoleFeatures.Rename;
                }

                if (m_SequenceEditorConsoleView.EnablePaste)
                {
                    result |= ConsoleFeatures.Paste;
                }

                if (m_SequenceEditorConsoleView.EnableRedo)
                {
                    result |= ConsoleFeatures.Redo;
                }

                if (m_SequenceEditorConsoleView.EnableUndo)
                {
                    result |= ConsoleFeatures.Undo;
                }

                // The data objects pane's feature set is read every time, because its features can
                // be merged into this one.
                IConsoleObject statusInfo = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.DataNavigator);
                ConsoleFeatures statusPanesFeatures = statusInfo.SupportedFeatures;
                // When the view shows data objects, every feature of that pane is offered here
                // too, plus Select First Pane.
                if(m_SequenceEditorConsoleView.View == SequenceEditorConsoleView.ViewType.DataObjects)
                {
                    result |= statusPanesFeatures | ConsoleFeatures.SelectFirstPane;
                }

                // External data import is passed through from the data objects pane even when the
                // view is not showing data objects.
                if ((statusPanesFeatures & ConsoleFeatures.ImportExternalData) == ConsoleFeatures.ImportExternalData)
                {
                    result |= ConsoleFeatures.ImportExternalData;
                }

                return result;
            }
        }

        #region Constructor

        /// <summary>
        /// Creates a new instance of the console object.
        /// </summary>
        /// <param name="consoleEnvironment">The console environment to use.</param>
        public DataViewConsoleObject(IConsoleEnvironment consoleEnvironment) : base(consoleEnvironment)
        {
        }

        #endregion

        #region Menu commands

        /// <summary>
        /// Execute the copy command.
        /// </summary>
        /// <param name="arguments">An additional arguments to execute the command.</param>
        protected override void Copy(params object[] arguments)
        {
            m_SequenceEditorConsoleView.CopySelectedItems();
        }

        /// <summary>
        /// Execute the cut command.
        /// </summary>
        /// <param name="arguments">An additional arguments to execute the command.</param>
        protected override void Cut(params object[] arguments)
        {
            m_SequenceEditorConsoleView.CutSelectedItems();
        }

        /// <summary>
        /// Execute the delete command.
        /// </summary>
        /// <param name="arguments">An additional arguments to execute the command.</param>
        protected override void Delete(params object[] arguments)
        {
            m_SequenceEditorConsoleView.DeleteSelectedItems();
        }

        /// <summary>
        /// Execute the import command.
        /// </summary>
        /// <param name="arguments">Additional arguments for command.</param>
        protected override void ImportFrom(params object[] arguments)
        {
            // Import is carried out by the data objects pane, not by this view.
            ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataNavigator, ConsoleFeatures.ImportFrom, arguments);
        }

        /// <summary>
        /// Import External Data to selected chromatogram
        /// </summary>
        /// <param name="arguments">Additional arguments for command.</param>
        protected override void ImportExternalData(params object[] arguments)
        {
            ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataNavigator, ConsoleFeatures.ImportExternalData, arguments);
        }

        /// <summary>
        /// Execute the Open Studio command.
        /// </summary>
        /// <param name="arguments">Additional arguments for command.</param>
        protected override void OpenStudio(object[] arguments)
        {
            // The first argument must be parsed command line arguments; anything else, or no
            // arguments at all, makes this a no-op.
            var commandLineArgs = arguments.FirstOrDefault() as ParsedCommandLineArguments;
            if (commandLineArgs == null)
            {
                return;
            }

            // Any unrecognized argument cancels the command after its parse errors are shown.
            if (commandLineArgs.UnknownArgumentsList.Any())
            {
                commandLineArgs.ShowCommandLineArgumentsParseErrors(Control);
                return;
            }

            IList<IDataItem> dataItemList;
            try
            {
                // A URI that cannot be resolved stops the whole command. The message box shows the
                // exception text, and no frame is opened.
                dataItemList = ParsedCommandLineArguments.GetDataItemsFromUris(commandLineArgs.UriList);
            }
            catch (Exception ex)
            {
                var errorMsg = string.Format(CultureInfo.CurrentCulture, Resources.CannotOpenStudioForDataItem, ex.Message);
                MessageBox.Show(Control, errorMsg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A single item opens one presentation frame. A sequence opens on its first injection,
            // or on null when it has no injections.
            if (dataItemList.Count == 1)
            {
                var dataItem = dataItemList[0];

                if (dataItem is ISequence)
                {
                    var sequence = dataItem as ISequence;

                    var injection = sequence.Injections.Count > 0 ? sequence.Injections[0] : null;

                    SequenceEditorHelper.TryOpenDataPresentationFrame(injection, commandLineArgs.ChannelName);
                }
                else if (dataItem is IInjection)
                {
                    var injection = dataItem as IInjection;

                    SequenceEditorHelper.TryOpenDataPresentationFrame(injection, commandLineArgs.ChannelName);
                }
            }
            else if (dataItemList.Count > 1)
            {
                var injectionList = new List<IInjection>();
                foreach (var dataItem in dataItemList)
                {
                    if (dataItem is IInjection)
                    {
                        injectionList.Add(dataItem as IInjection);
                    }
                }
                if (injectionList.Any())
                {
                    SequenceEditorHelper.TryOpenInjectionsComparePresentationFrame(injectionList[0], injectionList, commandLineArgs.ChannelName);
                }
            }

        }


        /// <summary>
        /// Execute the paste command.
        /// </summary>
        /// <param name="arguments">Additional arguments for command.</param>
        protected override void Paste(params object[] arguments)
        {
            m_SequenceEditorConsoleView.PasteFromClipboard();
        }

        /// <summary>
        /// Execute the redo command.
        /// </summary>
        /// <param name="arguments">Additional arguments for command.</param>
        protected override void Redo(params object[] arguments)
        {
            m_SequenceEditorConsoleView.Redo();
        }

        /// <summary>
        /// Execute the refresh command.
        /// </summary>
        /// <param name="arguments">An object array containing additional arguments.</param>
        /// <remarks>This method refreshes view by invoking DataObjects refresh</remarks>
        protected override void Refresh(params object[] arguments)
        {
            // Refresh is delegated to the data objects pane, which then updates this view's data.
            ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh, arguments);
        }

        /// <summary>
        /// Execute the rename command.
        /// </summary>
        /// <param name="arguments">Additional arguments for command.</param>
        protected override void Rename(params object[] arguments)
        {
            m_SequenceEditorConsoleView.RenameSelectedItem();
        }


        /// <summary>
        /// Execute the save as command.
        /// </summary>
        /// <param name="arguments">Additional arguments for command.</param>
        protected override void SaveAs(params object[] arguments)
        {
            m_SequenceEditorConsoleView.SaveAs();
        }

        /// <summary>
        /// Execute the send to command.
        /// </summary>
        /// <param name="arguments">Additional arguments for command.</param>
        protected override void SendTo(params object[] arguments)
        {
            m_SequenceEditorConsoleView.SendTo();
        }

        /// <summary>
        /// Execute the Undo command
        /// </summary>
        /// <param name="arguments">Additional arguments for the command</param>
        protected override void Undo(params object[] arguments)
        {
            m_SequenceEditorConsoleView.Undo();
        }

        /// <summary>
        /// Execute the Create Spectral Library command
        /// </summary>
        /// <param name="arguments">Additional arguments for the command</param>
        protected override void CreateSpectralLibrary(params object[] arguments)
        {
            m_SequenceEditorConsoleView.InvokeCreateSpectralLibrary();
        }

        /// <summary>
        /// Execute the Create Chromatogram View Settings command
        /// </summary>
        /// <param name="arguments">Additional arguments for the command</param>
        protected override void CreateViewSettings(params object[] arguments)
        {
            m_SequenceEditorConsoleView.InvokeCreateViewSettings();
        }

        /// <summary>
        /// Select previous pane
        /// </summary>
        /// <param name="arguments">An object array containing additional arguments.</param>
        protected override void SelectPreviousPane(params object[] arguments)
        {
            // When the view has no earlier pane to move to, focus goes back to the data objects
            // console object.
            if (!m_SequenceEditorConsoleView.SelectPreviousPane())
            {
                ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.DataNavigator);
            }
        }

        /// <summary>
        /// Select next pane
        /// </summary>
        /// <param name="arguments">An object array containing additional arguments.</param>
        protected override void SelectNextPane(params object[] arguments)
        {
            // When the view has no later pane to move to, focus goes back to the data objects
            // console object.
            if (!m_SequenceEditorConsoleView.SelectNextPane())
            {
                ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.DataNavigator);
            }
        }

        /// <summary>
        /// Select first pane
        /// </summary>
        /// <param name="arguments">An object array containing additional arguments.</param>
        protected override void SelectFirstPane(params object[] arguments)
        {
            m_SequenceEditorConsoleView.SelectFirstPane();
        }

        /// <summary>
        /// Select last pane
        /// </summary>
        /// <param name="arguments">An object array containing additional arguments.</param>
        protected override void SelectLastPane(params object[] arguments)
        {
            m_SequenceEditorConsoleView.SelectLastPane();
        }

        /// <summary>
        /// Start Sequence
        /// </summary>
        /// <param name="arguments">An object array containing additional arguments.</param>
        protected override void StartSequence(params object[] arguments)
        {
            // Only a Uri as the first argument starts a sequence; any other argument is ignored
            // without a message.
            var filename = arguments.FirstOrDefault() as Uri;
            if (filename != null)
            {
                m_SequenceEditorConsoleView.StartSequence(filename);
            }
        }

        #endregion

        #region Property query

        /// <summary>
        /// Perform the status query. 
        /// </summary>
        /// <param name="status">The requested status.</param>
        /// <returns>The requested status object or null, if none is available.</returns>
        protected override object QueryStatus(ConsoleObjectStatus status)
        {
            // The null-conditional reads return null while the view has not been created yet.
            switch (status)
            {
                case ConsoleObjectStatus.SelectedInjectionUris:
                    return m_SequenceEditorConsoleView?.SelectedInjectionUris;

                case ConsoleObjectStatus.SelectedItemUris:
                    return m_SequenceEditorConsoleView?.SelectedItemUris;

                case ConsoleObjectStatus.ActivePane:
                    return m_SequenceEditorConsoleView?.ActivePane;

                case ConsoleObjectStatus.ActiveDataItem:
                    return m_SequenceEditorConsoleView?.ActiveDataItem;

                default:
                    return base.QueryStatus(status);
            }
        }
        #endregion
    }
}
