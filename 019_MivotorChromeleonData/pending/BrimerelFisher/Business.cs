// Stands in for the vendor raw file library BrimerelFisher.CommonCore.Data (not served by any
// registry); belongs in stubs/. Only the types 019 names.
namespace BrimerelFisher.CommonCore.Data.Business
{
    public interface IRange<T>
    {
    }

    public class MassOptions
    {
    }

    public class ScanStatistics
    {
    }
}
