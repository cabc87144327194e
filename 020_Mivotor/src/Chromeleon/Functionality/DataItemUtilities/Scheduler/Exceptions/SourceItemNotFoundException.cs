using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
   internal class SourceItemNotFoundException : TaskInstanceErrorExceptionBase
   {
      /// <summary>
      /// Initializes a new instance of the SourceItemNotFoundException class with the given message.
      /// </summary>
      /// <param name="message">The error message that explains the reason for the exception.</param>
      public SourceItemNotFoundException ( string message ) : base ( message )
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="SourceItemNotFoundException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
      /// </summary>
      /// <param name="message">The error message that explains the reason for the exception.</param>
      /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException"/> parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
      public SourceItemNotFoundException ( string message, Exception innerException ) : base ( message, innerException )
      {
      }

      #region ErrorCode
      /// <summary>
      /// Built anew on every read; nothing is cached, so each caller gets its own ErrorCode
      /// instance.
      /// </summary>
      public override ErrorCode ErrorCode
      {
         get
         {
            string m = string.Empty;
            m = this.GetFirstMessage ( m );
            // Takes m by ref, so whatever it leaves in m, not the earlier value, becomes Message.
            CollectAllMessages ( ref m, this );
            // Reports the general UnknownException code; no separate code marks a missing source
            // item.
            return new ErrorCode {Value = TaskInstanceErrorCode.ErrorUnknownException, Message = m};
         }
      }
      #endregion
   }
}
