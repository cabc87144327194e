namespace Brimerel.DataImport.ChemStationImportPlugin
{
  /// <summary>What a ChemStation import reads, by the extension of the file chosen (several files: <see cref="MultiFile"/>).</summary>
  internal enum ImportType
  {
    Unknown,

    /// <summary>A signal file (*.ch).</summary>
    Channel,

    /// <summary>A data analysis method (*.reg).</summary>
    DataMethod,

    /// <summary>A spectral library (*.uvl).</summary>
    Spectra,

    /// <summary>A sample list (*.csv).</summary>
    SampleList,

    /// <summary>A spectra file (*.uv).</summary>
    Spectra3D,

    /// <summary>A batch (*.b).</summary>
    Batch,

    /// <summary>A sequence (*.s).</summary>
    Sequence,

    /// <summary>The files of one or more data folders (*.D).</summary>
    MultiFile,
  }
}
