namespace Mivotor.Chromeleon.Data
{
   using System;
   using Mivotor.Chromeleon;
   using Mivotor.Chromeleon.Common;
   using Mivotor.Chromeleon.Common.DataTypes;
   using Mivotor.Common.Serialization;

   /// <summary>
   /// This item data holds a library of spectra.
   /// </summary>
   [CmDataContract]
   public class LibrarySpectrumData : SpectrumData ,ICmSerializable
   {
      /// <summary> The id of the extract date.</summary>
      private const string ExtractDateId = "m_ExtractDate";
      /// <summary> The id of the extract date.</summary>
      private const string ExtractDateWithOffsetId = "ExtractDateTimeOffset";
      /// <summary> The id of the extract date.</summary>
      private const string ExtractDateUnknownOffsetId = "ExtractDateTimeUnknownOffset";
      /// <summary> The id of the acquisition date.</summary>
      private const string AcquisitionDateId = "m_AcquisitionDate";
      /// <summary> The id of the acquisition date.</summary>
      private const string AcquisitionDateWithOffsetId = "AcquisitionDateTimeOffset";
      /// <summary> The id of the acquisition date.</summary>
      private const string AcquisitionDateUnknownOffsetId = "AcquisitionDateTimeUnknownOffset";

      /// <summary> The title of the spectrum. </summary>
      [CmDataMember]
      private string m_Title = string.Empty;
      /// <summary> The number of extrema (max value) in the spectrum, useful for label placement. </summary>
      [CmDataMember]
      private int? m_ExtremumCount = null;
      /// <summary> The time this spectrum has been acquired. </summary>
      private DateTimeOffsetEx m_AcquisitionDate;
      /// <summary> The time this library entry has been extracted from the library. </summary>
      private DateTimeOffsetEx m_ExtractDate;
      /// <summary> The user who has extracted the spectrum from the library. </summary>
      [CmDataMember]
      private string m_ExtractUser = string.Empty;
      /// <summary> The link to the original injection. </summary>
      [CmDataMember]
      private Uri m_OriginalInjectionUrl;
      /// <summary> The Kovats index. </summary>
      [CmDataMember]
      private double? m_KovatsIndex;
      /// <summary> The retention index. </summary>
      [CmDataMember]
      private double? m_RetentionIndex;
      /// <summary> The serial number of the detector. </summary>
      [CmDataMember]
      private string m_DetectorSerialNumber = string.Empty;
      /// <summary> The instrument. </summary>
      [CmDataMember]
      private string m_Instrument = string.Empty;
      /// <summary> The instrument method name. </summary>
      [CmDataMember]
      private string m_InstrumentMethodName = string.Empty;
      /// <summary> The solvent composition. </summary>
      [CmDataMember]
      private string m_SolventComposition = string.Empty;

      /// <summary>
      /// Initializes a new instance of the <see cref="LibrarySpectrumData"/> class.
      /// </summary>
      /// <param name="item">The data item that contains this ItemData.</param>
      public LibrarySpectrumData(DataItem item)
         : base(item)
      {
      }

      /// <summary>
      /// Initializes a new instance of the LibrarySpectrumData class as a copy of the passed data and item.
      /// </summary>
      /// <param name="data">The library data to copy.</param>
      /// <param name="item">The item to add the copy to.</param>
      internal LibrarySpectrumData(LibrarySpectrumData data, DataItem item)
         : base(data, item)
      {
         // Every field of the source is copied, so the copy hashes and serializes the same way the
         // original does, provided the base constructor also copies its own state.
         m_Title = data.m_Title;
         m_ExtremumCount = data.m_ExtremumCount;
         m_AcquisitionDate = data.m_AcquisitionDate;
         m_ExtractDate = data.m_ExtractDate;
         m_ExtractUser = data.m_ExtractUser;
         // A null link stays null, because building a Uri from a null base would fail.
         if (data.m_OriginalInjectionUrl == null)
         {
            m_OriginalInjectionUrl = null;
         }
         else
         {
#pragma warning disable 612
            // this form of construction is NOT obsolete - just the GenerateUpdateUrl flag. It is there to avoid changing the original link.
            m_OriginalInjectionUrl = new Uri(data.m_OriginalInjectionUrl, string.Empty);
#pragma warning restore 612
         }
         // These nullable indexes keep null in the copy, meaning "not set", which is not the same
         // as zero.
         m_KovatsIndex = data.m_KovatsIndex;
         m_RetentionIndex = data.m_RetentionIndex;
         m_DetectorSerialNumber = data.m_DetectorSerialNumber;
         m_Instrument = data.m_Instrument;
         m_InstrumentMethodName = data.m_InstrumentMethodName;
         m_SolventComposition = data.m_SolventComposition;
      }

      /// <summary>
      /// Gets or sets the title, it is a short identification of the compound in the library.
      /// </summary>
      internal string Title
      {
         get
         {
            return m_Title;
         }

         set
         {
            m_Title = value;
         }
      }


