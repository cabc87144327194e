namespace Brimerel.ImportFramework.BaseImportFramework
{
    /// <summary>What an imported additional value describes.</summary>
    public enum ImportCategory
    {
        /// <summary>Asked for: values of every category.</summary>
        Any = 0,
        Raw = 1,
        Metadata = 2,
        Chromatogram = 3,
        CM6_PEAK_ASSIGNMENT = 4,
        ImportSpecific = 5,
        /// <summary>Results of a peak (its variables and their values).</summary>
        PeakResult = 6,
        /// <summary>Calibration data of a peak's component.</summary>
        Calibration = 7,
        /// <summary>The hits of a library search of a peak.</summary>
        Library = 8,
        /// <summary>What contains other values (the library search hits of a peak, say).</summary>
        ContainerInfo = 9,
        /// <summary>Peak purity and identification results.</summary>
        PurityAndId = 10,
        /// <summary>Values of the other data system's report summary.</summary>
        ReportSummary = 11,
        /// <summary>Values only the other data system knows.</summary>
        VendorData = 12,
        /// <summary>Parameters of the processing method that gave the results.</summary>
        MethodParameters = 13,
        /// <summary>Values of the audit trail of the results.</summary>
        AuditTrail = 14
    }

    /// <summary>The type of an imported value.</summary>
    public enum DataType
    {
        /// <summary>A number.</summary>
        Integer,
        String
    }

    /// <summary>Helpers of importers and of the readers of imported values.</summary>
    public static class BaseImportSupport
    {
        /// <summary>
        /// The key of a value that a variable with arguments gives: the name followed by its arguments in
        /// parentheses, separated by commas ("area(1.5,2)"); without arguments the name itself.
        /// </summary>
        public static string BuildName(string name, params string[] arguments)
        {
            if (arguments == null || arguments.Length == 0)
            {
                return name;
            }
            return name + "(" + string.Join(",", arguments) + ")";
        }
    }

    public enum CalibrationPointsUsed
    {
        /// <summary>Every calibration point was used (067's workbook import).</summary>
        All
    }
}

namespace Brimerel.ImportFramework.BaseImportFramework.Interfaces
{
    using System.Collections.Generic;

    /// <summary>A value an importer read beside the data (a result of the other data system), kept by category and formula id.</summary>
    public interface IAdditionalValue
    {
        ImportCategory Category { get; }

        string FormulaId { get; }

        object Value { get; }
    }

    public interface IAdditionalValueCollection
    {
        void Add(ImportCategory category, string formulaId, object value);

        /// <summary>The value of the category and formula id; null when there is none.</summary>
        object GetValue(ImportCategory category, string formulaId);

        /// <summary>The values of the category (all values for Any).</summary>
        IEnumerable<IAdditionalValue> GetValues(ImportCategory category);

        /// <summary>All values, in the order they were added.</summary>
        IEnumerable<IAdditionalValue> ImportedProperties { get; }
    }

    /// <summary>The description of an imported value (which values an importer provides).</summary>
    public interface IAdditionalValueMetaData
    {
        ImportCategory Category { get; }

        string FormulaId { get; }

        /// <summary>The name and the column header of the variable that gives the value.</summary>
        string VariableName { get; }

        string VariableHeader { get; }

        /// <summary>The unit (a formula, "\"min\"" say) and the default format of the value.</summary>
        string Unit { get; }

        string Format { get; }

        DataType DataType { get; }

        /// <summary>The variable of the data system the value stands for (null when none), and its arguments.</summary>
        string CmFormulaId { get; }

        string[] CmArguments { get; }

        /// <summary>The assembly qualified names of the parameter container and of its editor control; null when the variable takes no parameters.</summary>
        string ParamQualTypeName { get; }

        string EditorQualTypeName { get; }

        int MinParamCount { get; }

        int MaxParamCount { get; }
    }

    public interface IAdditionalValueMetaDataCollection
    {
        IEnumerable<IAdditionalValueMetaData> MetaData { get; }

        void Add(IAdditionalValueMetaData metaData);
    }
}
