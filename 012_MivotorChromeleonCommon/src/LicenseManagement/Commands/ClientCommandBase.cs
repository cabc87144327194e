namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Text;
	using Mivotor.Common.Serialization;
	using Mivotor.Common.Utilities;

	/// <summary>
	/// Defines the base command for all LicenseManagementServiceClientCommands.
	/// </summary>
	[CmDataContract]
	internal class ClientCommandBase : ICmExtensibleDataObject, ITraceLicenseHops, ICmSerializable
	{
		/// <summary>
		/// Key under which the product version is written by WriteTo and read by ReadFrom.
		/// </summary>
		private const string ProgramVersionId = "ProgramVersion";

		[CmDataMember(MemberName = "ProcessId")]
		private int m_ProcessId;
		[CmDataMember(MemberName = "ComputerName")]
		private string m_ComputerName;
		/// <summary>
		/// Not a data member; it travels through WriteTo and ReadFrom under ProgramVersionId.
		/// </summary>
		private Version m_ProgramVersion;
		[CmDataMember(MemberName = "HopInfo")]
		private List<string> m_HopInfo = new List<string>();

		/// <summary>
		/// Sender host, process and version are filled from the current process at creation.
		/// </summary>
		protected ClientCommandBase()
		{
			// host needed for tracing
			this.m_ComputerName = UriHelper.LocalHostName;
			this.m_ProcessId = Process.GetCurrentProcess().Id;
			this.m_ProgramVersion = Common.LicenseManagement.LicenseUtilities.CurrentProductVersion;
		}

		public override int GetHashCode()
		{
			return this.ProcessId.GetHashCode() ^
				ProgramVersionId.GetHashCode() ^
				this.ComputerName.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			ClientCommandBase other = obj as ClientCommandBase;
			if (other == null)
			{
				return false;
			}

			// Computer names compare case-insensitively; process id and program version must match
			// exactly.
			if (!string.Equals(other.ComputerName, this.ComputerName, StringComparison.InvariantCultureIgnoreCase)
				|| !other.ProcessId.Equals(this.ProcessId)
				|| !other.ProgramVersion.Equals(this.ProgramVersion))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The computername of the request initator
		/// </summary>
		public string ComputerName
		{
			get { return this.m_ComputerName; }
			set { this.m_ComputerName = value; }
		}

		/// <summary>
		/// The id of the process responsible for this request
		/// </summary>
		public int ProcessId
		{
			get { return this.m_ProcessId; }
			set { this.m_ProcessId = value; }
		}

		/// <summary>
		/// The version of the executing assembly.
		/// </summary>
		public Version ProgramVersion
		{
			get { return this.m_ProgramVersion; }
			set { this.m_ProgramVersion = value;}
		}

		public CmExtensionDataObject ExtensionData
		{
			get;
			set;
		}

		#region ITraceLicenseHops Members

		/// <summary>
		/// Adds the host to the trace
		/// </summary>
		/// <param name="computerName">The host to trace the command passed</param>
		public void AddHost(string computerName)
		{
			// Locks the list so concurrent hop updates and reads do not interleave.
			lock (this.m_HopInfo)
			{
				// Names are stored lowercase without duplicates, e.g. "HostA" then "hosta" gives
				// one entry; null or empty is ignored.
				if (!string.IsNullOrEmpty(computerName) && !this.m_HopInfo.Contains(computerName.ToLower()))
				{
					this.m_HopInfo.Add(computerName.ToLower());
				}
			}
		}

		/// <summary>
		/// Checks whether the command has already passed the host
		/// </summary>
		/// <param name="computerName">The host to check for</param>
		/// <returns>true if the host is contained, false otherwise</returns>
		public bool ContainsHost(string computerName)
		{
			lock (this.m_HopInfo)
			{
				// Lookup is lowercased to match how AddHost stores names.
				return !string.IsNullOrEmpty(computerName) && this.m_HopInfo.Contains(computerName.ToLower());
			}
		}

		/// <summary>
		/// Clears the trace
		/// </summary>
		public void ClearTrace()
		{
			lock (this.m_HopInfo)
			{
				this.m_HopInfo.Clear();
			}
		}

		/// <summary>
		/// Creates the print out of the hops
		/// </summary>
		/// <returns>String containing a description of all hops for this command</returns>
		public string PrintTrace()
		{
			lock (this.m_HopInfo)
			{
				StringBuilder info = new StringBuilder();
				// Produces hosts in the order added, comma separated, e.g. "hosta, hostb"; empty
				// when no hops were recorded.
				for(var index= 0; index < this.m_HopInfo.Count; index++)
				{
					if (index != 0)
					{
						info.Append(", ");
					}
					info.Append(this.m_HopInfo[index]);
				}
				return info.ToString();
			}
		}

		#endregion

		#region ICmSerializable Members

		public void ReadFrom(ICmSerializationSource source)
		{
			// Reads the version stored under ProgramVersionId into the field.
			source.ReadProductVersion(ProgramVersionId, out this.m_ProgramVersion, false);
		}

		public void WriteTo(ICmSerializationTarget target)
		{
			// The version is only written when present.
			if (this.m_ProgramVersion != null)
			{
				target.WriteProductVersion(ProgramVersionId, this.m_ProgramVersion);
			}
		}

		#endregion
	}
}
