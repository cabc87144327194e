/*
 * Supplies chm.start_time as the argument formula text written while no retention time has been
 * assigned.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    internal class RetentionTimeWithChmStartTimeAsDefaultParameters : RetentionTimeWithDefaultParametersBase
    {
        #region RetentionTimeWithChmStartTimeAsDefaultParameters Members

        protected override string DefaultValue
        {
            get
            {
                return "chm.start_time";
            }
        }

        #endregion
    }
}
