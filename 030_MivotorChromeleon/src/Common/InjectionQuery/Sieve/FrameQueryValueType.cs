/*
 * Internal enum naming three value kinds: string, integer and double.
 */
namespace Mivotor.Chromeleon.Common.InjectionQuery.Sieve
{
    enum FrameQueryValueType
    {
        String,
        Integer,
        Double
    }
}
