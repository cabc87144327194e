/*
 * Exposes a graphical-object ribbon tab through the printer layout object-controls interface. The
 * tab is built on first use from the environment given to the constructor. The tab then serves the
 * ribbon tab items, the context menu items and the forwarded command target. An explicit Dispose
 * releases the tab once. The finalizer path only marks the object as disposed.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{

    /// <summary>
    /// The IPrinterLayoutObjectControls implementation in Printer Layout
    /// </summary>
    internal class GraphicalObjectControls : IPrinterLayoutObjectControls, IDisposable
    
    {
        #region Private data
        /// <summary>
        /// Null until RibbonControl is first read, and null again after CleanUp.
        /// </summary>
        private GraphicalObjectTab m_RibbonControl;
        private IChangeCommandTarget m_ChangeCommandTarget;
        private IDataPresentationEnvironment m_Environment;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public GraphicalObjectControls(IDataPresentationEnvironment environment)
        {
            // Only stored here; it is used when the tab is built lazily.
            m_Environment = environment;
        }
        #endregion

        #region IPrinterLayoutObjectControls implementation
        /// <summary>
        /// Gets ribbon control.
        /// </summary>
        public GraphicalObjectTab RibbonControl
        {
            get
            {
                // Lazy creation: the first caller of any member that goes through this property
                // builds the tab.
                if (null == m_RibbonControl)
                {
                    m_RibbonControl = new GraphicalObjectTab(m_Environment);
                }
                return m_RibbonControl;
            }
        }

        /// <summary>
        /// Gets or sets the current command target.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get { return m_ChangeCommandTarget; }
            set 
            {
                m_ChangeCommandTarget = value;
                // Going through the property means that setting a target before any other access
                // creates the tab. The target is then held both here and on the tab.
                this.RibbonControl.GraphicalObjectCommandTarget = value;
            }
        }

        public IPropertyWindowContent PropertyWindowContent
        {
            // No property window content is supplied for graphical objects.
            get { return null; }
        }

        public IList<ToolStripTabItem> RibbonTabItems
        {
            get
            {
                return this.RibbonControl.RibbonTabItems;
            }
        }

        public BarItems ContextMenuItems
        {
            get
            {
                // Goes through RibbonControl, so the tab is created if it does not exist yet.
                return this.RibbonControl.ContextMenuItems;
            }
        }
        #endregion

        #region IDisposable Members implementation

        private bool m_IsDisposed;
        /// <summary>
        /// CleanUp runs at most once and only on the explicit Dispose path. A call from the
        /// finalizer only sets the flag and leaves the tab alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_IsDisposed)
            {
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

        /// <summary>
        /// A public method to allow proper disposal of the object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Prevents the finalizer from running after the tab has already been released.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~GraphicalObjectControls()
        {
            this.Dispose(false);
        }
        #endregion
    }
}
