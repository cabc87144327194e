/*
 * Resolves dotted precondition paths in report formulas to values taken from the Modify messages
 * of an audit trail. A root object holds only the audit trail. Each GetValue call appends the
 * requested name to the current path, keeps the candidate Device.PropertyName paths that contain
 * it, and returns a new object holding the narrowed list and the longer path, so a formula walks
 * down the path one name at a time. When a final value is needed, GetDefaultValue narrows the
 * candidates by the chromatogram's channel name, then by path suffix, then by fixed choice rules.
 * It then reads the first matching Modify message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Exceptions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Wintellect.PowerCollections;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    /// <summary>
    /// An opaque object that represents a precondition value prune result of an accessible audit trail in a chromatogram, item, injection or
    /// audit trail instance. Clients should not access this object directly, but only indirectly by relative names in a
    /// report formula.
    /// </summary>
    public class PreconditionReportObject : ReportObjectBase, IAutoDefaultValue
    {
        #region nested types

        /// <summary>
        /// Built on the first read and shared by all instances. GetDefaultValue tries the rules in
        /// list order and takes the first candidate any rule returns, so the rule naming Nominal is
        /// checked before the rule naming Equate.
        /// </summary>
        internal static List<SubPropertiesChoiceRule> SubPropertiesChoiceRuleList
        {
            get
            {
                if (s_SubPropertiesChoiceRuleList == null)
                {
                    s_SubPropertiesChoiceRuleList = new List<SubPropertiesChoiceRule>()
                    { 
                        new SubPropertiesChoiceRule(new string[] { "Value", "Nominal" }, "Nominal"), 
                        new SubPropertiesChoiceRule(new string[] { "Value", "Equate" }, "Value") 
                    };

                }
                return s_SubPropertiesChoiceRuleList;
            }
        }
        private static List<SubPropertiesChoiceRule> s_SubPropertiesChoiceRuleList;

        #endregion
        #region fields

        /// <summary>
        /// Null unless the object was built from a chromatogram or received one from a parent
        /// object; only the channel-name narrowing in GetDefaultValue reads it.
        /// </summary>
        private readonly IChromatogram m_Chromatogram;
        private readonly IAuditTrail m_AuditTrail;
        /// <summary>
        /// Null on a root object and set by the first GetValue step. GetDefaultValue may later
        /// replace it with a narrower list. SubPath holds the path requested so far: for example,
        /// GetValue("Pump") on the root gives a child with "Pump", and GetValue("Flow") on that
        /// child gives "Pump.Flow".
        /// </summary>
        protected List<AuditTrailMessageCandidate> AuditTrailMessageCandidates;
        protected string SubPath;

        protected const string PathFormatter = "{0}.{1}";

        #endregion

        #region constructors

        public PreconditionReportObject(IAuditTrail auditTrail)
        {
            m_AuditTrail = auditTrail;
        }

        public PreconditionReportObject(IChromatogram chromatogram)
        {
            m_Chromatogram = chromatogram;
            // A chromatogram without an injection gives a null audit trail, which makes GetValue
            // return the no-audit-trail error.
            m_AuditTrail = SafeGetAuditTrail(chromatogram);
        }

        public PreconditionReportObject(IInjection injection)
        {
            if (injection != null)
            {
                m_AuditTrail = injection.AuditTrail;
            }
        }

        /// <summary>
        /// Used by GetValue to create each narrowed child object from the list and the path built
        /// in that step.
        /// </summary>
        protected PreconditionReportObject(IChromatogram chromatogram, IAuditTrail auditTrail, List<AuditTrailMessageCandidate> auditTrailMessageCandidates, string subPath)
        {
            m_Chromatogram = chromatogram;
            m_AuditTrail = auditTrail;
            AuditTrailMessageCandidates = auditTrailMessageCandidates;
            SubPath = subPath;
        }

        #endregion
        #region overridden properties
        /// <summary>
        /// Gets the chromatogram from which this report object was derived.
        /// </summary>
        public IChromatogram Chromatogram
        {
            get { return m_Chromatogram; }
        }

        /// <summary>
        /// Gets the audit trail from which this report object was derived.
        /// </summary>
        public IAuditTrail AuditTrail
        {
            get { return m_AuditTrail; }
        }

        public override IReportObjectDescription Description
        {
            // Every precondition object reports the same neutral category description, whatever
            // audit trail it holds.
            get { return PreconditionReportCategory.NeutralInstance; }
        }

        #endregion

        #region overridden methods

        /// <summary>
        /// Gets the default value of an object whose child is automatically determined.
        /// </summary>
        /// <returns></returns>
        public override ReportValue GetDefaultValue()
        {
            // A root object has no candidates. It returns the no-audit-trail error when AuditTrail
            // is null and the no-default-value error otherwise.
            if (AuditTrailMessageCandidates == null || string.IsNullOrEmpty(SubPath))
            {
                return GetNoObjectOrNoDefaultValueError(AuditTrail == null, AuditTrailVariableResources.ERR_NO_AUDITTRAIL);
            }

            if (AuditTrailMessageCandidates.Count == 1)
            {
                return GetValue(AuditTrailMessageCandidates[0]);
            }

            // try to remove channel names from the beginning of the path so the search list decreases

            string subPath;
            List<AuditTrailMessageCandidate> reducedCandidates;
            // Example: SubPath "Flow" on a chromatogram named "UV_VIS_1" is retried as
            // "UV_VIS_1.Flow". If some candidates contain that fragment, they replace the list
            // from here on.
            if (TryReduceAuditTrailMessageCandidatesUsingChannelNameInformation(out subPath, out reducedCandidates))
            {
                if (reducedCandidates.Count == 1)
                {
                    return GetValue(reducedCandidates[0]);
                }
                else
                {
                    // Overwrites this object's own state, so a later GetDefaultValue call on it
                    // starts from the narrowed path and list.
                    SubPath = subPath;
                    AuditTrailMessageCandidates = reducedCandidates;
                }
            }

            // try to filter names using fullspecified name rules (e.g., VALUE etc.)
            reducedCandidates = AuditTrailMessageCandidates.FindAll((v) => v.FullPath.EndsWithSubName(SubPath));
            // The suffix test runs over the list left by the channel step, and only a single match
            // is accepted; several matches fall through to the choice rules.
            if (reducedCandidates.Count == 1)
            {
                return GetValue(reducedCandidates[0]);
            }

            // search more specific variable names to determine the best rule if possible
            foreach (SubPropertiesChoiceRule rule in SubPropertiesChoiceRuleList)
            {
                // Each rule sees the whole remaining list; the first non-null candidate from any
                // rule decides the value.
                var candidate = rule.FirstOrDefaultMatchingCandidate(AuditTrailMessageCandidates);
                if (candidate != null)
                {
                    return GetValue(candidate);
                }
            }

            // Reached when no step left exactly one candidate; the error names the current
            // SubPath.
            return new ReportValue(new FormulaParameterException(string.Format(AuditTrailVariableResources.ERR_AMBIGUOUS_VARIABLE, SubPath)));
        }

        /// <summary>
        /// Gets the precondition value from the specified identifier.
        /// </summary>
        /// <param name="rawIdentifier"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override ReportValue GetValue(string rawIdentifier, IReportVariableArguments arguments)
        {
            // There are 2 types of precondition report objects:
            // 1) one that contains a valid audit trail (then the audit trail list is null)
            // 2) one that contains a valid audit trail list and a relative path
            if (AuditTrail == null)
            {
                // This check comes first, so no argument error is reported when there is no audit
                // trail.
                return ReportUtilities.Error(AuditTrailVariableResources.ERR_NO_AUDITTRAIL);
            }

            List<AuditTrailMessageCandidate> reducedAuditTrailMessageCandidates;

            // decide if the message candidate list must be created again (only the first time)
            if (AuditTrailMessageCandidates == null)
            {
                // return a parameter error if any parameter has been specified
                if (arguments.Count > 0)
                {
                    // Arguments are rejected only on the first step from the root; narrowed
                    // children never check them.
                    return new ReportValue(new FormulaParameterException(AuditTrailVariableResources.ERR_INVALID_PRECOND_PARAMETER_COUNT));
                }

                // The cache is keyed by the audit trail, and GetDistinctCandidatesFromAuditTrail
                // is the builder handed to it. The result is stored on this root object, so its
                // later calls skip this block.
                AuditTrailMessageCandidates = Mivotor.Common.Utilities.Memoization.EvaluationCache.Get(AuditTrail, GetDistinctCandidatesFromAuditTrail);
            }

            // replace any potentially used macro by the value that the macro evaluates to
            string macroResolvedIdentifier = AuditTrailUtilities.ResolveMacro(AuditTrail, rawIdentifier);
            // Example: SubPath "Pump" and identifier "Flow" give "Pump.Flow"; on the root SubPath
            // is empty and the identifier is used alone.
            string identifier = string.IsNullOrEmpty(SubPath) ? macroResolvedIdentifier : string.Format(System.Globalization.CultureInfo.InvariantCulture, PathFormatter, SubPath, macroResolvedIdentifier);

            // On success the narrowed list and the full path go into a new child object, and this
            // object keeps its current list.
            if (TryReduceAuditTrailMessageCandidates(identifier, out reducedAuditTrailMessageCandidates))
            {
                if (reducedAuditTrailMessageCandidates.Any())
                {
                    return new ReportValue(new PreconditionReportObject(Chromatogram, AuditTrail, reducedAuditTrailMessageCandidates, identifier));
                }
                else
                {
                    return UnknownVariableError(AuditTrailVariableResources.NAME_PRECONDITION_CATEGORY, identifier);
                }
            }

            // When nothing matches, the error names only the macro-resolved identifier, without
            // the SubPath prefix.
            return UnknownVariableError(AuditTrailVariableResources.NAME_PRECONDITION_CATEGORY, macroResolvedIdentifier);
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Gets an audit trail object from the specified chromatogram.
        /// </summary>
        /// <param name="chromatogram"></param>
        /// <returns></returns>
        private static IAuditTrail SafeGetAuditTrail(IChromatogram chromatogram)
        {
            if (chromatogram == null)
            {
                return null;
            }

            IInjection injection = chromatogram.Injection;
            if (injection == null)
            {
                return null;
            }
            return injection.AuditTrail;
        }

        /// <summary>
        /// Keeps only Modify messages that have both a device and a property name. Paths are
        /// compared ignoring case, so "Pump.Flow" and "PUMP.flow" give one candidate, spelled as in
        /// the first such message. The device name's length is passed along with the path.
        /// </summary>
        private static List<AuditTrailMessageCandidate> GetDistinctCandidatesFromAuditTrail(IAuditTrail auditTrail)
        {
            List<AuditTrailMessageCandidate> candidateList = new List<AuditTrailMessageCandidate>();
            if (auditTrail == null)
            {
                return candidateList;
            }

            HashSet<string> existingPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var message in auditTrail.Messages)
            {
                if (message.Category == AuditTrailMessageCategory.Modify)
                {
                    if (message.Device != null && message.PropertyName != null)
                    {
                        string path = string.Format(System.Globalization.CultureInfo.InvariantCulture, PathFormatter, message.Device, message.PropertyName);
                        if (existingPaths.Add(path))
                        {
                            candidateList.Add(new AuditTrailMessageCandidate(path, message.Device.Length));
                        }
                    }
                }
            }

            return candidateList;
        }

        /// <summary>
        /// Tests each candidate with ContainsPathFragment and returns true only when at least one
        /// matches; the out list is a new list even when the result is false.
        /// </summary>
        protected bool TryReduceAuditTrailMessageCandidates(string pathFragment, out List<AuditTrailMessageCandidate> reducedCandidatesList)
        {
            reducedCandidatesList = new List<AuditTrailMessageCandidate>();
            foreach (AuditTrailMessageCandidate messageCandidate in AuditTrailMessageCandidates)
            {
                if (messageCandidate.ContainsPathFragment(pathFragment))
                {
                    reducedCandidatesList.Add(messageCandidate);
                }
            }
            return reducedCandidatesList.Any();
        }

        /// <summary>
        /// Applies only when a chromatogram is present and SubPath does not already start with its
        /// name. On failure the out values are the current list and SubPath, unchanged.
        /// </summary>
        protected bool TryReduceAuditTrailMessageCandidatesUsingChannelNameInformation(out string subPath, out List<AuditTrailMessageCandidate> reducedCandidatesList)
        {
            if (Chromatogram != null)
            {
                string channelName = Chromatogram.Name;
                if (!string.IsNullOrEmpty(SubPath) && !SubPath.StartsWith(channelName))
                {
                    string testSubPath = string.Format(System.Globalization.CultureInfo.InvariantCulture, PathFormatter, channelName, SubPath);

                    // test again if the subpath is improved
                    if (TryReduceAuditTrailMessageCandidates(testSubPath, out reducedCandidatesList))
                    {
                        subPath = testSubPath;
                        return true;
                    }
                }
            }
            reducedCandidatesList = AuditTrailMessageCandidates;
            subPath = SubPath;
            return false;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Takes the first matching Modify message in audit trail order, ignoring case, so when a
        /// property was modified several times the earliest message supplies the value.
        /// </summary>
        private ReportValue GetValue(AuditTrailMessageCandidate auditTrailMessageSpecifier)
        {
            var device = auditTrailMessageSpecifier.Device;
            var propertyName = auditTrailMessageSpecifier.PropertyName;

            AuditTrailMessage found = null;
            foreach (var message in AuditTrail.Messages)
            {
                if (message.Category == AuditTrailMessageCategory.Modify)
                {
                    if (message.Device != null && message.PropertyName != null)
                    {
                        if (message.Device.Equals(device, StringComparison.InvariantCultureIgnoreCase) && message.PropertyName.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            found = message;
                            break;
                        }
                    }
                }
            }
            if (found != null)
            {
                return AuditTrailMessageHelpers.EvaluateValue(found);
            }
            else
            {
                // The error names the candidate's full path, so the user can see which path had no
                // matching Modify message.
                return ReportUtilities.Error(AuditTrailVariableResources.ERR_MISSING_VALUE, auditTrailMessageSpecifier.FullPath);
            }
        }
        #endregion
    }

}
