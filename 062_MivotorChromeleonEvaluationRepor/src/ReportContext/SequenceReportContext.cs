/*
 * Gives report formulas a context at sequence level. Its description offers the general and global
 * function categories, plus the sequence category when a sequence exists or the caller asks for
 * it. GetValue turns those identifiers into report objects. The description is built lazily and
 * cached until UpdateDescription clears it.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.InstrumentMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Procedure;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
  public class SequenceReportContext : ReportObjectBase, ISequenceReportContext, IDynamicReportObject, IReportObject
  {
    private readonly ISequence m_Sequence;
    private IReportObjectDescription m_Description;
    /// <summary>
    /// This flag is set only by the bool constructor, so it stays false for the other two
    /// constructors.
    /// </summary>
    private readonly bool m_OfferSequenceCategory;

    /// <summary>
    /// this(null) binds to the ISequence constructor, because null can't convert to bool. The
    /// sequence stays null, and the flag alone decides whether 'seq' is offered.
    /// </summary>
    public SequenceReportContext(bool offerSequenceCategory)
      : this(null)
    {
      this.m_OfferSequenceCategory = offerSequenceCategory;
    }

    public SequenceReportContext()
      : this(null)
    {
    }

    public SequenceReportContext(ISequence sequence)
    {
      this.m_Sequence = sequence;
    }

    /// <summary>
    /// The description is built on first read and reused after that. UpdateDescription drops it so
    /// that the next read rebuilds it.
    /// </summary>
    public override IReportObjectDescription Description
    {
      get
      {
        if (this.m_Description == null)
          this.m_Description = this.CreateReportDescription(this.m_Sequence);
        return this.m_Description;
      }
    }

    public void UpdateDescription()
    {
      this.m_Description = null;
    }

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // 'seq' and 'gen' are matched without regard to case, but TryGetValue gets the identifier as
      // written. 'seq' is answered whether or not the description lists it, and it wraps a
      // sequence that may be null.
      string str = identifier.ToLower();
      ReportValue reportValue;
      switch (str)
      {
        case "seq":
          return new ReportValue(new SequenceReportObject(this.m_Sequence));
        case "gen":
          return new ReportValue(new GeneralReportObject());
        default:
          reportValue = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
          break;
      }
      // When global functions give no match, the result is a ReportValue holding
      // UnknownReportVariableException, not a thrown exception.
      return reportValue ?? new ReportValue(new UnknownReportVariableException(identifier));
    }

    private IReportObjectDescription CreateReportDescription(ISequence sequence)
    {
      ReportObjectDescription objectDescription = new ReportObjectDescription();
      ReportObjectDescriptionExtensions.AddGeneralCategory(objectDescription);
      // With the parameterless constructor, or the ISequence constructor given null, a missing
      // sequence drops 'seq'. With new SequenceReportContext(true), 'seq' is offered for a null
      // sequence.
      if (sequence != null || this.m_OfferSequenceCategory)
        ReportObjectDescriptionExtensions.AddSequenceCategory(objectDescription, sequence);
      ReportObjectDescriptionExtensions.AddGlobalFunctionsCategory(objectDescription);
      return objectDescription;
    }
  }
}
