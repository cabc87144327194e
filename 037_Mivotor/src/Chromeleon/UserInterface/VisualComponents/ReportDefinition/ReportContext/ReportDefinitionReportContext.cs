/*
 * Acts as the root report object that a report formula evaluator asks for values: GetValue
 * lowercases a category identifier and builds the matching category report object from the current
 * injection, channel, peak, component and report definition, falling back to global functions. The
 * constructors set the peak either from a given peak, re-located onto the context channel when it
 * sits on another chromatogram, or from a component searched on that channel.
 * PrepareEvaluationForComponentAndChannel can later re-target Channel, the component and Peak,
 * filling blank inputs from the report definition environment. PeakIdentification, Description and
 * every category object read this state afresh on each call, so they reflect the latest
 * preparation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CustomFormulas;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter;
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
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportCategory;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

using ChannelHelpers = Mivotor.Chromeleon.Functionality.DataItemUtilities.ChannelHelpers;
using PeakSearch = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration.PeakSearch;
using Resources = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources;
using ReportMode = Mivotor.Chromeleon.Evaluation.ReportCategories.General.GeneralReportObject.ReportMode;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext
{
    /// <summary>
    /// Class represents a report context in the context of the report definitions
    /// </summary>
    internal class ReportDefinitionReportContext : IReportObject, IPreparableReportContext, IMacroProvider
    {
        /// <summary>
        /// Channel marker for peak identifications; one whose channel equals this string (ordinal,
        /// case-sensitive) passes the PeakIdentification filter for any context channel.
        /// </summary>
        public const string AllChannels = "All_Channels";

        #region constructors

        /// <summary>
        /// Keeps the given peak only when its chromatogram name equals the context channel;
        /// otherwise it searches the associated peak on the injection's chromatogram for that
        /// channel, so a peak from channel A with channel B yields B's matching peak, or a null
        /// Peak when none is found.
        /// </summary>
        public ReportDefinitionReportContext(
            IReportDefinition reportDefinition, IInjection injection, IPeak peak, string channel)
        {
            ReportDefinition = reportDefinition;
            Injection = injection;
            Channel = channel;
            if(peak != null && !peak.Chromatogram.Name.Equals(channel))
            {
                RowPeak rowpeak = PeakSearch.SearchAssociatedPeakOnChromatogram(
                    new ChromatogramReference(injection, channel), peak, null);
                if(rowpeak != null)
                {
                    Peak = rowpeak.Peak;
                }
                // Returning here skips the assignment below, so a peak from another channel is
                // never stored directly, even when the search finds nothing.
                return;
            }
            Peak = peak;
        }

        /// <summary>
        /// Delegates with the sheet's parent definition, then pins the sheet so SheetDescription
        /// stops following the definition's current sheet.
        /// </summary>
        public ReportDefinitionReportContext(
            ISheetDescription sheetDescription, IInjection injection, IPeak peak, string channel)
            : this(sheetDescription.Parent, injection, peak, channel)
        {
            SheetDescription = sheetDescription;
        }

        /// <summary>
        /// Peak is looked up by the component on the given channel and may be null; the component
        /// is kept so FindPeakIdentification returns it before anything taken from the peak.
        /// </summary>
        public ReportDefinitionReportContext(IReportDefinition reportDefinition, IInjection injection,
            IComponent component, string channel)
        {
            ReportDefinition = reportDefinition;
            Injection = injection;
            Channel = channel;
            Peak = GetPeakByComponent(injection, channel, component);
            m_Component = component;
        }

        /// <summary>
        /// Constructing a report context only from a report definition.
        /// The peak, the injection, the component and the channel are taken from the report definion environment.
        /// </summary>
        /// <param name="reportDefinition"> report definition </param>
        public ReportDefinitionReportContext(IReportDefinition reportDefinition)
            :
            this(reportDefinition, reportDefinition.Environment.Context.SampleContextData.Sample, 
                reportDefinition.Environment.Context.PeakContextData.Peak,
                reportDefinition.Environment.Context.ChannelContextData.ChannelName)
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets/Sets the report definition, the report context is based upon.
        /// </summary>
        public IReportDefinition ReportDefinition
        {
            get; private set;
        }

        /// <summary>
        /// Returns the pinned sheet when one was given, otherwise the report definition's current
        /// sheet at the time of the call, so the result can change as that sheet changes.
        /// </summary>
        public ISheetDescription SheetDescription
        {
            get
            {
                if(m_SheetDescription != null)
                {
                    return m_SheetDescription;
                }
                return ReportDefinition.CurrentSheet;
            }
            private set
            {
                m_SheetDescription = value;
            }
        }

        /// <summary>
        /// Gets/Sets the injection, the report context is based upon.
        /// </summary>
        public IInjection Injection
        {
            get; private set;
        }

        /// <summary>
        /// Gets/Sets the peak, the report context is based upon.
        /// May be null if there is no peak.
        /// </summary>
        public IPeak Peak
        {
            get; private set;
        }

        /// <summary>
        /// Resolution order: the explicit component (even without a peak), then null when there is
        /// no peak, then the peak's assigned identification, then the component from the
        /// environment's peak context.
        /// </summary>
        private IPeakIdentification FindPeakIdentification()
        {
            if(m_Component != null)
            {
                return m_Component;
            }
            if(Peak == null)
            {
                return null;
            }

            IPeakIdentification assignedCompound = Peak.AssignedPeakIdentification;
            if(assignedCompound != null)
            {
                return assignedCompound;
            }

            // The environment may be absent, in which case a peak without an assigned
            // identification yields null.
            if(ReportDefinition.Environment != null)
            {
                return ReportDefinition.Environment.Context.PeakContextData.Component;
            }

            return null;
        }

        /// <summary>
        /// Gets/Sets the peak identification its a compound or a group.
        /// <remarks>The PeakIdentification is NOT of type Peak or Chromatogram</remarks>
        /// <remarks>May be null if there is no peak.</remarks>
        /// </summary>
        public IPeakIdentification PeakIdentification
        {
            get
            {
                // The identification is only returned when its channel matches the context channel
                // or is the all-channels marker, both compared ordinally; a component for channel
                // A is hidden while Channel is B.
                IPeakIdentification pi = FindPeakIdentification();
                if(pi != null)
                {
                    if(pi.Channel.Value.Equals(AllChannels, StringComparison.Ordinal) ||
                       pi.Channel.Value.Equals(Channel, StringComparison.Ordinal))
                    {
                        return pi;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the channel, the report context is based upon.
        /// </summary>
        public string Channel
        {
            get; set;
        }

        /// <summary>
        /// Gets the batch mode, the report context is based upon.
        /// </summary>
        public BatchMode BatchMode
        {
            get
            {
                // Without a report definition the context behaves as an offline batch.
                if(ReportDefinition != null)
                {
                    return ReportDefinition.BatchMode;
                }
                return BatchMode.OfflineBatch;
            }
        }
        #endregion

        /// <summary>
        /// Builds a new list of 15 neutral category instances in fixed order on every get, so
        /// callers may change the returned list without affecting others.
        /// </summary>
        public static IList<IReportObjectDescription> Categories
        {
            get
            {
                IList<IReportObjectDescription> reportCategories = new List<IReportObjectDescription>();
                reportCategories.Add(GeneralReportCategory.NeutralInstance);
                reportCategories.Add(PeakReportCategory.NeutralInstance);
                reportCategories.Add(ChromatogramReportCategory.NeutralInstance);
                reportCategories.Add(InjectionReportCategory.NeutralInstance);
                reportCategories.Add(SequenceReportCategory.NeutralInstance);
                reportCategories.Add(ComponentReportCategory.NeutralInstance);
                reportCategories.Add(UnidentifiedPeakGroupReportCategory.NeutralInstance);
                reportCategories.Add(ReportDefinitionReportCategory.NeutralInstance);
                reportCategories.Add(ProcessingMethodReportCategory.NeutralInstance);
                reportCategories.Add(DetectionParameterReportCategory.NeutralInstance);
                reportCategories.Add(AuditTrailReportCategory.NeutralInstance);
                reportCategories.Add(MassSpectrometryReportCategory.NeutralInstance);
                reportCategories.Add(MsDetectionParameterReportCategory.NeutralInstance);
                reportCategories.Add(PeptideReportCategory.NeutralInstance);
                reportCategories.Add(NonTargetedMSReportCategory.NeutralInstance);
                return reportCategories;
            }
        }

        /// <summary>
        /// Find the peak by given component, qmethod & channel
        /// </summary>
        /// <returns></returns>
        private static IPeak GetPeakByComponent(IInjection injection, string channelName, IComponent component)
        {
            // The search is driven by the component alone because no peak is passed; a null row
            // gives a null peak.
            RowPeak row = PeakSearch.SearchAssociatedPeakOnChromatogram(
                new ChromatogramReference(injection, channelName), null, component);
            return (row == null) ? null : row.Peak;
        }

        /// <summary>
        /// Prefers the injection's own processing method; the injection's default method is used
        /// only when the injection is not a child of a sequence, so sequence injections without a
        /// method give null.
        /// </summary>
        private IProcessingMethod GetProcessingMethod()
        {
            if(Injection == null)
            {
                return null;
            }

            IProcessingMethod result = Injection.TryGetProcessingMethod();

            // If this is not a batch file, then we should fall back on the default if necessary.
            if(result == null && !(Injection.Parent is ISequence))
            {
                result = Injection.ProcessingMethod;
            }

            return result;
        }

        private IChromatogram GetChromatogram()
        {
            // Null without an injection or with an empty channel; both the channel lookup and the
            // chromatogram lookup may fail and then also give null.
            if(Injection == null || string.IsNullOrEmpty(Channel))
            {
                return null;
            }
            IChannel channel = Injection.TryGetChannel(Channel);
            return (channel == null) ? null : Injection.TryGetChromatogram(channel);
        }

        /// <summary>
        /// Accepted argument shapes are none, one string, two strings, or two strings followed by a
        /// number; every other shape reports the wrong-count error, and the checks below report
        /// per-argument type errors by index.
        /// </summary>
        private ReportValue CreateMsDetectionParameterReportObject(IReportVariableArguments arguments)
        {
            if((arguments.Count > 3) ||
               ((arguments.Count == 1 || arguments.Count == 3) && !arguments[0].IsString) ||
               ((arguments.Count == 2 || arguments.Count == 3) && !arguments[1].IsString) ||
               (arguments.Count == 3 && !arguments[2].IsNumeric))
            {
                ReportUtilities.Error(Resources.ERR_WRONG_NUMBER_OF_ARGUMENTS);
            }
            if(arguments.Count > 0)
            {
                if(!arguments[0].IsString)
                {
                    ReportUtilities.Error(string.Format(Resources.ERR_INVALID_ARGUMENT_TYPE, "0", arguments[0].Type.ToString()));
                }
                if(!arguments[1].IsString)
                {
                    ReportUtilities.Error(string.Format(Resources.ERR_INVALID_ARGUMENT_TYPE, "1", arguments[1].Type.ToString()));
                }
                if(arguments.Count == 3 && !arguments[2].IsNumeric)
                {
                    ReportUtilities.Error(string.Format(Resources.ERR_INVALID_ARGUMENT_TYPE, "2", arguments[2].Type.ToString()));
                }
            }

            //Translate arguments
            IComponent cmp;
            string compoundname;
            // Minus one is the default confidence value passed on when neither the Conf nor the
            // Quan form applies.
            int conf = -1;
            if(arguments.Count == 0)
            {
                cmp = null;
                compoundname = string.Empty;
            }
            else
            {
                compoundname = StringHelper.Unquote(arguments[0].StringValue);
                // With three arguments and a second argument of Conf (case-insensitive), the third
                // number is cast to int, so ("Selected", "Conf", 2.7) gives 2; otherwise a second
                // argument of Quan gives 0.
                if(arguments.Count == 3)
                {
                    if(string.Equals(arguments[1].StringValue, "Conf", StringComparison.InvariantCultureIgnoreCase))
                    {
                        conf = (int)arguments[2].NumericValue;
                    }
                }
                else
                {
                    if(string.Equals(arguments[1].StringValue, "Quan", StringComparison.InvariantCultureIgnoreCase))
                    {
                        conf = 0;
                    }
                }
                // Only the compound name Selected maps to the context component; any other name
                // leaves cmp null and is passed on by name.
                if(string.Equals(compoundname, "Selected", StringComparison.InvariantCultureIgnoreCase))
                {
                    // the variable is always valid when inside a pre evaluation step
                    //  because report object categories do not have a chance to create a report object using this token.
                    cmp = m_Component;
                }
                else
                {
                    cmp = null;
                }
            }

            IChromatogram chrom = GetChromatogram();
            // Without an injection the sample type is Unknown; otherwise the injection's type
            // value is cast to SampleType.
            SampleType st = (Injection == null) ? SampleType.Unknown : (SampleType)Injection.Type.Value.Value;
            IProcessingMethod pm = GetProcessingMethod();
            var reportObject = new MsDetectionParameterReportObject(pm, chrom, Peak, cmp, compoundname, conf, Channel, st);
            return new ReportValue(reportObject);
        }

        /// <summary>
        /// Retrieves the custom formula source.
        /// </summary>
        /// <returns></returns>
        protected ICustomFormulaSource GetCustomFormulaSource()
        {
            // Null when there is no report definition or its data item does not implement
            // ICustomFormulaSource.
            if(ReportDefinition != null)
            {
                return ReportDefinition.DataItem as ICustomFormulaSource;
            }
            return null;
        }

        /// <summary>
        /// Gets the current injection query data item, which can be used for specific injection queries.
        /// </summary>
        /// <returns></returns>
        protected IInjectionQueryDataItem GetInjectionQueryDataItem()
        {
            // Both the report definition and its environment are needed to reach the current
            // injection query.
            if(ReportDefinition != null && ReportDefinition.Environment != null)
            {
                DataPresentationContextHelper deh = new DataPresentationContextHelper(ReportDefinition.Environment.Context);
                return deh.CurrentInjectionQuery;
            }
            return null;
        }

        #region IReportObject Members

        /// <summary>
        /// Retrieves the Category description containing identifiers and arguments.
        /// </summary>
        public IReportObjectDescription Description
        {
            get
            {
                // Built fresh from the current state on each get; the identification is cast to
                // IComponent, so an unidentified peak group passes null.
                ICustomFormulaSource cfs = null;
                IInjectionQueryDataItem iqdi = GetInjectionQueryDataItem();
                if(ReportDefinition != null && ReportDefinition.DataItem != null)
                {
                    cfs = ReportDefinition.DataItem as ICustomFormulaSource;
                }

                return new ReportDefinitionReportContextDescription(Injection, PeakIdentification as IComponent, GetProcessingMethod(), iqdi, cfs);
            }
        }

        /// <summary>
        /// Requests the default value for the object.
        /// </summary>
        /// <returns>default value for the evaluation of the formula</returns>
        public ReportValue GetDefaultValue()
        {
            // This context has no default value, so any request for it throws.
            throw new Exception(Resources.ERR_NO_DEFAULT_VALUE);
        }

        /// <summary>
        /// Online batch maps to queue mode; every other batch mode maps to user mode.
        /// </summary>
        public static ReportValue GetGeneralCategoryValue(IReportDefinition reportDefinition)
        {
            ReportMode mode;
            if(reportDefinition.BatchMode == BatchReportSettings.BatchMode.OnlineBatch)
            {
                mode = ReportMode.Queue;
            }
            else
            {
                mode = ReportMode.User;
            }

            return new ReportValue(new GeneralReportObject(mode));
        }
        

        public static ReportValue GetReportDefinitionCategoryValue(IReportDefinition reportDefinition, ISheetDescription sheet)
        {
            // When the definition has a current sheet, the object is built from the passed sheet;
            // otherwise from the whole definition.
            if (reportDefinition.CurrentSheet != null)
            {
                return new ReportValue(new ReportDefinitionReportObject(sheet));
            }
            
            return new ReportValue(new ReportDefinitionReportObject(reportDefinition));
        }

        /// <summary>
        /// Attempts to retrieve a value connected to an identifier containing a number of arguments.
        /// </summary>
        /// <exception cref="UnknownReportVariableException">If identifier is unknown.</exception>
        /// <exception cref="ReportVelocityFormatException">If there are problems with the format, such as wrong number of attributes.</exception>
        /// <exception cref="FormulaEvaluationException">If there are any problems evaluating the attributes connected to an identifier.</exception>
        /// <param name="identifier">Identifier to retrieve a value from</param>
        /// <param name="arguments">Arguments provided for the specified identifier</param>
        /// <returns>The retrieved value</returns>
        public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Both helpers are resolved once up front and may be null; several categories below
            // receive them unchanged.
            ICustomFormulaSource ncfs = GetCustomFormulaSource();
            IInjectionQueryDataItem iqdi = GetInjectionQueryDataItem();

            // Matching is case-insensitive because the identifier is lowercased with the invariant
            // culture before comparison with the lowercase labels.
            switch(identifier.ToLowerInvariant())
            {
                case ("gen"):
                    return GetGeneralCategoryValue(ReportDefinition);

                case ("peak"):
                    // With a peak, the peak object is peak-based; without one it is built from the
                    // chromatogram and the channel-filtered identification, so component-level
                    // peak values can still be reported when no peak was found.
                    if(Peak != null)
                    {
                        return new ReportValue(new PeakReportObject(Peak, iqdi, ncfs));
                    }

                    return new ReportValue(new PeakReportObject(GetChromatogram(), PeakIdentification, ncfs));

                case ("chm"):
                    return new ReportValue(new ChromatogramReportObject(GetChromatogram(), iqdi, ncfs));

                case ("seq"):
                    {
                        // The sequence stays null without an injection or when the injection's
                        // parent is not a sequence.
                        ISequence sequence = null;
                        if(Injection != null)
                        {
                            sequence = Injection.Parent as ISequence;
                        }
                        return new ReportValue(new SequenceReportObject(sequence));
                    }
                case ("smp"):
                case ("injection"):
                    return new ReportValue(new InjectionReportObject(Injection, iqdi, ncfs, null));

                case ("pgm"):
                case ("instmeth"):
                    // A missing injection yields a null instrument method instead of an exception.
                    var instrumentMethod = Injection?.InstrumentMethod;
                    return new ReportValue(new InstrumentMethodReportObject(instrumentMethod));

                case ("peaktab"):
                case ("component"):
                    // PeakIdentification may be null here when no identification exists or its
                    // channel does not match.
                    return new ReportValue(new ComponentReportObject(PeakIdentification, Injection));

                case ("uipeakgroup"):
                    // Compounds cast to null here, so the object only receives unidentified peak
                    // groups.
                    return new ReportValue(new UnidentifiedPeakGroupReportObject(PeakIdentification as IUnidentifiedPeakGroup));

                case ("rdf"):
                    return GetReportDefinitionCategoryValue(ReportDefinition, SheetDescription);

                case ("qnt"):
                case ("procmeth"):
                    {
                        IProcessingMethod pm = GetProcessingMethod();
                        // A missing processing method is returned as a value wrapping the
                        // exception rather than thrown, so evaluation of the formula can report
                        // it.
                        return (pm == null) ? new ReportValue(new FormulaEvaluationException(Resources.ERR_NO_PROCESSINGMETHOD)) : new ReportValue(new ProcessingMethodReportObject(pm, Injection, iqdi, ncfs));
                    }
                case ("det"):
                    {
                        IProcessingMethod pm = GetProcessingMethod();
                        // Injection is dereferenced only when a processing method exists, and
                        // GetProcessingMethod returns null without an injection, so this branch
                        // always has one.
                        return (pm == null) ? new ReportValue(new FormulaEvaluationException(Resources.ERR_NO_PROCESSINGMETHOD)) : new ReportValue(new DetectionParameterReportObject(pm, GetChromatogram(), Peak, Channel, (SampleType)Injection.Type.Value.Value));
                    }
                case ("audit"):
                    // The audit trail is taken from the peak first, then from the chromatogram,
                    // and finally from the injection when no chromatogram is found.
                    if(Peak != null)
                    {
                        return new ReportValue(new AuditTrailReportObject(Peak));
                    }
                    {
                        IChromatogram chromatogram = GetChromatogram();
                        return chromatogram != null ? new ReportValue(new AuditTrailReportObject(chromatogram, null)) : new ReportValue(new AuditTrailReportObject(Injection, null));
                    }
                case ("precond"):
                    {
                        IChromatogram chromatogram = GetChromatogram();
                        // Falls back to the injection when the channel has no chromatogram.
                        return chromatogram != null ? new ReportValue(new PreconditionReportObject(chromatogram)) : new ReportValue(new PreconditionReportObject(Injection));
                    }
                case ("ms"):
                    {
                        IChromatogram chromatogram = GetChromatogram();
                        // Chromatogram and peak may be null here; the injection and both helpers
                        // are passed as they are.
                        return new ReportValue(new MassSpectrometryReportObject(Injection, chromatogram, Peak, iqdi, ncfs));
                    }
                case ("msdet"):
                case ("msDet"):
                    {
                        return CreateMsDetectionParameterReportObject(arguments);
                        
                    }
                case ("peak_imported"):
                    // Peak is passed even when null, unlike the peak category, which switches to
                    // the chromatogram constructor.
                    return new ReportValue(new ImportedPeakReportObject(Peak, iqdi, ncfs));

                case ("chm_imported"):
                    return new ReportValue(new ImportedChromatogramReportObject(GetChromatogram(), iqdi, ncfs));

                case ("cf"):
                    // The context itself is passed so custom formulas can evaluate against the
                    // same injection, channel and peak.
                    return new ReportValue(new CustomFormulasReportObject(Injection?.Sequence, iqdi, this, ncfs));
                case ("peptide"):
                {
                    IChromatogram chromatogram = GetChromatogram();
                    // Uses the unfiltered identification, so a component assigned to another
                    // channel still reaches the peptide object, unlike the component category.
                    IPeakIdentification pi = FindPeakIdentification();

                    return new ReportValue(new PeptideReportObject(chromatogram, pi as IComponent));
                }
                case ("nontargetedms"):
                {
                    return new ReportValue(new NonTargetedMSReportObject(Injection));
                }
                default:
                    // Unknown identifiers are tried as global functions; a null result falls
                    // through to the unknown-variable exception below.
                    ReportValue result = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
                    if(result != null)
                    {
                        return result;
                    }
                    break;
            }
            throw new UnknownReportVariableException(identifier);
        }

        #endregion

        /// <summary>
        /// Prepares the report context for the evaluation of the given component and channel.
        /// </summary>
        public void PrepareEvaluationForComponentAndChannel(string componentName, string channelName)
        {
            // The helper exists only with a report definition and environment; blank inputs are
            // filled from it, otherwise they stay blank.
            DataPresentationContextHelper deh = null;
            if(ReportDefinition != null && ReportDefinition.Environment != null)
            {
                deh = new DataPresentationContextHelper(ReportDefinition.Environment.Context);
            }

            if(string.IsNullOrEmpty(channelName) && deh != null)
            {
                channelName = deh.CurrentChannelName;
            }

            if(Injection != null)
            {
                // Macro resolution runs after the environment fallback, so channel names from
                // either source are resolved through the injection.
                channelName = Injection.ResolveMacro(channelName);
            }

            if(string.IsNullOrEmpty(componentName) && deh != null && deh.CurrentComponent != null)
            {
                componentName = deh.CurrentComponent.Name;
            }
         
            // Channel is updated even when no injection is present, which changes the
            // PeakIdentification filter and the chromatogram lookups.
            Channel = channelName;

            // Component and Peak are only replaced when a channel, injection, processing method
            // and component name are all present; otherwise the earlier component and peak stay in
            // effect.
            if(!string.IsNullOrEmpty(channelName) && Injection != null)
            {
                // Unlike GetProcessingMethod, this lookup may use the parent's method also for
                // injections inside a sequence.
                IProcessingMethod pm = Injection.TryGetProcessingMethodOrParent();
                if(pm != null && !string.IsNullOrEmpty(componentName))
                {
                    var components = pm.Components.GetComponentsOfChannel(channelName);
                    // Exact, case-sensitive name match among the channel's components; with
                    // duplicate names the first wins, and no match clears both the component and
                    // Peak.
                    var component = components.FirstOrDefault(c => c.Name.Value == componentName);
                    m_Component = component;
                    if(component != null)
                    {
                        Peak = GetPeakByComponent(Injection, channelName, component);
                    }
                    else
                    {
                        Peak = null;
                    }
                }
            }
        }

        /// <summary>
        /// Set by the component constructor or by preparation; it takes precedence in
        /// FindPeakIdentification and is the component used for the Selected compound token.
        /// </summary>
        private IComponent m_Component;
        /// <summary>
        /// Null means SheetDescription follows the report definition's current sheet.
        /// </summary>
        private ISheetDescription m_SheetDescription;

        /// <summary>
        /// Gets the Macros
        /// </summary>
        IDictionary<string, string> IMacroProvider.Macros
        {
            get
            {
                // Macros come straight from the current injection's macro set.
                return Injection.GetMacros();
            }
        }
    }
}
