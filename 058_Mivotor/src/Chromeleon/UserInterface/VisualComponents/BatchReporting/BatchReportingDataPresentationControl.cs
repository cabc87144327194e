/*
 * Implements the view-pane interface with no behaviour: applying a layout does nothing, the
 * current layout is null, and focusing an object has no effect.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    internal class BatchReportingDataPresentationControl : IDataPresentationViewPane
    {
        #region Public interface

        public void ApplyLayout(PaneLayoutItem layout)
        {
        }

        public PaneLayoutItem GetCurrentLayout()
        {
            // Callers get null here, not an empty layout, so anything reading it must handle null.
            return null;
        }

        /// <summary>
        /// Handlers are neither stored nor raised, so subscribers to this event are never called.
        /// </summary>
        event EventHandler IDataPresentationViewPane.LayoutChanged { add { } remove { } }

        public void FocusObject(string id)
        {
        }

        #endregion
    }
}
