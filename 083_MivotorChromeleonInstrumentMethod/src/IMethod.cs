namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    public interface IMethod
    {
    }
}
