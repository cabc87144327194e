/*
 * Resolves report formula variables when no injection or fraction is in scope. Only "gen" maps to
 * a general report object, and every other identifier is tried as a global function before being
 * reported as unknown. The description lists the general and global functions categories; it is
 * built on first read and then reused.
 */
#region Using Directives

using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    public class GeneralReportContext : ReportObjectBase
    {
        #region Fields

        private IReportObjectDescription m_Description;
        #endregion

        #region Constructor

        /// <summary>
        /// No state needs setting up, because the description and report objects are created on
        /// demand.
        /// </summary>
        public GeneralReportContext()
        {
        }

        #endregion

        #region IReportContext Implementation

        public override IReportObjectDescription Description
        {
            get
            {
                if (m_Description == null)
                {
                    var description = new ReportObjectDescription();
                    description.AddGeneralCategory();
                    description.AddGlobalFunctionsCategory();
                    m_Description = description;
                }

                return m_Description;
            }
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Lower-casing lets "GEN" match. An identifier that is neither "gen" nor a global
            // function yields a ReportValue holding UnknownReportVariableException instead of a
            // thrown exception.
            switch (identifier.ToLower())
            {
                case "gen":
                    return new ReportValue(new GeneralReportObject());

                default:
                    {
                        var v = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
                        if (v != null)
                            return v;
                    }
                    break;
            }
            return new ReportValue(new UnknownReportVariableException(identifier));
        }

        #endregion
    }
}
