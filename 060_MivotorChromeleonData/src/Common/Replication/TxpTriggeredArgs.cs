using System;
using Mivotor.Chromeleon.Data.Common.Replication;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
   /// <summary>
   /// Class defines a kind of the event which is used for 
   /// notifying subscribers that TxP file was created and registered in RepDB.
   /// </summary>
   internal class TxpTriggeredArgs : EventArgs
   {
      /// <summary>
      /// Carries the identifier of the transaction package that was created and registered, so
      /// subscribers can look it up.
      /// </summary>
      public TxpTriggeredArgs(TxpItemId itemId)
      {
         ItemId = itemId;
      }

      public TxpItemId ItemId { get; private set; }
   }
}
