/*
 * Supplies a data presentation environment that has no visible pane. A view pane whose members all
 * do nothing is passed to the base constructor. The environment exposes an assignable report
 * definition as its active link source container. Callers should set ReportDefinition before
 * reading ActiveLinkSourceContainer, because until then it yields null.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

namespace Mivotor.ObjectAuditTrail.Utilities
{
    class DataPresentationControl : IDataPresentationViewPane
    {
        public void ApplyLayout(PaneLayoutItem layout)
        {
        }

        public PaneLayoutItem GetCurrentLayout()
        {
            // No layout is kept, so callers get null rather than a layout object.
            return null;
        }

        /// <summary>
        /// Subscriptions are discarded, so LayoutChanged handlers are never called.
        /// </summary>
        event EventHandler IDataPresentationViewPane.LayoutChanged
        {
            add { }
            remove { }
        }

        public void FocusObject(string id)
        {
        }
    }

    class ReportDefinitionDataPresentationEnvironment :
        DataPresentationEnvironment
    {

        private IReportDefinition m_ReportDefinition;
        public ReportDefinitionDataPresentationEnvironment() :
            base(new DataPresentationControl())
        {
        }
        public IReportDefinition ReportDefinition
        {
            get { return m_ReportDefinition; }
            set { m_ReportDefinition = value; }
        }
        /// <summary>
        /// Returns whatever report definition was last assigned, or null until one is set.
        /// </summary>
        public override ILinkSourceContainer ActiveLinkSourceContainer
        {
            get { return m_ReportDefinition; }
        }
    }
}
