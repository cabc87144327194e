/*
 * A concurrency exception raised when an item was already changed. Every constructor ends at the
 * message constructor, which passes the text to ConcurrencyException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
  [Serializable]
  [SuppressMessage( "Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed" )] 
  public class ItemAlreadyChangedException : ConcurrencyException
  {
    public ItemAlreadyChangedException() : this( ErrorMessages.ItemAlreadyChanged )
    {
    }
    
    /// <summary>
    /// FormatMessage runs before the base constructor. A null item, user or computer therefore
    /// throws ArgumentNullException instead of producing a message.
    /// </summary>
    public ItemAlreadyChangedException( string item, string user, DateTime time, string computer )
      : this( FormatMessage( item, user, time, computer ) )
    {
    }

    public ItemAlreadyChangedException( string message )
      : base( message )
    {
    }


    static string FormatMessage( string item, string user, DateTime time, string computer )
    {
      if ( item == null ) throw new ArgumentNullException( "item" );
      if ( user == null ) throw new ArgumentNullException( "user" );
      if ( computer == null ) throw new ArgumentNullException( "computer" );

      // The resource format receives item, user, time and computer in that order, formatted with
      // the current culture.
      return string.Format( CultureInfo.CurrentCulture, ErrorMessages.ItemAlreadyChanged3, item, user, time, computer );
    }
  }
}
