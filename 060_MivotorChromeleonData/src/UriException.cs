/*
 * An ArgumentException subtype, so handlers that catch ArgumentException also catch it; it adds
 * only the three usual constructors.
 */
namespace Mivotor.Chromeleon.Data
{
  using System;

#pragma warning disable 1591 // no documentation comments for this old stuff

  public class UriException : ArgumentException
  {
    public UriException()
    {
    }

    public UriException(string message)
      : base(message)
    {
    }

    public UriException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }

  #pragma warning restore 1591
}
