/*
 * Resolves report-formula category identifiers for a table row against the peak, component,
 * chromatogram and injection that the owning code sets. GetValue lower-cases the identifier, looks
 * up the custom formula source and injection query from the table's environment, and builds a
 * report object for the matching category. An unmatched name goes first to the global functions,
 * then to the subclass hook GetAdditionalValue, and otherwise becomes an unknown-variable error
 * value. Tube and fraction are resolved lazily and cached. The fraction collection information is
 * re-evaluated only when the chromatogram or injection name changes. The tube is chosen by the
 * peak apex, and the fraction is then looked up from that tube.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CustomFormulas;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Imported;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.InstrumentMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
	internal abstract class ReportTableContextBase : IDynamicReportObject, IReportObject, IMacroProvider
	{
		#region Fields

		private IPeak m_Peak;
		private IPeakIdentification m_Component;
		private IChromatogram m_Chromatogram;
		private IInjection m_Injection;
		/// <summary>
		/// Cached tube and fraction; each is computed at most once until a caller sets it back to
		/// null.
		/// </summary>
		private FractionTubeInformation m_Tube;
		private FractionInformation m_Fraction;
		private readonly IReportTable m_Table;
		/// <summary>
		/// These remember which chromatogram and injection names the cached fraction collection
		/// information belongs to.
		/// </summary>
		private string m_CurrentChromatogramName;
		private string m_CurrentInjectionName;

		#endregion

		#region Properties

		private FractionCollectionInformation FractionCollectionInformation { get; set; }

		#endregion

		#region Constructor

		protected ReportTableContextBase(IReportTable table)
		{
			m_Table = table;
		}

		#endregion

		#region Functions

		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public ReportValue GetDefaultValue()
		{
			// A formula asking for a default value gets an evaluation-error value instead of an
			// exception.
			return new ReportValue(new FormulaEvaluationException(Resources.ERR_NO_DEFAULT_VALUE));
		}

		public abstract IReportObjectDescription Description { get; }
		public abstract void UpdateDescription();

		public virtual ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			// The switch compares against lowercase names. A null identifier throws here.
			string lowerCasedIdentifier = identifier.ToLower();

			// Both are looked up on every call, even for categories that do not use them.
			ICustomFormulaSource customFormulaSource = GetCustomFormulaSource();
			IInjectionQueryDataItem injectionQuery = GetInjectionQueryDataItem();

			switch (lowerCasedIdentifier)
			{
				// The cast requires Component to be null or an IComponent.
				case "peptide": return new ReportValue(new PeptideReportObject(Chromatogram, (IComponent)Component));
				case "chm": return new ReportValue(new ChromatogramReportObject(Chromatogram, injectionQuery, customFormulaSource));
				case "peaktab":
				case "component": return new ReportValue(new ComponentReportObject(Component, Injection));
				// The "as" cast yields null when the component is not an unidentified peak group.
				case "uipeakgroup": return new ReportValue(new UnidentifiedPeakGroupReportObject(Component as IUnidentifiedPeakGroup));
				case "det": return CreateDetectionParameterReportObject();
				case "gen": return new ReportValue(new GeneralReportObject());
				case "peak": return CreatePeakReportObject();
				case "pgm":
				case "instmeth":
					return CreateInstrumentReportObject();
				case "smp":
				case "injection":
					// The channel comes from the table's environment and is null if any link in
					// that chain is missing.
					IChannel injectionChannel = m_Table != null && m_Table.Environment != null && m_Table.Environment.Context != null && m_Table.Environment.Context.ChannelContextData != null ? m_Table.Environment.Context.ChannelContextData.Channel : null;
					return new ReportValue(new InjectionReportObject(Injection, injectionQuery, customFormulaSource, injectionChannel));
				case "qnt":
				case "procmeth":
					return new ReportValue(new ProcessingMethodReportObject(ProcessingMethod, Injection, injectionQuery, customFormulaSource));
				case "seq": return CreateSequenceReportObject();
				case "audit": return CreateAuditTrailReportObject();
				case "precond": return CreatePreconditionReportObject();
				case "ms":
					return new ReportValue(new MassSpectrometryReportObject(Injection, Chromatogram, Peak, injectionQuery, customFormulaSource));
				case "msdet":
					return CreateMsDetectionParameterReportObject(arguments);
				case "cf":
					// The sequence here comes from Injection.Sequence, while the "seq" category
					// uses the injection's parent.
					ISequence sequence = null;
					if (Injection != null)
					{
						sequence = Injection.Sequence;
					}
					// This context itself is handed over as the report object.
					return new ReportValue(new CustomFormulasReportObject(sequence, injectionQuery, (IReportObject)this, customFormulaSource));
				case "peak_imported": return CreateImportedPeakReportObject();
				case "chm_imported": return new ReportValue(new ImportedChromatogramReportObject(Chromatogram, injectionQuery, customFormulaSource));
				case "tube": return CreateTubeCategory(injectionQuery, customFormulaSource);
				case "frac": return CreateFractionCategory(injectionQuery, customFormulaSource);
				case "nontargetedms": return CreateNonTargetedMSCategory(Injection);
				default:
					// Global functions receive the identifier in its original case, while the
					// subclass hook receives the lowercased one.
					ReportValue globalFunctionValue = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
					if (globalFunctionValue != null)
						return globalFunctionValue;

					ReportValue additionalValue = GetAdditionalValue(lowerCasedIdentifier, arguments);

					if (additionalValue == null)
					{
						// Unknown names produce an error value, so evaluation continues without an
						// exception.
						additionalValue = new ReportValue(new UnknownReportVariableException(identifier));
					}
					return additionalValue;
			}
		}

		private ReportValue CreateTubeCategory(IInjectionQueryDataItem query, ICustomFormulaSource source)
		{
			// Tube can still be null afterwards if no tube encloses the peak apex.
			SetTube();
			return new ReportValue(new FractionTubeReportObject(Tube, Chromatogram, query, source));
		}

		private void SetFractionCollectionInformation()
		{
			// A refresh happens the first time, or when the chromatogram or injection name
			// differs, ignoring case. Going from "UV_1" to "uv_1" causes no refresh, and a null
			// chromatogram or injection triggers none on its own.
			if (FractionCollectionInformation == null
				|| (Chromatogram != null && !string.Equals(Chromatogram.Name, m_CurrentChromatogramName, StringComparison.InvariantCultureIgnoreCase))
				|| (Injection != null && !string.Equals(Injection.Name, m_CurrentInjectionName, StringComparison.InvariantCultureIgnoreCase)))
			{
				m_CurrentChromatogramName = Chromatogram != null ? Chromatogram.Name : string.Empty;
				m_CurrentInjectionName = Injection != null ? Injection.Name : string.Empty;

				// This can be evaluated with a null chromatogram if the injection name alone
				// changed.
				FractionCollectionInformation = AuditTrailUtilities.EvaluateFractionCollectionInformation(Chromatogram);
			}
		}

		private void SetTube()
		{
			// An existing tube is reused even if Peak has changed since it was chosen.
			if (Tube != null)
			{
				return;
			}

			SetFractionCollectionInformation();

			if (FractionCollectionInformation != null && FractionCollectionInformation.HasAnyTubes)
			{
				IList<FractionTubeInformation> tubeInformations = FractionCollectionInformation.TubeInformations;

				// Picks the first tube whose start and end strictly enclose the apex time. A tube
				// from 2.0 to 2.5 matches an apex at 2.3 but not one at 2.5. Without a peak, the
				// result is null.
				Tube = tubeInformations.FirstOrDefault(t => Peak != null && t.FractionStartTime != null && t.FractionEndTime != null && t.FractionStartTime < Peak.ApexPoint.X && t.FractionEndTime > Peak.ApexPoint.X);
			}
		}

		private ReportValue CreateFractionCategory(IInjectionQueryDataItem query, ICustomFormulaSource source)
		{
			SetFraction();
			return new ReportValue(new FractionReportObject(Fraction, Chromatogram, query, source));
		}

		private void SetFraction()
		{
			if (Fraction != null)
			{
				return;
			}

			// The fraction is looked up from the tube, so the tube is resolved first.
			if (Tube == null)
			{
				SetTube();
			}

			// Runs again so the information is refreshed even when the tube was already cached.
			SetFractionCollectionInformation();

			if (Tube != null && FractionCollectionInformation != null && FractionCollectionInformation.HasAnyFractions)
			{
				Fraction = FractionCollectionInformation.GetFraction(Tube);
			}
		}

		/// <summary>
		/// Returns true when the formula refers to the "frac" or "tube" category, ignoring case. A
		/// null formula returns false.
		/// </summary>
		protected bool IsFractionReportFormula(Mivotor.Common.ReportFormula.ReportFormula formula)
		{
			if (formula == null)
			{
				return false;
			}

			IEnumerable<string> categories = formula.FindAllReportCategories();

			foreach (string category in categories)
			{
				if (string.Equals(category, "frac", StringComparison.InvariantCultureIgnoreCase) || string.Equals(category, "tube", StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}

		private ReportValue CreateDetectionParameterReportObject()
		{
			string chromataogram = Chromatogram != null ? Chromatogram.Name : string.Empty;
			// The injection type is cast through int to SampleType. With no injection, the type
			// defaults to Sample.
			SampleType injectionType = Injection != null ? (SampleType)(int)Injection.Type.Value.Value : SampleType.Sample;
			return new ReportValue(new DetectionParameterReportObject(ProcessingMethod, Chromatogram, Peak, chromataogram, injectionType));
		}

		private ReportValue CreateMsDetectionParameterReportObject(IReportVariableArguments arguments)
		{
			// The check allows 0, 2 or 3 arguments; any other count is reported as an error.
			if (arguments.Count > 3 || arguments.Count == 1)
			{
				ReportUtilities.Error(Resources.ERR_WRONG_NUMBER_OF_ARGUMENTS);
			}

			// Argument 0 and argument 1 must be strings, and argument 2, when present, must be
			// numeric.
			if (arguments.Count > 0)
			{
				if (!arguments[0].IsString)
				{
					ReportUtilities.Error(string.Format(Resources.ERR_INVALID_ARGUMENT_TYPE_2, "0", arguments[0].Type));
				}

				if (!arguments[1].IsString)
				{
					ReportUtilities.Error(string.Format(Resources.ERR_INVALID_ARGUMENT_TYPE_2, "1", arguments[1].Type));
				}

				if (arguments.Count == 3 && !arguments[2].IsNumeric)
				{
					ReportUtilities.Error(string.Format(Resources.ERR_INVALID_ARGUMENT_TYPE_2, "2", arguments[2].Type));
				}
			}

			IComponent component;
			string chromatogramName;
			// -1 means no conformation has been chosen.
			int conformationIndex = -1;

			if (arguments.Count == 0)
			{
				component = null;
				chromatogramName = string.Empty;
			}
			else
			{
				// The first argument names a chromatogram, with any quotes removed.
				chromatogramName = StringHelper.Unquote(arguments[0].StringValue);
				if (arguments.Count == 3)
				{
					// With three arguments, a second argument of "Conf" takes the index from the
					// third, truncated. For example, ("Selected", "Conf", 2.7) gives 2. With two
					// arguments, "Quan" gives index 0, and any other keyword leaves -1.
					if (string.Equals(arguments[1].StringValue, "Conf", StringComparison.InvariantCultureIgnoreCase))
					{
						conformationIndex = (int)arguments[2].NumericValue;
					}
				}
				else if (string.Equals(arguments[1].StringValue, "Quan", StringComparison.InvariantCultureIgnoreCase))
				{
					conformationIndex = 0;
				}

				// The row's component is passed only when the named chromatogram is "Selected".
				if (string.Equals(chromatogramName, "Selected", StringComparison.InvariantCultureIgnoreCase))
					component = Component as IComponent;
				else
					component = null;
			}

			// This is the current chromatogram's name, separate from the chromatogramName
			// argument.
			string chromataogram = Chromatogram != null ? Chromatogram.Name : string.Empty;
			SampleType injectionType = Injection != null ? (SampleType)(int)Injection.Type.Value.Value : SampleType.Sample;
			return new ReportValue(new MsDetectionParameterReportObject(ProcessingMethod, Chromatogram, Peak, component, chromatogramName, conformationIndex, chromataogram, injectionType));
		}

		protected virtual ReportValue CreatePeakReportObject()
		{
			ICustomFormulaSource customFormulaSource = GetCustomFormulaSource();
			IInjectionQueryDataItem injectionQuery = GetInjectionQueryDataItem();

			// A peak takes precedence. Without one, the object is built from the chromatogram and
			// component, and no injection query is passed.
			if (Peak != null)
			{
				return new ReportValue(new PeakReportObject(Peak, injectionQuery, customFormulaSource));
			}

			return new ReportValue(new PeakReportObject(Chromatogram, Component, customFormulaSource));
		}

		private ReportValue CreateInstrumentReportObject()
		{
			IInstrumentMethod instrumentMethod = Injection != null ? Injection.InstrumentMethod : null;
			return new ReportValue(new InstrumentMethodReportObject(instrumentMethod));
		}

		private ReportValue CreateSequenceReportObject()
		{
			ISequence sequence = null;
			// The sequence is the injection's parent when that parent is a sequence; otherwise it
			// is null.
			if (m_Injection != null)
			{
				sequence = m_Injection.Parent as ISequence;
			}
			return new ReportValue(new SequenceReportObject(sequence));
		}

		private ReportValue CreateAuditTrailReportObject()
		{
			// The audit trail is taken from the most specific object present: the peak, then the
			// chromatogram, then the injection.
			if (Peak != null) return new ReportValue(new AuditTrailReportObject(Peak));
			if (Chromatogram != null) return new ReportValue(new AuditTrailReportObject(Chromatogram, null));
			return new ReportValue(new AuditTrailReportObject(Injection, null));
		}

		private ReportValue CreatePreconditionReportObject()
		{
			// Falls back to the injection when no chromatogram is set.
			if (Chromatogram != null)
			{
				return new ReportValue(new PreconditionReportObject(Chromatogram));
			}
			return new ReportValue(new PreconditionReportObject(Injection));
		}

		protected virtual ReportValue CreateImportedPeakReportObject()
		{
			ICustomFormulaSource customFormulaSource = GetCustomFormulaSource();
			IInjectionQueryDataItem injectionQuery = GetInjectionQueryDataItem();

			if (Peak != null)
			{
				return new ReportValue(new ImportedPeakReportObject(Peak, injectionQuery, customFormulaSource));
			}

			return new ReportValue(new ImportedPeakReportObject(Chromatogram, Component, customFormulaSource));
		}

		private ReportValue CreateNonTargetedMSCategory(IInjection injection)
		{
			return new ReportValue(new NonTargetedMSReportObject(injection));
		}

		protected ICustomFormulaSource GetCustomFormulaSource()
		{
			ICustomFormulaSource customFormulaSource = null;
			// Both lookups return null unless the table exists, is visible, and has an environment
			// with a context.
			if (m_Table != null && m_Table.Visible && m_Table.Environment != null && m_Table.Environment.Context != null)
			{
				DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(m_Table.Environment.Context);
				// DataProcessing uses the layout, while PrinterLayout or no active category uses
				// the report definition. Any other category leaves the source null.
				if (m_Table.Environment.ActiveCategory != null && m_Table.Environment.ActiveCategory.ObjectTypeID == "DataProcessing")
				{
					customFormulaSource = contextHelper.CurrentDataPresentationLayout as ICustomFormulaSource;
				}
				else if (m_Table.Environment.ActiveCategory != null && m_Table.Environment.ActiveCategory.ObjectTypeID == "PrinterLayout")
				{
					customFormulaSource = contextHelper.CurrentReportDefinition as ICustomFormulaSource;
				}
				else if (m_Table.Environment.ActiveCategory == null)
				{
					customFormulaSource = contextHelper.CurrentReportDefinition as ICustomFormulaSource;
				}
			}
			return customFormulaSource;
		}

		protected IInjectionQueryDataItem GetInjectionQueryDataItem()
		{
			if (m_Table != null && m_Table.Visible && m_Table.Environment != null && m_Table.Environment.Context != null)
			{
				DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(m_Table.Environment.Context);
				return contextHelper.CurrentInjectionQuery;
			}
			return null;
		}

		IDictionary<string, string> IMacroProvider.Macros
		{
			// The macros are taken from the current injection.
			get { return InjectionExtensions.GetMacros(Injection); }
		}

		public void SelectObjectsInStudioContext(DataPresentationContextHelper contextHelper)
		{
			if (contextHelper == null)
			{
				return;
			}

			// Nothing is pushed without an injection. After the sample, the channel, component,
			// peak and tube are each pushed only when set.
			if (Injection != null)
			{
				contextHelper.CurrentSample = Injection;
				if (Chromatogram != null)
				{
					IChannel channel = ChannelHelpers.GetChannel(Chromatogram);
					// A channel that has a ComponentCopiedId value is not made current.
					if (channel != null && !channel.ComponentCopiedId.HasValue)
					{
						contextHelper.CurrentChannel = channel;
					}
				}

				if (Component != null)
				{
					contextHelper.CurrentPeakIdentification = Component;
				}
				if (Peak != null)
				{
					contextHelper.CurrentPeak = Peak;
				}
				if (Tube != null)
				{
					contextHelper.CurrentFractionTube = Tube;
				}
			}
		}

		#endregion

		#region Properties

		public IPeak Peak
		{
			get { return m_Peak; }
			set { m_Peak = value; }
		}

		public IPeakIdentification Component
		{
			get { return m_Component; }
			set { m_Component = value; }
		}

		public IChromatogram Chromatogram
		{
			get { return m_Chromatogram; }
			set { m_Chromatogram = value; }
		}

		public IInjection Injection
		{
			get { return m_Injection; }
			set { m_Injection = value; }
		}

		public FractionTubeInformation Tube
		{
			get { return m_Tube; }
			set { m_Tube = value; }
		}

		public FractionInformation Fraction
		{
			get { return m_Fraction; }
			set { m_Fraction = value; }
		}

		/// <summary>
		/// Computed from the injection on each read; it is null when there is no injection.
		/// </summary>
		public IProcessingMethod ProcessingMethod
		{
			get
			{
				if (m_Injection == null) return null;
				return m_Injection.TryGetProcessingMethodOrParent();
			}
		}

		#endregion

		#region Abstract

		/// <summary>
		/// The subclass hook gets the lowercased identifier. Returning null marks the identifier as
		/// unknown.
		/// </summary>
		protected abstract ReportValue GetAdditionalValue(string identifier, IReportVariableArguments arguments);

		#endregion
	}
}
