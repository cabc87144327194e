namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Signature of a callback called for each item processed while executing an operation.
  /// </summary>
  /// <param name="item">Processed Item</param>
  /// <returns>Returns if operation should continue. <c>Returns true</c>the operation continues.</returns>
  public delegate bool CopyProgressCallback(IDataItem item);
}
