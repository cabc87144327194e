/*
 * Holds the formatting options for text reports: section header text, indentation step, name-value
 * separator and the Localize switch. The setters reject a negative indent, a null prefix or
 * suffix, and a null or empty separator. Localize also drives the culture and number format
 * properties that TextReportWriter and the formatting helpers use, choosing between the current
 * and the invariant culture.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports
{
  public class TextReportSettings
  {
    private string m_SectionPrefix;
    private string m_SectionSuffix;
    private bool m_Localized;
    private int m_IndentOffset;
    private string m_NameValueSeparator;

    /// <summary>
    /// The defaults give headers like "---- Name ----", two spaces per nesting level, "Name: value"
    /// pairs and localized output.
    /// </summary>
    public TextReportSettings()
    {
      SectionPrefix = "---- ";
      SectionSuffix = " ----";
      IndentOffset = 2;
      Localize = true;
      NameValueSeparator = ": ";
    }

    public bool Localize
    {
      get
      {
       return m_Localized;
      }
      set
      {
        this.m_Localized = value;
      }
    }

    public int IndentOffset
    {
      get
      {
        return m_IndentOffset;
      }
      set
      {
        if (value < 0)
          throw new ArgumentException("Must not be less than zero.");
        this.m_IndentOffset = value;
      }
    }

    public string NameValueSeparator
    {
      get
      {
        return m_NameValueSeparator;
      }
      set
      {
        if (string.IsNullOrEmpty(value))
          throw new ArgumentException("Must not be null or empty.");
        this.m_NameValueSeparator = value;
      }
    }

    public string SectionPrefix
    {
      get
      {
        return m_SectionPrefix;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException();
        this.m_SectionPrefix = value;
      }
    }

    public string SectionSuffix
    {
      get
      {
       return m_SectionSuffix;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException();
        this.m_SectionSuffix = value;
      }
    }

    internal NumberFormatInfo NumberFormat
    {
      get
      {
        // Read on each use, so the current variant follows the thread culture at the moment of the
        // call, which TextReportWriter sets from Culture while a report runs.
        return this.Localize ? NumberFormatInfo.CurrentInfo : NumberFormatInfo.InvariantInfo;
      }
    }

    internal CultureInfo UICulture
    {
      get
      {
        return Localize ? CultureInfo.CurrentUICulture : CultureInfo.InvariantCulture;
      }
    }

    internal CultureInfo Culture
    {
      get
      {
        return Localize ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;
      }
    }
  }
}
