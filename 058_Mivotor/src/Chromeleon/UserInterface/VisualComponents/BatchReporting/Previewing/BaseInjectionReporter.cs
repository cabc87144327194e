namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    using System;
    using System.Collections.Generic;

    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
    using Mivotor.Common.Controls;

    /// <summary>
    /// Base class for print preview and exporter, since both have very similar
    /// tasks and functionality.
    /// </summary>
    internal abstract class BaseInjectionReporter : IDisposable
    {
        #region Fields

        private Dictionary<string, SheetInfo> m_SheetInfoCollection;
        private IReportDefinition m_ReportDefinition;
        private bool m_Disposed;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Create a dictionary that contains the sheet infos for each sheet * the
        /// renderers.
        /// </summary>
        protected void InitializeSheetInfoCollection(IReportDefinition reportDefinition)
        {
            // Create own dictionary, since we need more information to a
            // sheet than the report definition offers us.
            m_SheetInfoCollection = new Dictionary<string, SheetInfo>();
            foreach (ISheetDescription sheetDescription in reportDefinition.SheetCollection)
            {
                // Add throws on two sheets with the same name, so sheet names must be unique in
                // the definition.
                m_SheetInfoCollection.Add(sheetDescription.Name, new SheetInfo(sheetDescription.Renderer));
            }
        }

        /// <summary>
        /// Reset the sheet to original size, otherwise every redraw with different scale
        /// will multiply the scale value.
        /// </summary>
        protected static void ResetViewScale(ISheetDescription sheet)
        {
            // Plot objects are only re-rendered when the scale really changes, to avoid needless
            // work on each redraw.
            if (sheet.Renderer.ViewOptions.ViewScale != 100)
            {
                sheet.Renderer.ViewOptions.ViewScale = 100;
                foreach (ISheetObject sheetObject in sheet.SheetObjectCollection)
                {
                    var plotObject = sheetObject as IPlotObject;
                    if (plotObject != null)
                    {
                        // Plot objects have to be rendered again so they pick up the reset scale.
                        plotObject.Render();
                    }
                }
            }
        }

        /// <summary>
        /// Interpret header and footer for pages.
        /// </summary>
        protected static void InterpretPagesOfHeaderFooter(SheetInfo sheetInfo, int currentPage, int totalNumberOfPages)
        {
            ISheet sheet = sheetInfo.Sheet;
            // Page values replace the placeholders in the live header and footer;
            // RestoreHeaderFooter puts back the stored text afterwards.
            Utilities.InterpretPagesOfHeaderFooter(sheet, currentPage, totalNumberOfPages);
        }

        /// <summary>
        /// Restore typed header in footer (information that is not affected by
        /// sequence data and RGB).
        /// </summary>
        protected static void RestoreHeaderFooter(SheetInfo sheetInfo)
        {
            ISheet sheet = sheetInfo.Sheet;
            IPageSetup pageSetup = sheet.PageSetup;
            // Copies the text stored in SheetInfo back into the sheet, undoing earlier placeholder
            // interpretation.
            pageSetup.LeftHeader = sheetInfo.LeftHeader;
            pageSetup.CenterHeader = sheetInfo.CenterHeader;
            pageSetup.RightHeader = sheetInfo.RightHeader;
            pageSetup.LeftFooter = sheetInfo.LeftFooter;
            pageSetup.CenterFooter = sheetInfo.CenterFooter;
            pageSetup.RightFooter = sheetInfo.RightFooter;
        }

        /// <summary>
        /// Clean up dictionary with information for each sheet.
        /// </summary>
        protected virtual void CleanUp()
        {
            // Assumes InitializeSheetInfoCollection and the ReportDefinition setter both ran;
            // otherwise this dereferences null.
            foreach (SheetInfo sheetInfo in m_SheetInfoCollection.Values)
            {
                sheetInfo.Dispose();
            }
            m_SheetInfoCollection = null;

            // Dispose report definition
            m_ReportDefinition.Dispose();
            m_ReportDefinition = null;
        }

        protected Dictionary<string, SheetInfo> SheetInfoCollection => m_SheetInfoCollection;

        #endregion

        #region Public Properties

        public IReportDefinition ReportDefinition
        {
            get { return m_ReportDefinition; }
            protected set { m_ReportDefinition = value; }
        }

        protected Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataPresentationContextHelper ContextHelper
        {
            get; set;
        }


        #endregion

        #region Dispose Pattern

        public void Dispose()
        {
            var lockObject = this;
            bool gotLock = false;
            try
            {
                // The lock plus the m_Disposed flag make CleanUp run at most once, even when
                // Dispose is called concurrently or repeatedly.
                System.Threading.Monitor.Enter(lockObject, ref gotLock);
                if (!m_Disposed)
                {
                    CleanUp();

                    m_Disposed = true;
                    // Only suppressed after a successful CleanUp; an exception from CleanUp leaves
                    // m_Disposed false.
                    GC.SuppressFinalize(this);
                }
            }
            finally
            {
                if (gotLock)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        #endregion
    }
}
