/*
 * Exposes an instrument method to report formulas. It returns the method as the data item, so the
 * base DataItemReportObject can answer the shared variables. It resolves the
 * instrument-method-specific identifiers itself, and the list of valid variables comes from the
 * shared InstrumentMethodReportCategory instance.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.InstrumentMethod
{
    public class InstrumentMethodReportObject : DataItem.DataItemReportObject
    {
        public InstrumentMethodReportObject(IInstrumentMethod method)
        {
            Method = method;
        }

        public IInstrumentMethod Method { get; private set; }

        protected override Mivotor.Chromeleon.Data.IDataItem DataItem
        {
            get { return Method; }
        }

        public override IReportObjectDescription Description
        {
            get { return InstrumentMethodReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// With no method set, this returns an error value for any identifier. Otherwise it returns
        /// values for timebase, instrument, server and version, and null for every other
        /// identifier.
        /// </summary>
        protected override ReportValue GetSpecializedCategoryValue(string identifier, IReportVariableArguments arguments)
        {
            if (Method == null)
            {
                return ReportUtilities.Error(InstrumentMethodVariableResources.ERR_NO_INSTRUMENT_METHOD);
            }

            switch (identifier)
            {
                // Timebase falls through to the instrument case, so both identifiers yield
                // Method.Instrument.
                case InstrumentMethodReportCategory.Cm6TimebaseId:
                case InstrumentMethodReportCategory.InstrumentId:
                    return new ReportValue(Method.Instrument);

                case InstrumentMethodReportCategory.ServerId:
                    return new ReportValue(Method.Server);

                case InstrumentMethodReportCategory.VersionId:
                    // The call arguments are passed on so that ComputeVersion can use them
                    // together with the method.
                    return ReportObjectBase.ComputeVersion(Method, arguments);
            }
            return null;
        }

        /// <summary>
        /// For this object the comment variable is filled from the method's Title.
        /// </summary>
        protected override string Comment
        {
            get { return Method.Title; }
        }
    }
}
