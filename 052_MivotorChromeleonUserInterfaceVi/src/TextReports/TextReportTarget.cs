/*
 * Tracks the writing position for one indentation level of a text report and forwards text to the
 * shared TextReportContext. Lines open lazily: BeginLine only marks that a new line is due.
 * PrepareWrite emits the line break and the indentation when text is actually written, so a
 * BeginLine with no write after it leaves no empty line. Subtargets share the context and settings
 * of the target that created them, but each keeps its own Position, new-line flag and indentation.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.Common.Symbols.Expressions;
using Mivotor.Chromeleon.Common.DataTypes;
using System.IO;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports
{
  public class TextReportTarget
  {
    /// <summary>
    /// Both CR and LF count as line breaks. Because empty entries are removed when splitting, a
    /// CRLF pair does not produce a blank line.
    /// </summary>
    private static readonly char[] m_LineSeparators = new[] { '\r', '\n' };

    private readonly TextReportContext m_Context;
    private bool m_IsNewLine = true;

    internal TextReportTarget(TextWriter writer, TextReportSettings options)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");
      if (options == null)
        throw new ArgumentNullException("options");
      m_Context = new TextReportContext(writer, options);
      IndentPosition = 0;
      Position = 0;
    }

    private TextReportTarget(TextReportContext context, int indentation)
    {
      if (context == null)
        throw new ArgumentNullException("context");
      m_Context = context;
      IndentPosition = indentation;
      Position = 0;
    }

    #region Methods
    #region Public

    public TextReportTarget CreateSubtarget()
    {
      // Goes one IndentOffset deeper; for example, indentation 2 with offset 2 gives 4.
      return new TextReportTarget(m_Context, IndentPosition + this.Settings.IndentOffset);
    }

    public TextReportTarget CreateSubtargetNoIndent()
    {
      return new TextReportTarget(m_Context, IndentPosition);
    }

    public TextReportTarget CreateSubtargetWithIndent(int indent)
    {
      // Adds the given number of columns, such as a time column width, on top of the current
      // indentation; a negative value throws.
      if (indent < 0)
        throw new ArgumentException("Indent must be greater or equal than zero");

      return new TextReportTarget(m_Context, IndentPosition + indent);
    }

    #endregion Public

    #region Section Writing
    public void WriteSectionHeader(string header)
    {
      this.BeginLine();
      this.Write(this.Settings.SectionPrefix);
      this.Write(header);
      this.Write(this.Settings.SectionSuffix);
    }

    #endregion Section Writing

    #region Text Writing

    public void Write(int position, string text)
    {
      this.MoveTo(position);
      this.Write(text);
    }

    public void MoveTo(int position)
    {
      // Opens any pending line first, so the padding lands after the indentation. Position is
      // measured from the indentation, and when it is already at or past the target column no
      // spaces are written.
      this.PrepareWrite();
      int numberOfSpaces = position - this.Position;
      if (numberOfSpaces > 0)
        this.Write(new string(' ', numberOfSpaces));
    }

    public void BeginLine()
    {
      m_IsNewLine = true;
      this.Position = 0;
    }

    public void Write(string text)
    {
      // Null or empty text is ignored and does not open a pending line.
      if (string.IsNullOrEmpty(text))
        return;

      PrepareWrite();
      m_Context.Write(text);
      this.Position += text.Length;
    }
    #endregion Text Writing

    #region Composite Text Writing

    public void WritePropertyLine(string name, string value)
    {
      BeginLine();
      Write(name);
      WriteNameValueSeparator();
      WriteEndLine(value);
    }

    public void WriteNameValueSeparator()
    {
      this.Write(Settings.NameValueSeparator);
    }

    /// <summary>
    /// Text without line breaks is written as is. Otherwise empty lines are dropped, and each line
    /// after the first starts on a new line padded to the Position where the first line began.
    /// Example: at Position 6, "a\r\nb" writes "a", then "b" on a new line at column 6. Text made
    /// only of line breaks writes nothing.
    /// </summary>
    public void WriteEndLine(string value)
    {
      if (IsMultilineText(value))
      {
        string[] lines = value.Split(m_LineSeparators, StringSplitOptions.RemoveEmptyEntries);
        if (lines.Length == 1)
          Write(lines[0]);
        else if (lines.Length > 1)
        {
          int position = Position;
          Write(lines[0]);
          for (int i = 1; i < lines.Length; i++)
          {
            BeginLine();
            MoveTo(position);
            Write(lines[i]);
          }
        }
      }
      else
        Write(value);
    }

    #endregion Composite Text Writing

    private bool IsMultilineText(string text)
    {
      return text.Any(c => c == '\n' || c == '\r');
    }

    private void PrepareWrite()
    {
      if (!m_IsNewLine) return;
      m_Context.WriteLine();

      // The indentation is written straight to the context, so it is not counted in Position.
      string indent = m_Context.GetIndentString(IndentPosition);
      m_Context.Write(indent);

      m_IsNewLine = false;
    }

    #endregion Methods

    #region Properties
    public int IndentPosition { get; set; }
    public int Position { get; private set; }

    public TextReportSettings Settings
    {
      get { return m_Context.Settings; }
    }
    #endregion Properties
  }
}
