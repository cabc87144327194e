/*
 * Supplies the report-formula controls for the printer layout: a ribbon tab with its tab items and
 * context menu items, and a property window content. Both are built from the environment only on
 * first access. A change command target set at any time is passed on to the ribbon and to any
 * existing property content, and content built later copies the stored target.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using ToolStripTabItem = Syncfusion.Windows.Forms.Tools.ToolStripTabItem;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class ReportFormulaObjectControls : DataPresentation.Frame.MainWindow.IPrinterLayoutObjectControls, IDisposable
    {
        private IDataPresentationEnvironment m_Environment;
        private ReportFormulaTab m_RibbonControl;
        private IChangeCommandTarget m_ChangeCommandTarget;
        private ReportFormulaPropertyWindowContent m_PropertyWindowContent;

        public ReportFormulaObjectControls(IDataPresentationEnvironment environment)
        {
            m_Environment = environment;
        }

        /// <summary>
        /// Created on first read and reused afterwards, so the tab item and context menu properties
        /// also create it when needed.
        /// </summary>
        public ReportFormulaTab RibbonControl
        {
            get
            {
                if (m_RibbonControl == null)
                {
                    m_RibbonControl = new ReportFormulaTab(m_Environment);
                }
                return m_RibbonControl;
            }
        }
    
        /// <summary>
        /// Setting a target always creates the ribbon if it does not exist yet; the property
        /// content gets the target only if it already exists.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_ChangeCommandTarget;
            }
            set
            {
                m_ChangeCommandTarget = value;
                RibbonControl.ReportFormulaChangeCommandTarget = value;
                if (m_PropertyWindowContent != null)
                {
                    m_PropertyWindowContent.ChangeCommandTarget = value;
                }
            }
        }

        public DataPresentation.Frame.PropertyWindow.IPropertyWindowContent PropertyWindowContent
        {
            get
            {
                if (m_PropertyWindowContent == null)
                {
                    m_PropertyWindowContent = new ReportFormulaPropertyWindowContent(m_Environment);
                    // Content created after a target was set still receives that target; before
                    // any set, this is null.
                    m_PropertyWindowContent.ChangeCommandTarget = ChangeCommandTarget;
                }
                return m_PropertyWindowContent;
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
                return RibbonControl.ContextMenuItems;
            }
        }

        /// <summary>
        /// The ribbon control is disposed but its field keeps the instance, while the property
        /// content field is nulled after disposal.
        /// </summary>
        public void Dispose()
        {
            if (m_RibbonControl != null)
            {
                m_RibbonControl.Dispose();
                GC.SuppressFinalize(this);
            }
            if (m_PropertyWindowContent != null)
            {
                m_PropertyWindowContent.Dispose();
                m_PropertyWindowContent = null;
            }
        }
    }
}
