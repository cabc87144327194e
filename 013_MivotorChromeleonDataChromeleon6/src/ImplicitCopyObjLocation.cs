using System;
using System.Diagnostics;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// A CM6 object location that can be mapped to a GUID to track implicit parent-child relations between items.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The structure of tightly bound, or implicit parent-child relationships is not directly represented in the CM6 data model.
    /// As an example, channels cannot exist without a chromatogram. 
    /// However, they are represented as independent items
    /// with an object location that points to the channel, not to the chromatogram containing the channel.
    /// </para>
    /// <para>
    /// The problem with this approach is that channel objects for CM6 cannot be instantiated without a detour via the chromatogram in CM6
    /// because CM6 was not designed with CM7 in mind.
    /// The client performance would thus be very poor a lot of CPU spent for instantiating objects that take very long to first locate the chromatogram.
    /// Therefore the object location of a channel needs to be represented by the chromatogram location.
    /// </para>
    /// <para>
    /// However, the channelGUIDs that are used to reference the channels need to be protected against chromatogram deletion, too!
    /// So a mapping of those channel GUIDs to the actual chromatogram is required.
    /// </para>
    /// </remarks>
    [DebuggerDisplay("{" + nameof(TargetGuid) + "} -> {" + nameof(m_Moniker) + "}")]
    struct ImplicitCopyObjLocation : IObjLocation
    {
        /// <summary>
        /// The GUID half of the mapping; the moniker below is what CM6 actually resolves, so
        /// several GUIDs may share one moniker.
        /// </summary>
        Guid m_TargetGuid;
        string m_Moniker;
        string m_RawId;
        ParentChildRelationType m_ParentChildRelationType;

        /// <inheritdoc/>
        public Guid TargetGuid => m_TargetGuid;

        /// <inheritdoc/>
        public string Moniker => m_Moniker;

        ///<inheritdoc/>
        public ParentChildRelationType ParentChildRelationType => m_ParentChildRelationType;

        ///<inheritdoc/>
        public string RawId => m_RawId;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="targetGuid">The GUID that this object location is a copy for.</param>
        /// <param name="objLocation">The object location in CM6 that points to the same object as the GUID.</param>
        /// <param name="parentChildRelationType">Optional parent-child relation type of the pointed object.</param>
        /// <param name="rawId">Optional object's own ID.</param>
        public ImplicitCopyObjLocation(Guid targetGuid, CM6SDKLib.CmObjLocation objLocation, 
            ParentChildRelationType parentChildRelationType = ParentChildRelationType.Indeterminate, string rawId = null)
        {
            // Only this overload checks its input; the string overload accepts a null moniker,
            // which then fails in GetHashCode and Equals.
            if (objLocation == null)
            {
                throw new ArgumentNullException(nameof(objLocation));
            }

            m_RawId = rawId;
            m_TargetGuid = targetGuid;
            // Only the moniker string is kept, so the struct does not hold on to the COM object
            // passed in.
            m_Moniker = objLocation.Moniker;
            m_ParentChildRelationType = parentChildRelationType;
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="targetGuid">The GUID that this object location is a copy for.</param>
        /// <param name="moniker">The moniker in CM6 that points to the same object as the GUID.</param>
        /// <param name="parentChildRelationType">Optional parent-child relation type of the pointed object.</param>
        /// <param name="rawId">Optional object's own ID.</param>
        public ImplicitCopyObjLocation(Guid targetGuid, string moniker,
            ParentChildRelationType parentChildRelationType = ParentChildRelationType.Indeterminate, string rawId = null)
        {
            // No null check here, unlike the other overload; callers must pass a non-null moniker
            // if the value is hashed or compared.
            m_RawId = rawId;
            m_TargetGuid = targetGuid;
            m_Moniker = moniker;
            m_ParentChildRelationType = parentChildRelationType;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
            => TargetGuid.GetHashCode() ^ Moniker.GetHashCode() ^ m_ParentChildRelationType.GetHashCode();

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // RawId is deliberately left out of equality and the hash, so two locations differing
            // only in RawId are treated as the same mapping key.
            bool equals = false;

            if (obj is ImplicitCopyObjLocation)
            {
                ImplicitCopyObjLocation location = (ImplicitCopyObjLocation) obj;
                // Moniker comparison is ordinal and case-sensitive, so monikers differing only in
                // case are distinct keys.
                equals = location.TargetGuid.Equals(TargetGuid) && location.Moniker.Equals(Moniker)
                    && location.ParentChildRelationType == ParentChildRelationType;
            }

            return equals;
        }

        /// <summary>
        /// Checks for equality.
        /// </summary>
        public static bool operator ==(ImplicitCopyObjLocation a, ImplicitCopyObjLocation b) => a.Equals(b);
        /// <summary>
        /// Checks for inequality.
        /// </summary>
        public static bool operator !=(ImplicitCopyObjLocation a, ImplicitCopyObjLocation b) => !a.Equals(b);

        /// <inheritdoc/>
        public CM6SDKLib.CmObjLocation CreateCmObjLocation() => DirectObjLocation.CreateCmObjLocation(Moniker);
    }
}
