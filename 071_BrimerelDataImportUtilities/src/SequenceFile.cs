using System;
using System.IO;

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// Details of one sequence file. Every property is settable and stays null or false until set.
  /// </summary>
  public class SequenceFile
  {
    public SequenceFile()
    {
    }

    /// <summary>
    /// Name of the sequence
    /// </summary>
    public string SequenceName { get; set; }
    /// <summary>
    /// File info of xml file
    /// </summary>
    public FileInfo SequenceFileInfo { get; set; }
    
    /// <summary>
    /// Destination of sequence file
    /// </summary>
    public Uri Destination { get; set; }

    /// <summary>
    /// Indicate the sequence is written by full mode or not
    /// </summary>
    public bool FullSequence { get; set; }

    /// <summary>
    /// Method folder of sequence if any
    /// </summary>
    public string MethodFolder { get; set; }
  }
}