      /// <summary>
      /// Gets or sets the number of extrema (max value) in the spectrum, useful for label placement.
      /// </summary>
      internal int? ExtremumCount
      {
         get
         {
            return m_ExtremumCount;
         }

         set
         {
            m_ExtremumCount = value;
         }
      }

      /// <summary>
      /// Gets or sets the acquisition date.
      /// </summary>
      internal DateTimeOffset AcquisitionDate
      {
         get
         {
            return m_AcquisitionDate.DateTimeOffset;
         }
         set
         {
            m_AcquisitionDate.DateTimeOffset = value;
         }
      }

      /// <summary>
      /// Gets or sets the date when we extracted the sample from the library.
      /// </summary>
      internal DateTimeOffset ExtractDate
      {
         get
         {
            return m_ExtractDate.DateTimeOffset;
         }
         set
         {
            m_ExtractDate.DateTimeOffset = value;
         }
      }

      /// <summary>
		/// Gets or sets the acquisition date.
		/// </summary>
      internal DateTimeOffsetEx AcquisitionDateEx
		{
			get
			{
            return m_AcquisitionDate;
			}
			set
			{
            m_AcquisitionDate = value;
			}
		}

		/// <summary>
		/// Gets or sets the date when we extracted the sample from the library.
		/// </summary>
      internal DateTimeOffsetEx ExtractDateEx
		{
			get
			{
            return m_ExtractDate;
			}
			set
			{
            m_ExtractDate = value;
			}
		}

      /// <summary>
      /// Gets or sets the user who extracted the sample.
      /// </summary>
      internal string ExtractUser
      {
         get
         {
            return m_ExtractUser;
         } 
         set
         {
            m_ExtractUser = value;
         }
      }

      /// <summary>
      /// Gets or sets the link to the original injection.
      /// </summary>
      internal Uri OriginalInjectionUrl
      {
         get
         {
            return m_OriginalInjectionUrl;
         }
         set
         {
            m_OriginalInjectionUrl = value;
         }
      }

      /// <summary>
      /// Gets or sets The Kovats index of the spectrum.
      /// </summary>
      internal double? KovatsIndex
      {
         get
         {
            return m_KovatsIndex;
         }
         set
         {
            m_KovatsIndex = value;
         }
      }

      /// <summary>
      /// Gets or sets The retention index of the spectrum.
      /// </summary>
      internal double? RetentionIndex
      {
         get
         {
            return m_RetentionIndex;
         }
         set
         {
            m_RetentionIndex = value;
         }
      }

      /// <summary>
      /// Gets or sets The serial number of the detector.
      /// </summary>
      internal string DetectorSerialNumber
      {
         get
         {
            return m_DetectorSerialNumber;
         }
         set
         {
            m_DetectorSerialNumber = value;
         }
      }

      /// <summary>
      /// Gets or sets the instrument.
      /// </summary>
      internal string Instrument
      {
         get
         {
            return m_Instrument;
         }
         set
         {
            m_Instrument = value;
         }
      }

      /// <summary>
      /// Gets or sets the instrument method name.
      /// </summary>
      internal string InstrumentMethodName
      {
         get
         {
            return m_InstrumentMethodName;
         }
         set
         {
            m_InstrumentMethodName = value;
         }
      }
      /// <summary>
      /// Gets or sets the solvent composition.
      /// </summary>
      internal string SolventComposition
      {
         get
         {
            return m_SolventComposition;
         }
         set
         {
            m_SolventComposition = value;
         }
      }


      /// <summary>
      /// Copies this ItemData to a new DataItem.
      /// </summary>
      /// <param name="newItem">The new DataItem.</param>
      /// <returns>The copied ItemData.</returns>
      internal override ItemData Copy(DataItem newItem)
      {
         return new LibrarySpectrumData(this, newItem);
      }

      /// <inheritdoc/>
      public override void AddToHash(IHashWriter writer)
      {
         // The order of the writes is part of the hash, so reordering or inserting a write changes
         // every stored hash and breaks verification of existing entries.
         base.AddToHash(writer);
         writer.WriteString(Title);
         writer.WriteInt(ExtremumCount);

         // When verifying, the hash must be computed with the same method that was used when the
         // entry was stored, otherwise older records would no longer match.
         if (writer.IsVerifying)
         {
            // during verification, we need to be consisting with older entries in the db, which used UTC data or ignored offset
            if (writer.Method >= ItemHashMethod.HashIncludesDateTimeOffset)
            {
               // Newer entries hash the dates together with their offset and unknown-offset flag.
               this.AcquisitionDateEx.AddToHash(writer);
               this.ExtractDateEx.AddToHash(writer);
            }
            else
            {
               // Older entries hashed only the plain DateTimeOffset values, so the unknown-offset
               // flag must stay out of their hash.
               writer.WriteDateTimeOffset(AcquisitionDate);
               writer.WriteDateTimeOffset(ExtractDate);
            }
         }
         else
         {
            // New hashes always include the offset information.
            this.AcquisitionDateEx.AddToHash(writer);
            this.ExtractDateEx.AddToHash(writer);
            // The writer is told to use at least the offset-aware method, so the stored hash is
            // recorded with a method that later verification can repeat.
            writer.NeedAtLeast(ItemHashMethod.HashIncludesDateTimeOffset);
         }

         writer.WriteString(ExtractUser);
         writer.WriteUri(OriginalInjectionUrl);
         writer.WriteDouble(KovatsIndex);
         writer.WriteDouble(RetentionIndex);
         writer.WriteString(DetectorSerialNumber);
         writer.WriteString(Instrument);
         writer.WriteString(InstrumentMethodName);
         writer.WriteString(SolventComposition);
      }

