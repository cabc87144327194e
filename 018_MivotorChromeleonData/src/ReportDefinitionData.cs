namespace Mivotor.Chromeleon.Data
{
    using Mivotor.Chromeleon;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Data.Utilities;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// Item Data class for Report Definition items.
    /// </summary>
    [CmDataContract]
    public class ReportDefinitionData : ItemData
    {
      /// <summary>
      /// The layout is stored under this key as uncompressed XML text, while in memory it is held
      /// compressed in m_BlobData.
      /// </summary>
      private const string SerializationKey = "XmlData";

      private byte[] m_BlobData;

      /// <summary>
      /// Initializes a new instance of the <see cref="ReportDefinitionData"/> class.
      /// </summary>
      /// <param name="item">The data item that contains this ItemData.</param>
      public ReportDefinitionData(DataItem item)
         : base(item)
      {
         this.ExtensibleData = new CustomFormulasExtensibleItemData();
      }

      /// <summary>
      /// Initializes a new instance of the ItemData class as a copy of the passed data and item.
      /// </summary>
      /// <param name="data">The data to copy.</param>
      /// <param name="item">The new item to attach the new data to.</param>
      internal ReportDefinitionData(ReportDefinitionData data, DataItem item)
         : base(data, item)
      {
         // The copy shares the same byte array as the source rather than cloning it, so changing
         // the array's contents in place would affect both items.
         this.m_BlobData = data.m_BlobData;
         // The extensible data is read through the typed property, so the source always supplies a
         // CustomFormulasExtensibleItemData to copy from, even if it held another type before.
         this.ExtensibleData = new CustomFormulasExtensibleItemData(data.ExtensibleReportDefinitionData);
      }

      /// <summary>
      /// Gets or sets the report definition blob data (for backwards compatibility).
      /// </summary>
      internal byte[] BlobData
      {
         get
         {
            return this.m_BlobData;
         }

         set
         {
            this.m_BlobData = value;
         }
      }

      /// <summary>
      /// The definition's XML as the mapper receives it from the row's XML column (older rows keep it there); an empty
      /// column (newer rows keep the compressed column, which the mapper's LoadData reads) leaves the blob as it is.
      /// </summary>
      internal string XmlData
      {
         get
         {
            return this.m_BlobData == null ? null : XmlCompressor.Uncompress(this.m_BlobData);
         }

         set
         {
            if (!string.IsNullOrEmpty(value))
            {
               this.m_BlobData = XmlCompressor.Compress(value);
            }
         }
      }

      /// <summary>
      /// Gets the extensible wrapped in its correct type.
      /// </summary>
      internal CustomFormulasExtensibleItemData ExtensibleReportDefinitionData
      {
         get
         {
            // Any other type, or null, is replaced with a new empty instance, so callers never get
            // null back. Whatever data was held before is lost.
            if (!(this.ExtensibleData is CustomFormulasExtensibleItemData))
            {
               this.ExtensibleData = new CustomFormulasExtensibleItemData();
            }

            return this.ExtensibleData as CustomFormulasExtensibleItemData;
         }
      }

      /// <summary>
      /// Overrides ItemData.Copy.
      /// </summary>
      /// <param name="newItem">The new DataItem.</param>
      /// <returns>The copied ItemData.</returns>
      internal override ItemData Copy(DataItem newItem)
      {
         return new ReportDefinitionData(this, newItem);
      }

      /// <inheritdoc/>
      public override void ReadFrom(ICmSerializationSource source)
      {
         base.ReadFrom(source);
         {
            string uncompressedData;
            source.ReadString(SerializationKey, out uncompressedData);
            
            // Compress the report's standard data.
            if (uncompressedData != null)
            {
               // When the key is missing or holds null, m_BlobData keeps its earlier value rather
               // than being cleared.
               this.m_BlobData = XmlCompressor.Compress(uncompressedData);
            }

            // Ensures ExtensibleData is never null after loading, in case the base read cleared
            // it.
            if (this.ExtensibleData == null)
            {
               this.ExtensibleData = new CustomFormulasExtensibleItemData();
            }
         }
      }

      /// <inheritdoc/>
      public override void WriteTo(ICmSerializationTarget target)
      {
         base.WriteTo(target);
         // The stored XML is written back uncompressed, mirroring ReadFrom.
         target.WriteString(SerializationKey, XmlCompressor.Uncompress(this.m_BlobData));
      }
   }
}
