using System;
using System.IO;

namespace Mivotor.Chromeleon.Common
{
  /// <summary>
  /// Extends the <see cref="Uri"/> class by some custom member functions.
  /// </summary>
  public static class UriExtensions
  {
    /// <summary>
    /// Gets the <see cref="Uri"/>'s "file type".
    /// </summary>
    /// <param name="uri">The <see cref="Uri"/> to extract the "file type" from.</param>
    /// <param name="excludeDot">Whether to exclude the separating dot or not.</param>
    /// <returns>The "file type" from the URI instance's path component. If none can be extracted <see cref="string.Empty"/>, is returned.</returns>
    public static string GetPathExtension(this Uri uri, bool excludeDot)
    {
      if (uri == null)
        throw new ArgumentNullException("uri");

      // Only the path counts, so a query or fragment never supplies the extension; for
      // "x:/a/b.PDF?q=1" it gives ".PDF".
      string path = uri.GetComponents(UriComponents.Path, UriFormat.SafeUnescaped);

      if (excludeDot)
      {
        // Case is kept; UriClass lower-cases it later.
        return Path.GetExtension(path).TrimStart('.');
      }

      return Path.GetExtension(path);
    }
  }
}
