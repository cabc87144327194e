/*
 * Connects an electronic report control to the data presentation frame. ElectronicReportCategory
 * creates one navigation view the first time it is needed and shows it in the navigation pane when
 * the frame has one. It supplies the category icon and sends Print, PrintPreview and Export to the
 * report control of the active presentation. ElectronicReportPresentationObject creates the report
 * control when it is initialized and passes it to the navigation view of the first
 * ElectronicReportCategory it finds. When the presentation becomes active, it shows the
 * "electronicreport" ribbon and previews the current report. When it becomes inactive, it hides
 * that ribbon and clears the control's messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
using MainWindow = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Utilities;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// Exception that carries only a message string, which is passed to the Exception base.
    /// </summary>
    class ReportTemplateAccessViolationException : Exception
    {
        public ReportTemplateAccessViolationException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Event data with a relative injection id that is set once by the constructor and cannot
    /// change afterwards, because the setter is private.
    /// </summary>
    class InjectionChangedEventArgs: EventArgs
    {
        public int RelativeInjectionId { get; private set; }

        public InjectionChangedEventArgs(int relativeInjectionId): base()
        {
            RelativeInjectionId = relativeInjectionId;
        }
    }

    /// <summary>
    /// The electronic report category.
    /// </summary>
    public sealed class ElectronicReportCategory : DataPresentationCategory
    {
        /// <summary>
        /// Null until NavigationView is first read. Dispose releases it only if it was created and
        /// is not already disposed.
        /// </summary>
        private ElectronicReportNavigationView m_ElectronicReportNavigationView;
        /// <summary>
        /// Loaded from the embedded icon resource on the first Icon read, then reused for every
        /// later read.
        /// </summary>
        private Icon m_Icon;

        /// <summary>
        /// Constructs the category.
        /// </summary>
        public ElectronicReportCategory()
            : base(Resources.CategoryName)
        {
        }

        /// <summary>
        /// Gets the category name.
        /// </summary>
        public static string CategoryName
        {
            get { return Resources.CategoryName; }
        }

        internal ElectronicReportNavigationView NavigationView
        {
            get
            {
                // The view is built once from the category's Environment. The presentation object
                // later reads this same instance to initialize it with the report control.
                if (m_ElectronicReportNavigationView == null)
                {
                    m_ElectronicReportNavigationView = new ElectronicReportNavigationView(Environment);
                }
                return m_ElectronicReportNavigationView;
            }
        }

        /// <summary>
        /// This method is called after the category has been initialized. Subclasses that override this method
        /// should first call the base method to allow the base to configure its presence within the environment.
        /// </summary>
        protected override void LoadNavigationView()
        {
            base.LoadNavigationView();

            // Without a navigation pane, the view is not placed here, but it can still be created
            // by a read of NavigationView.
            if (Environment.FrameControls.HasNavigationPane)
            {
                Environment.FrameControls.PlaceNavigationControl(NavigationView);
            }
        }


        /// <summary>
        /// Gets an icon that identifies the category.
        /// </summary>
        public override Icon Icon
        {
            get
            {
                if (m_Icon == null)
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    // The resource name must match the embedded icon's full manifest name, because
                    // GetManifestResourceStream returns null for an unknown name. The using block
                    // closes the stream once the Icon has been built from it.
                    using (System.IO.Stream iconStream = executingAssembly.GetManifestResourceStream("Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Resources.ElectronicReport.ico"))
                    {
                        m_Icon = new Icon(iconStream);
                    }
                }
                return m_Icon;
            }
        }

        /// <summary>
        /// Updates a common user interface command.
        /// </summary>
        /// <returns>True if the command is handled by this instance; otherwise, false.</returns>
        public override bool UpdateCommandUI(MainWindow.CommonUICommandInfo commandUI)
        {
            // For print, preview and export, the result is true only if the active object is an
            // electronic report presentation whose control has a current report definition. For
            // example, an active presentation of another type gives false. All other command types
            // go to the base.
            if (commandUI.CommandType == MainWindow.CommonUICommandType.Print ||
                commandUI.CommandType == MainWindow.CommonUICommandType.PrintPreview ||
                commandUI.CommandType == MainWindow.CommonUICommandType.Export)
            {
                ElectronicReportPresentationObject reportPresentationObject = Environment.ActiveObject as ElectronicReportPresentationObject;

                if (reportPresentationObject == null)                
                    return false;

                if (reportPresentationObject.ElectronicReportView.CurrentElectronicReportDefinition != null)
                    return true;

                return false;
            }
            else
                return base.UpdateCommandUI(commandUI);
        }


        /// <summary>
        /// Executes a common user interface command. 
        /// </summary>
        /// <returns>True if the command is handled by this instance; otherwise, false.</returns>
        public override bool ExecuteCommonUICommand(MainWindow.CommonUICommandType commandType)
        {
            // Each of the three commands handled here returns true and skips the base, even when
            // the active object is not an electronic report presentation. In that case nothing is
            // printed or exported.
            if (commandType == MainWindow.CommonUICommandType.Print)
            {
                ElectronicReportPresentationObject reportPresentationObject = Environment.ActiveObject as ElectronicReportPresentationObject;

                if (reportPresentationObject != null)
                {
                    // The control receives false for Print and true for PrintPreview below.
                    // Otherwise the two branches are identical.
                    reportPresentationObject.ElectronicReportView.PrintCurrentElectronicReport(false);
                }

                return true;
            }
            else if (commandType == MainWindow.CommonUICommandType.PrintPreview) 
            {
                ElectronicReportPresentationObject reportPresentationObject = Environment.ActiveObject as ElectronicReportPresentationObject;

                if (reportPresentationObject != null)
                {
                    reportPresentationObject.ElectronicReportView.PrintCurrentElectronicReport(true);
                }

                return true;
            }
            else if (commandType == MainWindow.CommonUICommandType.Export)
            {
                ElectronicReportPresentationObject reportPresentationObject = Environment.ActiveObject as ElectronicReportPresentationObject;

                if (reportPresentationObject != null)
                {
                    reportPresentationObject.ElectronicReportView.ExportCurrentElectronicReportToPDF();
                }

                return true;
            }

            return base.ExecuteCommonUICommand(commandType);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.ComponentModel.Component"></see> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Skipped if the view was never created, so disposing does not create it.
                if (m_ElectronicReportNavigationView != null && !m_ElectronicReportNavigationView.IsDisposed)
                {
                    m_ElectronicReportNavigationView.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Implements an Electronic Report presentation.
    /// </summary>
    public class ElectronicReportPresentationObject : DataPresentationObject
    {
        /// <summary>
        /// Null until OnInitialize runs. OnActiveChanged and PropertyWindowContent check for null
        /// before they use it.
        /// </summary>
        private ElectronicReportControl m_ElectronicReportView;
        /// <summary>
        /// Wraps the environment context. PreviewCurrentElectronicReport reads the current
        /// electronic report from it and sets it when none is chosen.
        /// </summary>
        private DataPresentationContextHelper m_ContextHelper;

        internal ElectronicReportControl ElectronicReportView
        {
            get { return m_ElectronicReportView; }
        }

        /// <summary>
        /// Initializes the presentation.
        /// </summary>
        protected override void OnInitialize(IDataPresentationEnvironment environment)
        {
            base.OnInitialize(environment);

            m_ElectronicReportView = new ElectronicReportControl(environment);
            m_ContextHelper = new DataPresentationContextHelper(environment.Context);
            // Only the first ElectronicReportCategory gets this control; the loop stops there.
            // Reading NavigationView creates that category's view if it does not exist yet.
            foreach (var category in environment.Categories)
            {
                var mcategory = category as ElectronicReportCategory;
                if (mcategory != null)
                {
                    mcategory.NavigationView.Initialize(m_ElectronicReportView);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the type of the data item.
        /// </summary>
        protected override string ObjectTypeID
        {
            get
            {
                return "electronicreport";
            }
        }

        /// <summary>
        /// Returns the window handle of the presentation.
        /// </summary>
        protected override Control OnGetWindow()
        {
           // The frame hosts the report control itself as this presentation's window.
           return ElectronicReportView;
        }

        /// <summary>
        /// This method is called after the IsActive property has been changed.
        /// </summary>
        protected override void OnActiveChanged()
        {
            base.OnActiveChanged();

            if (ElectronicReportView == null) 
                return;

            if (Environment.FrameControls.HasRibbon)
            {
                if (IsActive)
                {
                    // The presence is keyed by "electronicreport" and stored in the frame through
                    // SetRibbonPresence. It is built from the control's tab items only when
                    // GetRibbonPresence finds none, so later activations reuse it without wrapping
                    // the items again.
                    IRibbonPresence ribbonPresence = Environment.FrameControls.GetRibbonPresence("electronicreport");

                    if (ribbonPresence == null)
                    {
                        IList<IRibbonItem> ribbonItems = new List<IRibbonItem>();

                        foreach (ToolStripTabItem tabItem in ElectronicReportView.RibbonTabItems)
                        {
                            // Each tab item is wrapped without a tab group. The cast selects the
                            // RibbonItem constructor that takes a ToolStripTabGroup.
                            IRibbonItem ribbonItem = new RibbonItem((ToolStripTabGroup)null, tabItem);
                            ribbonItems.Add(ribbonItem);
                        }

                        ribbonPresence = new RibbonPresence("electronicreport", 1, ribbonItems);
                        Environment.FrameControls.SetRibbonPresence(ribbonPresence);
                    }

                    Environment.FrameControls.ActivateRibbonPresence("electronicreport");
                    // This runs on every activation, not only when the presence is first built.
                    Environment.FrameControls.ActivateRibbonTabItem("electronicreport", 0, 0);
                }
                else
                {
                    Environment.FrameControls.DeactivateRibbonPresence("electronicreport");
                }
            }

            // The control's active flag follows this object even when the frame has no ribbon.
            // Activation previews a report; deactivation clears the control's messages.
            m_ElectronicReportView.IsActive = IsActive;
            if (IsActive)
            {
                PreviewCurrentElectronicReport();
            }
            else
            {
                m_ElectronicReportView.ClearMessages();
            }
        }

        /// <summary>
        /// Gets the property window content of the presentation. This can be used to
        /// control the contents of the presentation's property window. Return null
        /// if your presentation doesn't need to show anything in the property window.
        /// </summary>
        protected override IPropertyWindowContent PropertyWindowContent
        {
            get
            {
                // Before OnInitialize the control does not exist, so the property window gets no
                // content.
                if (ElectronicReportView == null)
                    return null;

                return ElectronicReportView.PropertyWindowContent;
            }
        }

        private void PreviewCurrentElectronicReport()
        {
            // Guard against previewing while inactive, since the method only needs to run for the
            // active presentation.
            if (!IsActive)
                return;

            // With no current report, the first available report becomes current. If there is
            // none, the control's New is called. This branch does not itself call
            // LoadElectronicReport or PreviewCurrentInjection.
            if (m_ContextHelper.CurrentElectronicReport == null)
            {
                IElectronicReport report = ElectronicReportHelper.GetFirstElectronicReport(m_ContextHelper);
                if (report != null)
                {
                    m_ContextHelper.CurrentElectronicReport = report;
                }
                else
                {
                    m_ElectronicReportView.New();
                }
            }
            else
            {
                // An existing current report is loaded into the control first, and then the
                // current injection is previewed.
                ElectronicReportView.LoadElectronicReport(m_ContextHelper.CurrentElectronicReport);
                ElectronicReportView.PreviewCurrentInjection();
            }
        }
    }
}
