namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Types of collection changes.
  /// </summary>
  public enum CollectionChanged
  {
    /// <summary>
    /// No explicit values, so the members are numbered 0, 1 and 2 in declaration order; reordering
    /// changes stored or compared numbers.
    /// </summary>
    ItemAdded,
    ItemDeleted,
    ItemChanged,
    ItemRemoved = ItemDeleted,
    ItemModified = ItemChanged
  }
}
