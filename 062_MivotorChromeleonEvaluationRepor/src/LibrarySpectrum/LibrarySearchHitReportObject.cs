/*
 * Report object that exposes a spectral library search hit. GetValue resolves a few hit-specific
 * identifiers itself: match factor, library name, the library and sequence records, the injection
 * record and the acquisition step. Every other identifier goes to a LibrarySpectrumReportObject
 * built once in the constructor for the hit's library spectrum.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySearchHit;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SpectraLibrary;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum
{
	public class LibrarySearchHitReportObject : ReportObjectBase
	{
		private ISpectralLibrarySearchHit m_hitSpectrum;
		private LibrarySpectrumReportObject m_libSpectrumReportObject;
      private readonly ICustomFormulaSource m_CustomFormulaSource;
      private readonly IInjectionQueryDataItem m_Query;

		public LibrarySearchHitReportObject(ISpectralLibrarySearchHit hitSpectrum, IInjectionQueryDataItem query, ICustomFormulaSource source)
		{
			m_hitSpectrum = hitSpectrum;
         m_CustomFormulaSource = source;
         m_Query = query;

         // Dereferences hitSpectrum, so a null hit throws here. The inner object shares the query
         // and the formula source.
         m_libSpectrumReportObject = new LibrarySpectrumReportObject(hitSpectrum.LibrarySpectrum, query, m_CustomFormulaSource);
		}

		public ISpectralLibrarySearchHit HitSpectrum
		{
			get
			{
				return m_hitSpectrum;
			}
		}

		/// <summary>
		/// Returns the shared neutral description; ImportedLibSrchHitRptObject overrides this with
		/// one built per injection.
		/// </summary>
		public override IReportObjectDescription Description
		{
			get
			{
				return LibrarySearchHitReportCategory.NeutralInstance;
			}
		}

		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
         // The identifier passes through the neutral category's GetIdCaseInsensitively before the
         // switch, and the case labels compare its result exactly.
         LibrarySearchHitReportCategory category = LibrarySearchHitReportCategory.NeutralInstance as LibrarySearchHitReportCategory;
			switch (category.GetIdCaseInsensitively(identifier))
			{
				case "match":
					return new ReportValue(HitSpectrum.MatchFactor);
            // Both spellings read the name of the library spectrum's parent.
            case "lib_name":
            case "libName":
					return new ReportValue(HitSpectrum.LibrarySpectrum.Parent.Name);
				case "specLib":
					return ComputeLibraryRecord();
				case "sequence":
					return ComputeSequenceHeaderRecord();
            case "sample":
               return ComputeInjectionRecord(arguments);
            case "acqStep":
               return ComputeAcquisitionStep();
				default:
					return m_libSpectrumReportObject.GetValue(identifier, arguments);
			}
		}

      /// <summary>
      /// Reports the library spectrum's StepMax as the acquisition step; a null spectrum yields a
      /// can't-compute error naming acqStep.
      /// </summary>
      private ReportValue ComputeAcquisitionStep()
      {
         var librarySpectrum = HitSpectrum.LibrarySpectrum;
         if (librarySpectrum != null)
         {
            double step = librarySpectrum.StepMax;
            return new ReportValue(step);
         }
         else
         {
            return ReportUtilities.CantComputeError("acqStep");
         }
      }

		private ReportValue ComputeLibraryRecord()
		{
			// The parent must be an ISpectraLibrary. Any other parent, or a null parent, gives an
			// error value rather than an exception.
			ISpectraLibrary library = HitSpectrum.LibrarySpectrum.Parent as ISpectraLibrary;
			if( library == null )
				return ReportUtilities.Error(LibrarySearchHitResources.Error_NoSpectraLibrary);
			SpecLibRepObject lob = new SpecLibRepObject(library);
			return new ReportValue(lob);
		}

		private ReportValue ComputeSequenceHeaderRecord()
		{
			// A spectrum with no sequence yields an error value; otherwise the sequence is wrapped
			// as a nested report object.
			ISequence sequence = HitSpectrum.LibrarySpectrum.Sequence;
			if( sequence == null )
				return ReportUtilities.Error(LibrarySearchHitResources.Error_SequenceNotFound);
			Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence.SequenceReportObject lob = new Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence.SequenceReportObject(sequence);
			return new ReportValue(lob);
		}

      /// <summary>
      /// Builds a new library spectrum object with the same spectrum, query and formula source as
      /// the constructor's. It then asks that object for "injection", forwarding the arguments.
      /// </summary>
      private ReportValue ComputeInjectionRecord(IReportVariableArguments arguments)
      {
         var libSpectrum = new LibrarySpectrumReportObject(HitSpectrum.LibrarySpectrum, m_Query, m_CustomFormulaSource);
         return libSpectrum.GetValue("injection", arguments);
      }
	}
}
