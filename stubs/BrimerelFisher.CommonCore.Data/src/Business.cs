// Stands in for the vendor raw file library BrimerelFisher.CommonCore.Data (not served by any
// registry). Only the types callers name.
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
