using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Provides access to a list of associated files.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
  public interface IAssociatedFileList :
    IItemList<IAssociatedFile>,
    IList<IAssociatedFile>,
    ITypeKeyed
  {
    /// <summary>
    /// Looks up an associated file in this list by its name.
    /// </summary>
    IAssociatedFile GetFileByName( string name );
  }
}
