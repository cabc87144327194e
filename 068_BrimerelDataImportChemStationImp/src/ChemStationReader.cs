/*
 * Builds a Chromeleon sequence, spectral library or processing method from ChemStation files, with
 * the path chosen by the import type given to the constructor. ReadSequence builds the sequence
 * once and then returns the same object on every later call. The batch, sequence and sample-list
 * paths use one shared CsImport instance that first loads the method folder path, then samples and
 * method info. AddProcessingMethodData turns the loaded method info into detection settings and
 * components. Every injection is committed through CreateInterface as soon as it is read or
 * attached.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Transactions;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;

using Brimerel.DataImport.CsDataReader;
using Brimerel.DataImport.CsDataReader.StaticMethods;
using Brimerel.DataImport.ChemStationImportPlugin.Readers;
using Brimerel.DataImport.ChemStationImportPlugin.Properties;
using Brimerel.DataImport.Utilities;
using Brimerel.ImportFramework.ImportedResultsFramework;


namespace Brimerel.DataImport.ChemStationImportPlugin
{
  using Mivotor.Chromeleon.Data.Common;

  /// <summary>
  /// All non wrapper functions
  /// </summary>
  internal class ChemStationReader
  {
    /// <summary>
    /// The Minute / Hundreth of Seconds conversion
    /// </summary>
    internal const int HundrethsOfSecondsInMinute = 6000;

    /// <summary>
    /// Sequence being read
    /// </summary>
    private ISequence m_Sequence;

    /// <summary>
    /// Working name of the data
    /// </summary>
    private readonly FileInfo m_WorkingFile;

    /// <summary>
    /// Multifile list
    /// </summary>
    private readonly IEnumerable<FileInfo> m_FileList;

    /// <summary>
    /// The type of import being performed
    /// </summary>
    private readonly ImportType m_ImportType;

    /// <summary>
    /// The name of the sequence being created
    /// </summary>
    private string m_SequenceName;

    /// <summary>
    /// The folder holding the method
    /// </summary>
    private string m_MethodFolder;

    /// <summary>
    /// Chemstation datareader class
    /// </summary>
    private CsImport m_CsImporter = new CsImport();

    /// <summary>
    /// Set up Chemstation Data Reader
    /// </summary>
    public ChemStationReader(ImportType importType, IEnumerable<FileInfo> workingFiles, string methodFolder)
    {
      // workingFiles must hold at least one file, because every path below dereferences its first
      // element.
      m_MethodFolder = methodFolder;
      m_FileList = workingFiles;
      if (importType != ImportType.MultiFile)
      {
        // Except for multi-file imports, only the first file is read, and the sequence takes that
        // file's name without its extension.
        m_WorkingFile = workingFiles.FirstOrDefault();
        m_SequenceName = Path.GetFileNameWithoutExtension(workingFiles.FirstOrDefault().Name);
      }
      else // Multifile naming is based on the directory name (which is typically the naming convention for the export)
      {
        // The name is the grandparent folder of the first file. For example, for
        // Run1\Inj1.D\signal.ch, Directory is Inj1.D and its Parent gives "Run1".
        m_SequenceName = workingFiles.FirstOrDefault().Directory.Parent.Name;
      }

      m_ImportType = importType;
    }

    /// <summary>
    /// Gets the sequence.
    /// </summary>
    /// <value>The sequence.</value>
    protected ISequence Sequence
    {
      get
      {
        return m_Sequence;
      }
    }

    /// <summary>
    /// Reads the sequence.
    /// </summary>
    /// <returns>A sequence of the file being read</returns>
    public ISequence ReadSequence()
    {
      // Once a sequence exists, the import type is ignored and the cached sequence is returned as
      // it is.
      if (m_Sequence == null)
      {
        if (m_SequenceName != null)
        {
          // The name is passed through the sequence name sanitiser before the Sequence is
          // constructed.
          var validSequenceName = DataItemArgumentTester.SanitiseItemName(m_SequenceName, ItemTypeId.Sequence, string.Empty);
          m_Sequence = new Sequence(validSequenceName);
        }
        else
        {
          m_Sequence = new Sequence();
        }

        // A single channel file gets its own processing method named after the sequence, and its
        // one injection is committed straight away.
        if (m_ImportType == ImportType.Channel)
        {
          SampleReader reader = new SampleReader();
          var procMethod = new ProcessingMethod(m_Sequence.Name);
          m_Sequence.ProcessingMethods.Add(procMethod);
          CreateInterface(reader.ReadInjection(m_Sequence, m_WorkingFile));
          return m_Sequence;
        }
        else if (m_ImportType == ImportType.Batch || m_ImportType == ImportType.Sequence)
        {
          // Batch and Sequence share one path, and AddBatchData picks the importer call by
          // checking m_ImportType again.
          this.AddBatchData(m_WorkingFile.FullName);
          return m_Sequence;
        }
        else if (m_ImportType == ImportType.SampleList)
        {
          try
          {
            // Any exception here is reported as an invalid CSV format error, and whatever was
            // added before the failure stays in the returned sequence.
            this.AddSampleData(m_WorkingFile.FullName);
          }
          catch (Exception)
          {
            var error = ImportEventArgs.GeneralError(Resources.ErrorInvalidCSVFormat);
            ImportHelper.RaiseImportEvent(null, error);
          }

          return m_Sequence;
        }
        else if (m_ImportType == ImportType.Spectra3D)
        {
          SampleReader sampleReader = new SampleReader();
          CsRawRead3D m_Csread = new CsRawRead3D(m_WorkingFile.FullName);
          // The 3D reader is opened before Get3DSpectra reads from it.
          m_Csread.Open();
          var procMethod = new ProcessingMethod(m_Sequence.Name);
          m_Sequence.ProcessingMethods.Add(procMethod);
          CreateInterface(sampleReader.Get3DSpectra(m_Csread, m_Sequence));
          return m_Sequence;
        }
        else if (m_ImportType == ImportType.MultiFile)
        {
          // This stays null unless a method folder is found, in which case every injection below
          // gets a null processing method.
          ProcessingMethod processingMethod = null;
          if (!string.IsNullOrEmpty(m_MethodFolder))
          {
            if (Directory.Exists(m_MethodFolder))
            {
              // Takes the text after the last backslash, so "C:\Methods\Assay.M" gives "Assay.M".
              // With no backslash, -1 + 1 = 0 and the whole string is kept.
              string processingMethodName = m_MethodFolder.Substring(m_MethodFolder.LastIndexOf("\\") + 1);
              m_CsImporter = new CsImport();

              // When the path has no dot, the suffix test starts at index 0. All text from that
              // index to the end of the path must equal the suffix.
              int index = m_MethodFolder.LastIndexOf('.') == -1 ? 0 : m_MethodFolder.LastIndexOf('.');
              if (string.Equals(m_MethodFolder.Substring(index), Resources.MethodDirectorySuffix, StringComparison.InvariantCultureIgnoreCase))
              {
                // We have a *.M folder directly
                processingMethod = new ProcessingMethod(processingMethodName, m_Sequence);
                // ImportQuantMethod must run first, because it fills MethodInfoVec, which
                // AddProcessingMethodData reads.
                m_CsImporter.ImportQuantMethod(m_MethodFolder);
                this.AddProcessingMethodData(processingMethod);
              }
              else
              {
                // The "\\" adds one backslash to the regex, which escapes the suffix's first
                // character so that it matches literally. The pattern then requires the directory
                // name to end with the suffix.
                string pattern = ".*\\" + Resources.MethodDirectorySuffix + "$";
                var projectFolder = new DirectoryInfo(m_MethodFolder);
                DirectoryInfo csMethodDirectory = projectFolder.EnumerateDirectories().FirstOrDefault(x => Regex.IsMatch(x.Name, pattern, RegexOptions.IgnoreCase));
                string csMethodFolder = csMethodDirectory == null ? null : csMethodDirectory.FullName;
                if (!string.IsNullOrEmpty(csMethodFolder))
                {
                  // The method is named after the project folder's last segment, not the matched
                  // subfolder, although AddProcessingMethodData later renames it.
                  processingMethod = new ProcessingMethod(processingMethodName, m_Sequence);
                  m_CsImporter.ImportQuantMethod(csMethodFolder);
                  this.AddProcessingMethodData(processingMethod);
                }
              }
            }
          }

          // A 1-based counter passed to each injection read, which follows the directory order
          // below.
          int itemsImported = 1;
          // LastInjectionVolume is static and shared by all SampleReader instances, so it is reset
          // here to keep a value left by an earlier import from carrying over.
          SampleReader.LastInjectionVolume = 0;
          List<IInjection> allInjections = new List<IInjection>();
          // Files are grouped by containing folder, so each folder is one injection. Folders are
          // read in path order, so A.D gets counter 1 and B.D gets counter 2.
          foreach (var grouping in m_FileList.GroupBy(y => y.DirectoryName).OrderBy(x => x.Key))
          {
            IEnumerable<FileInfo> files = grouping.ToList();
            SampleReader reader = new SampleReader();
            allInjections.Add(reader.ReadInjection(m_Sequence, files, itemsImported));
            itemsImported++;
          }

          // Injections are added in injection time order, not folder order. OrderBy buffers its
          // source when enumeration starts, so the Remove inside the loop does not disturb it.
          foreach (IInjection injection in allInjections.OrderBy(x => x.InjectTime.Value))
          {
            m_Sequence.Injections.Add(injection);
            // The processing method is attached before the commit, so the committed injection
            // carries it.
            injection.ProcessingMethod = processingMethod;
            CreateInterface(injection);
            allInjections.Remove(injection);
          }

          return m_Sequence;
        }
      }

      // Reached when the sequence already existed or the import type matched no branch above.
      return m_Sequence;
    }

    private void AddProcessingMethodData(ProcessingMethod processingMethod)
    {
      DetectionSetting detSetting;
      IComponent component;

      // Every method info is written into the same processingMethod. Each pass renames it, so the
      // last name wins, while settings and components from all of them accumulate.
      foreach (CsMethodInfo csMethod in m_CsImporter.MethodInfoVec)
      {
        processingMethod.Name = csMethod.Name;

        // Custom field definitions for the PeakWindow properties must exist before
        // PopulateCustomFields fills component values below.
        CustomFieldUtilities.CreateCustomFields<PeakWindow>(processingMethod.Components.CustomFieldCollection);

        foreach (CsDetectParameter csSetting in csMethod.detParVec)
        {
          detSetting = new DetectionSetting();
          // An empty signal name leaves the setting's channel at its default.
          if (!string.IsNullOrEmpty(csSetting.SignalName))
          {
            detSetting.Channel.Value = csSetting.SignalName;
          }

          // The code's string form is mapped to a detection parameter, and any code not listed
          // maps to UnknownEnumValue.
          detSetting.ParameterName = GetParameterType(csSetting.Code.ToString());
          // This is null for field types other than double, int and bool.
          detSetting.ParameterValue = GetParameterValue(csSetting.Val);
          detSetting.RetentionTime.Value = csSetting.Time;

          processingMethod.DetectionSettings.Add(detSetting);
        }

        foreach (PeakWindow csPeak in csMethod.peakTableInfo.PeakWindows)
        {
          component = processingMethod.Components.CreateComponent(csPeak.PeakName);
          component.ComponentType = ComponentType.Standard;
          // Each component applies to all channels, with an on-or-after retention window matched
          // by time only.
          component.Channel.Value = "All_Channels";
          component.Retention.Time.Value = csPeak.RetentionTime;
          component.Comment.Value = "Imported from CS";
          component.Window.Width.Value = csPeak.RetentionTimeWindow;
          component.Window.Interpretation = WindowInterpretation.OnOrAfter;
          component.Window.ComponentMatch = ComponentMatch.TimeOnly;
          component.ReferenceSpectrumSettings.ReferenceSpectrum = null;

          processingMethod.Components.Add(component);

          // Values are copied from the PeakWindow properties whose names match each custom field's
          // mapping name.
          CustomFieldUtilities.PopulateCustomFields<PeakWindow>(component.CustomFieldValues, csPeak);
        }
      }
    }

    /// <summary>
    /// Looks for a folder named after the file without its extension plus the method suffix, so
    /// file "Run1" with any extension is matched by "Run1" followed by the suffix.
    /// </summary>
    private DirectoryInfo FindMethodDirectory(string rootFileName)
    {
      var rootFile = new FileInfo(rootFileName);

      string searchPattern = Path.GetFileNameWithoutExtension(rootFile.Name) + Resources.MethodDirectorySuffix;

      // Check the default folder first
      DirectoryInfo result = null;
      // The configured method folder is searched first. A folder name of one character or less
      // skips it.
      if (!string.IsNullOrEmpty(m_MethodFolder) && m_MethodFolder.Length > 1)
      {
        var methodFolder = new DirectoryInfo(this.m_MethodFolder);
        if (!methodFolder.Exists)
        {
          // A configured folder that does not exist returns null at once, with no fallback to the
          // file's own folder.
          return null;
        }

        int index = m_MethodFolder.LastIndexOf('.') == -1 ? 0 : m_MethodFolder.LastIndexOf('.');
        // The same suffix test as in ReadSequence: a folder that itself ends with the suffix is
        // returned as it is.
        if (string.Equals(m_MethodFolder.Substring(index), Resources.MethodDirectorySuffix, StringComparison.InvariantCultureIgnoreCase))
        {
          // We have a *.M folder directly
          return methodFolder;
        }

        result = methodFolder.EnumerateDirectories().FirstOrDefault(x => x.Name.Equals(searchPattern, StringComparison.InvariantCultureIgnoreCase));
      }

      if (result == null)
      {
        // Fallback: a matching sibling folder next to the input file.
        result = rootFile.Directory.EnumerateDirectories().FirstOrDefault(x => x.Name.Equals(searchPattern, StringComparison.InvariantCultureIgnoreCase));
      }

      return result;
    }

    private void AddBatchData(string fileName)
    {
      ProcessingMethod procMethod = null;

      DirectoryInfo processingMethodFolder = FindMethodDirectory(fileName);
      if (processingMethodFolder != null)
      {
        //We need to parse the csMethod path for the importer. It is the parent folder.
        string csMethodFolder = processingMethodFolder.FullName.Remove(processingMethodFolder.FullName.LastIndexOf("\\"));
        m_CsImporter.strCsMethodPath = csMethodFolder;
      }

      if (m_ImportType == ImportType.Batch)
      {
        m_CsImporter.ImportBatches(fileName);
      }
      else if (m_ImportType == ImportType.Sequence)
      {
        m_CsImporter.ImportSequences(fileName);
      }

      // A processing method is made only if the importer loaded method info. Otherwise each
      // injection is read with a null method.
      if (m_CsImporter.MethodInfoVec.Any())
      {
        procMethod = new ProcessingMethod(m_Sequence.Name, m_Sequence);
        this.AddProcessingMethodData(procMethod);
      }

      // Injection custom fields for the CsSampleInfo properties are defined once, before any
      // sample is read.
      CustomFieldUtilities.CreateCustomFields<CsSampleInfo>(m_Sequence.Injections.CustomFields);

      foreach (CsSampleInfo csSample in m_CsImporter.SampleInfoVec)
      {
        SampleReader reader = new SampleReader();
        // Each sample gets a fresh reader, and its injection is committed as soon as it is read.
        CreateInterface(reader.ReadInjection(m_Sequence, procMethod, csSample));
      }
    }

    private void AddSampleData(string fileName)
    {
      ProcessingMethod procMethod = null;

      DirectoryInfo processingMethodFolder = FindMethodDirectory(fileName);
      if (processingMethodFolder != null)
      {
        //We need to parse the csMethod path for the importer. It is the parent folder.
        string csMethodFolder = processingMethodFolder.FullName.Remove(processingMethodFolder.FullName.LastIndexOf("\\"));
        m_CsImporter.strCsMethodPath = csMethodFolder;
      }

      // Same flow as AddBatchData, but reading an external sample list. Exceptions are not caught
      // here and reach the catch in ReadSequence.
      m_CsImporter.ImportExternalSampleLists(fileName);

      if (m_CsImporter.MethodInfoVec.Any())
      {
        procMethod = new ProcessingMethod(m_Sequence.Name, m_Sequence);
        this.AddProcessingMethodData(procMethod);
      }

      CustomFieldUtilities.CreateCustomFields<CsSampleInfo>(m_Sequence.Injections.CustomFields);

      foreach (CsSampleInfo csSample in m_CsImporter.SampleInfoVec)
      {
        SampleReader reader = new SampleReader();
        CreateInterface(reader.ReadInjection(m_Sequence, procMethod, csSample));
      }
    }

    /// <summary>
    /// Adds the spectra data to a library.
    /// </summary>
    /// <param name="fileName">Name of the file to be read</param>
    /// <returns>The Library</returns>
    public SpectraLibrary AddSpectraData(string fileName)
    {
      // Read the spectra library file
      m_CsImporter.ImportSpecLibs(fileName);

      // An empty result only raises a warning, and an empty library is still built and returned.
      if (m_CsImporter.LibSpectrumVec.Count == 0)
      {
        var importEvent = ImportEventArgs.GeneralWarning(Resources.WarningNoSpectraFound);
        ImportHelper.RaiseImportEvent(null, importEvent);
      }

      // If anything in the loop throws, ts.Complete is skipped and the scope is disposed
      // uncompleted.
      using (TransactionScope ts = new TransactionScope())
      {
        FileInfo file = new FileInfo(fileName);
        SpectraLibrary library = new SpectraLibrary(Path.GetFileNameWithoutExtension(file.Name));

        // Add all spectra in a loop
        foreach (CsLibSpectrum libSpec in m_CsImporter.LibSpectrumVec)
        {
          SpectrumCreationData spectrumCreationData = new SpectrumCreationData();
          spectrumCreationData.TimeUnit = "Min";
          spectrumCreationData.SignalAxisUnit = libSpec.Dimension;
          spectrumCreationData.Comment = libSpec.Comment;
          // Hundredths of a second become minutes, so 30000 / 6000 = 5.
          spectrumCreationData.RetentionTime = libSpec.RetentionTime / ChemStationReader.HundrethsOfSecondsInMinute;
          spectrumCreationData.SignalAxisQuantity = "1";
          spectrumCreationData.DetectorDevice = libSpec.DetectorName;
          spectrumCreationData.ScanAxisUnit = libSpec.XDimension;
          // The scan axis quantity is the number of data points, written as text.
          spectrumCreationData.ScanAxisQuantity = libSpec.DataPoints.Count().ToString();

          DataPointList dataPointList = new DataPointList();
          for (int i = 0; i < libSpec.DataPoints.Count(); i++)
          {
            DataPoint dataPoint = new DataPoint();
            // X is computed from the start value and step, then divided by 10. For example, a
            // start of 1900 and a step of 20 give (1900 + 3 * 20) / 10 = 196 at i = 3.
            dataPoint.X = ((libSpec.WavelengthMin + i * libSpec.GetWavelengthIncrementAsDouble()) / 10);
            dataPoint.Y = libSpec.DataPoints[i];
            dataPointList.Add(dataPoint);
          }

          LibrarySpectrum newSpec = new LibrarySpectrum(spectrumCreationData, dataPointList, libSpec.Name);
          newSpec.AcquisitionDate = libSpec.OpTime;
          newSpec.ExtractDate = libSpec.OpTime;
          newSpec.ExtractUser = libSpec.OpId;

          ILibrarySpectrum result;
          // A duplicate name is retried with the counter from 2 upward until it is unused. A third
          // "A" therefore skips the taken name for 2 and gets the one for 3.
          if (library.Spectra.TryGetValue(libSpec.Name, out result))
          {
            int appendCount = 2;
            string formattedName = string.Format(Resources.ResolveDuplicateSpectrumName, libSpec.Name, appendCount);
            while (library.Spectra.TryGetValue(formattedName, out result))
            {
              formattedName = string.Format(Resources.ResolveDuplicateSpectrumName, libSpec.Name, ++appendCount);
            }

            newSpec.Name = formattedName;
            library.Spectra.Add(newSpec);
          }
          else
          {
            library.Spectra.Add(newSpec);
          }
        }

        ts.Complete();
        return library;
      }
    }

    /// <summary>
    /// Gets the processing method contained within a CS report.
    /// </summary>
    /// <returns>The channel processing method</returns>
    public ProcessingMethod GetProcessingMethod()
    {
      // Builds a new processing method each call, from the quant method in the working file's
      // folder.
      ProcessingMethod procMethod = new ProcessingMethod();

      //We need to parse the csMethod path for the importer. It is the parent folder.
      m_CsImporter.ImportQuantMethod(m_WorkingFile.DirectoryName);

      this.AddProcessingMethodData(procMethod);

      // The title records the full path of the file the method was imported from.
      procMethod.Title.Value = Resources.ImportedMessage + " " + m_WorkingFile.FullName;

      return procMethod;
    }

    private void CreateInterface(IInjection injection)
    {
      // The import interface is disposed whether or not Commit succeeds.
      using (var injectionImport = injection.CreateImportInterface())
      {
        try
        {
          injectionImport.Commit();
        }
        catch (Exception e)
        {
          // A failed commit is reported as an import event rather than rethrown, so the remaining
          // injections are still processed.
          ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(e, false));
        }
      }
    }


    private DetectionParameterName GetParameterType(string csEventCode)
    {
      // Matches ChemStation event code strings exactly, including case.
      switch (csEventCode)
      {
        case "PAR_NOISE":
          return DetectionParameterName.PeakIdentificationMinimumPeakLevel;

        case "PAR_FILTER":
          return DetectionParameterName.PeakIntegrationDataRateSeconds;

        case "PAR_MINAREA":
          return DetectionParameterName.PeakIdentificationNoiseThreshold;

        case "PAR_MINHEIGHT":
          return DetectionParameterName.PeakIdentificationPeakSeparationThreshold;

        case "PAR_DET_SHOULDERS":
          return DetectionParameterName.PeakIdentificationDetectShoulders;

        case "PAR_BLLOCK":
          return DetectionParameterName.PeakIntegrationBaselineCorrection;
        case "PAR_VALVAL":
          return DetectionParameterName.PeakIdentificationPeakWidthThreshold;

        case "PAR_NOINTEG":
          return DetectionParameterName.PeakIdentificationMode;

        case "PAR_PEAKSTART":
          return DetectionParameterName.PeakIntegrationOnset;

        case "PAR_PEAKEND":
          return DetectionParameterName.PeakIntegrationSplitOffset;

        case "PAR_NEGDETFL":
          return DetectionParameterName.PeakIntegrationNegativePeaksAllowed;

        // Codes not listed above map to UnknownEnumValue rather than throwing.
        default:
          return DetectionParameterName.UnknownEnumValue;
      }
    }

    /// <summary>
    /// Converts a CSDB Field value into a string
    /// </summary>
    /// <param name="fieldValue">
    /// The field value.
    /// </param>
    /// <returns>
    /// The <see cref="string"/>.
    /// </returns>
    private string ReadFieldValue(CsDataReader.CDBFieldValue fieldValue)
    {
      // Time, double, int and bool fields are converted with ToString, and any other field type
      // gives an empty string.
      switch (fieldValue.Type)
      {
        case CsDataReader.CDBFieldValue.dbFieldTypeEN.dbFieldTime:
          return fieldValue.GetTime.ToString();

        case CsDataReader.CDBFieldValue.dbFieldTypeEN.dbFieldDouble:
          return fieldValue.GetDouble.ToString();

        case CsDataReader.CDBFieldValue.dbFieldTypeEN.dbFieldInt:
          return fieldValue.GetInt.ToString();

        case CsDataReader.CDBFieldValue.dbFieldTypeEN.dbFieldBool:
          return fieldValue.GetBool.ToString();

        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Converts a CSDB Field value into a numeric (null otherwise)
    /// </summary>
    /// <param name="fieldValue">
    /// The field value.
    /// </param>
    /// <returns>
    /// The numeric value, or null.
    /// </returns>
    private INumericValue GetParameterValue(CsDataReader.CDBFieldValue fieldValue)
    {
      // A bool becomes 1.0 or 0.0, and any type other than double, int or bool gives null.
      switch (fieldValue.Type)
      {
        case CsDataReader.CDBFieldValue.dbFieldTypeEN.dbFieldDouble:
          return new NumericValue() { Value = fieldValue.GetDouble };

        case CsDataReader.CDBFieldValue.dbFieldTypeEN.dbFieldInt:
          return new NumericValue() { Value = fieldValue.GetInt };

        case CsDataReader.CDBFieldValue.dbFieldTypeEN.dbFieldBool:
          return fieldValue.GetBool ? new NumericValue() { Value = 1.0 } : new NumericValue() { Value = 0.0 };

        default:
          return null;
      }
    }
  }
}
