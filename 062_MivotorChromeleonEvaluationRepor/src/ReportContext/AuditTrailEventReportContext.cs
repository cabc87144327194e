/*
 * A report context for one data audit trail event. It adds the "audit_event" variable, and the
 * event category in its description, to everything the base entry context already resolves.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix",
        Justification = "Used as a context for a data audit trail event.")]
    public class AuditTrailEventReportContext : DataAuditTrailReportContext
    {

        /// <summary>
        /// Leaves Event null, so "audit_event" then wraps a null event.
        /// </summary>
        public AuditTrailEventReportContext()
        { }

        public AuditTrailEventReportContext(DataAuditTrailEntry entry, DataAuditTrailEvent dataAuditTrailEvent)
            : base(entry)
        {
            Event = dataAuditTrailEvent;
        }

        public DataAuditTrailEvent Event { get; private set; }


        protected override void InitializeDescription(ReportObjectDescription description)
        {
            // The base categories are set up first, and the event category is appended after them.
            base.InitializeDescription(description);
            description.AddDataAuditTrailEventCategory();
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Matches "audit_event" in any casing and wraps the stored event in a new report
            // object on each call. Every other identifier goes to the base context.
            return StringComparer.OrdinalIgnoreCase.Equals(identifier, "audit_event") ?
                new ReportValue(new DataAuditTrailEventReportObject(Event)) :
                base.GetValue(identifier, arguments);
        }
    }
}
