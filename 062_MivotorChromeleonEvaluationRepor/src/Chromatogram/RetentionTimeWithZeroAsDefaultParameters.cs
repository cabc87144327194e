/*
 * Supplies the literal "0" as the argument written while no retention time has been assigned.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    internal class RetentionTimeWithZeroAsDefaultParameters : RetentionTimeWithDefaultParametersBase
    {
        #region RetentionTimeWithZeroAsDefaultParameters Members

        protected override string DefaultValue
        {
            get
            {
                return "0";
            }
        }

        #endregion
    }
}
