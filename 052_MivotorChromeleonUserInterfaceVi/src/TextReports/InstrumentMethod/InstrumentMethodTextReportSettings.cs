/*
 * Holds the options for instrument method text reports: which sections to include, the time column
 * width, and the prefix for script comments. The setters reject a negative width with
 * ArgumentException and a null prefix with ArgumentNullException.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
  public class InstrumentMethodTextReportSettings
  {
    private int m_TimeColumnWidth;
    private InstrumentMethodReportComponents m_Components;
    private string m_CommentPrefix;

    public InstrumentMethodTextReportSettings()
    {
      // Components is assigned again at the end of the constructor. The effective default is
      // Overview, Script and OtherDataBlocks, so StartupShutdown is off unless a caller adds it.
      Components = InstrumentMethodReportComponents.All;
      TimeColumnWidth = 12;
      // The prefix is the overview comment caption followed by ": ".
      ScriptCommentPrefix = Resources.InstrumentMethodOverviewComment + ": ";
      Components = InstrumentMethodReportComponents.Overview |
        InstrumentMethodReportComponents.Script |
        InstrumentMethodReportComponents.OtherDataBlocks;
    }

    public InstrumentMethodReportComponents Components
    {
      get { return m_Components; }
      set { m_Components = value; }
    }

    public int TimeColumnWidth
    {
      get { return m_TimeColumnWidth; }
      set
      {
        // Zero is accepted; only negative widths throw.
        if (value < 0)
        {
          throw new ArgumentException("TimeColumnWidth must be equal or greater than zero.");
        }
        m_TimeColumnWidth = value;
      }
    }

    public string ScriptCommentPrefix
    {
      get { return m_CommentPrefix; }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException();
        }
        m_CommentPrefix = value;
      }
    }
  }
}
