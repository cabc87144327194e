/*
 * Writes station-level entries to an admin audit trail, each in a "Station" slot tied to the
 * computer's default org unit. AddStationAudit writes only when the computer's global policies
 * enable station audit logging, and it logs and swallows any failure, so callers never see an
 * exception. WriteHistory and WriteUpdateHistory write without that policy check, copying an
 * event-log entry or an update's time and title into a record with operation "AuditEventLog", and
 * they log and rethrow failures.
 */
using System;
using System.Diagnostics;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.Properties;
using log4net;

namespace Mivotor.Chromeleon.Common.UserManagement.AuditTrail
{
	public static class StationAuditTrailHelper
	{
		private static readonly ILog s_Log = LogManager.GetLogger(typeof(StationAuditTrailHelper));

		public static void AddStationAudit( string description, string operation, EventLogEntryType type )
		{
			// With no instrument given, the record's affected object is the empty string.
			AddStationAudit(description, operation, type, String.Empty);
		}

		public static void AddStationAudit( string description, string operation, EventLogEntryType type, string instrumentName )
		{
			try
			{
				GlobalPolicies data = LogonData.GlobalPoliciesOfComputer;
				// With station audit logging off, nothing is written and no error is logged.
				if( data.StationAuditEnableLogging )
				{
					var slot = new AdminAuditTrailSlot( "Station", LogonData.ComputerDefaultOrgUnitId );
					var record = new AdminAuditTrailRecord( true );
					record.AdditionalInformation = description;
					record.Operation = operation;
					record.AffectedObject = instrumentName;
					AdminAuditTrail.AddRecord( slot, record, null, true, true );
				}
			}
			catch (Exception e)
			{
				// Only the exception message is logged, not the stack trace.
				s_Log.ErrorFormat("Error adding {0} event to the Station Audit Trail. {1}", operation, e.Message);
			    // Don't propagate
			}
		}

		/// <summary>
		/// Writes a history record to the Station Audit Trail .
		/// </summary>
		/// <param name="entry"></param>
		public static void WriteHistory(EventLogEntry entry)
		{
			var slot = new AdminAuditTrailSlot( "Station", LogonData.ComputerDefaultOrgUnitId );
			var record = new AdminAuditTrailRecord( true );
			// The record carries the time the event was generated, taken from the entry.
			record.TimeStamp = entry.TimeGenerated;
			record.Application = entry.Source;
			record.ApplicationVersion = string.Empty;
			record.Operation = "AuditEventLog"; // do not localize
			record.AdditionalInformation = entry.Message;
			try
			{
				AdminAuditTrail.AddRecord(slot, record, null, true, true);
			}
			catch (Exception e)
			{
				string msg = string.Format(UserManagementResources.WriteAuditTrailEntryFailed, record.Operation ?? string.Empty);
				s_Log.Error(msg, e);
				// A bare throw keeps the original stack trace for the caller.
				throw;
			}
		}

		/// <summary>
		/// Writes a Windows Update history record to the Station Audit Trail.
		/// </summary>
		/// <param name="dateTime">Time of the update.</param>
		/// <param name="title">Title of the update.</param>
		public static void WriteUpdateHistory(DateTime dateTime, string title)
		{
			var slot = new AdminAuditTrailSlot("Station", LogonData.ComputerDefaultOrgUnitId);
			var record = new AdminAuditTrailRecord(true);
			// The record carries the update's own time, supplied by the caller.
			record.TimeStamp = dateTime;
			record.Application = Resources.WindowsUpdate;
			record.ApplicationVersion = string.Empty;
			record.Operation = "AuditEventLog"; // do not localize
			record.AdditionalInformation = title;
			try
			{
				AdminAuditTrail.AddRecord(slot, record, null, true, true);
			}
			catch (Exception e)
			{
				string msg = string.Format(UserManagementResources.WriteAuditTrailEntryFailed, record.Operation ?? string.Empty);
				s_Log.Error(msg, e);
				throw;
			}
		}
	}
}
