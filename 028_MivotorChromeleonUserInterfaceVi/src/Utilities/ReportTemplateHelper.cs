/*
 * Builds a user interface report definition from a stored report template. It creates a new batch
 * reporting environment and points its context at the given injections, channel and peak. It makes
 * the first injection the current sample, activates an undo stack and passes everything with the
 * renderer to the factory.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Utilities
{
    internal class ReportTemplateHelper
    {
        public static Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition CreateReportDefinition(Mivotor.Chromeleon.Data.IReportDefinition reportTemplate, 
            IWorkbook renderer, IInjectionList injections, string channelName, IPeak peak)
        {        
            // Both arguments are checked before any environment is created, so a null throws
            // ArgumentNullException with nothing built.
            if (renderer == null)
                throw new ArgumentNullException("renderer");
            if (reportTemplate == null)
                throw new ArgumentNullException("reportTemplate");

            IDataPresentationEnvironment environment = Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Utilities.CreateEnvironment();
            var dataPresentationContext = new DataPresentationContextHelper(environment.Context);

            dataPresentationContext.CurrentSampleList = injections;
            dataPresentationContext.CurrentChannelName = channelName;
            dataPresentationContext.CurrentPeak = peak;
            // With an empty injection list the current sample stays unset.
            if (injections.Count > 0)
                dataPresentationContext.CurrentSample = injections[0];

            // The named undo stack is activated before the factory call, so it is already active
            // while the definition is created.
            environment.UndoRedo.ActivateStack("ElectronicReportCreation");

            return ReportDefinitionFactory.CreateReportDefinition(reportTemplate, environment, null, renderer);                       
        }
    }
}
