using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail
{
    /// <summary>
    /// <see cref="IReportObject"/> implementation for the DataAuditTrail report category.
    /// </summary>
    internal class DataAuditTrailDetailsReportObject : ReportObjectBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataAuditTrailDetailsReportObject"/> class.
        /// </summary>
        /// <param name="detailItem">The detail item.</param>
        public DataAuditTrailDetailsReportObject(DataAuditTrailDetail detailItem)
        {
            // May be null; every Calculate method then returns an empty string instead of an
            // error.
            DetailItem = detailItem;
        }

        /// <summary>
        /// Gets the audit trail detail item of this ReportObject.
        /// </summary>
        public DataAuditTrailDetail DetailItem
        {
            get; private set;
        }

        #region IReportObject Members

        /// <summary>
        /// Gets the description of this object.
        /// </summary>
        public override IReportObjectDescription Description
        {
            get { return DataAuditTrailDetailsReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// Gets the value of this object for the specified identifier and with the specified arguments.
        /// </summary>
        /// <param name="identifier">The identifier for which the information is to be retrieved.</param>
        /// <param name="arguments">Ignored.</param>
        ///
        /// <returns>
        /// A ReportValue that represents the specified information, or an error (ReportFormulaValueException).
        /// </returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // The identifier is normalised to the registered casing before matching the constants.
            switch ((DataAuditTrailDetailsReportCategory.NeutralInstance as DataAuditTrailDetailsReportCategory).GetIdCaseInsensitively(identifier))
            {
                case DataAuditTrailDetailsReportCategory.NumberId:
                    return CalculateNumber(arguments);
                case DataAuditTrailDetailsReportCategory.ObjectPathId:
                    return CalculateObjectPath(arguments);
                case DataAuditTrailDetailsReportCategory.OperationId:
                    return CalculateOperation(arguments);
                case DataAuditTrailDetailsReportCategory.PropertyId:
                    return CalculateProperty(arguments);
                case DataAuditTrailDetailsReportCategory.OldValueId:
                    return CalculateOldValue(arguments);
                case DataAuditTrailDetailsReportCategory.NewValueId:
                    return CalculateNewValue(arguments);
                default:
                    // The error uses the detail category name resource, which differs from the
                    // name this category registers with.
                    return UnknownVariableError(DataAuditTrailVariableResources.NAME_DATAAUDITTRAILDETAIL_CATEGORY, identifier);
            }
        }

        #endregion // IReportObject Members

        #region Private Methods

        /// <summary>
        /// The arguments are accepted but not used, since no variable in this category takes
        /// parameters.
        /// </summary>
        private ReportValue CalculateNumber(IReportVariableArguments arguments)
        {
            if (DetailItem == null)
            {
                // An empty string keeps reports blank for a missing detail rather than showing an
                // error.
                return new ReportValue(string.Empty);
            }

            return new ReportValue(DetailItem.Nr);
        }

        private ReportValue CalculateOperation(IReportVariableArguments arguments)
        {
            if (DetailItem == null)
            {
                return new ReportValue(string.Empty);
            }

            return new ReportValue(DetailItem.Operation);
        }

        private ReportValue CalculateObjectPath(IReportVariableArguments arguments)
        {
            if (DetailItem == null)
            {
                return new ReportValue(string.Empty);
            }

            return new ReportValue(DetailItem.ObjectPath);
        }

        private ReportValue CalculateProperty(IReportVariableArguments arguments)
        {
            if (DetailItem == null)
            {
                return new ReportValue(string.Empty);
            }

            return new ReportValue(DetailItem.Property);
        }

        private ReportValue CalculateNewValue(IReportVariableArguments arguments)
        {
            if (DetailItem == null)
            {
                return new ReportValue(string.Empty);
            }

            return new ReportValue(DetailItem.NewValue);
        }

        private ReportValue CalculateOldValue(IReportVariableArguments arguments)
        {
            if (DetailItem == null)
            {
                return new ReportValue(string.Empty);
            }

            return new ReportValue(DetailItem.OldValue);
        }

        #endregion // Private Methods
    }
}
