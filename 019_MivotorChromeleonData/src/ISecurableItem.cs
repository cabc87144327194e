namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A data item that carries access control.
    /// </summary>
    public interface ISecurableItem
    {
    }
}
