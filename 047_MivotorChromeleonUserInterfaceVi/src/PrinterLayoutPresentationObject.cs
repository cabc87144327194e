/*
 * Serves a printer layout editor as a data presentation object. OnInitialize creates the editor,
 * and it becomes the object's window. On activation, the object builds a ribbon presence from the
 * editor's tab items once, activates either that presence or the print preview one, and opens a
 * tab. On deactivation it deactivates the presence that matches the current preview mode. Frame
 * save notifications for the editor's current report definition are turned into an editor save or
 * a save to cache. The parameterless print commands go to the editor. The overloads that take a
 * presentation object go to a separately, lazily created print engine. Members that use the editor
 * without a null check need OnInitialize to have run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
    public class PrinterLayoutPresentationObject : DataPresentationObject, IDataPresentationObjectPrintEngine
    {
        #region  HEDEXKRILL
        private PrinterLayoutEditor m_PrinterLayoutEditor = null;

        private DataPresentationObjectPrintEngine m_PrintEngine = null;
        #endregion


        #region PUBLIC
        public PrinterLayoutEditor PrinterLayoutEditor
        {
            get { return m_PrinterLayoutEditor; }
        }

        public Boolean InPrintPreviewMode
        {
            // Reads through the editor without a null check, so it throws if called before
            // OnInitialize.
            get { return PrinterLayoutEditor.InPrintPreviewMode; }
        }

        /// <summary>
        /// Created on first use and kept, so all three print-engine overloads share one instance.
        /// </summary>
        private DataPresentationObjectPrintEngine PrintEngine
        {
            get
            {
                if (m_PrintEngine == null)
                {
                    m_PrintEngine = new DataPresentationObjectPrintEngine();
                }
                return m_PrintEngine;
            }
        }
        #endregion

        protected override void OnInitialize(IDataPresentationEnvironment environment)
        {
            base.OnInitialize(environment);

            m_PrinterLayoutEditor = new PrinterLayoutEditor(environment);
            // The editor starts at 1 by 1 pixels; the host that receives it from OnGetWindow
            // decides its final size.
            m_PrinterLayoutEditor.Size = new Size(1, 1);
        }

        protected override string ObjectTypeID
        {
            get { return "printerlayout"; }
        }

        protected override System.Windows.Forms.Control OnGetWindow()
        {
            return m_PrinterLayoutEditor;
        }

        protected override void OnActiveChanged()
        {
            base.OnActiveChanged();
            // Without a ribbon, only the editor's Activated flag is updated, at the end of the
            // method.
            if (Environment.FrameControls.HasRibbon)
            {
                if (IsActive)
                {
                    if(!m_PrinterLayoutEditor.InPrintPreviewMode)
                    {
                        // The presence is looked up by ID, so the item list is built only on the
                        // first activation. Later activations reuse the registered presence.
                        IRibbonPresence presence = Environment.FrameControls.GetRibbonPresence("printerlayout");

                        if (presence == null)
                        {
                            // Create a list of Ribbon Items.
                            IList<IRibbonItem> items = new List<IRibbonItem>();

                            // Each of the editor's tab items is wrapped in its own ribbon item,
                            // keeping the editor's order.
                            foreach (ToolStripTabItem tabItem in m_PrinterLayoutEditor.RibbonTabItems)
                            {
                                IRibbonItem item = new RibbonItem(
                                    null, tabItem);
                                items.Add(item);
                            }


                            presence = new RibbonPresence("printerlayout", RibbonLevel.DataPresentationObject, items);
            
                            Environment.FrameControls.SetRibbonPresence(presence);
                        }
                        Environment.FrameControls.ActivateRibbonPresence("printerlayout");
                    }
                    else
                    {
                        Environment.FrameControls.ActivateRibbonPresence("printerlayout_printpreview");
                    }

                    // Uses RibbonPresenceToShow, which applies the same preview test as the branch
                    // above, so the tab is opened in the presence that was just activated.
                    Environment.FrameControls.ActivateRibbonTabItem(
                            RibbonPresenceToShow, 0, 0);

                }
                else
                {
                    // The presence to deactivate is chosen by the preview mode at this moment. If
                    // the mode changed while the object was active, the presence for the new mode
                    // is the one deactivated.
                    Environment.FrameControls.DeactivateRibbonPresence(RibbonPresenceToShow);
                }
            }

            PrinterLayoutEditor.Activated = IsActive;
        }

        protected override void OnFrameNotification(FrameNotification notification)
        {
            // A notification that an item is about to be saved triggers an editor save only when its Tag is, by ==, the data
            // item of the editor's current report definition.
            if (m_PrinterLayoutEditor != null &&
                notification.Type == FrameNotification.NotificationType.SavingItem &&
                m_PrinterLayoutEditor.CurrentReportDefinition != null &&
                m_PrinterLayoutEditor.CurrentReportDefinition.DataItem == notification.Tag)
            {
                m_PrinterLayoutEditor.Save();
            }

            if (m_PrinterLayoutEditor != null &&
                notification.Type == FrameNotification.NotificationType.SavingItemAs &&
                m_PrinterLayoutEditor.CurrentReportDefinition != null &&
                m_PrinterLayoutEditor.CurrentReportDefinition.DataItem == notification.Tag)
            {
                // A save under another name first writes the editor's state to the cache instead
                // of saving.
                m_PrinterLayoutEditor.SaveToCache();
            }

            // Runs for every notification, after the editor has handled any save.
            base.OnFrameNotification(notification);
        }


        /// <summary>
        /// Maps the editor's preview mode to one of two presence IDs. The plain ID is the same one
        /// used to register the presence in OnActiveChanged.
        /// </summary>
        private string RibbonPresenceToShow
        {
            get
            {
                if (m_PrinterLayoutEditor.InPrintPreviewMode)
                {
                    return "printerlayout_printpreview";
                }
                return "printerlayout";
            }

        }

        #region IDataPresentationObjectPrintEngine
        public void Print()
        {
            // Print and QuickPrint differ only in the flag passed to the editor: false here, true
            // for QuickPrint.
            m_PrinterLayoutEditor.Print(false);
        }

        public void QuickPrint()
        {
            m_PrinterLayoutEditor.Print(true);
        }

        public void PagePreview()
        {
            m_PrinterLayoutEditor.PagePreview();
        }

        public void Export()
        {
            m_PrinterLayoutEditor.Export();
        }

        public void New()
        {
            m_PrinterLayoutEditor.New();
        }
        #endregion


        /// <summary>
        /// These overloads bypass the editor entirely and return whatever the shared print engine
        /// reports.
        /// </summary>
        public bool Print(IPrintableDataPresentationObject presentationObject, IDataPresentationContext context)
        {
            return PrintEngine.Print(presentationObject, context);
        }

        public bool PrintPreview(IPrintableDataPresentationObject presentationObject, IDataPresentationContext context)
        {
            return PrintEngine.PrintPreview(presentationObject, context);
        }

        public bool QuickPrint(IPrintableDataPresentationObject presentationObject, IDataPresentationContext context)
        {
            return PrintEngine.QuickPrint(presentationObject, context);
        }
    }
}
