// Pending for a new part below 019 (namespace Mivotor.InstrumentServerInterfaces).
namespace Mivotor.InstrumentServerInterfaces
{
    public class AuditTrailMessage
    {
    }
}
