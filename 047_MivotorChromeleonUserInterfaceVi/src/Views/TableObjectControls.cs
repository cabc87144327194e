/*
 * Supplies the table-formatting controls for a printer layout object. The ribbon tab is built from
 * the environment given to the constructor, and the tab items and command target pass through to
 * it. No property window content and no context menu items are offered. Disposing releases the
 * tab.
 */
using Syncfusion.Windows.Forms.Tools.XPMenus;
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class TableObjectControls : IPrinterLayoutObjectControls, IDisposable
    {
        #region Private members (fields)

        private ReportTableFormatTab m_RibbonControl;
        private IChangeCommandTarget m_ChangeCommandTarget;
		private IDataPresentationEnvironment m_Environment;

        /// <summary>
        /// Set once disposal has run, so later Dispose calls do nothing.
        /// </summary>
        private bool m_IsDisposed;

        #endregion

        #region Constructors & Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TableObjectControls"/> class.
		/// </summary>
		/// <param name="environment">The environment.</param>
		public TableObjectControls(IDataPresentationEnvironment environment)
		{
			m_Environment = environment;
        }

		#endregion

        #region IPrinterLayoutObjectControls Members

        public ReportTableFormatTab RibbonControl
        {
            get
            {
                // The tab is created on first access. Reading RibbonTabItems or setting
                // ChangeCommandTarget builds it too. After CleanUp clears it, a later access
                // builds a new one.
                if (m_RibbonControl == null)
                {
					m_RibbonControl = new ReportTableFormatTab(m_Environment);
				}

                return m_RibbonControl;
            }
        }

        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_ChangeCommandTarget;
            }
            set
            {
                m_ChangeCommandTarget = value;
                // This goes through the RibbonControl property, so setting a target creates the
                // tab if it does not exist yet.
                RibbonControl.ChangeCommandTarget = value;
            }
        }

        /// <summary>
        /// Always null, so callers get no property window content for tables.
        /// </summary>
        public IPropertyWindowContent PropertyWindowContent
        {
            get
            {
                //not show the property window for table formatting yet
                return null;
            }
        }

        public IList<ToolStripTabItem> RibbonTabItems
        {
            get
            {
                return RibbonControl.RibbonTabItems;
            }
        }

        public BarItems ContextMenuItems
        {
            get
            {
                return null;
            }
        }

        #endregion



        #region IDispose Members

        protected virtual void Dispose(Boolean disposing)
        {
            if (!m_IsDisposed)
            {
                // CleanUp runs only on the Dispose() path. The finalizer passes false, so the tab
                // is not touched during finalization.
                if (disposing)
                {
                    CleanUp();
                }
                m_IsDisposed = true;
            }
        }
        protected virtual void CleanUp()
        {
            if (m_RibbonControl != null)
            {
                m_RibbonControl.Dispose();
                m_RibbonControl = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup is already done here, so the finalizer is not needed and is skipped.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Reached only if Dispose() was never called. It just marks the object as disposed.
        /// </summary>
        ~TableObjectControls()
        {
            //Call Dispose(false) to release unmanaged resources
            Dispose(false);
        }

        #endregion
    }
}
