namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
  /// <summary>
  /// Interface for generic access to signal data types of different value type
  /// </summary>

  public interface ISignal
  {
    /// <summary>
    /// One value at a time floatingpoint only
    /// </summary>
    /// <returns>inclines natural order</returns>
    double DoubleAt(double time);
  }

  /// <summary>
  /// Interface for access to signal data types 
  /// </summary>

  public interface ISignal<T> : ISignal
  {
    /// <summary>
    /// One value at a time.
    /// </summary>
    /// <returns>inclines natural order</returns>
    T At(double time);
  }
}
