namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
  /// <summary>
  /// Scope state of a chromatogram, which decides how the model may be accessed.
  /// </summary>
  internal enum ChromatogramState
  {
    Initialized,    // Default: read values from model

    Initializing,   // Called from Initialize: prepare model,

    Updating,       // Called from Update: readonly access to model
  }
}
