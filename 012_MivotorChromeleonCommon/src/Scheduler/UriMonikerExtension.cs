using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.Scheduler.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler
{
  /// <summary>
  /// Extensions to convert Uri's to sequnece monikers and vice versa.
  /// </summary>
  public static class UriMonikerExtension
  {
    /// <summary>
    /// Determines the moniker based on the chrome URI for Atlas qrf-files
    /// </summary>
    /// <param name="uri">chrom URI</param>
    /// <returns>Query file moniker, or null if uri is not of type QRF</returns>
    public static string ToQueryFileMoniker(this Uri uri)
    {
      // The enum name in upper case is the moniker prefix, and in lower case it is the file
      // extension.
      var typeString = UriExtensionEnumeration.QRF.ToString();
      return uri.UriToMoniker(typeString.ToLower(), typeString);
    }

    /// <summary>
    /// Determines the moniker based on the chrome URI for Atlas seq-files
    /// </summary>
    /// <param name="uri">chrom URI</param>
    /// <returns>Sequence moniker, or null if uri is not of type SEQ</returns>
    public static string ToSequenceMoniker(this Uri uri)
    {
      var typeString = UriExtensionEnumeration.SEQ.ToString();
      return uri.UriToMoniker(typeString.ToLower(), typeString);
    }

    /// <summary>
    /// Determines the moniker based on a chrome URI incl. file extension.
    /// </summary>
    /// <param name="uri">chrom URI</param>
    /// <param name="extension">seq or qrf</param>
    /// <param name="type">'SEQ' or 'QRF'</param>
    /// <returns>Moniker, or null if uri is not of type {ext}. Moniker has dots removed. Not checked if file exists or what it contains.</returns>
    private static string UriToMoniker(this Uri uri, string extension, string type)
    {
      // The suffix test is case-sensitive and runs on the whole URI text, so ".SEQ", or a query
      // after the extension, gives null.
      if (null == uri
          || !uri.ToString().EndsWith(String.Format(".{0}", extension)))
      {
        return null;
      }

      var uriPath = uri.GetComponents(UriComponents.Path, UriFormat.SafeUnescaped);

      return String.Format("{1}::\\{0}", uriPath.Replace("." + extension, "").Replace('/', '\\'), type);
    }

    /// <summary>
    /// Converts a sequence moniker to an Uri.
    /// </summary>
    /// <param name="sequenceMoniker">the sequence moniker in the form of 'SEQ::\samples\instr_sampleFamily_monikerExt\part1'.</param>
    /// <returns>An Uri of the form 'chrom://LocalHost/samples/instr_sampleFamily_monikerExtensionWithDots/part1.seq'</returns>
    public static Uri SequenceMonikerToUri(this string sequenceMoniker)
    {
      var typeString = UriExtensionEnumeration.SEQ.ToString();
      return MonikerToUri(sequenceMoniker, typeString, typeString.ToLower());
    }

    /// <summary>
    /// Converts a query file moniker to an Uri.
    /// </summary>
    /// <param name="queryFileMoniker">the query file moniker in the form of 'QRF::\samples\instr_sampleFamily_monikerExt\part1'.</param>
    /// <returns>An Uri of the form 'chrom://LocalHost/samples/instr_sampleFamily_monikerExtensionWithDots/part1.qrf'</returns>
    public static Uri QueryFileMonikerToUri(this string queryFileMoniker)
    {
      var typeString = UriExtensionEnumeration.QRF.ToString();
      return MonikerToUri(queryFileMoniker, typeString, typeString.ToLower());
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
    private static Uri MonikerToUri(this string moniker, string type, string extension)
    {
      if (String.IsNullOrEmpty(moniker)
          || !moniker.StartsWith(String.Format("{0}::", type))
        )
      {
        return null;
      }

      // The index points one past the first backslash. The moniker must have its "XXX::" prefix
      // before that backslash and text after it. For example, "SEQ::\samples\x\part1" gives 6 and
      // the path "samples/x/part1.seq".
      int index = moniker.IndexOf('\\') + 1;

      if (index == -1 || index <= 5 || index >= moniker.Length)
        return null;

      // If your input contains control characters or your input has reserved characters for that scheme, exceptions might be thrown 
      try
      {
        // Port -1 leaves the port out of the URI.
        var uriBuilder = new UriBuilder("chrom", "LocalHost", -1,
          String.Format("{0}.{1}", moniker.Substring(index).Replace('\\', '/'), extension));

        return uriBuilder.Uri;
      }
      catch (UriFormatException)
      {

      }
      catch (ArgumentOutOfRangeException)
      {

      }

      // A moniker that UriBuilder rejects gives null instead of an exception.
      return null;
    }
  }
}
