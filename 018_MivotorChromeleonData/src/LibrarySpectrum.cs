using System;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// A spectrum in a library.
	/// </summary>
    [CmDataContractAttribute]
    [Mivotor.Common.Globalization.GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.SpectraLibraryPropertyNames")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    public class LibrarySpectrum : SelfContainedSpectrum<LibrarySpectrumData>, ILibrarySpectrum, ICmFormattedSerializable
	{
        private class PropertyValue
        {
            public String PropertyName { get; set; }
            public String DisplayName { get; set; }
            public String Value { get; set; }
        }

		#region Construction

        /// <summary>Creates a new spectrum.</summary>
        /// <param name="creationData">The spectrum creation data.</param>
        /// <param name="points">The points.</param>
        /// <param name="name">The name.</param>
        /// <param name="parent">The parent.</param>
        public LibrarySpectrum(SpectrumCreationData creationData, IDataPointList points, string name, IParentItem parent)
            : this(creationData, points, name)
        {
            // The new spectrum is attached to the parent as a tag child, with -1 passed as the
            // position.
            MoveToInternal(-1, parent, ParentChildRelationType.Tag);
        }

        /// <summary>Creates a new spectrum.</summary>
        /// <param name="creationData">The spectrum creation data.</param>
        /// <param name="points">The points.</param>
        /// <param name="name">The name.</param>
		public LibrarySpectrum(SpectrumCreationData creationData, IDataPointList points, string name)
			: base(name)
		{
			CreateSpectrumData(creationData, points);
		}

        /// <summary>Creates a new spectrum.</summary>
        /// <param name="creationData">The spectrum creation data.</param>
        /// <param name="points">The points.</param>
        public LibrarySpectrum(SpectrumCreationData creationData, IDataPointList points)
			: this(creationData, points, string.Empty)
        {
		}

        /// <summary>Creates a new spectrum from an existing spectrum.</summary>
        /// <param name="spectrum">The spectrum from which to copy.</param>
        /// <param name="name">The name.</param>
        /// <param name="parent">The parent.</param>
        public LibrarySpectrum(LibrarySpectrum spectrum, string name, IParentItem parent)
			: base(spectrum, name)
		{
			// The update flag copy scope runs around the data clone and the move. This copies the
			// source's update state to the new item while its data is built.
			using (new PerformanceTimer("LibrarySpectrum.Copy", spectrum.ToString(), PerformanceLog))
			using (new UpdateFlagCopyScope(this, spectrum))
			{
				CloneData(spectrum); // Create spectrum

                MoveToInternal(-1, parent, ParentChildRelationType.Tag);
            }
        }

        /// <summary>Copies a library spectrum.</summary>
        /// <param name="spectrum">The spectrum from which to copy.</param>
        /// <param name="id">The item id.</param>
        /// <param name="name">The item name.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="versionInfo">The version info.</param>
        internal LibrarySpectrum(ILibrarySpectrum spectrum, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
            : this(spectrum, id, name, parent, versionInfo, false)
        {
        }

        /// <summary>
        /// recursionHint is handed on to MoveToInternal. The overload without it passes false.
        /// </summary>
        internal LibrarySpectrum(ILibrarySpectrum spectrum, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo, bool recursionHint)
			: base(spectrum, id, name, versionInfo)
		{
			using (new PerformanceTimer("LibrarySpectrum.Copy", spectrum.ToString(), PerformanceLog))
			using (new UpdateFlagCopyScope(this, spectrum))
			{
				CloneData(spectrum); // Create spectrum

                MoveToInternal(-1, parent, ParentChildRelationType.Tag, recursionHint);
			}
		}

        /// <summary>Creates a new spectrum as a version from an existing spectrum.</summary>
        /// <param name="spectrum">The spectrum from which to copy.</param>
        /// <param name="versionTransactionNumber">The version transaction number.</param>
        /// <param name="parent">The parent.</param>
        internal LibrarySpectrum(ILibrarySpectrum spectrum, long versionTransactionNumber, IParentItem parent)
			: base(spectrum, versionTransactionNumber)
        {
			// The version copy does not use UpdateFlagCopyScope, unlike the two other copying
			// constructors.
			using (new PerformanceTimer("LibrarySpectrum.Copy", spectrum.ToString(), PerformanceLog))
			{
				CloneData(spectrum); // Create spectrum

                MoveToInternal(-1, parent, ParentChildRelationType.Tag);
            }
        }

		/// <summary>Creates an empty spectrum.
		/// This constructor is required for TypeRegistry.CreateNewItem. The wizard must then set up the spectrum.</summary>
		public LibrarySpectrum()
			: base(string.Empty)
		{
            // An empty point list still goes through CreateSpectrumData, so the axes and steps are
            // set from the statistics of zero points before the wizard fills them in.
            CreateSpectrumData(new SpectrumCreationData(), new DataPointList());
        }

        /// <summary>Loading constructor supporting versions.</summary>
        /// <param name="cache">The item cache.</param>
        /// <param name="id">The item id.</param>
        /// <param name="copiedId">The original id.</param>
        /// <param name="versionTransactionNumber">The version transaction number.</param>
        /// <param name="name">The name.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="relativeId">The storage id of the spectrum data.</param>
        /// <param name="relationType">The parent/child relation type.</param>
        internal LibrarySpectrum(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
			: base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
		{
		}

		#endregion

		#region DataItem implementation

		/// <summary>Gets the extension of the item.</summary>
		public override string Extension => LibrarySpectrumFileExtension;

        #region Data handling

        /// <summary>Create a new data object for this item type.</summary>
        /// <returns>Data object for this item type.</returns>
        protected override LibrarySpectrumData NewData()
        {
            // Passing data item in constructor builds the SchemaVersions and TypeVersions dictionaries
            // and thus detects as early as possible erroneous overlapping of version id intervals
            return new LibrarySpectrumData(this);
        }

        #endregion

        /// <summary>Copy the item without versions.</summary>
        /// <remarks>Do NOT use IParentItem.ChildrenIds to enumerate the children ids, this also returns
        /// ids of deleted children if the database has not been committed!</remarks>
        /// <param name="parent">Parent of the copy.</param>
        /// <param name="name">Name of the copy.</param>
        /// <param name="copyChild">Indicates whether a child should be copied.</param>
        /// <param name="progressCallback">The callback to obtain progress during the copy operation.</param>
        /// <param name="copyAborted">The <see cref="T:DataItem.CopyAborted"/> delegate used to check whether the copy operation has been canceled.</param>
        /// <returns>
        /// Copy of the item.
        /// </returns>
        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild,
            CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            // Copying without versions uses the public copy constructor, which gives the copy a
            // new unique id.
            return new LibrarySpectrum(this, name, parent);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            // Passes recursionHint as false, the same default the non-hint copying constructor
            // uses.
            return CopyVersion(id, parent, name, versionInfo, false);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo, bool recursionHint)
        {
            return new LibrarySpectrum(this, id, name, parent, versionInfo, recursionHint);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new LibrarySpectrum(this, versionTransactionNumber, parent);
        }

        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            // Only the current data object is hashed after the base data. Earlier versions of this
            // item do not contribute to the hash.
            base.WriteDataToHashStream(writer);

            // We write only data of the current version because this item was not versionized before
            writer.WriteObject(Data);
        }

		#endregion

		#region ILibrarySpectrum implementation

		/// <summary>Gets or sets the title/description.</summary>
		/// <value>The title/description.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_Title_Description", ShortNameId = "LibSpec_Title_ShortName", DisplayNameId = "LibSpec_Title_DisplayName")]
		public string Title
		{
			get { return Data.Title; }
			set
			{
				SetChanged();
				Data.Title = value;
                OnPropertyChanged(PropertyTitle);
			}
		}

        /// <summary>Gets or sets the comment. The comment is not required by Chromeleon but might have a meaning for other applications.</summary>
        /// <value>A textual comment.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_Comment_Description", ShortNameId = "LibSpec_Comment_DisplayName", DisplayNameId = "LibSpec_Comment_DisplayName")]
        public override string Comment
		{
			get { return Data.Comment; }
			set
			{
				SetChanged();
				Data.Comment = value;
				OnPropertyChanged(PropertyComment);
			}
		}

		/// <summary>Gets the number of extremums of the spectrum.</summary>
		/// <value>The number of extremums.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_ExtremumCount_Description", ShortNameId = "LibSpec_ExtremumCount_ShortName", DisplayNameId = "LibSpec_ExtremumCount_DisplayName")]
        public int? ExtremumCount
		{
			get { return Data.ExtremumCount; }
			set
			{
				SetChanged();
				Data.ExtremumCount = value;
				OnPropertyChanged(PropertyExtremumCount);
			}
		}

		/// <summary>Gets or sets the acquisition date.</summary>
		/// <value>The acquisition date.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_AcquisitionDate_Description", ShortNameId = "LibSpec_AcquisitionDate_ShortName", DisplayNameId = "LibSpec_AcquisitionDate_DisplayName")]
        public DateTimeOffset AcquisitionDate
		{
			get { return Data.AcquisitionDate; }
			set
			{
				SetChanged();
				Data.AcquisitionDate = value;
				OnPropertyChanged(PropertyAcquisitionDate);
			}
		}

		/// <summary>Gets the date when the spectrum has been extracted from a chromatogram.</summary>
		/// <value>The extract date.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_ExtractDate_Description", ShortNameId = "LibSpec_ExtractDate_ShortName", DisplayNameId = "LibSpec_ExtractDate_DisplayName")]
        public DateTimeOffset ExtractDate
		{
			get { return Data.ExtractDate; }
			set
			{
				SetChanged();
				Data.ExtractDate = value;
				OnPropertyChanged(PropertyExtractDate);
			}
		}

        /// <summary>Gets the user that extracted the spectrum from a chromatogram.</summary>
        /// <value>The extract user.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_ExtractUser_Description", ShortNameId = "LibSpec_ExtractUser_ShortName", DisplayNameId = "LibSpec_ExtractUser_DisplayName")]
        public string ExtractUser
		{
			get { return Data.ExtractUser; }
			set
			{
				SetChanged();
				Data.ExtractUser = value;
				OnPropertyChanged(PropertyExtractUser);
			}
		}

        /// <summary>
        /// Nested change events of the injection are not forwarded to listeners of this spectrum.
        /// </summary>
        [GlobalizedProperty(DescriptionId = "LibSpec_OriginalInjection_Description", ShortNameId = "LibSpec_OriginalInjection_ShortName", DisplayNameId = "LibSpec_OriginalInjection_DisplayName"), ForwardNestedChangedEvents(false)]
        public IInjection OriginalInjection
        {
            // Returns null when no URL is stored or when the cache no longer holds the injection,
            // so a deleted source injection does not throw here.
            get
            {
                Uri url = Data.OriginalInjectionUrl;
                if ((url == null) || !ItemCache.Exists(url))
                    return null;
                return (IInjection)ItemCache.GetItem(url);
            }
        }

		/// <summary>Gets or sets the URL of the original injection.</summary>
		/// <value>The original injection URL.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_OriginalInjectionUrl_Description", ShortNameId = "LibSpec_OriginalInjectionUrl_ShortName", DisplayNameId = "LibSpec_OriginalInjectionUrl_DisplayName")]
        public Uri OriginalInjectionUrl
        {
            get { return Data.OriginalInjectionUrl; }
            set
            {
                SetChanged();
				Data.OriginalInjectionUrl = value;
				// OriginalInjection is derived from the URL, so both property names are raised
				// when the URL changes.
				OnPropertyChanged(PropertyOriginalInjection);
				OnPropertyChanged(PropertyOriginalInjectionUrl);
			}
		}

		/// <summary>Gets or sets the Kovats index.</summary>
		/// <value>The Kovats index.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_KovatsIndex_Description", ShortNameId = "LibSpec_KovatsIndex_ShortName", DisplayNameId = "LibSpec_KovatsIndex_DisplayName")]
        public double? KovatsIndex
		{
			get { return Data.KovatsIndex; }
			set
			{
				SetChanged();
				Data.KovatsIndex = value;
				OnPropertyChanged(PropertyKovatsIndex);
			}
		}

        /// <summary>Gets or sets the retention index.</summary>
        /// <value>The retention index.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_RetentionIndex_Description", ShortNameId = "LibSpec_RetentionIndex_ShortName", DisplayNameId = "LibSpec_RetentionIndex_DisplayName")]
        public double? RetentionIndex
        {
            get { return Data.RetentionIndex; }
            set
            {
                SetChanged();
                Data.RetentionIndex = value;
                OnPropertyChanged(PropertyRetentionIndex);
            }
        }

		/// <summary>Gets or sets the detector serial number.</summary>
		/// <value>The detector serial number.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_DetectorSerialNumber_Description", ShortNameId = "LibSpec_DetectorSerialNumber_ShortName", DisplayNameId = "LibSpec_DetectorSerialNumber_DisplayName")]
        public string DetectorSerialNumber
		{
			get { return Data.DetectorSerialNumber; }
			set
			{
				SetChanged();
				Data.DetectorSerialNumber = value;
				OnPropertyChanged(PropertyDetectorSerialNumber);
			}
		}

		/// <summary>Gets or sets the kind of instrument which is used to create the spectrum.</summary>
		/// <value>The instrument.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_Instrument_Description", ShortNameId = "LibSpec_Instrument_ShortName", DisplayNameId = "LibSpec_Instrument_DisplayName")]
        public string Instrument
		{
			get { return Data.Instrument; }
			set
			{
				SetChanged();
				Data.Instrument = value;
				OnPropertyChanged(PropertyInstrument);
			}
		}

		/// <summary>Gets or sets the name of the instrument method used in the sequence.</summary>
		/// <value>The instrument method name.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_InstrumentMethodName_Description", ShortNameId = "LibSpec_InstrumentMethodName_ShortName", DisplayNameId = "LibSpec_InstrumentMethodName_DisplayName")]
        public string InstrumentMethodName
		{
			get { return Data.InstrumentMethodName; }
			set
			{
				SetChanged();
				Data.InstrumentMethodName = value;
				OnPropertyChanged(PropertyInstrumentMethodName);
			}
		}

		/// <summary>Gets or sets the solvent composition at apex time during the data acquisition (e.g. Methanol 30%, Acetonitril 10%, THF 50%, Water 10%).</summary>
		/// <value>The solvent composition.</value>
        [GlobalizedProperty(DescriptionId = "LibSpec_SolventComposition_Description", ShortNameId = "LibSpec_SolventComposition_ShortName", DisplayNameId = "LibSpec_SolventComposition_DisplayName")]
        public string SolventComposition
		{
			get { return Data.SolventComposition; }
			set
			{
				SetChanged();
				Data.SolventComposition = value;
				OnPropertyChanged(PropertySolventComposition);
			}
		}
        #endregion

		#region ICmFormattedSerializable Members

        /// <summary>Writes the properties of the current instance to a serialization target.</summary>
        /// <param name="target">The serialization target to which the serialized data is written.</param>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            // Title, Name, Comment, ExtractUser, DetectorSerialNumber, Instrument,
            // InstrumentMethodName and SolventComposition are called with ToString() without a
            // null check. A null value in any of them throws here, while the nullable values and
            // the URL are written as empty strings when unset.
            var properties = new[]
                {
                    new PropertyValue { PropertyName = PropertyTitle , Value = Title.ToString(), DisplayName = SpectraLibraryPropertyNames.LibSpec_Title_DisplayName},
                    new PropertyValue { PropertyName = PropertyUniqueId, Value = Name.ToString(), DisplayName = SpectraLibraryPropertyNames.LibSpec_UniqueID_DisplayName},
                    new PropertyValue { PropertyName = PropertyComment, Value = Comment.ToString(), DisplayName =  SpectraLibraryPropertyNames.LibSpec_Comment_DisplayName},
                    new PropertyValue { PropertyName = PropertyExtremumCount, Value = ExtremumCount != null ? ExtremumCount.ToString():String.Empty, DisplayName =  SpectraLibraryPropertyNames.LibSpec_ExtremumCount_DisplayName},
                    new PropertyValue { PropertyName = PropertyAcquisitionDate, Value = AcquisitionDate.ToString(), DisplayName = SpectraLibraryPropertyNames.LibSpec_AcquisitionDate_DisplayName},
                    new PropertyValue { PropertyName = PropertyExtractDate, Value = ExtractDate.ToString(), DisplayName = SpectraLibraryPropertyNames.LibSpec_ExtractDate_DisplayName},
                    new PropertyValue { PropertyName = PropertyExtractUser, Value = ExtractUser.ToString(), DisplayName = SpectraLibraryPropertyNames.LibSpec_ExtractUser_DisplayName},
                    new PropertyValue { PropertyName = PropertyOriginalInjectionUrl, Value = OriginalInjectionUrl != null ? OriginalInjectionUrl.ToString(): String.Empty, DisplayName =  SpectraLibraryPropertyNames.LibSpec_OriginalInjectionUrl_DisplayName},
                    new PropertyValue { PropertyName = PropertyKovatsIndex, Value = KovatsIndex != null ? KovatsIndex.ToString(): String.Empty, DisplayName = SpectraLibraryPropertyNames.LibSpec_KovatsIndex_DisplayName},
                    new PropertyValue { PropertyName = PropertyRetentionIndex, Value = RetentionIndex != null ? RetentionIndex.ToString(): String.Empty, DisplayName =  SpectraLibraryPropertyNames.LibSpec_RetentionIndex_DisplayName},
                    new PropertyValue { PropertyName = PropertyDetectorSerialNumber, Value = DetectorSerialNumber.ToString(), DisplayName =  SpectraLibraryPropertyNames.LibSpec_DetectorSerialNumber_DisplayName},
                    new PropertyValue { PropertyName = PropertyInstrument, Value = Instrument.ToString(), DisplayName =  SpectraLibraryPropertyNames.LibSpec_Instrument_DisplayName},
                    new PropertyValue { PropertyName = PropertyInstrumentMethodName, Value = InstrumentMethodName.ToString(), DisplayName =  SpectraLibraryPropertyNames.LibSpec_InstrumentMethodName_DisplayName},
                    new PropertyValue { PropertyName = PropertySolventComposition, Value = SolventComposition.ToString(), DisplayName =  SpectraLibraryPropertyNames.LibSpec_SolventComposition_DisplayName}
            };

             // Properties are written with their localized display names and in array order, so
             // the output labels depend on the current UI resources.
             foreach(var prop in properties)
                 target.WriteProperty(prop.DisplayName, prop.Value);
            

                 // The range is rounded to one decimal and formatted in the current culture. For
                 // example, 190.04 to 399.96 nm is written as "190 - 400 nm", with the decimal
                 // separator depending on the culture.
                 target.WriteProperty(SpectraLibraryPropertyNames.LibSpec_WlRange_DisplayName, string.Format(CultureInfo.CurrentCulture, "{0} - {1} {2}", 
                    Math.Round(ScanAxis.Min, 1), Math.Round(ScanAxis.Max, 1),
                    ScanAxis.Unit));

                // The resolution is StepMin rounded to one decimal, followed by the scan axis
                // unit. For example, a step of 1.25 becomes "1.2 nm", because Math.Round rounds
                // halves to even.
                target.WriteProperty(SpectraLibraryPropertyNames.LibSpec_Resolution_DisplayName, string.Format(CultureInfo.CurrentCulture, "{0} {1}",
                    Math.Round(StepMin, 1),
                    ScanAxis.Unit));

                // The retention time is rounded to three decimals and always labelled "min",
                // regardless of TimeUnit. For example, 3.14159 is written as "3.142 min".
                target.WriteProperty(SpectraLibraryPropertyNames.LibSpec_RetTime_DisplayName, string.Format(CultureInfo.CurrentCulture, "{0} min",
                    Math.Round(RetentionTime,3)));

                // The detector device is written under the same display name as the retention time
                // line before it.
                target.WriteProperty(SpectraLibraryPropertyNames.LibSpec_RetTime_DisplayName, string.Format(CultureInfo.CurrentCulture, "{0}",
                    DetectorDevice));
        }

        #endregion

        #region Constants

        /// <summary>File extension of a spectrum library file (without leading point).</summary>
        public const string LibrarySpectrumFileExtension = @"libspec";

        /// <summary>Property name of property <see cref="Title"/> </summary>
		public const string PropertyTitle = "Title";
		
		/// <summary>Property name of property <see cref="ExtremumCount"/> </summary>
		public const string PropertyExtremumCount = "ExtremumCount";
		
		/// <summary>Property name of property <see cref="AcquisitionDate"/> </summary>
		public const string PropertyAcquisitionDate = "AcquisitionDate";
		
		/// <summary>Property name of property <see cref="ExtractDate"/> </summary>
		public const string PropertyExtractDate = "ExtractDate";
		
		/// <summary>Property name of property <see cref="ExtractUser"/> </summary>
		public const string PropertyExtractUser = "ExtractUser";
		
		/// <summary>Property name of property <see cref="OriginalInjection"/> </summary>
		public const string PropertyOriginalInjection = "OriginalInjection";

		/// <summary>Property name of property <see cref="OriginalInjectionUrl"/> </summary>
		public const string PropertyOriginalInjectionUrl = "OriginalInjectionUrl";

		/// <summary>Property name of property <see cref="KovatsIndex"/> </summary>
		public const string PropertyKovatsIndex = "KovatsIndex";

        /// <summary>Property name of property <see cref="RetentionIndex"/> </summary>
        public const string PropertyRetentionIndex = "RetentionIndex";

		/// <summary>Property name of property <see cref="DetectorSerialNumber"/> </summary>
		public const string PropertyDetectorSerialNumber = "DetectorSerialNumber";
		
		/// <summary>Property name of property <see cref="Instrument"/> </summary>
		public const string PropertyInstrument = "Instrument";
		
		/// <summary>Property name of property <see cref="InstrumentMethodName"/> </summary>
		public const string PropertyInstrumentMethodName = "InstrumentMethodName";
		
		/// <summary>Property name of property <see cref="SolventComposition"/> </summary>
		public const string PropertySolventComposition = "SolventComposition";
		
		/// <summary>Property name of the unique ID.</summary>
		public const string PropertyUniqueId = "UniqueID";
        #endregion
    }
}
