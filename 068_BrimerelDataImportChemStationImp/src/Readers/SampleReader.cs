using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;

using Brimerel.DataImport.CsDataReader;
using Brimerel.DataImport.ChemStationImportPlugin.Properties;

namespace Brimerel.DataImport.ChemStationImportPlugin.Readers
{
  /// <summary>
  /// Reads ChemStation samples into injections: the sample name and run date of a data file's
  /// header, a signal for each signal file (*.ch, the channel named as the file), a 3D field for
  /// each spectra file (*.uv); a sample of a sample list with its list values.
  /// </summary>
  internal class SampleReader
  {
    private const string ChannelExtension = ".ch";
    private const string SpectraExtension = ".uv";

    /// <summary>
    /// The injection volume of the last sample read that gave one; a sample of a list that leaves
    /// the volume to the method gets it.
    /// </summary>
    internal static double LastInjectionVolume;

    /// <summary>An injection of the sequence (with the sequence's processing method) from one signal file.</summary>
    public IInjection ReadInjection(ISequence sequence, FileInfo channelFile)
    {
      var channel = new CsRawRead(channelFile.FullName);
      channel.Open();
      IInjection injection = CreateInjection(channel, Path.GetFileNameWithoutExtension(channelFile.Name));
      sequence.Injections.Add(injection);
      injection.ProcessingMethod = sequence.ProcessingMethods.Cast<IProcessingMethod>().FirstOrDefault();
      AddSignal(injection, channel);
      return injection;
    }

    /// <summary>
    /// An injection (not yet in the sequence) from the files of one data folder; named as the
    /// sample, or by its number in the import where the files name no sample.
    /// </summary>
    public IInjection ReadInjection(ISequence sequence, IEnumerable<FileInfo> files, int itemNumber)
    {
      List<CsRawRead> channels;
      List<CsRawRead3D> fields;
      Read(files, out channels, out fields);
      CsRawFile header = channels.Cast<CsRawFile>().Concat(fields).FirstOrDefault();
      IInjection injection = CreateInjection(header, string.Format(CultureInfo.CurrentCulture, Resources.DefaultInjectionName, itemNumber));
      channels.ForEach(channel => AddSignal(injection, channel));
      fields.ForEach(field => AddSpectralField(injection, field));
      return injection;
    }

    /// <summary>
    /// An injection of the sequence from a sample of a sample list, with its data where the
    /// sample names a data folder that exists.
    /// </summary>
    public IInjection ReadInjection(ISequence sequence, ProcessingMethod processingMethod, CsSampleInfo sample)
    {
      var injection = new Injection(DataItemArgumentTester.SanitiseItemName(sample.SampleName, ItemTypeId.Injection, "_"));
      sequence.Injections.Add(injection);
      injection.ProcessingMethod = processingMethod;
      if (sample.Vial != null)
        injection.Position.Value = sample.Vial;
      injection.Type.Value = (double)ToSampleType(sample.SampleType);
      if (sample.InjVolume.HasValue)
        LastInjectionVolume = sample.InjVolume.Value;
      if (LastInjectionVolume > 0)
        injection.InjectVolume.Value = LastInjectionVolume;
      if (sample.IstdAmount.HasValue)
        injection.IstdAmount.Value = sample.IstdAmount;
      if (sample.Dilution.HasValue)
        injection.DilutionFactor.Value = sample.Dilution;
      if (sample.SampleInfo != null)
        injection.Comment.Value = sample.SampleInfo;
      CustomFieldUtilities.PopulateCustomFields(injection.CustomFieldValues, sample);

      if (sample.DataFile != null && Directory.Exists(sample.DataFile))
      {
        List<CsRawRead> channels;
        List<CsRawRead3D> fields;
        Read(new DirectoryInfo(sample.DataFile).EnumerateFiles(), out channels, out fields);
        CsRawFile header = channels.Cast<CsRawFile>().Concat(fields).FirstOrDefault();
        if (header != null)
          SetRun(injection, header);
        channels.ForEach(channel => AddSignal(injection, channel));
        fields.ForEach(field => AddSpectralField(injection, field));
      }

      return injection;
    }

    /// <summary>An injection of the sequence (with the sequence's processing method) from one spectra file.</summary>
    public IInjection Get3DSpectra(CsRawRead3D spectra, ISequence sequence)
    {
      IInjection injection = CreateInjection(spectra, Path.GetFileNameWithoutExtension(spectra.FileName));
      sequence.Injections.Add(injection);
      injection.ProcessingMethod = sequence.ProcessingMethods.Cast<IProcessingMethod>().FirstOrDefault();
      AddSpectralField(injection, spectra);
      return injection;
    }

