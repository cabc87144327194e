/*
 * Acts as the evaluation context for injection query formulas. It holds the current sequence,
 * injection, peak, chromatogram, processing method and system suitability data, and turns each
 * top-level formula identifier into a report object built from them. The category description and
 * the parser localization are created on first use and then cached.
 * TryGetFormulaVariableDescription works out what a formula yields. It first tries the formula as
 * a custom variable; otherwise it parses it, collects its identifiers and resolves them against
 * the cached description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.InstrumentMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Imported;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    public class InjectionQueryReportContext : ReportObjectBase
    {
        private IChromatogram m_Chromatogram;
        private IPeakIdentification m_PeakIdentification;
        private IReportObjectDescription m_Description;
        private IInjection m_Injection;
        private IPeak m_Peak;
        private ISequence m_Sequence;
        /// <summary>
        /// Both constructors set this and m_Data to null and nothing in this class assigns them
        /// otherwise, so the report objects built in GetValue receive null for both.
        /// </summary>
        private ICustomFormulaSource m_CustomFormulaSource;
        private IInjectionQueryDataItem m_Data;

        private IParserLocalization m_ParserLocalization;

        /// <summary>
        /// Created from the current thread on the first read and cached, so later reads on another
        /// thread still get that first localization.
        /// </summary>
        public IParserLocalization ParserLocalization
        {
            get
            {
                if (m_ParserLocalization == null)
                {
                    m_ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();
                }

                return m_ParserLocalization;
            }
        }

        public IChromatogram Chromatogram
        {
            get { return m_Chromatogram; }
            set { m_Chromatogram = value; }
        }

        public IPeakIdentification PeakIdentification
        {
            get { return m_PeakIdentification; }
            set { m_PeakIdentification = value; }
        }

        public IInjection Injection
        {
            get { return m_Injection; }
            set { m_Injection = value; }
        }

        public IPeak Peak
        {
            get { return m_Peak; }
            set { m_Peak = value; }
        }

        public ISupportDataBaseQuery QueryDataSource { get; private set; }

        public ISequence Sequence
        {
            get { return m_Sequence; }
            set { m_Sequence = value; }
        }

        public ISystemSuitabilityTest SstTestCase { get; set; }

        public ISystemSuitabilityTestList SstTests { get; set; }

        public IProcessingMethod ProcessingMethod { get; set; }

        /// <summary>
        /// Only this constructor sets QueryDataSource, whose setter is private; the parameterless
        /// one leaves it null.
        /// </summary>
        public InjectionQueryReportContext(ISupportDataBaseQuery queryDataSource)
        {
            QueryDataSource = queryDataSource;

            m_CustomFormulaSource = null;
            m_Data = null;
        }

        private InjectionQueryReportContext()
        {
            m_CustomFormulaSource = null;
            m_Data = null;
        }

        /// <summary>
        /// A null or empty formula gives false with a null description. A matching custom variable
        /// takes precedence, and only when none is found is the formula parsed as an ordinary
        /// expression.
        /// </summary>
        public bool TryGetFormulaVariableDescription(string formula, out IReportVariableDescription variableDescription)
        {
            variableDescription = null;

            if (!String.IsNullOrEmpty(formula))
            {
                variableDescription = GetCustomVariableDescriptionOrNull(formula);
                if (variableDescription == null)
                {
                    variableDescription = GetFormulaVariableDescriptionOrNull(formula);
                }
            }

            return variableDescription != null;
        }

        /// <summary>
        /// TryParseFormula splits the formula into a variable name and a UTC last-modified stamp,
        /// and the lookup runs against this context. A formula that does not parse, or names no
        /// known variable, gives null.
        /// </summary>
        private IReportVariableDescription GetCustomVariableDescriptionOrNull(string formula)
        {
            string formulaName;
            string lastDateModifiedUtc;
            if (CustomVariable.TryParseFormula(formula, ParserLocalization, out formulaName, out lastDateModifiedUtc))
            {
                var customVariable = CustomVariable.GetCustomVariableOrNull(this, formulaName, lastDateModifiedUtc);
                if (customVariable != null)
                {
                    return customVariable.ToReportVariableDescription();
                }
            }

            return null;
        }

        /// <summary>
        /// Identifiers are tried from the last collected back to the first, and the first one whose
        /// resolved path ends in a Boolean, Number, Object or String description wins. Example: for
        /// nodes [A, B] where B ends in another type and A in a Number, B is skipped and A's
        /// description is returned. A parse error gives null, and any exception while parsing or
        /// resolving is caught and also gives null.
        /// </summary>
        private IReportVariableDescription GetFormulaVariableDescriptionOrNull(string formula)
        {
            IReportVariableDescription result = null;

            try
            {
                var reportFormulaParser = new ReportFormula(ParserLocalization) { Formula = formula };
                if (reportFormulaParser.ParseError == null)
                {
                    var nodes = GetIdentifierNodes(reportFormulaParser.FormulaRootNode);
                    if (nodes != null)
                    {
                        for (int i = nodes.Count - 1; i >= 0; i--)
                        {
                            var node = nodes[i];
                            // Resolving against Description builds the category description if
                            // this is its first use.
                            var descriptions = FormulaHelper.GetVariableDescriptionsOnPath(node,
                                Description);

                            if (descriptions != null)
                            {
                                var lastDescription = descriptions.LastOrDefault();
                                if ((lastDescription != null) &&
                                    IsValueTypeDescription(lastDescription))
                                {
                                    result = lastDescription;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Collects Identifier nodes depth-first: the node itself, then identifiers inside
        /// non-empty string-constant parameters, then the left and right subtrees. The result is
        /// always a list, empty for a null node.
        /// </summary>
        private List<IFormulaTreeNode> GetIdentifierNodes(IFormulaTreeNode node)
        {
            List<IFormulaTreeNode> identifierNodes = new List<IFormulaTreeNode>();

            if (node != null)
            {
                if (node.Type == FormulaNodeType.Identifier)
                {
                    identifierNodes.Add(node);
                }

                int parameterCount = node.ParameterCount;
                if (parameterCount > 0)
                {
                    // String parameters are parsed again as formulas of their own, so an
                    // identifier written inside a quoted argument is also found. One parser
                    // without this context's localization is reused, and each parameter's nodes
                    // are collected before the next Formula is assigned.
                    var reportFormulaParser = new ReportFormula();

                    for (int i = 0; i < parameterCount; i++)
                    {
                        var parameter = node.GetParameter(i);
                        if (IsNotEmptyConstString(parameter))
                        {
                            reportFormulaParser.Formula = parameter.ConstString;
                            identifierNodes.AddRange(GetIdentifierNodes(reportFormulaParser.FormulaRootNode));
                        }
                    }
                }

                if (node.LeftNode != null)
                {
                    identifierNodes.AddRange(GetIdentifierNodes(node.LeftNode));
                }

                if (node.RightNode != null)
                {
                    identifierNodes.AddRange(GetIdentifierNodes(node.RightNode));
                }
            }

            return identifierNodes;
        }

        /// <summary>
        /// Null nodes, nodes that are not string constants, and empty strings all give false.
        /// </summary>
        private static bool IsNotEmptyConstString(IFormulaTreeNode node)
        {
            bool result = false;

            if ((node != null) && (node.Type == FormulaNodeType.ConstString))
            {
                result = !String.IsNullOrEmpty(node.ConstString);
            }

            return result;
        }

        /// <summary>
        /// Only these four return types count; a description with any other return type is rejected
        /// by the caller's search.
        /// </summary>
        private static bool IsValueTypeDescription(IReportVariableDescription description)
        {
            return description.ReturnType == ReportValue.ValueType.Boolean ||
                   description.ReturnType == ReportValue.ValueType.Number ||
                   description.ReturnType == ReportValue.ValueType.Object ||
                   description.ReturnType == ReportValue.ValueType.String;
        }

        /// <summary>
        /// Categories are added in the order of these calls, using the property values present at
        /// the first Description read.
        /// </summary>
        private IReportObjectDescription CreateReportDescription()
        {
            var description = new ReportObjectDescription("Injection Query Formula", 0);

            description.AddSequenceCategory(Sequence);

            description.AddInjectionCategory(Injection);

            description.AddProcessingMethodCategory(ProcessingMethod);

            description.AddChromatogramCategory(Chromatogram);

            description.AddAuditTrailCategory(Injection);

            description.AddPreconditionCategory(Injection);

            description.AddPeakCategories();

            description.AddComponentCategory();
            
            description.AddUnidentifiedPeakGroupCategory();
            
            description.AddSSTDefinitionCategory();
            
            description.AddSSTResultsCategory();

            description.AddImportedPeakResultsCategories(m_Injection);

            description.AddImportedChromatogramCategory(Chromatogram);

            return description;
        }

        /// <summary>
        /// Built once on first read and cached, so Sequence, Injection, ProcessingMethod or
        /// Chromatogram set afterwards do not change the categories.
        /// </summary>
        public override IReportObjectDescription Description
        {
            get
            {
                if (m_Description == null)
                {
                    m_Description = CreateReportDescription();
                }

                return m_Description;
            }
        }

        /// <summary>
        /// The identifier is lowered with ToLower, which uses the current culture, so matching
        /// ignores case; a null identifier throws there. Each call builds a new report object from
        /// the current properties, so unlike Description it reflects later changes. Aliases:
        /// peaktab and component, injection and smp, pgm and instmeth.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            var lowerCaseIdentifier = identifier.ToLower();

            switch (lowerCaseIdentifier)
            {
                case "chm":
                    return new ReportValue(new ChromatogramReportObject(Chromatogram, m_Data, m_CustomFormulaSource));
                case "peaktab":
                case "component":
                    return new ReportValue(new ComponentReportObject(PeakIdentification, Injection));
                case "uipeakgroup":
                    // The as-cast passes null when PeakIdentification does not implement
                    // IUnidentifiedPeakGroup.
                    return new ReportValue(new UnidentifiedPeakGroupReportObject(PeakIdentification as IUnidentifiedPeakGroup));
                case "peak":
                    return new ReportValue(new PeakReportObject(Peak, m_Data, m_CustomFormulaSource));
                case "seq":
                    return new ReportValue(new SequenceReportObject(Sequence));
                case "injection":
                case "smp":
                    return new ReportValue(new InjectionReportObject(Injection, m_Data, m_CustomFormulaSource, null));
                case "procmeth":
                    return new ReportValue(new ProcessingMethodReportObject(ProcessingMethod, Injection, m_Data, m_CustomFormulaSource));
                case "audit":
                    // The most specific source wins: the peak, else the chromatogram, else the
                    // injection, even when that is null.
                    if (Peak != null)
                    {
                        return new ReportValue(new AuditTrailReportObject(Peak));
                    }
                    else if (Chromatogram != null)
                    {
                        return new ReportValue(new AuditTrailReportObject(Chromatogram, null));
                    }
                    else
                    {
                        return new ReportValue(new AuditTrailReportObject(Injection, null));
                    }
                case "precond":
                    return Chromatogram != null 
                        ? new ReportValue(new PreconditionReportObject(Chromatogram)) 
                        : new ReportValue(new PreconditionReportObject(Injection));
                case "pgm":
                case "instmeth":
                    // A null Injection gives an object built on a null instrument method rather
                    // than an exception.
                    var method = Injection != null ? Injection.InstrumentMethod : null;
                    return new ReportValue(new InstrumentMethodReportObject(method));
                case "sst":
                    return new ReportValue(CreateSstCm6CompatibleReportObject());
                case "sstresult":
                    return new ReportValue(CreateSstResultsReportObject());
                case "chm_imported":
                    return new ReportValue(new ImportedChromatogramReportObject(Chromatogram, m_Data, m_CustomFormulaSource));
                case "peak_imported":
                    return new ReportValue(new ImportedPeakReportObject(Peak, m_Data, m_CustomFormulaSource));
                // Unmatched identifiers go to the global functions with their original casing. If
                // none matches, an UnknownReportVariableException is wrapped in the returned value
                // rather than thrown.
                default:
                    {
                        var reportValue = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
                        return reportValue ?? new ReportValue(new UnknownReportVariableException(identifier));
                    }
            }
        }

        /// <summary>
        /// Combines a definition object and a separately built results object, both drawn from
        /// SstTestCase and m_Data.
        /// </summary>
        private SystemSuitabilityTestCm6CompatibleReportObject CreateSstCm6CompatibleReportObject()
        {
            var sstDefinitionReportObject = CreateSstDefinitionReportObject();
            var sstResultReportObject = CreateSstResultsReportObject();

            return new SystemSuitabilityTestCm6CompatibleReportObject(sstDefinitionReportObject, sstResultReportObject);
        }

        private SystemSuitabilityTestDefinitionReportObject CreateSstDefinitionReportObject()
        {
            return new SystemSuitabilityTestDefinitionReportObject(SstTests, SstTestCase, m_Data, m_CustomFormulaSource);
        }

        /// <summary>
        /// Results are tied to the current injection but never to a peak, since BasePeak is set to
        /// null.
        /// </summary>
        private SystemSuitabilityTestResultsReportObject CreateSstResultsReportObject()
        {
            return new SystemSuitabilityTestResultsReportObject(SstTestCase, m_Data)
            {
                BaseInjection = Injection,
                BasePeak = null
            };
        }
    }
}
