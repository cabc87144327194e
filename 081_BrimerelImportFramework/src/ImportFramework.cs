namespace Brimerel.ImportFramework.BaseImportFramework
{
    public enum ImportCategory
    {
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
