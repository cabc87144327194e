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
        PeakResult = 6,
        Calibration = 7,
        MethodParameters = 8,
        AuditTrail = 9
    }

    /// <summary>The formula ids of imported values that take arguments.</summary>
    public static class BaseImportSupport
    {
        /// <summary>The id of a value with arguments, "name(arg1,arg2)"; the name alone when there are none.</summary>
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
    }

    public interface IAdditionalValueMetaDataCollection
    {
        IEnumerable<IAdditionalValueMetaData> MetaData { get; }
    }
}
