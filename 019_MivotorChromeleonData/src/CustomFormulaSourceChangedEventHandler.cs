using System;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Represents the method that will handle the CustomFormulaSourceChanged event of an component identification.
  /// </summary>
  /// <param name="sender">The snippet.</param>
  /// <param name="e">A CustomFormulaSourceChangedEventArgs that contains the event data.</param>
  public delegate void CustomFormulaSourceChangedEventHandler(Object sender, CustomFormulaSourceChangedEventArgs e);
}
