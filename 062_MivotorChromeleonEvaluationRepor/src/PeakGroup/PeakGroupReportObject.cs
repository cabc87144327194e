/*
 * Resolves peak group report variables for formula evaluation. GetValue first maps the caller's
 * identifier to the category's canonical id. It then tries the variables shared by all peak
 * identifications, then the group-specific switch, and reports an unknown-variable error when
 * neither knows the id. For baseline segment groups, start time, end time and window return the
 * text "n.a.". The group number is the 1-based sorted position among the groups returned by the
 * overridable GetRelevantPeakGroups.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.PeakGroup
{
    /// <summary>
    /// <para>
    /// ReportObject mapping the values of the PeakGroup variables.
    /// </para>
    /// </summary>
    public class PeakGroupReportObject : PeakIdentificationReportObjectBase
    {

        public PeakGroupReportObject(IPeakGroup peakGroup, IInjection injection)
            : base(peakGroup, injection)
        { 
        }


        /// <summary>
        /// Gets the peak group of this report object.
        /// </summary>
        public IPeakGroup PeakGroup
        {
            // Returns null when the identification passed to the constructor is not a peak group;
            // GetValue checks for this before anything else.
            get { return PeakIdentification as IPeakGroup; }
        }

        /// <summary>
        /// Gets the peak group list containing the peak group.
        /// </summary>
        protected IPeakGroupList PeakGroupList =>
            (PeakGroup?.Parent as IPeakGroupList);

        #region overrides

        /// <summary>
        /// Gets the IReportObjectDescription for this ReportObject. It describes
        /// the methods this IReportObject offers.
        /// </summary>
        public override IReportObjectDescription Description => PeakGroupReportCategory.NeutralInstance;

        /// <summary>
        /// Gets the value of the "name" variable: the <see cref="IPeakGroup.Name"/>
        /// </summary>
        /// <returns>ReportValue containing the peak group name.</returns>
        public override ReportValue GetDefaultValue()
        {
            // Routing through GetValue gives the default value the same null-group check and
            // lookup path as any named variable.
            return GetValue("name", ReportVariableArguments.Empty);
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if (PeakGroup == null)
                return new ReportValue(new FormulaEvaluationException(PeakGroupVariableResources.ERR_NO_PEAK_GROUP ));

            PeakGroupReportCategory category = (PeakGroupReportCategory)PeakGroupReportCategory.NeutralInstance;
            // The switch below compares with exact string literals, so it relies on this canonical
            // id rather than on the caller's casing.
            string id = category.GetIdCaseInsensitively(identifier);
            // Shared identification variables are tried first, so an id known to both levels
            // resolves to the shared one. The group switch runs only when the first lookup returns
            // null.
            ReportValue retVal = TryComputePeakIdentificationVariable(id, arguments) ??
                                 TryComputePeakGroupVariable(id);

            if (retVal == null)
                retVal = UnknownVariableError(PeakGroupVariableResources.NAME_PEAK_GROUP_CATEGORY,
                                              identifier);
            return retVal;
        }

        /// <summary>
        /// Retrieves the value of a peak group variable, or null if the identifier
        /// is not a peak group variable.
        /// </summary>
        private ReportValue TryComputePeakGroupVariable(string id)
        {
            // This returns an error value rather than null, so a missing group never falls through
            // to the unknown-variable error.
            if (PeakGroup == null)
                return ReportUtilities.Error(PeakGroupVariableResources.ERR_NO_PEAK_GROUP);

            switch (id)
            {
                case "evaluation_type":
                    // The integration setting is emitted by its plain ToString, unlike group_type
                    // and group_evaluation, which pass through localization.
                    return new ReportValue(PeakGroup.Integration.ToString());
                case "number":
                    return ComputeNumber();
                case "start_time":
                    return DetermineStartTime();
                case "end_time":
                    return DetermineEndTime();
                case "group_type":
                    return ToLocalizedReportValue(PeakGroup.GroupType);
                case "group_evaluation":
                    return ToLocalizedReportValue(PeakGroup.GroupEvaluation);
                case "include_identified_peaks":
                    return ReportUtilities.ToReportValueWithDiscreteValues(PeakGroup.IncludeIdentifiedPeaks);
                case "window":
                    return ComputeWindow();
                default:
                    return null;
            }
        }

        private ReportValue DetermineStartTime()
        {
            // Baseline segment groups report the literal text "n.a." instead of a time.
            if(PeakGroup.GroupType == PeakGroupType.BaselineSegment)
                return new ReportValue("n.a.");

            return ReportUtilities.ToReportValue(PeakGroup.StartTime);
        }

        private ReportValue DetermineEndTime()
        {
            if (PeakGroup.GroupType == PeakGroupType.BaselineSegment)
                return new ReportValue("n.a.");

            return ReportUtilities.ToReportValue(PeakGroup.EndTime);
        }

        private ReportValue ComputeWindow()
        {
            return ComputeWindow(PeakGroup);
        }

        /// <summary>
        /// Static and internal, so the window text can be built for any group without creating a
        /// report object. For example, start 1.5 and end 3.2 give "1.5 - 3.2", using each value's
        /// default ToString.
        /// </summary>
        internal static ReportValue ComputeWindow(IPeakGroup peakGroup)
        {
            if (peakGroup.GroupType == PeakGroupType.BaselineSegment)
                return new ReportValue("n.a.");

            string start = peakGroup.StartTime.ToString();
            string end = peakGroup.EndTime.ToString();
            return new ReportValue(string.Format("{0} - {1}", start, end));
        }

        protected virtual IEnumerable<IPeakGroup> GetRelevantPeakGroups()
        {
            // This is null when the group's parent is not a peak group list; ComputeNumber treats
            // null as not found.
            return PeakGroupList;
        }

        /// <summary>
        /// Computes the 1-based position of the peak group within the sorted relevant peak groups.
        /// </summary>
        private ReportValue ComputeNumber()
        {
            // -1 means not found; it stays -1 when there is no group or no list, or when the
            // lookup fails to locate the group.
            int index = -1;
            if (PeakGroup != null)
            {
                var peakGroups = GetRelevantPeakGroups();
                if(peakGroups != null)
                    index = ReportUtilities.IndexWhenSortedOf(
                       peakGroups, PeakGroup, PeakIdentificationComparer.Instance);
            }
            if ( index == -1 )
            {
                return
                    ReportUtilities.Error(PeakGroupVariableResources.ERR_PEAK_GROUP_NOT_PART_OF_PROCESSINGMETHOD);
            }
            // The 0-based sorted index is made 1-based and a double; for example, index 2 is
            // reported as 3.
            return new ReportValue(index + 1.0);
        }

        #endregion
    }
}
