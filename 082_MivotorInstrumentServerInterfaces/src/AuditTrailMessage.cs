namespace Mivotor.InstrumentServerInterfaces
{
    public class AuditTrailMessage
    {
    }
}
