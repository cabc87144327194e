/*
 * Pairs a FileIdentification with an item Guid and serializes both as a DataContract and a
 * CmDataContract. The FileId, Datasource, TypeEx and Type getters read straight through WhichFile,
 * so they need it assigned first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	/// <summary>
	/// A class that contains additional information on how to lookup a file as compared to FileIdentification.
	/// </summary>
	[DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    [CmDataContract]
	public class FileIdentificationExtended
	{
        [CmDataMember(MemberName = "TxpItemId")]
        private Guid m_ItemId;
		/// <summary>
		/// Leaves WhichFile null and ItemId empty; the pass-through getters then throw
		/// NullReferenceException until WhichFile is set.
		/// </summary>
		public FileIdentificationExtended()
		{
			m_ItemId = Guid.Empty;
		}

		public FileIdentificationExtended(FileIdentification fileIdentification, Guid itemId)
		{
			WhichFile = fileIdentification;
			// Goes through the ItemId setter, which stores into m_ItemId, the field serialized as
			// "TxpItemId".
			ItemId = itemId;
		}

		public String FileId
		{
			get { return WhichFile.FileId; }
		}

		public String Datasource
		{
			get { return WhichFile.Datasource; }
		}

		public FileIdentification.FileTypeEx TypeEx
		{
			get { return WhichFile.TypeEx; }
		}

		public FileIdentification.FileType Type
		{
			get { return WhichFile.Type; }
		}

		[DataMember]
        [CmDataMember(MemberName = "WhichFile")]
		public FileIdentification WhichFile { get; set; }

		[DataMember]
		public Guid ItemId
		{
			get { return m_ItemId; }
			set { m_ItemId = value; }
		}
	}
}
