/*
 * A concurrency exception raised when an item was already deleted. Its message comes from
 * resources and can include the item name and id, formatted with the current culture.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
  [Serializable]
  [SuppressMessage( "Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed" )]
  public class ItemAlreadyDeletedException : ConcurrencyException
  {
    public ItemAlreadyDeletedException()
      : base( ErrorMessages.ItemAlreadyDeleted )
    {
    }

    public ItemAlreadyDeletedException( string item, Guid itemId )
      : base( string.Format( CultureInfo.CurrentCulture, ErrorMessages.ItemAlreadyDeleted2, item, itemId ) )
    {
    }
  }
}
