/*
 * Builds a spectral field for an injection from the spectrum libraries stored in its Chromeleon 6
 * sequence. Each load creates a new SpectralFieldLoader. The loader walks every library in the
 * sequence and keeps each spectrum whose sample raw ID matches the injection and whose name maps
 * to the field's detector type. It then sorts the kept spectra by retention time and, for
 * fluorescence fields, links corrected spectra to background spectra. Finally it writes retention
 * times, encoded spectra and, on a full load, metadata into the field's SpectralFieldData.
 * SpectrumInfo turns each library spectrum's integer data and scale factors into bounds,
 * properties and an encoded byte array, while the static helpers classify spectrum names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CM6SDKLib;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	internal class LibraryToSpectralFieldMapper: BaseChromeleon6Mapper, ISpectralFieldMapper
	{
		/// <summary>
		/// The scan type values serve two roles: as capitalized, case-sensitive substrings searched
		/// for in spectrum names, and as the values of the "Type" metadata item added to
		/// fluorescence spectra.
		/// </summary>
		public const string ScanType_ShortName = "Type";
		public const string ScanType_Name = "Scan Type";
		public const string ScanType_Emission = "Emission";
		public const string ScanType_Excitation = "Excitation";
		public const string ScanType_Synchronous = "Synchronous";
		public const string Background_ShortName = "Background";
		public const string Background_Name = "Background Correction";
		/// <summary>
		/// Has the same text as Background_ShortName, but is used as a metadata value, not as a
		/// key.
		/// </summary>
		public const string Background_IsBackground = "Background";
		public const string Background_Corrected = "Corrected";
		public const string Background_Uncorrected = "Uncorrected";
		/// <summary>
		/// SpectrumInfo searches the parsed comment properties for this short name to recover a
		/// stored GUID. IsMatchRequiredForBackground skips the long name when comparing a
		/// background with a corrected spectrum.
		/// </summary>
		public const string BackgroundID_ShortName = "BackgroundID";
		public const string BackgroundID_Name = "Background-ID";

		/// <summary>
		/// Built lazily on first use by the SpectrumNameToFieldType property.
		/// </summary>
		private static Dictionary<string, DetectorType> s_SpectrumNameToFieldType;

		public LibraryToSpectralFieldMapper (Chromeleon6ConnectionAdapter connectionAdapter)
			: base(connectionAdapter, typeof(ISpectralField))
		{
		}

		/// <summary>
		/// Full load: retention times, encoded spectra and field metadata. The cast throws if item
		/// is not backed by SpectralFieldData.
		/// </summary>
		public override void LoadData (IDataItem item)
		{
			var loader = new SpectralFieldLoader(this);
			loader.Load((ISpectralField)item);
		}

		/// <summary>
		/// Like LoadData, but fills only retention times and spectra; metadata and statistics are
		/// not built.
		/// </summary>
		public void LoadSpectraRetentionTimes (ISpectralField field)
		{
			var loader = new SpectralFieldLoader(this);
			loader.LoadRetentionTimesAndSpectra(field);
		}

		/// <summary>
		/// The spectra of a library field are read together with its retention times, so all of
		/// them are loaded at once: the result is the whole range [0, count).
		/// </summary>
		public ValuePair<int> LoadFieldSpectra (ISpectralField field, int required)
		{
			LoadSpectraRetentionTimes(field);
			var data = ((DataItem<SpectralFieldData>)field).Data;
			// The count is read from SpectraData after the load, so it equals the number of
			// spectra that matched the field.
			return new ValuePair<int> { First = 0, Second = data.SpectraData.Count };
		}

		private static Dictionary<string, DetectorType> SpectrumNameToFieldType
		{
			get
			{
				if (s_SpectrumNameToFieldType == null)
				{
					s_SpectrumNameToFieldType = CreateSpectrumNameToFieldTypeMap();
				}
				return s_SpectrumNameToFieldType;
			}
		}

		/// <summary>
		/// The keys are exact, and lookups use the default case-sensitive comparer. "Emission" with
		/// a capital letter is therefore not found here and is handled by IsFld3000Spectrum.
		/// </summary>
		private static Dictionary<string, DetectorType> CreateSpectrumNameToFieldTypeMap()
		{
			var map = new Dictionary<string, DetectorType>();
			map["excitation"] = DetectorType.Fluorescence;
			map["emission"] = DetectorType.Fluorescence;
			map["excitation-background"] = DetectorType.Fluorescence;
			map["emission-background"] = DetectorType.Fluorescence;
			map["baseline"] = DetectorType.Absorbance;
			map["absorption"] = DetectorType.Absorbance;
			map["holmium"] = DetectorType.Absorbance;
			map["baseline - r"] = DetectorType.Absorbance;
			map["baseline - m"] = DetectorType.Absorbance;
			map["transmission - r"] = DetectorType.Absorbance;
			map["transmission - m"] = DetectorType.Absorbance;
			map["holmium - m"] = DetectorType.Absorbance;
			map["VWD spectrum"] = DetectorType.Absorbance;
			return map;
		}

		/// <summary>
		/// Examples: "emission" gives Fluorescence from the map, "holmium - m" gives Absorbance,
		/// "Raw_Emission_3" is not in the map but contains "Emission" and gives Fluorescence, and
		/// null or any other name gives Unknown.
		/// </summary>
		public static DetectorType GetSpectralFieldType (string spectrumName)
		{
			DetectorType detectorType = DetectorType.Unknown;
			if (spectrumName != null)
			{
				DetectorType dt;
				if (SpectrumNameToFieldType.TryGetValue(spectrumName, out dt))
				{
					detectorType = dt;
				}
				else if (IsFld3000Spectrum(spectrumName))
				{
					detectorType = DetectorType.Fluorescence;
				}
			}
			return detectorType;
		}

		/// <summary>
		/// Uses case-sensitive Contains, so only capitalized scan type words match.
		/// </summary>
		private static bool IsFld3000Spectrum(string spectrumName)
		{
			return spectrumName.Contains(ScanType_Emission) ||
			       spectrumName.Contains(ScanType_Excitation) ||
			       spectrumName.Contains(ScanType_Synchronous);
		}

		/// <summary>
		/// Null or empty input throws, and names that are not fluorescence give an empty string.
		/// The background test comes first, so "Base_Raw_Emission" is Background, not Uncorrected.
		/// Other examples: "excitation-background" gives Background, "Raw_Emission" gives
		/// Uncorrected, "emission" gives Corrected.
		/// </summary>
		public static string GetBackgroundType (string spectrumName)
		{
			if (string.IsNullOrEmpty(spectrumName))
			{
				throw new ArgumentNullException(spectrumName);
			}
			if (GetSpectralFieldType(spectrumName) != DetectorType.Fluorescence)
			{
				return string.Empty;
			}
			var isBackground = (spectrumName.StartsWith("Base_", StringComparison.Ordinal) ||
								spectrumName.Contains("background"));
			if (isBackground)
			{
			    return Background_IsBackground;
			}
			var isUncorrected = (spectrumName.StartsWith("Raw_", StringComparison.Ordinal));
			if (isUncorrected)
			{
				return Background_Uncorrected;
			}
			return Background_Corrected;
		}

		public static string GetScanType (string spectrumName)
		{
			if (string.IsNullOrEmpty(spectrumName))
			{
				throw new ArgumentNullException(spectrumName);
			}

			// Emission is tested before excitation, so a name containing both words is reported as
			// Emission. "Synchronous" is matched only when capitalized, and names matching none of
			// these give an empty string.
			if (spectrumName.Contains("emission") || spectrumName.Contains(ScanType_Emission))
			{
				return ScanType_Emission;
			}

			if (spectrumName.Contains("excitation") || spectrumName.Contains(ScanType_Excitation))
			{
				return ScanType_Excitation;
			}

			if (spectrumName.Contains(ScanType_Synchronous))
			{
				return ScanType_Synchronous;
			}
			return string.Empty;
		}

		/// <summary>
		/// Holds state for a single load. InitializeLoading resets the lists and metadata; the
		/// bound fields are overwritten by SetBounds when the first matching spectrum arrives.
		/// </summary>
		private class SpectralFieldLoader
		{
			private readonly LibraryToSpectralFieldMapper m_Mapper;
			private IInjection m_Injection;
			private SpectralFieldData m_Data;
			private LibraryToSpectralFieldObjLocation m_ObjLocation;
			private string m_RawIdOfAssociatedInjection;
			private List<SpectrumInfo> m_Spectra;
			private SpectralFieldMetadata m_Metadata;
			private double m_WavelengthMin;
			private double m_WavelengthMax;
			private double m_SignalMin;
			private double m_SignalMax;

			private bool IsFluorescenceField
			{
				get { return m_ObjLocation.FieldType == DetectorType.Fluorescence; }
			}

			private readonly MetadataTextParser m_MetadataParser;

			public SpectralFieldLoader (LibraryToSpectralFieldMapper mapper)
			{
				m_MetadataParser = new MetadataTextParser();
				m_Mapper = mapper;
			}

			/// <summary>
			/// Sorting must come before linking: ConnectCorrectedSpectraWithBackgroundSpectra
			/// relies on ascending retention time so that a corrected spectrum takes the nearest
			/// earlier matching background.
			/// </summary>
			public void Load (ISpectralField spectralField)
			{
				InitializeLoading(spectralField);
				CollectSpectraInSequence();
				m_Spectra.Sort();
				if (IsFluorescenceField)
				{
					ConnectCorrectedSpectraWithBackgroundSpectra();
				}
				BuildItemData();
			}

			public void LoadRetentionTimesAndSpectra (ISpectralField spectralField)
			{
				InitializeLoading(spectralField);
				CollectSpectraInSequence();
				m_Spectra.Sort();
				if (IsFluorescenceField)
				{
					ConnectCorrectedSpectraWithBackgroundSpectra();
				}
				BuildRetentionTimesAndSpectra();
			}

			private void InitializeLoading (ISpectralField spectralField)
			{
				m_Data = ((DataItem<SpectralFieldData>)spectralField).Data;
				// The object location supplies the field's detector type and the sequence
				// location. The field's parent must be an injection, otherwise a mapping exception
				// is thrown.
				m_ObjLocation =
					(LibraryToSpectralFieldObjLocation)m_Mapper.ConnectionAdapter.ObjLocationGuidMapping.GetObjLocation(spectralField.Id);
				m_Injection = spectralField.Parent as IInjection;
				if (m_Injection == null)
				{
					throw new Chromeleon6MappingException();
				}
				// If this raw ID is empty, CollectSpectraInSequence collects nothing and the field
				// ends up with no spectra.
				m_RawIdOfAssociatedInjection = GetRawId(m_Injection);
				m_Spectra = new List<SpectrumInfo>();
				// A null m_Metadata signals that no matching spectrum has been seen yet;
				// UpdateMetadataStatistics depends on this.
				m_Metadata = null;
			}

			private void CollectSpectraInSequence ()
			{
				if (!string.IsNullOrEmpty(m_RawIdOfAssociatedInjection))
				{
					var sequenceLocation = m_ObjLocation.CreateSequenceCmObjLocation();
					// Only spectral library children are read, and each library COM object is
					// released once its spectra have been collected.
					foreach (var child in CmObjLocationDto.GetChildrenOf(sequenceLocation))
					{
						var type = child.Type;
						if (type != CmDirType.cmLCSpecLib)
						{
							continue;
						}
						var cm6SpecLib = child.ToCmObjLocation().SpecLib();
						CollectSpectraIn(cm6SpecLib);
						SafeReleaseComObject(cm6SpecLib);
					}
				}
			}

			private void CollectSpectraIn (CmSpecLib cm6SpecLib)
			{
				foreach (CmLibSpectrum cm6Spectrum in ChildrenOf(cm6SpecLib))
				{
					if (!IsPartOfField(cm6Spectrum))
					{
						continue;
					}

					var spectrumInfo = new SpectrumInfo(cm6Spectrum, m_MetadataParser);
					// Scan type and background properties are added only for fluorescence fields,
					// so in absorbance fields the background flags stay false and no linking
					// happens.
					if (IsFluorescenceField)
					{
						spectrumInfo.AddScanTypeAndBackgroundMetadata(cm6Spectrum.Name);
					}
					m_Spectra.Add(spectrumInfo);
					UpdateMetadataStatistics(spectrumInfo, cm6Spectrum);
				}
			}

			/// <summary>
			/// The first matching spectrum supplies the detector and axis metadata and the starting
			/// bounds; later spectra only widen the bounds. Example: 200–400 nm followed by 190–380
			/// nm gives 190–400 nm.
			/// </summary>
			private void UpdateMetadataStatistics (SpectrumInfo spectrumInfo, CmLibSpectrum cm6Spectrum)
			{
				if (m_Metadata == null)
				{
					m_Metadata = CreateFieldMetadata(cm6Spectrum);
					SetBounds(spectrumInfo);
				}
				else
				{
					ExpandBounds(spectrumInfo);
				}
			}

			private void SetBounds (SpectrumInfo spectrum)
			{
				m_WavelengthMin = spectrum.WavelengthMin;
				m_WavelengthMax = spectrum.WavelengthMax;
				m_SignalMin = spectrum.SignalMin;
				m_SignalMax = spectrum.SignalMax;
			}

			private void ExpandBounds (SpectrumInfo spectrum)
			{
				m_WavelengthMin = Math.Min(m_WavelengthMin, spectrum.WavelengthMin);
				m_WavelengthMax = Math.Max(m_WavelengthMax, spectrum.WavelengthMax);
				m_SignalMin = Math.Min(m_SignalMin, spectrum.SignalMin);
				m_SignalMax = Math.Max(m_SignalMax, spectrum.SignalMax);
			}

			private bool IsPartOfField (CmLibSpectrum spectrum)
			{
				// A spectrum must belong to the same sample and must classify, by name, to the
				// same detector type as the field.
				return spectrum.SampleRawID.Equals(m_RawIdOfAssociatedInjection) &&
				       GetSpectralFieldType(spectrum.Name) == m_ObjLocation.FieldType;
			}

			private void BuildItemData()
			{
				BuildRetentionTimesAndSpectra();
				// If no spectrum matched, the metadata gets empty axis units. The bound fields
				// then keep their default of zero, and the time axis range is left unset.
				if (m_Metadata == null)
				{
					m_Metadata = new SpectralFieldMetadata();
					m_Metadata.DetectorType = m_ObjLocation.FieldType;
					m_Metadata.IsTimeContinuous = false;
					m_Metadata.RawSpectraKind = RawSpectraKind.Individual;
					m_Metadata.ScanAxis = new Axis(string.Empty, string.Empty);
					m_Metadata.SignalAxis = new Axis(string.Empty, string.Empty);
					m_Metadata.TimeAxis = new Axis("min", string.Empty);
				}
				CollectStructuredMetadata();
				m_Metadata.Name = m_Data.Item.Name;
				m_Data.Metadata = m_Metadata;
				InitializeDataStatistics();
				InitializeCreationAndUpdateTime(m_Data);
			}

			private void BuildRetentionTimesAndSpectra ()
			{
				// If filling fails, the retention times are removed before the exception is
				// rethrown, so the field is not left with a partial list.
				try
				{
					m_Data.InitializeRetentionTimes();
					CreateRetentionTimes();
					CopySpectraToField();
				}
				catch
				{
					m_Data.RemoveRetentionTimes();
					throw;
				}
			}

			private void CreateRetentionTimes()
			{
				var retentionTimes = m_Data.RetentionTimes;
				// Retention times are added in sorted order, in step with CopySpectraToField, so
				// index i of each list refers to the same spectrum.
				foreach (var spectrum in m_Spectra)
				{
					retentionTimes.Add(spectrum.RetentionTime);
				}
			}

			private void CopySpectraToField ()
			{
				var spectraData = m_Data.SpectraData;
				foreach (var spectrum in m_Spectra)
				{
					spectraData.Add(spectrum.CreateEncodedSpectrum());
				}
			}

			/// <summary>
			/// Detector, serial number and axis units are taken from the first matching spectrum
			/// only.
			/// </summary>
			private SpectralFieldMetadata CreateFieldMetadata (CmLibSpectrum cm6LibSpectrum)
			{
				var metadata = new SpectralFieldMetadata();
				metadata.DetectorSerialNumber = cm6LibSpectrum.Detector_SerialNo;
				SetDetectorDeviceAndDriverId(metadata, cm6LibSpectrum);
				metadata.DetectorType = m_ObjLocation.FieldType;
				metadata.IsTimeContinuous = false;
				metadata.RawSpectraKind = RawSpectraKind.Individual;
				metadata.ScanAxis = new Axis(cm6LibSpectrum.DimensionWavelength, string.Empty);
				metadata.SignalAxis = new Axis(cm6LibSpectrum.DimensionSignal, string.Empty);
				metadata.TimeAxis = new Axis("min", string.Empty);
				return metadata;
			}

			/// <summary>
			/// Maps the library's Detector value to the device name searched for in the injection's
			/// raw data directories.
			/// </summary>
			private static Dictionary<string, string> s_DetectorToRealDeviceName;

			private static Dictionary<string, string> DetectorToRealDeviceName
			{
				get
				{
					if (s_DetectorToRealDeviceName == null)
					{
						s_DetectorToRealDeviceName = new Dictionary<string, string>(8);
						s_DetectorToRealDeviceName.Add("FLD3000", "FLD3000.dll");
						s_DetectorToRealDeviceName.Add("HP1100FLD", "HP 1100 FLD");
						s_DetectorToRealDeviceName.Add("HP1100VWD", "HP 1100 DAD");
						s_DetectorToRealDeviceName.Add("Ag1200FLD", "Agilent 1200 FLD");
						s_DetectorToRealDeviceName.Add("Ag1200VWD", "Agilent 1200");
						s_DetectorToRealDeviceName.Add("RF2000", "RF2000");
						s_DetectorToRealDeviceName.Add("RF10A", "Shimadzu LC2010A");
						s_DetectorToRealDeviceName.Add("FL3000", "TSP FL2000/FL3000");
					}
					return s_DetectorToRealDeviceName;
				}
			}

			/// <summary>
			/// Falls back to the library's detector name and an empty driver ID when the name is
			/// not in the table or no raw data device matches.
			/// </summary>
			private void SetDetectorDeviceAndDriverId (SpectralFieldMetadata target, CmLibSpectrum cm6LibSpectrum)
			{
				var name = cm6LibSpectrum.Detector;
				string realDeviceName;
				DetectorDeviceMapping mapping = null;
                if (DetectorToRealDeviceName.TryGetValue(name, out realDeviceName))
                {
                    mapping = FindDetectorDeviceMapping(realDeviceName);
                }
                if (mapping != null)
				{
					target.DetectorDevice = mapping.DetectorDevice;
					target.DriverId = mapping.DriverId;
				}
				else
				{
					target.DetectorDevice = name;
					target.DriverId = string.Empty;
				}
			}

			private DetectorDeviceMapping FindDetectorDeviceMapping (string realDeviceName)
			{
				var pureRawData = GetRawDataWithRealDeviceName(realDeviceName);
				return pureRawData != null ? new DetectorDeviceMapping(pureRawData) : null;
			}

			/// <summary>
			/// Scans the raw data directories under the injection and compares device names
			/// case-insensitively with invariant culture. A match is returned without being
			/// released, and each non-matching raw data object is released. The finally block
			/// releases the injection location and the last directory location visited.
			/// </summary>
			private ICmRawData GetRawDataWithRealDeviceName (string realDeviceName)
			{
				var injectionLocation = m_Mapper.GetObjLocation(m_Injection);
				ICmObjLocation objLocation = null;

				try
				{
					var caseInsenstiveEquals = StringComparer.InvariantCultureIgnoreCase;
					foreach (var connectedObjLocation in CmObjLocationDto.GetChildrenOf(injectionLocation))
					{
						var type = connectedObjLocation.Type;
						if (type != CmDirType.cmVRawDataDir)
						{
							continue;
						}
						objLocation = connectedObjLocation.ToCmObjLocation();
						ICmRawData pureRawData = MappingHelper.GetPureRawData(objLocation);
						if (caseInsenstiveEquals.Equals(pureRawData.DeviceName, realDeviceName))
						{
							return pureRawData;
						}
						MappingHelper.SafeReleaseComObject(pureRawData);
					}
				}
				finally
				{
					MappingHelper.SafeReleaseComObject(injectionLocation);
					MappingHelper.SafeReleaseComObject(objLocation);
				}
				return null;
			}

			private void InitializeDataStatistics ()
			{
				SetRange(m_Metadata.ScanAxis, m_WavelengthMin, m_WavelengthMax);

				if (m_Spectra.Count > 0)
				{
					// The spectra are sorted, so the first and last entries give the earliest and
					// latest retention times.
					SetRange(m_Metadata.TimeAxis, m_Spectra[0].RetentionTime, m_Spectra[m_Spectra.Count - 1].RetentionTime);
				}

				SetRange(m_Metadata.SignalAxis, m_SignalMin, m_SignalMax);
				// Step sizes come from the retention times already stored in the field data, so
				// BuildRetentionTimesAndSpectra must run first.
				var steps = MappingHelper.ComputeStepSizes(m_Data.RetentionTimes);
				m_Metadata.StepMin = steps.First;
				m_Metadata.StepMax = steps.Second;
			}

			private static void SetRange (Axis axis, double min, double max)
			{
				axis.Min = min;
				axis.Max = max;
			}

			/// <summary>
			/// Walks the spectra in ascending retention time. Each background without an ID gets a
			/// new GUID and becomes a candidate for later spectra. A corrected spectrum without an
			/// ID takes the ID of the latest earlier background whose properties it matches, while
			/// uncorrected spectra are skipped. Example: background at 1 min, corrected at 2 min
			/// gives the corrected spectrum the background's GUID.
			/// </summary>
			private void ConnectCorrectedSpectraWithBackgroundSpectra()
			{
				var orderedBackgroundSpectra = new List<SpectrumInfo>();

				foreach (var spectrum in m_Spectra)
				{
					if (spectrum.IsBackground)
					{
						orderedBackgroundSpectra.Add(spectrum);

						if (!spectrum.HasBackgroundId)
						{
							spectrum.AddBackgroundId(Guid.NewGuid());
						}
						continue;
					}

					if (!spectrum.IsBackgroundCorrected || spectrum.HasBackgroundId)
					{
						continue;
					}

					var background = GetLastBackgroundOrNull(orderedBackgroundSpectra, spectrum);
					if (background != null)
					{
						spectrum.AddBackgroundId(background.BackgroundId);
					}
				}
			}

			private static SpectrumInfo GetLastBackgroundOrNull (IEnumerable<SpectrumInfo> orderedBackgroundSpectra, SpectrumInfo spectrum)
			{
				// Reversing the list makes FirstOrDefault return the most recent earlier
				// background that matches, or null if none does.
				var background = orderedBackgroundSpectra.Reverse().FirstOrDefault(b => b.IsBackgroundOf(spectrum));
				return background;
			}

			private void CollectStructuredMetadata()
			{
				var uniqueSpectralProperties = GetUniquePropertiesOfAllSpectra();
				AddToStructuredMetadata(uniqueSpectralProperties);
			}

			private IEnumerable<IMetadataItem> GetUniquePropertiesOfAllSpectra()
			{
				// Duplicates across spectra collapse according to the items' equality, so each
				// distinct property is added to the structured metadata only once.
				var uniqueProperties = new Dictionary<IMetadataItem, IMetadataItem>();

				foreach (var spectrum in m_Spectra)
				{
					foreach (var key in spectrum.Properties)
					{
						uniqueProperties[key] = key;
					}
				}
				return uniqueProperties.Keys;
			}

			private void AddToStructuredMetadata (IEnumerable<IMetadataItem> properties)
			{
				foreach (var item in properties)
				{
					var metadataItem = new MetadataItem(item);

					m_Metadata.AddToStructuredSpectrumMetadata(metadataItem);
				}
			}
		}

		/// <summary>
		/// Keeps the raw integer data and scale factors for one library spectrum so it can be
		/// encoded losslessly; it also derives physical bounds.
		/// </summary>
		private class SpectrumInfo: IComparable<SpectrumInfo>
		{
			public double RetentionTime { get; private set; }

			private int[] Signal { get; set; }

			private double SignalFactor { get; set; }

			public double SignalMin { get; private set; }

			public double SignalMax { get; private set; }

			public List<IMetadataItem> Properties { get; private set; }

			public double WavelengthMin { get; private set; }

			public double WavelengthMax { get; private set; }

			private Int32 WavelengthMinInt32 { get; set; }

			private Double WavelengthFactor { get; set; }

			private Int32 WavelengthResInt32 { get; set; }

			public bool IsBackground { get; private set; }

			public bool IsBackgroundCorrected { get; private set; }

			public Guid BackgroundId { get; private set; }

			public bool HasBackgroundId { get { return BackgroundId != Guid.Empty; } }

			public SpectrumInfo(CmLibSpectrum spectrum, MetadataTextParser parser)
			{
				RetentionTime = spectrum.RetTime;
				SignalFactor = spectrum.SignalFactor;
				Signal = spectrum.DataAsInt32();
				WavelengthFactor = spectrum.WavelengthFactor;
				WavelengthMinInt32 = spectrum.WavelengthMinInt32;
				WavelengthResInt32 = spectrum.WavelengthResInt32;

				// Worked example: with WavelengthMinInt32 2000, factor 0.1, resolution 10 and 5
				// points, WavelengthMin is 200 and WavelengthMax is 0.1 × (2000 + 4 × 10) = 204.
				SignalMin = Signal.Min()*SignalFactor;
				SignalMax = Signal.Max()*SignalFactor;
				WavelengthMin = WavelengthFactor*WavelengthMinInt32;
				WavelengthMax = WavelengthFactor*(WavelengthMinInt32 + ((Signal.Length - 1)*WavelengthResInt32));
				Properties = parser.Parse(spectrum.Comment);

				// A Background-ID stored in the comment restores the link. An unparsable value is
				// logged and its property removed, so BackgroundId stays empty and linking can
				// assign a new one.
				var guidString = Properties.FirstOrDefault(i => string.Equals(i.ShortName, BackgroundID_ShortName));
				if (guidString != null)
				{
					try
					{
						BackgroundId = new Guid(guidString.StringValue);
					}
					catch (Exception exception)
					{
						ImportLog.Write(new LogEntry(ImportIssue.Unknown, Severity.Error)
						{
							Message = string.Format(Resources.CM6_ERR_IgnoringBackgroundIDValue, guidString.StringValue),
							Exception = exception
						});
						Properties.Remove(guidString);
					}
				}
			}

			/// <summary>
			/// Only names with a recognized scan type get the Type and Background properties and
			/// the background flags; otherwise both flags stay false.
			/// </summary>
			public void AddScanTypeAndBackgroundMetadata (string spectrumName)
			{
				var scanType = GetScanType(spectrumName);
				if (!string.IsNullOrEmpty(scanType))
				{
					Properties.Add(new MetadataItem(ScanType_ShortName, ScanType_Name, scanType));
					var background = GetBackgroundType(spectrumName);
					Properties.Add(new MetadataItem(Background_ShortName, Background_Name, background));
					IsBackground = background.Equals(Background_IsBackground);
					IsBackgroundCorrected = background.Equals(Background_Corrected);
				}
			}

			int IComparable<SpectrumInfo>.CompareTo(SpectrumInfo other)
			{
				// Compares only the sign of the difference, giving ascending order by retention
				// time for List.Sort.
				return Math.Sign(RetentionTime - other.RetentionTime);
			}

			public byte[] CreateEncodedSpectrum()
			{
				var metadata = CreateMetadata(RetentionTime, Properties);
				// Wavelengths are rebuilt as an integer grid, start plus i times resolution. The
				// factors are inverted because the encoder takes the divisor that turns physical
				// values back into these integers.
				var wavelengths = Enumerable.Range(0, Signal.Length).Select(i => WavelengthMinInt32 + i * WavelengthResInt32).ToArray();
				var spectrum = SpectralFieldWriter.EncodeSpectrumWithInt64Int64SecondDifferenceCodec(wavelengths, 1 / WavelengthFactor, Signal,
					1 / SignalFactor, metadata).ToArray();
				return spectrum;
			}

			private static SpectrumMetadata CreateMetadata (double retentionTime, IEnumerable<IMetadataItem> metadataItems)
			{
				var spectrumMetadata = new SpectrumMetadata(retentionTime);
				var additionalData = spectrumMetadata.AdditionalData;
				foreach (var metadataItem in metadataItems)
				{
					additionalData.Add(metadataItem.ShortName, metadataItem);
				}
				return spectrumMetadata;
			}

			public bool IsBackgroundOf (SpectrumInfo corrected)
			{
				var propertiesOfCorrected = corrected.Properties;
				// A background matches a corrected spectrum when each of its properties, apart
				// from Background Correction and Background-ID, is also present in the corrected
				// spectrum's property list.
				return Properties.Where(p => IsMatchRequiredForBackground(p))
					.All(p => propertiesOfCorrected.Contains(p));
			}

			private static bool IsMatchRequiredForBackground (IMetadataItem metadata)
			{
				var name = metadata.Name;
				var isMatchRequired = !(name.Equals(Background_Name) || name.Equals(BackgroundID_Name));
				return isMatchRequired;
			}

			public void AddBackgroundId (Guid guid)
			{
				BackgroundId = guid;
				// The ID is also added as a property, so it is written into the encoded spectrum's
				// metadata and can be read back from a comment.
				Properties.Add(new MetadataItem(BackgroundID_ShortName, BackgroundID_Name, guid.ToString()));
			}
		}
	}
}
