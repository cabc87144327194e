/*
 * Describes a system suitability table column and works out from its Formula which kinds of data
 * its values depend on. Each Depends property returns false when there is no formula. Otherwise it
 * collects every report category node of the formula and returns true if any node's identifier is
 * in a fixed name set, compared without regard to case. Some tests only match an sst or sstresult
 * node whose next identifier node carries a given name. Besides the formula, the column holds a
 * custom formula source, which the copy constructor, Clone and the get/set overrides pass along.
 */
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    internal class Column : ReportTableColumnHeader, ICmExtensibleDataObject
    {
        public Column()
        {
        }

        public Column(ICustomFormulaSource customFormulaSource)
        {
            this.CustomFormulaSource = customFormulaSource;
        }

        /// <summary>
        /// The base constructor copies the header state, then the copy is given the same custom
        /// formula source object as the original.
        /// </summary>
        public Column(Column source)
            : base(source)
        {
            this.CustomFormulaSource = source.CustomFormulaSource;
        }

        #region ICmExtensibleObject

        /// <summary>
        /// Explicit implementation, so the extension data is reached only through an
        /// ICmExtensibleDataObject reference.
        /// </summary>
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        #endregion ICmExtensibleObject

        public bool DependsOnAggregatedPeak
        {
            get
            {
                // True when any node is peak, component, peaktab or uiPeakGroup.
                return this.Formula == null ? false : Formula.FindAllReportCategoryNodes()
                    .Any(node => ResultVariesWithAggregatedPeak(node));
            }
        }

        public bool DependsOnBasePeakOnly
        {
            get
            {
                // True only for an sst or sstresult node followed by a listed result variable or
                // statistics name. For example, sst followed by value_result matches, but a bare
                // sst node does not.
                return this.Formula == null ? false : Formula.FindAllReportCategoryNodes()
                    .Any(node => ResultVariesWithBasePeak(node));
            }
        }

        public bool DependsOnAggregatedInjection
        {
            get
            {
                // Peak and peak identification names count here too, so a formula that uses peak
                // makes both DependsOnAggregatedPeak and DependsOnAggregatedInjection true.
                return this.Formula == null ? false : Formula.FindAllReportCategoryNodes()
                    .Any(node => ResultVariesWithAggregatedInjection(node));
            }
        }

        public bool DependsOnTestCaseDefinition
        {
            get
            {
                // Matches a bare sst or sstResult node wherever it appears, with no need for a
                // following identifier.
                return this.Formula == null ? false : Formula.FindAllReportCategoryNodes()
                    .Any(node => ResultVariesWithTestCase(node));
            }
        }

        public bool DependsOnTestCaseResults
        {
            get
            {
                // Decided by the formula itself rather than by the identifier name tests below.
                return this.Formula == null 
                    ? false
                    : this.Formula.EvaluatesSystemSuitabilityTest();
            }
        }

        public ICustomFormulaSource CustomFormulaSource { get; protected set; }

        private static bool ResultVariesWithTestCase(IFormulaTreeNode node)
        {
            string id = node.Identifier;

            return IdEquals(id, "sst") ||
                   IdEquals(id, "sstResult");
        }

        private static bool ResultVariesWithAggregatedPeak(IFormulaTreeNode node)
        {
            return IsPeakOrPeakIdentification(node.Identifier);
        }

        private static bool ResultVariesWithBasePeak(IFormulaTreeNode node)
        {
            // Each call accepts two alternative names for one result variable, given as id and
            // cm6id. The statistics check adds the aggregate names.
            return IsSstResultVariable(node, "peak_result", "peak_valuation") ||
                   IsSstResultVariable(node, "reference_value", "value_result") ||
                   IsSstResultVariable(node, "eval_result", "test_cond_result") ||
                   IsSstStatisticsEvaluation(node);
        }

        private static bool ResultVariesWithAggregatedInjection(IFormulaTreeNode node)
        {
            string id = node.Identifier;

            return IsInjectionOrChromatogram(id) ||
                   IsPeakOrPeakIdentification(id) ||
                   IsProcessingMethod(id) ||
                   IsInstrumentMethod(id) ||
                   IsAuditTrail(id) ||
                   IdEquals(id, "det") ||
                   IsSstResultVariable(node, "injection_eval_result", "smp_result");
        }

        private static bool IsInjectionOrChromatogram(string id)
        {
            return IsInjection(id) || IdEquals(id, "chm");
        }

        private static bool IsInjection(string id)
        {
            return IdEquals(id, "injection") ||
                   IdEquals(id, "smp");
        }

        private static bool IsPeakOrPeakIdentification(string id)
        {
            return IdEquals(id, "peak") || IsPeakIdentification(id);
        }

        private static bool IsPeakIdentification(string id)
        {
            return IdEquals(id, "component") ||
                   IdEquals(id, "peaktab") ||
                   IdEquals(id, "uiPeakGroup");
        }

        private static bool IsSstResultVariable(IFormulaTreeNode node, string id, string cm6id)
        {
            // Returns false when the node is not sst or sstresult, or when no identifier node
            // follows it.
            if (IsSst(node.Identifier))
            {
                IFormulaTreeNode next = Mivotor.Common.ReportFormula.FormulaHelper.NextIdentifierNode(node);

                if (next != null)
                    return IdEquals(next.Identifier, id) || IdEquals(next.Identifier, cm6id);
            }

            return false;
        }

        private static bool IsSstStatisticsEvaluation(IFormulaTreeNode node)
        {
            if (IsSst(node.Identifier))
            {
                IFormulaTreeNode next = Mivotor.Common.ReportFormula.FormulaHelper.NextIdentifierNode(node);

                if (next != null)
                {
                    string nextId = next.Identifier;

                    // Either the generic statistics name or one of the eight agg_ aggregate names
                    // counts as a statistics evaluation.
                    return IdEquals(nextId, "statistics")
                        || IdEquals(nextId, "agg_average")
                        || IdEquals(nextId, "agg_number_real")
                        || IdEquals(nextId, "agg_maximum")
                        || IdEquals(nextId, "agg_minimum")
                        || IdEquals(nextId, "agg_range")
                        || IdEquals(nextId, "agg_rel_range")
                        || IdEquals(nextId, "agg_rsd")
                        || IdEquals(nextId, "agg_std");
                }
            }

            return false;
        }

        private static bool IsSst(string id)
        {
            // Because IdEquals ignores case, sstresult here matches sstResult, sstRESULT and any
            // other casing.
            return IdEquals(id, "sst") ||
                   IdEquals(id, "sstresult");
        }

        private static bool IsProcessingMethod(string id)
        {
            return IdEquals(id, "procMeth") ||
                IdEquals(id, "qnt");
        }

        private static bool IsAuditTrail(string id)
        {
            return IdEquals(id, "audit")  ||
                IdEquals(id, "precond");
        }

        private static bool IsInstrumentMethod(string id)
        {
          return IdEquals(id, "pgm") ||
              IdEquals(id, "instMeth");
        }

        private static bool IdEquals(string a, string b)
        {
            // Compares ordinally, ignoring case. A null identifier compares unequal to every
            // literal used here, so such nodes never match.
            return string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase);
        }

        #region ReportTableColumnHeader overrides

        /// <summary>
        /// Clone goes through the copy constructor, so the clone shares its custom formula source
        /// with the original.
        /// </summary>
        public override ReportTableColumnHeader Clone() =>
            new Column(this);

        public override ICustomFormulaSource GetCustomFormulaSource() =>
            this.CustomFormulaSource;

        public override void SetCustomFormulaSource(ICustomFormulaSource source) =>
            this.CustomFormulaSource = source;

        #endregion
    }
}
