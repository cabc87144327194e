/*
 * Report table column header for the data audit trail table that holds one custom formula source.
 * The source is reached through the base class's get and set overrides, and cloning goes through
 * the copy constructor so the source carries over to the copy.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
    [CmDataContract]
    internal class DataAuditTrailReportTableColumn : ReportTableColumnHeader
    {
        #region constructor/destructor

        /// <summary>
        /// Leaves CustomFormulaSource null until SetCustomFormulaSource assigns one.
        /// </summary>
        public DataAuditTrailReportTableColumn() { }

        public DataAuditTrailReportTableColumn( ICustomFormulaSource customFormulaSource )
        {
            CustomFormulaSource = customFormulaSource;
        }

        public DataAuditTrailReportTableColumn( DataAuditTrailReportTableColumn other ) : base( other ) 
        {
            // Only the reference is copied, so the clone and the original share one formula source
            // object.
            CustomFormulaSource = other.CustomFormulaSource;
        }

        #endregion

        #region public properties

        public ICustomFormulaSource CustomFormulaSource { get; protected set; }

        #endregion

        #region public methods

        public override ReportTableColumnHeader Clone()
        {
            // Uses the copy constructor so the base header state and the formula source both reach
            // the new column.
            return new DataAuditTrailReportTableColumn( this );
        }

        public override ICustomFormulaSource GetCustomFormulaSource()
        {
            return CustomFormulaSource;
        }

        public override void SetCustomFormulaSource( ICustomFormulaSource source )
        {
            CustomFormulaSource = source;
        }
        #endregion
    }
}
