namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces.FormattedData
{
    /// <summary>
    /// A data block of a method (e.g. the method of an outside program) that can write itself out
    /// for a report.
    /// </summary>
    public interface IFormattableMethodDataBlock : IMethodDataBlock
    {
    }
}
