/*
 * Orders frames by evaluating one report formula against each frame and comparing the two
 * resulting report values. One context bound to the injection is kept and reused. Each evaluation
 * first writes the frame into that context, so every comparison changes this shared state.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
  using Frame = Brimerel.Chromeleon.SieveData.Frame;

  internal class FrameComparer : IComparer<Frame>
  {
    private readonly FrameTableContext m_ReportContext;
    private readonly ReportFormula m_SortFormula;

    public FrameComparer (IInjection injection, string sortFormulaText)
    {
      // Empty text is rejected the same as null, and both throw ArgumentNullException.
      if (String.IsNullOrEmpty (sortFormulaText))
      {
        throw new ArgumentNullException ("sortFormulaText");
      }

      m_ReportContext = new FrameTableContext (null) {Injection = injection};
      m_SortFormula = new ReportFormula (sortFormulaText);
    }

    private ReportValue GetReportValue (Frame frame)
    {
      // This overwrites whatever frame the previous evaluation left in the shared context.
      m_ReportContext.Frame = frame;
      ReportValue value = m_SortFormula.ComputeResult (m_ReportContext);
      return value;
    }

    public int Compare (Frame frame1, Frame frame2)
    {
      if (Object.ReferenceEquals (frame1, frame2))
      {
        // Same reference, like when comparing null's or comparing an element to itself.
        return 0;
      }

      // A null frame sorts before any non-null frame.
      if (frame1 == null)
      {
        return -1;
      }

      if (frame2 == null)
      {
        return 1;
      }

      ReportValue value1 = GetReportValue (frame1);
      ReportValue value2 = GetReportValue (frame2);

      // Both frames are evaluated on every call, so sorting n frames computes the formula about
      // twice per comparison.
      return ReportValue.Compare(value1, value2);
    }
  }
}
