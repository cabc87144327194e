using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
  /// <summary> An exception for describing failures to read a transaction package. </summary>
  public class TransactionPackageReadException : Exception
  {
    /// <inheritdoc />
    protected TransactionPackageReadException ()
    {
    }

    /// <inheritdoc />
    public TransactionPackageReadException (Guid packageId) : base(ErrorMessages.TransactionPackageReadException)
    {
      // PackageId is Guid.Empty for instances built by the protected constructors.
      PackageId = packageId;
    }

    /// <inheritdoc />
    public TransactionPackageReadException (Guid packageId, Exception innerException)
      : this(packageId, ErrorMessages.TransactionPackageReadException, innerException)
    {
      // The chained four-argument constructor already sets PackageId, so this assignment gives the
      // same value.
      PackageId = packageId;
    }

    /// <inheritdoc />
    public TransactionPackageReadException (Guid packageId, string message) : base(message)
    {
      PackageId = packageId;
    }

    /// <inheritdoc />
    public TransactionPackageReadException (Guid packageId, string message, Exception innerException)
      : base(message, innerException)
    {
      PackageId = packageId;
    }

    /// <inheritdoc />
    protected TransactionPackageReadException (SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    /// <summary> The packageId of the package that could not be read. </summary>
    public Guid PackageId { get; private set; }
  }
}
