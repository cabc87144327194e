using Mivotor.Chromeleon.Data.Common.Properties;
using Mivotor.Chromeleon.Data.Exceptions;
using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// DataAuditTrailInfoForInsert holds the data available for a DataAudit trail that a client provides.  This is all information that cannot be determined by CM.
	/// </summary>
	public class DataAuditTrailInfoForInsert
	{
		private string m_Message;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public DataAuditTrailInfoForInsert()
		{
			// Defaults are no operation, an empty message and recursive auditing, so Message is
			// never null.
			Operation = ItemOperation.None;
			Message = string.Empty;
			RecursiveAuditTrail = true;
		}

		/// <summary>
		/// The type of operation creating the audit trail
		/// </summary>
		public ItemOperation Operation { get; set; }

		/// <summary>
		/// The message to use for the audit trail
		/// </summary>
		public string Message
		{
			get
			{
				return m_Message;
			}
			set
			{
				// Null is rejected so Message always holds text, at minimum an empty string.
				if(value == null)
				{
					throw new ArgumentNullException("value");
				}

				m_Message = value;
			}
		}

		/// <summary>
		/// Indicates whether the audit trail should be added recursively to all sub-items
		/// </summary>
		public bool RecursiveAuditTrail { get; set; }

		/// <summary>
		/// Indicate the original URL for a copy/paste operation
		/// </summary>
		public Uri OriginalUrl { get; set; }

		/// <summary>
		/// Indicate the destination URL for a copy/paste operation
		/// </summary>
		public Uri TargetUrl { get; set; }

		/// <summary>
		/// Creates a data audit trail info initialized for a download operation which copies the data to a file.
		/// </summary>
		public static DataAuditTrailInfoForInsert CreateForDownload(Uri originalUrl, Uri targetUrl)
		{
			// Downloads are not applied recursively to sub-items, unlike copies.
			return CreateForCopy(ItemOperation.Download, false, originalUrl, targetUrl);
		}

		/// <summary>
		/// Creates a data audit trail info initialized for a copy-paste-operation.
		/// </summary>
		public static DataAuditTrailInfoForInsert CreateForCopy(Uri originalUrl, Uri targetUrl)
		{
			return CreateForCopy(ItemOperation.Copy, true, originalUrl, targetUrl);
		}

		/// <summary>
		/// Creates a data audit trail info initialized for import.
		/// </summary>
		public static DataAuditTrailInfoForInsert CreateForImport(string path)
		{
			// Both null and empty paths are rejected.
			if(string.IsNullOrEmpty(path))
			{
				throw new StringArgumentNullOrEmptyException("path");
			}

			// Import records no URLs; the message embeds the path using the current culture's
			// format.
			return new DataAuditTrailInfoForInsert()
			{
				Operation = ItemOperation.None,
				Message = string.Format(CultureInfo.CurrentCulture, Resources.ObjectAuditTrailImportDescription, path),
				RecursiveAuditTrail = true,
				OriginalUrl = null,
				TargetUrl = null
			};
		}

		private static DataAuditTrailInfoForInsert CreateForCopy(ItemOperation operation, bool recursive, Uri originalUrl, Uri targetUrl)
		{
			// Both URLs are required for copy and download records.
			if(originalUrl == null)
			{
				throw new ArgumentNullException("originalUrl");
			}

			if(targetUrl == null)
			{
				throw new ArgumentNullException("targetUrl");
			}

			return new DataAuditTrailInfoForInsert()
			{
				Operation = operation,
				Message = Resources.ObjectAuditTrailCopyDescription,
				RecursiveAuditTrail = recursive,
				OriginalUrl = originalUrl,
				TargetUrl = targetUrl
			};
		}
	}
}