    private static void Read(IEnumerable<FileInfo> files, out List<CsRawRead> channels, out List<CsRawRead3D> fields)
    {
      var ordered = files.OrderBy(file => file.Name, StringComparer.OrdinalIgnoreCase).ToList();
      channels = ordered.Where(file => string.Equals(file.Extension, ChannelExtension, StringComparison.OrdinalIgnoreCase)).Select(file => new CsRawRead(file.FullName)).ToList();
      fields = ordered.Where(file => string.Equals(file.Extension, SpectraExtension, StringComparison.OrdinalIgnoreCase)).Select(file => new CsRawRead3D(file.FullName)).ToList();
      channels.ForEach(channel => channel.Open());
      fields.ForEach(field => field.Open());
    }

    private static IInjection CreateInjection(CsRawFile header, string defaultName)
    {
      string name = header == null || string.IsNullOrEmpty(header.SampleName) ? defaultName : header.SampleName;
      var injection = new Injection(DataItemArgumentTester.SanitiseItemName(name, ItemTypeId.Injection, "_"));
      if (header != null)
        SetRun(injection, header);
      return injection;
    }

    private static void SetRun(IInjection injection, CsRawFile header)
    {
      if (header.RunDate.HasValue)
        injection.InjectTime.Value = new DateTimeOffset(header.RunDate.Value);
      injection.Status.Value = (double)InjectionStatus.Finished;
    }

    private static SampleType ToSampleType(string sampleType)
    {
      switch ((sampleType ?? string.Empty).Trim().ToLowerInvariant())
      {
        case "calibration":
          return SampleType.Standard;
        case "blank":
          return SampleType.Blank;
        case "control":
        case "control sample":
          return SampleType.Validation;
        case "spike":
          return SampleType.Spiked;
        default:
          return SampleType.Unknown;
      }
    }

    private static void AddSignal(IInjection injection, CsRawRead channel)
    {
      var points = new DataPointList(channel.Values.Length);
      for (int i = 0; i < channel.Values.Length; i++)
        points.Add(new DataPoint(channel.Times[i], channel.Values[i]));

      var metadata = new SignalMetadata
      {
        ChannelName = DataItemArgumentTester.SanitiseItemName(Path.GetFileNameWithoutExtension(channel.FileName), ItemTypeId.Signal, "_"),
        Label = channel.SignalName,
        TimeAxis = new Axis(Resources.Axis_Unit_Minutes, Resources.Axis_Label_Time),
        SignalAxis = new Axis(channel.Unit, Resources.Axis_Label_Signal),
        User = channel.Operator,
        DetectorDevice = Path.GetFileNameWithoutExtension(channel.FileName),
        DriverId = Resources.DriverId,
        IsFinished = true,
        IsContinuous = true,
      };
      new Signal(new NativeSignalReader(points, metadata), injection);
    }

    private static void AddSpectralField(IInjection injection, CsRawRead3D spectra)
    {
      var metadata = new SpectralFieldMetadata
      {
        Name = DataItemArgumentTester.SanitiseItemName(Path.GetFileNameWithoutExtension(spectra.FileName), ItemTypeId.SpectralField, "_"),
        ScanAxis = new Axis(Resources.Axis_Unit_Nanometers, Resources.Axis_Label_Wavelength),
        SignalAxis = new Axis(spectra.Unit, Resources.Axis_Label_Absorbance),
        TimeAxis = new Axis(Resources.Axis_Unit_Minutes, Resources.Axis_Label_Time),
        DetectorDevice = Path.GetFileNameWithoutExtension(spectra.FileName),
        DriverId = Resources.DriverId,
        IsFinished = true,
        IsTimeContinuous = true,
      };

      var writer = new SpectralFieldWriter(metadata, DataItem.CommonMinimumTypeVersion, null);
      foreach (CsSpectrum spectrum in spectra.Spectra)
      {
        var points = new DataPointList(spectrum.Values.Length);
        for (int i = 0; i < spectrum.Values.Length; i++)
          points.Add(new DataPoint(spectrum.Wavelengths[i], spectrum.Values[i]));
        writer.AppendSpectrum(points, new SpectrumMetadata(spectrum.Time));
      }

      new SpectralField(writer, injection);
    }
  }
}
