/*
 * LibrarySpectrumReportObject answers report-formula variable lookups for one library spectrum.
 * GetValue first resolves the identifier, ignoring case, to the canonical id held by
 * LibrarySpectrumReportCategory. It then maps that id to a value: a spectrum property, a nested
 * report object (injection, time, spectrum data) or a name taken from the original injection. The
 * query and custom formula source are only kept so they can be handed to nested
 * InjectionReportObject instances.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula.Categories;
using System.IO;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities.Memoization;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.RawData;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum
{
	public class LibrarySpectrumReportObject : ReportObjectBase
	{
		private ILibrarySpectrum m_LibSpectrum;
		private readonly ICustomFormulaSource m_CustomFormulaSource;
		private readonly IInjectionQueryDataItem m_Query;

		public LibrarySpectrumReportObject(ILibrarySpectrum libSpectrum, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			m_LibSpectrum = libSpectrum;
			m_CustomFormulaSource = customFormulaSource;
			m_Query = query;
		}

		public ILibrarySpectrum LibrarySpectrum
		{
			get { return m_LibSpectrum; }
		}

		public override IReportObjectDescription Description
		{
			get { return LibrarySpectrumReportCategory.NeutralInstance; }
		}

		/// <summary>
		/// Returns an error value, not an exception, when there is no spectrum. Identifiers the
		/// category does not know, and known ids with no case here, end in UnknownVariableError.
		/// </summary>
		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{	
			if (m_LibSpectrum == null)
				return new ReportValue(new FormulaEvaluationException(LibrarySpectrumVariableResources.ERR_NO_LIBRARY_SPECTRUM));

			LibrarySpectrumReportCategory category = LibrarySpectrumReportCategory.NeutralInstance as LibrarySpectrumReportCategory;
			// The switch compares with exact case, so the identifier must first be turned into the
			// category's canonical spelling; a null result means the category does not know the
			// identifier.
			string id = category.GetIdCaseInsensitively(identifier);
			if (id != null)
			{
				switch (id)
				{
					case "name":
						return new ReportValue(LibrarySpectrum.Title);
					case "nExtrema":
						return ReportUtilities.ToReportValue(LibrarySpectrum.ExtremumCount);
					case "solvent":
					case "solvents":
						return new ReportValue(LibrarySpectrum.SolventComposition);
					case "comment":
						return new ReportValue(LibrarySpectrum.Comment);
					case "smp":
					case "injection":
						// The nested injection object shares this object's query and custom
						// formula source, so formulas evaluated through it see the same context.
						return new ReportValue(new InjectionReportObject(LibrarySpectrum.OriginalInjection, m_Query, m_CustomFormulaSource, null));
					case "injUrl":
						if (LibrarySpectrum.OriginalInjectionUrl == null)
							return new ReportValue(new FormulaEvaluationException());
						return new ReportValue(LibrarySpectrum.OriginalInjectionUrl.ToString());
					case "acqTime":
					case "injTime":
						return new ReportValue( new TimeReportObject(LibrarySpectrum.AcquisitionDate, false));
					case "timebase":
					case "instrument":
						return new ReportValue(LibrarySpectrum.Instrument);
					case "program":
					case "instMethod":
						return new ReportValue(LibrarySpectrum.InstrumentMethodName);
					case "specData":
						return SpectrumReportObject.CreateFromArgumentList(this.LibrarySpectrum, arguments).ToReportValue();
					case "retention_time":
					case "retTime":
						return new ReportValue(LibrarySpectrum.RetentionTime);
					case "wlMin":
						return new ReportValue(LibrarySpectrum.ScanAxis.Min);
					case "wlMax":
						return new ReportValue(LibrarySpectrum.ScanAxis.Max);
					case "wlResolution":
						// Spacing between adjacent points of the scan axis: for example, Min 200
						// and Max 400 over 201 points gives 200 / 200 = 1.
						return new ReportValue((LibrarySpectrum.ScanAxis.Max - LibrarySpectrum.ScanAxis.Min)/(LibrarySpectrum.Count - 1));
					case "detectorName":
					case "detName":
						return new ReportValue(LibrarySpectrum.DetectorDevice);
					case "detectorSerNo":
					case "detSerNo":
						return new ReportValue(LibrarySpectrum.DetectorSerialNumber);
					case "extrTime":
						return new ReportValue(new TimeReportObject(LibrarySpectrum.ExtractDate, false));
					case "operator":
					case "extrUser":
						return new ReportValue(LibrarySpectrum.ExtractUser);
					case "ri":
					case "retIndex":
						return ReportUtilities.ToReportValue(LibrarySpectrum.RetentionIndex);
					case "ki":
					case "kovatsIndex":
						return ReportUtilities.ToReportValue(LibrarySpectrum.KovatsIndex);
					case "version":
						return ComputeVersion(this.LibrarySpectrum, arguments);
					case "id":
						return new ReportValue(LibrarySpectrum.Name);
					case "seq_name":
					case "seqName":
						return ComputeSequenceName();
					case "smp_name":
					case "injName":
						return ComputeInjectionName();
					// These ids are listed but fall through to break, so they report an unknown
					// variable just like unmatched ids.
					case "lib_name":
					case "specLib":
					case "sequence":
					case "acqStep":
					case "wlRange":
					default:
						break;
				}
			}

			return UnknownVariableError(LibrarySpectrumVariableResources.CATEGORYNAME_LIBSPECTRUM, identifier);
		}

		/// <summary>
		/// Takes the sequence name from the first URL path segment that ends in ".seq"
		/// (case-sensitive), after trailing slashes are trimmed. For example, the segment
		/// "My%20Run.seq/" becomes "My Run". A missing URL or no matching segment gives an error
		/// value.
		/// </summary>
		private ReportValue ComputeSequenceName()
		{
			if(LibrarySpectrum.OriginalInjectionUrl != null)
			{
				var segments = LibrarySpectrum.OriginalInjectionUrl.Segments.Select(item => item.Trim('/'));
				var foundSegment = segments.FirstOrDefault(seg => seg.EndsWith(".seq"));
				if (foundSegment != null)
					return new ReportValue(Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(foundSegment)));
			}
			return new ReportValue(new FormulaEvaluationException());
		}

		/// <summary>
		/// Reads the injection name through EvaluationCache, keyed by the original injection URL.
		/// The lambda ignores its argument and reads OriginalInjection.Name. A missing injection
		/// gives an error value.
		/// </summary>
		private ReportValue ComputeInjectionName()
		{
			if (LibrarySpectrum.OriginalInjection != null)
			{
				return new ReportValue(EvaluationCache.Get<Uri, string>(LibrarySpectrum.OriginalInjectionUrl, url => LibrarySpectrum.OriginalInjection.Name));
			}
			return new ReportValue(new FormulaEvaluationException());
		}
	}
}
