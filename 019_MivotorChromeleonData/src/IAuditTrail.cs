/*
 * Describes an audit trail item that can be serialized as binary data. It holds a start time, an
 * instrument name, a message list, a HighestSeverity level and a map of string macros. AddMessage
 * is the only member declared here for adding a message.
 */
using System;
using System.Collections.Generic;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.Data
{
	public interface IAuditTrail: IDataItem, ISerializableBinaryData
	{
		#region Properties

		DateTimeOffset StartDateTime { get; }
		string Instrument { get; set; }

		AuditLevel HighestSeverity { get; }
		AuditTrailMessageList Messages { get; }
		IDictionary<String, String> Macros { get; }

		#endregion Properties

		#region Methods

		void AddMessage(AuditTrailMessage message);

		#endregion Methods

	}
}
