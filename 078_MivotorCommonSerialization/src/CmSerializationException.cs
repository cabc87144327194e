using System;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Thrown when stored data cannot be written or read: a required member is missing, a value has the
	/// wrong format, or a stored type is unknown.
	/// </summary>
	[Serializable]
	public class CmSerializationException : Exception
	{
		public CmSerializationException()
		{
		}

		public CmSerializationException(string message) : base(message)
		{
		}

		public CmSerializationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
