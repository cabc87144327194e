namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// A variable as a formula calls it: the context the formula is computed in, the variable
    /// of the category the path starts with (null for a name without category), the variable
    /// itself, and the formula text of the call.
    /// </summary>
    public class VariableCall
    {
        public VariableCall(IReportObject context, IReportVariableDescription category, IReportVariableDescription variable, string formula)
        {
            Context = context;
            Category = category;
            Variable = variable;
            Formula = formula ?? string.Empty;
        }

        public IReportObject Context { get; private set; }

        public IReportVariableDescription Category { get; private set; }

        public IReportVariableDescription Variable { get; private set; }

        public string Formula { get; private set; }

        /// <summary>The header formula the variable describes (an empty text when it has none).</summary>
        public string DefaultHeader
        {
            get { return Variable != null && !string.IsNullOrEmpty(Variable.Header) ? Variable.Header : "\"\""; }
        }

        /// <summary>The unit formula the variable describes (an empty text when it has none).</summary>
        public string DefaultUnit
        {
            get { return Variable != null && !string.IsNullOrEmpty(Variable.Unit) ? Variable.Unit : "\"\""; }
        }
    }

    /// <summary>A parameter container that adapts itself to the call it edits the parameters of.</summary>
    public interface IInitializableForVariableCall
    {
        void Initialize(VariableCall call);
    }

    /// <summary>A parameter container that gives the title of its editor.</summary>
    public interface ICustomizeTitle
    {
        string GetTitle(VariableCall call);
    }
}
