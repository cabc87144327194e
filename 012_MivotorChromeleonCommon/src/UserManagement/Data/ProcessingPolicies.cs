using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Extension methods for the ProcessingAction enumeration.
    /// </summary>
    public static class ProcessingPoliciesExtensions
    {
        /// <summary>
        /// Extension method to get a user-friendly description of the action.
        /// </summary>
        /// <returns>A friendly name of the action from the resource file.</returns>
        public static string ToLocalizedString(this ProcessingAction action)
        {
            switch (action)
            {
                case ProcessingAction.CreateSequenceViaEworkflow:
                    return Resources.ProcessingAction_CreateSequenceViaEworkflow;
                case ProcessingAction.CreateSequenceViaWizard:
                    return Resources.ProcessingAction_CreateSequenceViaWizard;
                case ProcessingAction.CreateSequenceViaSaveAs:
                    return Resources.ProcessingAction_CreateSequenceViaSaveAs;
                case ProcessingAction.CreateSequenceFromWorklist:
                    return Resources.ProcessingAction_CreateSequenceFromWorklist;
                default:
                    return action.ToString();
            }
        }

        /// <summary>
        /// Extension method to get a user-friendly description of the decision.
        /// </summary>
        /// <returns>A friendly name of the decision from the resource file.</returns>
        public static string ToLocalizedString(this AlgorithmVersionResult result)
        {
            switch (result)
            {
                case AlgorithmVersionResult.StayOnCurrent:
                    return Resources.AlgorithmVersionResult_StayOnCurrent;
                case AlgorithmVersionResult.UseLatest:
                    return Resources.AlgorithmVersionResult_UseLatest;
                default:
                    return result.ToString();
            }
        }
    }
    
    /// <summary>
    /// Represents processing policies supported in conjunction with the Chromeleon security layer.
    /// </summary>
    [CmDataContract]
    public class ProcessingPolicies : ICmExtensibleDataObject, ICmSerializable
    {
        private const String ActionsId = "Actions";
        private const String UnknownActionsId = "UnknownActions";

        [CmDataMember(MemberName = "OfferUpgradeForExistingProcessingMethods")]
        private bool m_OfferUpgradeForExistingProcessingMethods;

        /// <summary>
        /// Constructs a new instance of the ProcessingPolicies class. 
        /// </summary>
        public ProcessingPolicies()
            : this((ProcessingPolicies) null)
        {
        }

        /// <summary>
        /// Every action gets an entry in InitializeDefaults; the copy constructor replaces this
        /// instance with a copy of the other's map.
        /// </summary>
        private readonly Dictionary<ProcessingAction, AlgorithmVersionResult> m_VersionHandling =
            new Dictionary<ProcessingAction, AlgorithmVersionResult>();
        private Dictionary<String, String> m_UnknownActions = new Dictionary<String, String>();

        /// <summary>
        /// Constructs a new instance of the ProcessingPolicies class based on the supplied ProcessingPolicies instance. 
        /// </summary>
        /// <param name="other">Instance of the ProcessingPolicies class to initialize the new instance with.</param>
        public ProcessingPolicies(ProcessingPolicies other)
        {
            if (other != null)
            {
                m_OfferUpgradeForExistingProcessingMethods = other.OfferUpgradeForExistingProcessingMethods;
                // Unknown actions are not copied, so a copy loses entries kept only for
                // round-tripping.
                m_VersionHandling = new Dictionary<ProcessingAction, AlgorithmVersionResult>(other.VersionHandling);
            }
            else
            {
                InitializeDefaults();
            }
        }

        /// <summary>
        /// Constructs a new instance of the ProcessingPolicies class based on the supplied policies set. 
        /// </summary>
        /// <param name="policies">The security policies set to initialize the new instance with.</param>
        public ProcessingPolicies(PoliciesSet policies)
            : this()
        {
            // The chained parameterless constructor has already filled defaults, so the null
            // branch only sets them again.
            if (policies == null)
            {
                InitializeDefaults();
            }
            else
            {
                // Only the four named actions are read from the set; other entries keep the
                // StayOnCurrent default.
                GlobalPolicies gpolicies = new GlobalPolicies(policies);
                m_VersionHandling[ProcessingAction.CreateSequenceFromWorklist] = gpolicies.AlgorithmVersion_CreateSequenceFromWorklist;
                m_VersionHandling[ProcessingAction.CreateSequenceViaEworkflow] = gpolicies.AlgorithmVersion_CreateSequenceViaEworkflow;
                m_VersionHandling[ProcessingAction.CreateSequenceViaSaveAs] = gpolicies.AlgorithmVersion_CreateSequenceViaSaveAs;
                m_VersionHandling[ProcessingAction.CreateSequenceViaWizard] = gpolicies.AlgorithmVersion_CreateSequenceViaWizard;
                m_OfferUpgradeForExistingProcessingMethods = gpolicies.OfferUpgradeForExistingProcessingMethods;
            }
        }

        private void InitializeDefaults()
        {
            foreach (ProcessingAction action in Enum.GetValues(typeof (ProcessingAction)))
            {
                m_VersionHandling[action] = AlgorithmVersionResult.StayOnCurrent;
            }
        }

        /// <summary>
        /// If enabled, all existing processing methods should be upgraded upon opening the dataset.
        /// </summary>
        public bool OfferUpgradeForExistingProcessingMethods
        {
            get { return m_OfferUpgradeForExistingProcessingMethods; }
            set { m_OfferUpgradeForExistingProcessingMethods = value; }
        }

        /// <summary>
        /// Returns a mapping between processing actions and algorithm version result handling policies.
        /// </summary>
        public IDictionary<ProcessingAction, AlgorithmVersionResult> VersionHandling
        {
            get { return m_VersionHandling; }
        }

        /// <summary>
        /// ICmExtensibleDataObject 
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// ICmSerializable, deserialization method. Supports the old JSON way of serializing as well.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Entries stored earlier as unknown are tried again first, so values saved by a newer
            // enum can be mapped once this build defines them.
            m_UnknownActions = source.ReadKnownObject<Dictionary<String, String>>(UnknownActionsId, false);
            if (m_UnknownActions != null)
            {
                List<String> handled = new List<string>();
                foreach(var ua in m_UnknownActions)
                {
                    // Enum.IsDefined on a string is case-sensitive and accepts names only, so both
                    // key and value must match member names exactly.
                    if(Enum.IsDefined(typeof (ProcessingAction), ua.Key) && Enum.IsDefined(typeof (AlgorithmVersionResult), ua.Value))
                    {
                        ProcessingAction action = (ProcessingAction)Enum.Parse(typeof (ProcessingAction), ua.Key);
                        AlgorithmVersionResult version = (AlgorithmVersionResult)Enum.Parse(typeof(AlgorithmVersionResult), ua.Value);
                        m_VersionHandling[action] = version;
                        handled.Add(ua.Key);
                    }
                }
                // Handled keys are removed after the loop because a dictionary cannot be changed
                // while it is enumerated.
                foreach (String h in handled)
                {
                    m_UnknownActions.Remove(h);
                }
            }
            else
            {
                m_UnknownActions = new Dictionary<string, string>();
            }
            // Known actions are read after the unknown list, so a value under "Actions" overrides
            // one recovered from "UnknownActions".
            Dictionary<String, String> policies = source.ReadKnownObject<Dictionary<String, String>>(ActionsId, false);
            if (policies != null)
            {
                foreach (var item in policies)
                {
                    if (Enum.IsDefined(typeof(ProcessingAction), item.Key) && Enum.IsDefined(typeof (AlgorithmVersionResult), item.Value))
                    {
                        ProcessingAction action = (ProcessingAction)Enum.Parse(typeof(ProcessingAction), item.Key);
                        AlgorithmVersionResult version = (AlgorithmVersionResult)Enum.Parse(typeof(AlgorithmVersionResult), item.Value);
                        m_VersionHandling[action] = version;
                    }
                    else
                    {
                        // Unrecognized pairs are kept unchanged so WriteTo can write them back
                        // rather than lose them.
                        m_UnknownActions[item.Key] = item.Value;
                    }
                }
            }
        }

        /// <summary>
        /// ICmSerializable, serialization method.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            Dictionary<String, String> actions = m_VersionHandling.ToDictionary(
                kp => kp.Key.ToString(), 
                kp => kp.Value.ToString());

            // Empty dictionaries are not written, so readers must treat a missing entry as empty,
            // which ReadFrom does.
            if (actions.Count > 0)
            {
                target.WriteObject(ActionsId, actions);
            }
            if (m_UnknownActions.Count > 0)
            {
                target.WriteObject(UnknownActionsId, m_UnknownActions);
            }
        }

        /// <summary>
        /// Serializes information into a policy set.
        /// </summary>
        /// <returns>A new policy set built from the processing policies content.</returns>
        public PoliciesSet ToPoliciesSet()
        {
            GlobalPolicies policies = new GlobalPolicies();
            // Always true in practice, as the field is readonly and initialized; only the four
            // named actions reach the set.
            if (m_VersionHandling != null)
            {
                AlgorithmVersionResult version;
                if (m_VersionHandling.TryGetValue(ProcessingAction.CreateSequenceFromWorklist, out version))
                {
                    policies.AlgorithmVersion_CreateSequenceFromWorklist = version;
                }
                if (m_VersionHandling.TryGetValue(ProcessingAction.CreateSequenceViaEworkflow, out version))
                {
                    policies.AlgorithmVersion_CreateSequenceViaEworkflow = version;
                }
                if (m_VersionHandling.TryGetValue(ProcessingAction.CreateSequenceViaSaveAs, out version))
                {
                    policies.AlgorithmVersion_CreateSequenceViaSaveAs = version;
                }
                if (m_VersionHandling.TryGetValue(ProcessingAction.CreateSequenceViaWizard, out version))
                {
                    policies.AlgorithmVersion_CreateSequenceViaWizard = version;
                }
                policies.OfferUpgradeForExistingProcessingMethods = m_OfferUpgradeForExistingProcessingMethods;
            }
            return policies.PoliciesSet;
        }
    }
}
