using System;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Signature of a callback called for each item processed while adding an electronic signature.
  /// </summary>
  /// <param name="item">Processed Item</param>
  /// <returns>Returns if operation should continue.<c>Returns true</c>the operation continues. 
  /// <c>Returns false</c>The operation gets aborted.</returns>
  public delegate bool ElectronicSignatureProgressCallback (IDataItem item, Exception error);
}