      /// <inheritdoc/>
      public override void ReadFrom(ICmSerializationSource source)
      {
         // The base class reads its own members first, so this read order matches the order used
         // in WriteTo.
         base.ReadFrom(source);

         // Read acquisition date
         {
            // If neither the new key nor the old key is present, the date stays at the default
            // DateTimeOffset and the offset counts as known.
            DateTimeOffset value = new DateTimeOffset();
            bool offsetIsUnknown = false;

            // Try to read a DateTimeOffset variable
            if (source.ReadDateTimeOffset(LibrarySpectrumData.AcquisitionDateWithOffsetId, ref value, false))
            {
               // If that worked look for the UnknownOffset variable
               source.ReadBoolean(LibrarySpectrumData.AcquisitionDateUnknownOffsetId, out offsetIsUnknown);
            }
            // so we might want to read the old DateTime variable
            else 
            {
               DateTime tmpValue;
               // Records that only carry the old DateTime key get an offset built by a
               // range-checked conversion. That offset cannot be trusted, so it is flagged as
               // unknown.
               if (source.ReadDateTime(LibrarySpectrumData.AcquisitionDateId, out tmpValue, false))
               {
                  value = TypeSystemUtilities.CreateOffsetWithRangeCheck(tmpValue);
                  offsetIsUnknown = true;
               }
            }

            // The date and the unknown-offset flag are always replaced together, so a value read
            // earlier cannot leave a stale flag behind.
            m_AcquisitionDate = new DateTimeOffsetEx(value, offsetIsUnknown);
         }

         
         // Read extract date
         {
            // The extract date is handled the same way as the acquisition date: new key first,
            // then the old DateTime key, then the default value.
            DateTimeOffset value = new DateTimeOffset();
            bool offsetIsUnknown = false;

            // Try to read a DateTimeOffset variable
            if (source.ReadDateTimeOffset(LibrarySpectrumData.ExtractDateWithOffsetId, ref value, false))
            {
               // If that worked look for the UnknownOffset variable
               source.ReadBoolean(LibrarySpectrumData.ExtractDateUnknownOffsetId, out offsetIsUnknown);
            }
            // so we might want to read the old DateTime variable
            else
            {
               DateTime tmpValue;
               // As above, a value taken from the old key is marked as having an unknown offset.
               if (source.ReadDateTime(LibrarySpectrumData.ExtractDateId, out tmpValue, false))
               {
                  value = TypeSystemUtilities.CreateOffsetWithRangeCheck(tmpValue);
                  offsetIsUnknown = true;
               }
            }
            m_ExtractDate = new DateTimeOffsetEx(value, offsetIsUnknown);
         }
         
      }

      /// <inheritdoc/>
      public override void WriteTo(ICmSerializationTarget target)
      {
         // The base members are written first, matching the order in ReadFrom.
         base.WriteTo(target);

         // acquisition date
         target.WriteDateTimeOffset(LibrarySpectrumData.AcquisitionDateWithOffsetId, m_AcquisitionDate.DateTimeOffset);
         // The flag is written only when it is true. On reading, a missing flag leaves the offset
         // marked as known.
         if (m_AcquisitionDate.OffsetIsUnknown)
         {
            target.WriteBoolean(LibrarySpectrumData.AcquisitionDateUnknownOffsetId, m_AcquisitionDate.OffsetIsUnknown);
         }

         // extract date
         target.WriteDateTimeOffset(LibrarySpectrumData.ExtractDateWithOffsetId, m_ExtractDate.DateTimeOffset);
         if (m_ExtractDate.OffsetIsUnknown)
         {
            target.WriteBoolean(LibrarySpectrumData.ExtractDateUnknownOffsetId, m_ExtractDate.OffsetIsUnknown);
         }

         // write old for backwards-compatibility;
         target.WriteDateTime(LibrarySpectrumData.AcquisitionDateId, m_AcquisitionDate.DateTimeOffset.DateTime);
         // The old DateTime keys are written as well, so readers that only know those keys still
         // find the dates. They carry only the local clock part, without the offset.
         target.WriteDateTime(LibrarySpectrumData.ExtractDateId,     m_ExtractDate.DateTimeOffset.DateTime);
      }
   }
}
