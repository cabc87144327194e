namespace Mivotor.Chromeleon.Data.Common
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;

  /// <summary>
  /// Represents the components of a Chromeleon item URI.
  /// </summary>
  public class ItemUriComponents
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ItemUriComponents"/> class with the specified segments 
    /// and transaction number <see cref="TransactionConstants.CurrentVersionTransactionNumber"/>.
    /// </summary>
    /// <param name="segments">The list of <see cref="ItemUriSegment"/>s.</param>
    /// <exception cref="ArgumentNullException"><paramref name="segments"/> is null.</exception>
    public ItemUriComponents(IList<ItemUriSegment> segments)
      : this(segments, TransactionConstants.CurrentVersionTransactionNumber)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemUriComponents"/> class with the specified segments
    /// and transaction number.
    /// </summary>
    /// <param name="segments">The list of <see cref="ItemUriSegment"/>s.</param>
    /// <param name="transactionNumber">The transaction number.</param>
    /// <exception cref="ArgumentNullException"><paramref name="segments"/> is null.</exception>
    public ItemUriComponents(IList<ItemUriSegment> segments, long transactionNumber)
    {
      if (segments == null)
      {
        throw new ArgumentNullException("segments");
      }

      // The caller's list is wrapped, not copied, so later changes to it show through Segments.
      Segments = new ItemUriSegmentCollection(segments);
      TransactionNumber = transactionNumber;
    }

    /// <summary>
    /// Gets the list of <see cref="ItemUriSegment"/>s.
    /// </summary>
    public ItemUriSegmentCollection Segments { get; private set; }

    /// <summary>
    /// Gets the transaction number.
    /// </summary>
    public long TransactionNumber { get; private set; }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
      var result = Segments.ToString();
      // The transaction number is printed only when it differs from the current version. Two
      // segments plus number 42 print as "A:T/B:U?42".
      if (TransactionNumber != TransactionConstants.CurrentVersionTransactionNumber)
      {
        result = result + "?" + TransactionNumber.ToString(CultureInfo.InvariantCulture);
      }

      return result;
    }
  }
}
