using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
   /// <summary>
   /// Task error whose ErrorCode carries the dedicated OldDataItemExist code, unlike
   /// SourceItemNotFoundException.
   /// </summary>
   internal class OldDataItemLeftException : TaskInstanceErrorExceptionBase
   {
      /// <summary>
      /// Initializes a new instance of the OldDataItemLeftException class with the given message.
      /// </summary>
      /// <param name="message">The error message that explains the reason for the exception.</param>
      public OldDataItemLeftException ( string message ) : base ( message )
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="OldDataItemLeftException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
      /// </summary>
      /// <param name="message">The error message that explains the reason for the exception.</param>
      /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException"/> parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
      public OldDataItemLeftException ( string message, Exception innerException ) : base ( message, innerException )
      {
      }

      #region ErrorCode

      /// <summary>
      /// Rebuilt on every read; each read returns a new ErrorCode object.
      /// </summary>
      public override ErrorCode ErrorCode
      {
         get
         {
            string m = string.Empty;
            m = this.GetFirstMessage ( m );
            // m is passed by ref, so the value left there after this call becomes Message;
            // GetFirstMessage must run first to seed it.
            CollectAllMessages ( ref m, this );
            return new ErrorCode {Value = TaskInstanceErrorCode.ErrorOldItemLeft, Message = m};
         }
      }

      #endregion
   }
}
