/*
 * Converts the data access values a service publishes in discovery to and from their text form.
 * Each reader takes the text of one named child of ServiceData through Value, which is null when
 * the element is missing. Missing or unparsable text becomes a default: Guid.Empty, null, false or
 * an empty list. The boolean, raw file and procedure writers produce text that the matching
 * readers accept. Unavailability schedules are read back from XML through CmDataReader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// Raw file server details a data vault publishes in discovery.
	/// </summary>
	public class DiscoveryRawFileInfo
	{
		public Version SchemaVersion { get; set; }
	}

	/// <summary>
	/// Reads and writes the data access entries of a service's discovery data (elements of
	/// <see cref="ServiceInfo.ServiceData"/>, as the data vault and data vault server publish them).
	/// </summary>
	public static class DataAccessDiscoveryHelper
	{
		/// <summary>
		/// Produces "True" or "False", which bool.TryParse in Boolean reads back.
		/// </summary>
		public static string BooleanToString(bool value)
		{
			return value ? bool.TrueString : bool.FalseString;
		}

		public static string RawFileInfoToString(DiscoveryRawFileInfo info)
		{
			// The empty result for missing info fails Version.TryParse, so RawFileInfo reads it
			// back as null.
			return info == null || info.SchemaVersion == null ? string.Empty : info.SchemaVersion.ToString();
		}

		public static string UnavailabilityScheduleToString(UnavailabilitySchedule schedule)
		{
			// Uses the unavailability column of the first row of the schedule's data table as its
			// text.
			return schedule == null ? string.Empty : (string)schedule.ToDataTable().Rows[0][UnavailabilitySchedule.UnavailabilityColumnName];
		}

		/// <summary>The procedures as the text of a data vault's "eWorkflows" element.</summary>
		public static string ProcedureInfoCollectionToString(IEnumerable<DiscoveryProcedureInfo> procedures)
		{
			// For one procedure with no Uri, State "A", tag "t" and no instruments, the text is
			// <Procedures><Procedure Uri="" State="A"
			// Type=""><Tag>t</Tag></Procedure></Procedures>. Null Tags are written as no Tag
			// elements.
			var root = new XElement("Procedures");
			foreach (var procedure in procedures)
			{
				root.Add(new XElement("Procedure",
					new XAttribute("Uri", procedure.ProcedureUri == null ? string.Empty : procedure.ProcedureUri.ToString()),
					new XAttribute("State", procedure.State ?? string.Empty),
					new XAttribute("Type", procedure.Type ?? string.Empty),
					(procedure.Tags ?? new List<string>()).Select(tag => new XElement("Tag", tag)),
					procedure.InstrumentUris.Select(uri => new XElement("Instrument", uri.ToString()))));
			}
			// DisableFormatting keeps the whole list on one line with no added whitespace.
			return root.ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>The procedures a data vault publishes; empty when it publishes none.</summary>
		public static IEnumerable<DiscoveryProcedureInfo> ProcedureInfoCollection(this ServiceInfo info)
		{
			var procedures = new List<DiscoveryProcedureInfo>();
			// A missing or empty element yields the empty list. Malformed XML or an instrument
			// text that is not a valid URI throws from XElement.Parse or the Uri constructor,
			// because nothing here catches it.
			var text = Value(info, "eWorkflows");
			if (string.IsNullOrEmpty(text))
			{
				return procedures;
			}
			foreach (var element in XElement.Parse(text).Elements("Procedure"))
			{
				// An empty or missing Uri attribute becomes null, matching how the writer stores a
				// null Uri. Missing State or Type attributes become null.
				var procedure = new DiscoveryProcedureInfo
				{
					ProcedureUri = string.IsNullOrEmpty((string)element.Attribute("Uri")) ? null : new Uri((string)element.Attribute("Uri")),
					State = (string)element.Attribute("State"),
					Type = (string)element.Attribute("Type"),
					Tags = element.Elements("Tag").Select(tag => tag.Value).ToList(),
				};
				foreach (var instrument in element.Elements("Instrument"))
				{
					procedure.InstrumentUris.Add(new Uri(instrument.Value));
				}
				procedures.Add(procedure);
			}
			return procedures;
		}

		public static Guid Id(this ServiceInfo info)
		{
			Guid id;
			// Missing or unparsable text gives Guid.Empty.
			return Guid.TryParse(Value(info, "Guid"), out id) ? id : Guid.Empty;
		}

		public static bool IsControllerVault(this ServiceInfo info)
		{
			return Boolean(info, "IsControllerVault");
		}

		public static string AdoProvider(this ServiceInfo info)
		{
			return Value(info, "AdoProvider");
		}

		public static string ConnectionString(this ServiceInfo info)
		{
			return Value(info, "ConnectionString");
		}

		public static bool IsConnectionStringEncrypted(this ServiceInfo info)
		{
			return Boolean(info, "Encrypted");
		}

		public static string SchemaName(this ServiceInfo info)
		{
			return Value(info, "SchemaName");
		}

		public static Version DataLayerVersion(this ServiceInfo info)
		{
			Version version;
			return Version.TryParse(Value(info, "DataLayerVersion"), out version) ? version : null;
		}

		public static bool LoadBalancingEnabled(this ServiceInfo info)
		{
			return Boolean(info, "LoadBalancingEnabled");
		}

		/// <summary>Null when the service publishes no raw file server.</summary>
		public static bool DataProcessingEnabled(this ServiceInfo info)
		{
			return Boolean(info, "DataProcessingEnabled");
		}

		/// <summary>
		/// Null when the RawFileServer element is missing or its text is not a version, including
		/// the empty text that RawFileInfoToString writes for no info.
		/// </summary>
		public static DiscoveryRawFileInfo RawFileInfo(this ServiceInfo info)
		{
			Version version;
			return Version.TryParse(Value(info, "RawFileServer"), out version) ? new DiscoveryRawFileInfo { SchemaVersion = version } : null;
		}

		/// <summary>Null when the service publishes no schedule.</summary>
		public static UnavailabilitySchedule GetUnavailabilityInfo(this ServiceInfo info)
		{
			var text = Value(info, "Unavailability");
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			// The XML is read with only UnavailabilitySchedule known to the reader. The define
			// named by SerializeTimeZoneInfo is added first, so that condition counts as set while
			// reading.
			var document = new XmlDocument();
			document.LoadXml(text);
			var reader = new CmDataReader(document, new[] { typeof(UnavailabilitySchedule) });
			reader.Conditions.AddDefine(UnavailabilitySchedule.SerializeTimeZoneInfo, UnavailabilitySchedule.SerializeTimeZoneInfo);
			return reader.Source.ReadKnownObject<UnavailabilitySchedule>(UnavailabilitySchedule.UnavailabilityScheduleName, true);
		}

		private static string Value(ServiceInfo info, string name)
		{
			// Element returns the first child with that name, so any later duplicates are ignored.
			var element = info.ServiceData.Element(name);
			return element == null ? null : element.Value;
		}

		private static bool Boolean(ServiceInfo info, string name)
		{
			bool value;
			// True only when the text parses as true; bool.TryParse accepts "true" in any case,
			// while a missing element, "False" or "1" give false.
			return bool.TryParse(Value(info, name), out value) && value;
		}
	}
}
