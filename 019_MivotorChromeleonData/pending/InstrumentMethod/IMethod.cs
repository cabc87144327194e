// Pending for a new part below 019 (namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces).
namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    public interface IMethod
    {
    }
}
