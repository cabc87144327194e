/*
 * Exception whose only constructor takes a message and an inner exception and passes both to
 * Exception.
 */
using System;

namespace Mivotor.Chromeleon.Common.Services
{
  public class ServiceControllerAccessDeniedException : Exception
  {
    public ServiceControllerAccessDeniedException(string message, Exception innerException) :
      base(message, innerException) 
    {

    }
  }
}
