using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
  /// <summary>
  /// Represents the customized setting for the time spectra.
  /// </summary>
  public class TimeSpectraList : List<TimeSpectrumDescription>
  {
    /// <summary>
    /// The unique id of this context data.
    /// </summary>
    public const string ID = "OtherContextData.TimeSpectraList";

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpectraList"/> class.
    /// </summary>
    public TimeSpectraList() : base() { }
  }
}
