/*
 * Bundles several license requests into one command, serialized under the member name
 * RequestLicenseCommands; the contract attribute names GetKnownTypes so the serializer can resolve
 * the list's element type.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
	using System;
	using System.Collections.Generic;
	using Mivotor.Common.Serialization;

	/// <summary>
	/// Request a license command which contains multiple commands
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	internal class BulkRequestLicenseCommand : ClientCommandBase
	{
		[CmDataMember(MemberName = "RequestLicenseCommands")]
		private readonly List<RequestLicenseCommand> m_Commands;

		private static List<Type> s_KnownTypeList;

		[CmDataMember(MemberName = "HopInfo")]
		private List<string> m_HopInfo = new List<string>();

		private BulkRequestLicenseCommand()
		{
			this.m_Commands = new List<RequestLicenseCommand>();
		}

		public BulkRequestLicenseCommand(IEnumerable<RequestLicenseCommand> commands)
		{
			// Copies the sequence, so later changes to the caller's collection don't reach this
			// command; a null argument throws ArgumentNullException.
			this.m_Commands = new List<RequestLicenseCommand>(commands);
		}

		public IEnumerable<RequestLicenseCommand> RequestLicenseCommands
		{
			get { return this.m_Commands; }
		}

		private static IEnumerable<Type> GetKnownTypes()
		{
			// Built on first use, then the same list is returned on every later call.
			if (s_KnownTypeList == null)
			{
				s_KnownTypeList = new List<Type>();
				s_KnownTypeList.Add(typeof(RequestLicenseCommand));
			}
			return s_KnownTypeList;
		}
	}
}
