using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// An object that report formulas are evaluated against: it gives the values of its variables
    /// by name (a value may be another report object, so "seq.name" asks the context for "seq" and
    /// that object for "name").
    /// </summary>
    public interface IReportObject
    {
        /// <summary>
        /// What the object is, for messages (its name); null when it has none.
        /// </summary>
        IReportObjectDescription Description { get; }

        /// <summary>
        /// The value the object stands for when a formula names the object itself.
        /// </summary>
        ReportValue GetDefaultValue();

        /// <summary>
        /// The value of the variable <paramref name="identifier"/> with its arguments.
        /// </summary>
        ReportValue GetValue(string identifier, IReportVariableArguments arguments);
    }
}
