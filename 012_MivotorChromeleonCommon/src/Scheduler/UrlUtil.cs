/*
 * Escapes or unescapes each path part of a URL that contains a "://" protocol separator, leaving
 * the protocol and the slashes between parts as they are. Both public converters call GetProtocol
 * to split off the protocol, then GetSegments to split the rest on '/', transform each part with
 * Uri.EscapeDataString or Uri.UnescapeDataString, and join the parts again.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.Scheduler
{
  /// <summary>
  /// Utility for Urls
  /// </summary>
  public static class UrlUtil
  {
    private static readonly string SearchProtocolDelimiter = "://";

    /// <summary>
    /// Escape a url string. Required for secure endpoint string.
    /// </summary>
    /// <param name="unescapedUrlString">The url string to be escaped.</param>
    /// <returns>The escaped url string.</returns>
    public static string EscapeUrl(string unescapedUrlString)
    {
      if (string.IsNullOrEmpty(unescapedUrlString))
        throw new ArgumentException("unescapedUrlString");

      int protocolDelimiterIndex;
      // GetProtocol throws when "://" is missing, so no later check for -1 is needed.
      var protocol = GetProtocol(unescapedUrlString, out protocolDelimiterIndex);

      var unescapedUrlResult = String.Format("{0}{1}", protocol, SearchProtocolDelimiter);

      // Reached for inputs such as " ://x", whose protocol trims to empty.
      if (string.IsNullOrEmpty(protocol))
      {
        throw new InvalidOperationException(unescapedUrlString + " defines no protocol.");
      }

      var segmentsStartIndex = protocolDelimiterIndex + SearchProtocolDelimiter.Length;
      var segments = GetSegments(unescapedUrlString, segmentsStartIndex);

      unescapedUrlResult = segments.Aggregate(unescapedUrlResult, (current, segment) => 
        current + String.Format("{0}/",Uri.EscapeDataString(segment)));

      // Remove last '/'
      unescapedUrlResult = unescapedUrlResult.Substring(0, unescapedUrlResult.Length - 1);

      return unescapedUrlResult;
    }

    /// <summary>
    /// Splitting on '/' keeps empty parts, so doubled or trailing slashes come back out unchanged
    /// after rejoining.
    /// </summary>
    private static IEnumerable<string> GetSegments(string unescapedUrlString, int segmentsStartIndex)
    {
      var withoutProtocol = unescapedUrlString.Substring(segmentsStartIndex);
      return withoutProtocol.Split('/');
    }

    public static string GetProtocol(string unescapedUrlString, out int protocolDelimiterIndex)
    {
      // Only the first "://" counts; the protocol is the trimmed text before it, so " https ://x"
      // gives "https".
      protocolDelimiterIndex = unescapedUrlString.IndexOf(SearchProtocolDelimiter);
      if (unescapedUrlString.IndexOf(SearchProtocolDelimiter) != -1)
        return unescapedUrlString.Substring(0, protocolDelimiterIndex).Trim();

      throw new InvalidOperationException(unescapedUrlString + " contains no protocol delimiter [" + SearchProtocolDelimiter + "]");
    }

    /// <summary>
    /// Un-escape a chromeleon 7 endpoint string 
    /// </summary>
    /// <param name="escapedUrlString">The url string to be un-escaped.</param>
    /// <returns>The un-escaped url string.</returns>
    public static string UnescapeUrl(string escapedUrlString)
    {
      if (string.IsNullOrEmpty(escapedUrlString))
        throw new ArgumentException("escapedUrlString");

      int protocolDelimiterIndex;
      var protocol = GetProtocol(escapedUrlString, out protocolDelimiterIndex);

      var unescapedUrlResult = string.Format("{0}{1}", protocol, SearchProtocolDelimiter);

      if (string.IsNullOrEmpty(protocol))
      {
        throw new InvalidOperationException(escapedUrlString + " defines no protocol.");
      }

      var segmentsStartIndex = protocolDelimiterIndex + SearchProtocolDelimiter.Length;
      var segments = GetSegments(escapedUrlString, segmentsStartIndex);

      // Unescaping happens after splitting, so an escaped %2F becomes a literal '/' inside its
      // part.
      unescapedUrlResult = segments.Aggregate(unescapedUrlResult,
        (current, segment) => current + String.Format("{0}/", Uri.UnescapeDataString(segment)));

      // Remove last '/'
      unescapedUrlResult = unescapedUrlResult.Substring(0, unescapedUrlResult.Length - 1);

      return unescapedUrlResult;
    }
  }
}
