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
        ImportSpecific = 5
    }

    public enum CalibrationPointsUsed
    {
    }
}

namespace Brimerel.ImportFramework.BaseImportFramework.Interfaces
{
    public interface IAdditionalValue
    {
    }

    public interface IAdditionalValueCollection
    {
    }

    public interface IAdditionalValueMetaData
    {
    }

    public interface IAdditionalValueMetaDataCollection
    {
    }
}
