/*
 * Holds the writer state shared by a report target and every subtarget created from it: the
 * TextWriter, the settings, the flag for the first line and a cache of indentation strings.
 * Because subtargets share one context, the first line break is skipped once for the whole report,
 * not once per target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

using StringDictionary = System.Collections.Generic.Dictionary<int,string>;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports
{
  internal class TextReportContext
  {
    private readonly TextWriter m_Writer;
    private bool m_IsReportBegin = true;
    private readonly StringDictionary m_IndentStringCache;
    internal TextReportContext(TextWriter writer, TextReportSettings options)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");
      if (options == null)
        throw new ArgumentNullException("options");
      m_Writer = writer;
      Settings = options;
      m_IndentStringCache = new StringDictionary();
    }
    public TextReportSettings Settings { get; private set; }
    public void WriteLine()
    {
      if (m_IsReportBegin)
      {
        // Just skip the line upon the very first new line.
        m_IsReportBegin = false;
        return;
      }
      m_Writer.WriteLine();
    }
    public void Write(string text)
    {
      m_Writer.Write(text);
    }
    /// <summary>
    /// Builds a string of indentLength spaces once per length and reuses it afterwards. A negative
    /// length throws from the string constructor before anything is cached.
    /// </summary>
    public string GetIndentString(int indentLength)
    {
      string indentString;
      if (!m_IndentStringCache.TryGetValue(indentLength, out indentString))
      {
        indentString = new string(' ', indentLength);
        m_IndentStringCache.Add(indentLength, indentString);
      }
      return indentString;
    }
  }
}
