using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext {
    /// <summary>
    /// A generic report context that can be reused by <see cref="Sequence"/> and <see cref="Workflow"/>
    /// based report engines. When these become more and more different they should be split into separate factories.
    /// </summary>
    public class CommonReportContext : ReportObjectBase, ICommonReportContext {
        private IReportObjectDescription m_Description;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonReportContext"/> class.
        /// </summary>
        public CommonReportContext() {
        }

        /// <inheritdoc />
        public override IReportObjectDescription Description {
            get {
                // The description is created on first use and cached until UpdateDescription
                // clears it.
                if (m_Description == null) {
                    m_Description = CreateReportDescription();
                }

                return m_Description;
            }
        }

        /// <inheritdoc />
        public void UpdateDescription() {
            // Clearing the cache makes the next Description read rebuild the categories.
            m_Description = null;
        }

        /// <inheritdoc />
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments) {
            // Only "gen" is resolved here; every other identifier goes to the global functions.
            string id = identifier.ToLower();

            switch (id) {
                case "gen":
                    return new ReportValue(new GeneralReportObject());
            }

            ReportValue globalValue = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
            // When the global functions do not know the identifier either, an error value is
            // returned rather than an exception thrown.
            return globalValue ?? new ReportValue(
				new UnknownReportVariableException(identifier));
        }

        private static IReportObjectDescription CreateReportDescription() {
            ReportObjectDescription description = new ReportObjectDescription();
            description.AddGeneralCategory();
            description.AddGlobalFunctionsCategory();
            return description;
        }
    }
}
