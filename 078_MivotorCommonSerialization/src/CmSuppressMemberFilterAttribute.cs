using System;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Names a member that a <see cref="ICmSerializable"/> method reads or writes by hand rather than
	/// as a <see cref="CmDataMemberAttribute"/> member (one attribute a member).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
	public sealed class CmSuppressMemberFilterAttribute : Attribute
	{
		public CmSuppressMemberFilterAttribute(string memberName)
		{
			MemberName = memberName;
		}

		public string MemberName { get; private set; }
	}
}
