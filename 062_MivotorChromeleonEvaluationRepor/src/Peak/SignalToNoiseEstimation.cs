

/*
 * Holds a signal-to-noise result: the noise window and its point count, signal, noise, slope and
 * offset.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
  class SignalToNoiseEstimation
  {
    public double NoiseStartTime { get; set; }
    public double NoiseEndTime { get; set; }
    public int NoiseNumPoints { get; set; }
    public double Signal { get; set; }
    public double Noise { get; set; }
    /// <summary>
    /// Computed on each read, for example 50 / 2 gives 25.
    /// </summary>
    public double Ratio { get { return Signal / Noise; } }
    public double Slope { get; set; }
    public double Offset { get; set; }
  }
}
