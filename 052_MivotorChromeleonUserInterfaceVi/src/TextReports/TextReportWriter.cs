/*
 * Runs one report against a writer, with the thread cultures taken from the settings. It switches
 * the thread's UI culture and culture to the settings' values only when they differ by reference.
 * The saved values are restored in finally, so culture-dependent formatting and resource lookups
 * inside the report follow Localize. The caller's thread cultures are put back even if the report
 * throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports
{
  public static class TextReportWriter
  {
    public static void WriteReport(TextWriter writer, TextReportSettings settings, ITextReport reportable)
    {
      // Any null argument throws ArgumentNullException without naming the parameter.
      if (writer == null || settings == null || reportable == null)
        throw new ArgumentNullException();

      CultureInfo previousUICulture = Thread.CurrentThread.CurrentUICulture;
      CultureInfo uiCulture = settings.UICulture;

      CultureInfo previousCulture = Thread.CurrentThread.CurrentCulture;
      CultureInfo culture = settings.Culture;

      try
      {
        TextReportTarget target = new TextReportTarget(writer, settings);

        if (!object.ReferenceEquals(uiCulture, previousUICulture))
          Thread.CurrentThread.CurrentUICulture = uiCulture;

        if (!object.ReferenceEquals(culture, previousCulture))
          Thread.CurrentThread.CurrentCulture = culture;

        reportable.WriteReport(target);
      }
      finally
      {
        if (!object.ReferenceEquals(uiCulture, previousUICulture))
          Thread.CurrentThread.CurrentUICulture = previousUICulture;

        if (!object.ReferenceEquals(culture, previousCulture))
          Thread.CurrentThread.CurrentCulture = previousCulture;
      }
    }
  }
}
