/*
 * Groups what a report table offers in the printer layout: its property window content, its ribbon
 * tabs and its context menu items. The constructor takes the tabs and menu items from an optional
 * ribbon controller. The ChangeCommandTarget setter forwards one target to both the property
 * window content and that controller. Dispose releases all three once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal class TablePrinterLayoutControls : IPrinterLayoutObjectControls
    {
        public TablePrinterLayoutControls(IPropertyWindowContent propertyWindowContent, IReportTableRibbon ribbonTabItemController)
        {
            this.PropertyWindowContent = propertyWindowContent;
            // This is null when the content does not implement IObjectWithChangeCommandTarget, and
            // the setter then skips it.
            m_PropertyWindowContentController = this.PropertyWindowContent as IObjectWithChangeCommandTarget;
            m_RibbonTabItemController = ribbonTabItemController;
            
            if (m_RibbonTabItemController != null)
            {
                // ToList copies the tabs at construction, so later changes to the controller's
                // TabItems collection are not seen here.
                if (m_RibbonTabItemController.TabItems != null) this.RibbonTabItems = m_RibbonTabItemController.TabItems.ToList();
                this.ContextMenuItems = m_RibbonTabItemController.PrinterLayoutContextMenuItems;
            }
            // RibbonTabItems is never null: without a controller, or with null TabItems, it is an
            // empty array. ContextMenuItems may stay null.
            if (this.RibbonTabItems == null) this.RibbonTabItems = new ToolStripTabItem[0];
        }

        public IChangeCommandTarget ChangeCommandTarget
        {
            get { return m_ChangeCommandTarget; }
            set
            {
                // Setting a target on a disposed object throws, while reading it does not.
                if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().ToString());
                // Assigning the same reference again returns early without touching either
                // controller.
                if ((ReferenceEquals(m_ChangeCommandTarget, value))) return;
                m_ChangeCommandTarget = value;
                if (null != m_PropertyWindowContentController) m_PropertyWindowContentController.ChangeCommandTarget = value;
                if (null != m_RibbonTabItemController) m_RibbonTabItemController.ChangeCommandTarget = value;
            }
        }

        public IPropertyWindowContent PropertyWindowContent { get; private set; }

        public IList<ToolStripTabItem> RibbonTabItems { get; private set; }

        public BarItems ContextMenuItems { get; private set; }

        #region IDisposable

        public bool IsDisposed { get; private set; }
        protected virtual void Dispose(bool disposing)
        {
            // The IsDisposed guard makes repeated calls do nothing.
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    DisposeIfDisposable(PropertyWindowContent);
                    // Only objects that implement IDisposable are disposed. The RibbonTabItems
                    // list is not passed here.
                    DisposeIfDisposable(m_RibbonTabItemController);
                    DisposeIfDisposable(ContextMenuItems);
                }
                this.IsDisposed = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private static void DisposeIfDisposable(object value)
        {
            IDisposable disposable = value as IDisposable;
            if (disposable != null) disposable.Dispose();
        }
        #endregion
        #region Fields
        private readonly IObjectWithChangeCommandTarget m_PropertyWindowContentController;
        private IChangeCommandTarget m_ChangeCommandTarget;
        private readonly IReportTableRibbon m_RibbonTabItemController;
        #endregion
    }
}
