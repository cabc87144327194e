/*
 * Adds a printer layout category to the main window: it places a navigation view and a pane
 * layout, and routes common menu commands to the active printer layout presentation object. The
 * navigation view field is shared state. LoadNavigationView creates it, LoadView hands it the
 * active object's editor, HelpId reads the editor's mode through it, and Dispose releases it. Menu
 * commands go through two steps: UpdateCommandUI decides whether each command is enabled, and
 * ExecuteCommonUICommand carries it out, falling back to the base category for commands it does
 * not handle. New report templates come from a wizard, which checks privileges, asks for approval
 * and creates the template inside a transaction, deleting any existing template of the same name
 * first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using System.Transactions;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Controls;
using IReportDefinition = Mivotor.Chromeleon.Data.IReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
    /// <summary>
    /// A printer layout category component
    /// </summary>
    public sealed class PrinterLayoutCategory : DataPresentationCategory
    {
        #region Member variable Definition

        /// <summary>
        /// view for PrinterLayout Presentation object
        /// </summary>
        private PrinterLayoutNavigationView m_PrinterLayoutNavigationView;

        /// <summary>
        /// Cached icon, read from the embedded resource on first access to Icon and reused
        /// afterwards.
        /// </summary>
        private Icon m_Icon;

        /// <summary>
        /// Cached pane layout, built on first access to DefaultLayout.
        /// </summary>
        private PaneLayoutItem m_DefaultLayout = null;

        #endregion

        #region Constructor

        /// <summary>
        /// create a printer layout category
        /// </summary>
        public PrinterLayoutCategory()
            : base(Resources.CategoryName)
        {
        }

        ///<summary>
        ///The category name of PrinterLayout
        ///</summary>
        public static string CategoryName
        {
            // Returns the same resource string that the constructor passes to the base category as
            // its name.
            get { return Resources.CategoryName; }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Builds the pane layout on first access and stores it through the null-coalescing
        /// assignment, so later calls return the same instance.
        /// </summary>
        private PaneLayoutItem DefaultLayout
        {
            get
            {
                return m_DefaultLayout ?? (m_DefaultLayout = PaneLayoutItem.CreateDataPresentationObjectPane("printerlayout"));
            }
        }
        #endregion

        #region Overrides of DataPresentationCategory

        /// <summary>
        /// Load PrinterLayout view into main window's view panel
        /// </summary>
        protected override void LoadView()
        {
            // Any exception from applying the layout is caught and ignored, so the editor
            // assignment below still runs.
            try
            {
                Environment.MainViewPane.ApplyLayout(DefaultLayout);
            }
            catch (Exception)
            {
            }

            // This code uses the navigation view that LoadNavigationView creates when the frame
            // has a navigation pane. Only the first PrinterLayoutPresentationObject found is
            // linked, because the loop breaks at that match. If none is found, the view keeps its
            // current editor.
            if (Environment.FrameControls.HasNavigationPane)
            {
                foreach (IDataPresentationObject obj in Environment.Objects)
                {
                    PrinterLayoutPresentationObject screenObj = obj as PrinterLayoutPresentationObject;
                    if (screenObj != null)
                    {
                        this.m_PrinterLayoutNavigationView.PrinterLayoutEditor = screenObj.PrinterLayoutEditor;
                        break;
                    }
                }
            }
        }

        /// <summary>
        ///  Load our printer layout navigation view into main window's navigation panel
        /// </summary>
        protected override void LoadNavigationView()
        {
            // The base navigation setup runs first, and the printer layout view is placed after
            // it.
            base.LoadNavigationView();

            if (Environment.FrameControls.HasNavigationPane)
            {
                // The view is created only once and reused on later loads. The second argument is
                // true when no sample list is current.
                if (m_PrinterLayoutNavigationView == null)
                {
                    m_PrinterLayoutNavigationView = new PrinterLayoutNavigationView(Environment, this.ContextHelper.CurrentSampleList == null);
                }
                Environment.FrameControls.PlaceNavigationControl(m_PrinterLayoutNavigationView);
            }
        }

        /// <summary>
        /// The Icon which can be shown on main window's tabitem.
        /// </summary>
        public override Icon Icon
        {
            get
            {
                // The icon stream is read only on first access. The using block disposes the
                // stream after the Icon has been constructed from it.
                if (m_Icon == null)
                {
                    Assembly thisAssembly = Assembly.GetExecutingAssembly();
                    using (Stream stream = thisAssembly.GetManifestResourceStream("Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Resources.PrinterLayout.ico"))
                    {
                        m_Icon = new Icon(stream);
                    }
                }

                return m_Icon;
            }
        }

        /// <summary>
        /// The help topic can be shown in help window.
        /// </summary>
        public override HelpTopicId HelpId
        {
            // The help topic follows the editor's mode: creating a report template gives the
            // new-template topic, and any other state, or no navigation view yet, gives the
            // view-and-print topic.
            get
            {
                // The navigation view exists only when LoadNavigationView has created it.
                if (m_PrinterLayoutNavigationView != null && m_PrinterLayoutNavigationView.PrinterLayoutEditor.InCreateReportTemplateMode)
                {
                    return HelpTopicId.NewReportTemplate;
                }

                return HelpTopicId.HowToViewAndPrintReport;
            }
        }

        /// <summary>
        /// Returns whether a command is enabled. NewReportTemplate is decided before the active
        /// object is looked at. Commands this category does not handle go to the base category.
        /// </summary>
        public override bool UpdateCommandUI(CommonUICommandInfo commandUI)
        {
            PrinterLayoutPresentationObject active = Environment.ActiveObject as PrinterLayoutPresentationObject;

            if (commandUI.CommandType == CommonUICommandType.NewReportTemplate)
            {
                // NewReportTemplate is disabled whenever an e-workflow is current. It is also
                // disabled when there is neither a sequence nor an injection query and this
                // category is not the active one. Example: no sequence, no query and this category
                // active gives true.
                if ((this.ContextHelper.CurrentSequence == null && this.ContextHelper.CurrentInjectionQuery == null
                    && Environment.ActiveCategory != this) || this.ContextHelper.CurrentEWorkflow != null)
                {
                    return false;
                }
                return true;
            }
            // With an active printer layout object but no report definition loaded, every command
            // is reported as disabled, including those the base category would otherwise handle.
            if (active != null)
            {
                if(active.PrinterLayoutEditor.CurrentReportDefinition == null)
                {
                    return false;
                }

                switch (commandUI.CommandType)
                {
                    case CommonUICommandType.Print:
                    case CommonUICommandType.QuickPrint:
                    case CommonUICommandType.Export:
                        // Printing and export are enabled only with a current sample list whose
                        // sequence is not loaded for editing in the editor.
                        if (this.ContextHelper.CurrentSampleList != null && !active.PrinterLayoutEditor.HasSequenceLoadedForEditing)
                            return true;
                        return false;
                    case CommonUICommandType.PrintPreview:
                        // Print preview is offered only while the object is not already in preview
                        // mode.
                        return (!active.InPrintPreviewMode);
                    case CommonUICommandType.SaveAs:
                        // SaveAs also replaces the menu text and help text on the command info
                        // before enabling it.
                        commandUI.Text = Resources.SaveAsMenuText;
                        commandUI.HelpText = Resources.SaveAsMenuHelpText;
                        return true;
                    case CommonUICommandType.Cut:
                    case CommonUICommandType.Copy:
                    case CommonUICommandType.Paste:
                        // Clipboard commands are enabled only while keyboard focus is inside the
                        // editor.
                        return ((active.PrinterLayoutEditor.CurrentReportDefinition != null) && (active.PrinterLayoutEditor.ContainsFocus));
                }
            }
            return base.UpdateCommandUI(commandUI);
        }

        /// <summary>
        /// Returns true when the command has been handled here. Otherwise the command is forwarded
        /// to the base category.
        /// </summary>
        public override bool ExecuteCommonUICommand(CommonUICommandType commandType)
        {
            if (commandType == CommonUICommandType.NewReportTemplate)
            {
                // With a sequence or injection query in context, this category is made active
                // first, and then a new template is started on its active object.
                if (this.ContextHelper.CurrentSequence != null || this.ContextHelper.CurrentInjectionQuery != null)
                {
                    if (Environment.ActiveCategory != this)
                    {
                        Environment.ActiveCategory = this;
                    }
                    PrinterLayoutPresentationObject printerLayoutPresentationObject = Environment.ActiveObject as PrinterLayoutPresentationObject;
                    printerLayoutPresentationObject.New();
                }
                else
                {
                    // Without a sequence or query, the template is created in the folder that
                    // holds the current report definition. If that parent is not a folder, nothing
                    // is created, but the command still counts as handled.
                    IFolder parentFolder = this.ContextHelper.CurrentReportDefinition.Parent as IFolder;
                    if (parentFolder != null)
                    {
                        // This fails early with MissingPrivilegeException before the wizard runs,
                        // and that exception is reported here.
                        try
                        {
                            // The privilege is checked here so that a missing privilege is
                            // reported and the command ends before the wizard opens.
                            // CreateReportByWizard repeats the same check.
                            LogonData.CheckPrivilege("CreateReportTemplate");
                        }
                        catch (MissingPrivilegeException ex)
                        {
                            ChromeleonExceptionHandler.ReportError(ex);
                            return true;
                        }
                        // A null result means the wizard produced no template, for example when it
                        // was closed, approval was refused or an error was reported. In that case
                        // no frame is opened.
                        IReportDefinition reportTemplate = CreateReportByWizard(null, parentFolder, null);
                        if (reportTemplate != null)
                        {
                            FrameInfo printerLayoutFrame = null;
                            printerLayoutFrame = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.OpenFrame(reportTemplate);
                            if (printerLayoutFrame != null)
                            {
                                printerLayoutFrame.ActivateFrame();
                            }
                        }
                    }
                }

                // NewReportTemplate always counts as handled, even when nothing was created, so
                // the base category never receives it.
                return true;
            }

            // All remaining commands act on the active printer layout object. If there is none, or
            // the command is not listed, the base category handles it.
            PrinterLayoutPresentationObject active = Environment.ActiveObject as PrinterLayoutPresentationObject;
            if (active != null)
            {
                switch (commandType)
                {
                    case CommonUICommandType.Print:
                        {
                            active.Print();
                            return true;
                        }
                    case CommonUICommandType.QuickPrint:
                        {
                            active.QuickPrint();
                            return true;
                        }
                    case CommonUICommandType.PrintPreview:
                        {
                            active.PagePreview();
                            return true;
                        }
                    case CommonUICommandType.Export:
                        {
                            active.Export();
                            return true;
                        }
                    case CommonUICommandType.SaveAs:
                        {
                            // SaveAs saves the template's underlying data item through the browse
                            // dialog. Without a report definition it does nothing, but it still
                            // returns true.
                            Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition reportTemplate = active.PrinterLayoutEditor.CurrentReportDefinition;
                            if (reportTemplate != null)
                            {
                                Environment.BrowseAndSaveDataItemAs(reportTemplate.DataItem);
                            }
                        }
                        return true;
                    case CommonUICommandType.Copy:
                        active.PrinterLayoutEditor.Copy();
                        return true;
                    case CommonUICommandType.Paste:
                        active.PrinterLayoutEditor.Paste();
                        return true;
                    case CommonUICommandType.Cut:
                        active.PrinterLayoutEditor.Cut();
                        return true;
                }
            }
            return base.ExecuteCommonUICommand(commandType);
        }

        /// <summary>
        /// Returns null, not an empty list, when there is no active editor or no report definition.
        /// Otherwise it returns the wrapped data processing sources followed by the report's own
        /// link sources.
        /// </summary>
        public override IEnumerable<ILinkSource> GetLinkSources(bool onlyVisibleObjects)
        {
            List<ILinkSource> sources = null;
            PrinterLayoutPresentationObject printerLayoutPresentationObject = Environment.ActiveObject as PrinterLayoutPresentationObject;
            if (printerLayoutPresentationObject != null &&
                printerLayoutPresentationObject.PrinterLayoutEditor != null &&
                printerLayoutPresentationObject.PrinterLayoutEditor.CurrentReportDefinition != null)
            {
                sources = new List<ILinkSource>();

                // retrieve data processing link sources of last processed trace
                IEnumerable<ILinkSource> dataProcessingSources = Environment.GetDataProcessingLinkSources(onlyVisibleObjects);
                // Each data processing source is wrapped so it becomes interactive in the printer
                // layout editor. A null result from the environment simply adds none.
                if (dataProcessingSources != null)
                {
                    foreach (ILinkSource source in dataProcessingSources)
                    {
                        // need to wrap link sources to make them interactive inside printer layout editor
                        sources.Add(new InteractiveLinkSourceWrapper(source));
                    }
                }
                // retrieve link source of report objects 
                sources.AddRange(printerLayoutPresentationObject.PrinterLayoutEditor.CurrentReportDefinition.GetLinkSources(onlyVisibleObjects));
            }
            return sources;
        }

        /// <summary>
        /// Delegates to the current report definition, and returns null when no report definition
        /// is loaded.
        /// </summary>
        public override IEnumerable<ILinkTarget> GetLinkedTargets(ILinkSource linkSource)
        {
            IEnumerable<ILinkTarget> targets = null;
            PrinterLayoutPresentationObject printerLayoutPresentationObject = Environment.ActiveObject as PrinterLayoutPresentationObject;
            if (printerLayoutPresentationObject != null &&
                printerLayoutPresentationObject.PrinterLayoutEditor != null &&
                printerLayoutPresentationObject.PrinterLayoutEditor.CurrentReportDefinition != null)
            {
                targets = printerLayoutPresentationObject.PrinterLayoutEditor.CurrentReportDefinition.GetLinkedTargets(linkSource);
            }
            return targets;
        }

        /// <summary>
        /// clean all PrinterLayout-related resource when PrinterLayout is closed
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The navigation view is disposed only on the disposing path, and only if it is not
            // already disposed, so a second Dispose call does not dispose it twice. The base
            // category is disposed last.
            if (disposing)
            {
                if (m_PrinterLayoutNavigationView != null && !m_PrinterLayoutNavigationView.IsDisposed)
                    m_PrinterLayoutNavigationView.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Provides a new report template
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="parentItem"></param>
        /// <param name="instrumentUrl"></param>
        /// <returns></returns>
        public static IReportDefinition CreateReportByWizard(IWin32Window owner, IParentItem parentItem, Uri instrumentUrl)
        {
            // Stays null unless a template is actually created. The method therefore returns null
            // on cancel, on refused approval and on the errors it reports itself.
            IReportDefinition reportTemplate = null;

            try
            {
                // The privilege is checked before the dialog is shown. A MissingPrivilegeException
                // here, or from the destination check below, goes to the outer catch, is reported
                // there, and the method returns null.
                LogonData.CheckPrivilege("CreateReportTemplate");

                using (ReportTemplateCreationForm reportTemplateCreationForm = new ReportTemplateCreationForm(parentItem, instrumentUrl))
                {
                    // The dialog result is not used. The selected template, its XML data and an
                    // existing destination must all be present before anything is created.
                    reportTemplateCreationForm.ShowDialog(owner);

                    IReportDefinition originalItem = reportTemplateCreationForm.GetSelectedReportTemplateItem();
                    if (originalItem != null && originalItem.XmlData != null
                        && reportTemplateCreationForm.Destination != null && ItemCache.TryExists(reportTemplateCreationForm.Destination))
                    {
                        IParentItem destination = ItemCache.GetItem(reportTemplateCreationForm.Destination) as IParentItem;
                        if (destination != null)
                        {
                            // The privilege is checked again against the chosen destination,
                            // because that folder can differ from the one the wizard started from.
                            AccessCheck.CheckPrivilege(destination as IDataItem, "CreateReportTemplate");

                            // If there is no existing transaction, try to get approval
                            if (DataTransactionContext.GetTxContext((IDataItem)destination) == null)
                            {
                                // With no existing transaction on the destination, approval is
                                // requested and the template is created in a new transaction.
                                try
                                {
                                    bool urlExists = false;
                                    try
                                    {
                                        // The target URL is the destination URL, '/', the template
                                        // name and ".report". For example, folder <f> and name
                                        // Summary give <f>/Summary.report. Any failure while
                                        // checking it leaves urlExists false.
                                        urlExists = ItemCache.Exists(new Uri(((IDataItem)destination).Url.ToString() + Path.AltDirectorySeparatorChar + reportTemplateCreationForm.ReportTemplateName + ".report"));
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // CreateReportTemplate is always requested.
                                    // DeleteReportTemplate is added only when a template with that
                                    // URL already exists, because CreateOrOverwriteReportTemplate
                                    // deletes it before creating the new one.
                                    List<string> privileges = new List<string>();
                                    privileges.Add("CreateReportTemplate");
                                    if (urlExists)
                                    {
                                        privileges.Add("DeleteReportTemplate");
                                    }

                                    // If approval is not granted, the method returns null at once
                                    // and the using block disposes the form.
                                    PrivilegedActionResult actionResult = ContainedObjectsHelper.AuthorizeAndComment((IDataItem)destination, privileges, null);
                                    if (!actionResult.IsAuthorized)
                                    {
                                        return null;
                                    }

                                    // RequiresNew isolates the deletion, the creation and the
                                    // comment in their own transaction, with an unlimited timeout.
                                    // If an exception occurs before Complete, the scope is
                                    // disposed without completing, so the transaction is not
                                    // committed.
                                    using (TransactionScope ts = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                                    {
                                        reportTemplate = CreateOrOverwriteReportTemplate(reportTemplateCreationForm.ReportTemplateName, originalItem, destination);
                                        // The approval comment is attached to the transaction only
                                        // when one was entered.
                                        if (!string.IsNullOrEmpty(actionResult.Comment))
                                        {
                                            Transaction.Current.SetTransactionComment(actionResult.Comment);
                                        }
                                        ts.Complete();
                                    }
                                }
                                catch (MissingPrivilegeException ex)
                                {
                                    // Errors inside the approval and creation path are reported
                                    // here and are not passed to the caller.
                                    ChromeleonExceptionHandler.ReportError(ex);
                                }
                                catch (Exception ex)
                                {
                                    // Other errors are shown modally, with the exception's message
                                    // and the message from GetMeaningfulDataException joined by a
                                    // blank line.
                                    ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Modal, ex.Message + "\n\n" + ex.GetMeaningfulDataException().Message);
                                }
                            }
                            else
                            {
                                // We already have a transaction, no further approval is needed.
                                
                                reportTemplate = CreateOrOverwriteReportTemplate(reportTemplateCreationForm.ReportTemplateName, originalItem, destination);
                                // In the existing-transaction branch, this method also opens and
                                // activates the frame itself. In the other branch, opening the
                                // frame is left to the caller.
                                FrameInfo framePrinterLayout = FrameManager.OpenReportDefinition(reportTemplate);
                                if (framePrinterLayout != null)
                                {
                                    framePrinterLayout.ActivateFrame();
                                }
                            }
                        }
                    }
                }
            }
            catch (MissingPrivilegeException ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }

            return reportTemplate;
        }

        /// <summary>
        /// Creates a new report template under the parent item. Overwrites the report if it
        /// already exists.
        /// </summary>
        private static IReportDefinition CreateOrOverwriteReportTemplate(string reportTemplateName, IReportDefinition originalItem, IParentItem parentItem)
        {
            // An existing template with the same name is overwritten. Deleting it needs
            // DeleteReportTemplate on the parent, and that check throws before anything is
            // deleted.
            if (parentItem.Children.ReportDefinitions.ContainsKey(reportTemplateName))
            {
                Data.AccessCheck.CheckPrivilege((Data.IDataItem)parentItem, "DeleteReportTemplate");

                DataItem existingItemToDelete = parentItem.Children.ReportDefinitions[reportTemplateName] as DataItem;
                existingItemToDelete.Delete();
            }

            // The new report definition is built from the wizard's selected template and placed
            // under the parent with the given name.
            return new Mivotor.Chromeleon.Data.ReportDefinition(originalItem, reportTemplateName, parentItem);
        }
    }
}
