namespace Mivotor.Chromeleon.Data.Common
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;

  /// <summary>
  /// Represents a read-only sequence of <see cref="ItemUriSegment"/> structs. Offers no set semantics.
  /// </summary>
  public class ItemUriSegmentCollection : ReadOnlyCollection<ItemUriSegment>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ItemUriSegmentCollection"/> class that acts as a wrapper for the specified list.
    /// </summary>
    /// <param name="segments">The <see cref="IList{T}"/> that is wrapped by the new collection.</param>
    /// <exception cref="ArgumentNullException"><paramref name="segments"/> is null.</exception>
    public ItemUriSegmentCollection(IList<ItemUriSegment> segments)
      : base(segments)
    {
    }

    /// <summary>
    /// Returns a System.String that represents the current object.
    /// </summary>
    /// <returns>A System.String that represents the current object.</returns>
    public override string ToString()
    {
      // An empty collection gives an empty string, and no leading or trailing "/" is ever added.
      var segmentString = string.Empty;

      foreach (var segment in this)
      {
        if (segmentString.Length > 0)
        {
          segmentString += "/";
        }

        // Repeated string concatenation grows quadratically with the segment count.
        segmentString += segment.ToString();
      }

      return segmentString;
    }
  }
}
