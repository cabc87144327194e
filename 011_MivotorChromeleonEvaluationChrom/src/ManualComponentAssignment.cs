/*
 * Holds one user-made link between a retention time and either a processing-method component,
 * identified by its copied Guid, or a free-text name, and turns that link into a
 * ComponentAssignment for a peak. The two targets are mutually exclusive: each property setter
 * clears the other, and HasComponent is true only when the Guid differs from Guid.Empty. Binary
 * serialization writes a flag first and then only the field that flag selects. The formatted
 * writer looks up the component's current name through the owning chromatogram's processing
 * method. CreateComponentAssignment tries a supplied component list first, then the whole
 * processing method, then the free-text name.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    [CmDataContract]
    internal class ManualComponentAssignment : ChromatogramModelItem, IManualComponentAssignment, ICmSerializable, ICmFormattedSerializable, ICloneable
    {
        #region Fields

        /// <summary>
        /// Guid.Empty means that no component is linked. Any assignment holding it reports
        /// HasComponent false, including one read from data whose flag said otherwise.
        /// </summary>
        public static readonly Guid InvalidCopiedId = Guid.Empty;

        // Const
        private const string HasComponentID = "HasComponent";
        private const string ComponentRelativeIdID = "ComponentRelativeId";
        private const string ComponentCopiedIdID = "ComponentCopiedId";
        private const string ArbitraryNameID = "ArbitraryName";
        private const string ReferenceTimeID = "ReferenceTime";

        // Member
        private Guid m_AssignedComponentCopiedId;
        private string m_ArbitraryName;
        private double m_ReferenceTime;

        #endregion

        #region IManualComponentAssignment Members

        /// <summary>
        /// <see cref="IManualComponentAssignment.ReferenceTime"/>
        /// </summary>
        public double ReferenceTime
        {
            get { return m_ReferenceTime; }
            // The internal setter lets the list move an assignment to a new peak time, or shift
            // all times by an offset, without touching the component or the name.
            internal set { m_ReferenceTime = value; }
        }

        /// <summary>
        /// <see cref="IManualComponentAssignment.HasComponent"/>
        /// </summary>
        public bool HasComponent { get { return m_AssignedComponentCopiedId != InvalidCopiedId; } }

        /// <summary>
        /// <see cref="IManualComponentAssignment.AssignedComponentCopiedId"/>
        /// </summary>
        public Guid AssignedComponentCopiedId
        {
            get { return m_AssignedComponentCopiedId; }
            // Assigning a Guid empties the name, so the formatted write shows the component's name
            // rather than stale text. Assigning Guid.Empty leaves both the Guid and the name
            // empty.
            set
            {
                m_AssignedComponentCopiedId = value;
                m_ArbitraryName = string.Empty;
            }
        }

        /// <summary>
        /// <see cref="IManualComponentAssignment.ArbitraryName"/>
        /// </summary>
        public string ArbitraryName
        {
            get { return m_ArbitraryName; }
            // Setting a name drops any component link. For example, an assignment holding a Guid
            // becomes name-only and HasComponent turns false.
            set
            {
                m_ArbitraryName = value;
                m_AssignedComponentCopiedId = InvalidCopiedId;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The name stays null and the Guid stays empty until values are set.
        /// </summary>
        private ManualComponentAssignment()
        {}

        public ManualComponentAssignment(double referenceTime, Guid copiedId)
        {
            ReferenceTime = referenceTime;
            // This goes through the setter, so the name starts as an empty string rather than
            // null.
            AssignedComponentCopiedId = copiedId;
        }

        public ManualComponentAssignment(double referenceTime, string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            ReferenceTime = referenceTime;
            ArbitraryName = name;
        }

        /// <summary>
        /// The three fields are copied directly rather than through the setters, so a clone keeps
        /// the name and the Guid exactly as the source holds them, with nothing cleared.
        /// </summary>
        private ManualComponentAssignment(ManualComponentAssignment source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            m_ArbitraryName = source.ArbitraryName;
            m_AssignedComponentCopiedId = source.m_AssignedComponentCopiedId;
            m_ReferenceTime = source.ReferenceTime;
        }

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// <see cref="ICmSerializable.ReadFrom"/>
        /// </summary>
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            bool hasComponent;

            // The flag decides which of the two identifying fields follows. The reference time is
            // read in both cases.
            source.ReadBoolean(HasComponentID, out hasComponent);
            source.ReadDouble(ReferenceTimeID, out m_ReferenceTime);

            if (hasComponent)
            {
                int relativeComponentId;
                Guid copiedId = new Guid();
                source.ReadInteger(ComponentRelativeIdID, out relativeComponentId, false);
                // When no Guid is stored, a positive relative integer id is converted to a copied
                // Guid. Zero or a negative value yields Guid.Empty, so the assignment ends up with
                // HasComponent false and an empty name even though the flag was set.
                if (!source.ReadGuid(ComponentCopiedIdID, ref copiedId, false))
                {
                    if (relativeComponentId > 0)
                    {
                        copiedId = CopiedIdConversions.RelativeId2CopiedId(relativeComponentId);
                    }
                    else
                    {
                        copiedId = Guid.Empty;
                    }
                }
                AssignedComponentCopiedId = copiedId;
            }
            else
            {
                string arbitraryName;
                source.ReadString(ArbitraryNameID, out arbitraryName);
                // The setter also resets the Guid, which keeps the name and the Guid exclusive.
                ArbitraryName = arbitraryName;
            }
        }

        /// <summary>
        /// <see cref="ICmSerializable.WriteTo"/>
        /// </summary>
        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            target.WriteBoolean(HasComponentID, HasComponent);
            target.WriteDouble(ReferenceTimeID, ReferenceTime);

            // Only the Guid form of a component link is written. The relative integer form is
            // accepted on read but never produced here.
            if (HasComponent)
            {
                target.WriteGuid(ComponentCopiedIdID, AssignedComponentCopiedId);
            }
            else
            {
                target.WriteString(ArbitraryNameID, ArbitraryName);
            }
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // The stored name is used as the starting value; it is empty when a component is
            // linked. It is replaced with the component's current name only when the chromatogram,
            // its processing method and a component with the same copied Guid are all found.
            string name = ArbitraryName;
            if (HasComponent)
            {
                var method = Chromatogram != null ? Chromatogram.ProcessingMethod : null;
                IComponent component = method?.Components.FirstOrDefault(c => c.CopiedId == AssignedComponentCopiedId);
                if (component != null)
                {
                    name = (string)component.Name;
                }
            }
            target.WriteProperty(Resources.XML_MANUAL_COMPONENT_ASSIGNMENT_NAME_DISPLAYNAME, name);
            // The time is formatted by ChromatogramHelper using the target, not written as a raw
            // double.
            target.WriteProperty(Resources.XML_MANUAL_COMPONENT_ASSIGNMENT_TIME_DISPLAYNAME, ChromatogramHelper.ToRetentionTimeString(target, ReferenceTime));
        }

        #endregion

        #region Methods

        internal ComponentAssignment CreateComponentAssignment(
            System.Collections.Generic.IEnumerable<IComponent> components, bool frozen = false)
        {
            // The supplied list may be narrower than the whole method, such as one channel's
            // components. A hit there gives an assignment with a computed search window.
            IComponent component = TryGetComponent(components);
            if (component != null)
            {
                // Component exists in processing method
                RetentionWindow window = SearchWindowEvaluator.ComputeWindow(Chromatogram, component);
                return new ComponentAssignment(this, component, window, frozen);
            }
            if (HasComponent)
            {
                // The assignment is linked by Guid but was not found in the supplied list, so the
                // whole processing method is searched. If that also fails, the ComponentAssignment
                // is built with a null component and a null window.
                IComponent processingMethodComponent = (Chromatogram != null && Chromatogram.ProcessingMethod != null) ? TryGetComponent(Chromatogram.ProcessingMethod.Components) : null;
                RetentionWindow window = null;
                if (processingMethodComponent != null)
                {
                    window = SearchWindowEvaluator.ComputeWindow(Chromatogram, processingMethodComponent);
                }
                return new ComponentAssignment(this, processingMethodComponent, window, frozen);
            }
            // User defined component
            return new ComponentAssignment(this, ArbitraryName, frozen);
        }

        private IComponent TryGetComponent(System.Collections.Generic.IEnumerable<IComponent> components)
        {
            IComponent component = null;
            // A null list yields null rather than throwing.
            if (components != null)
            {
                // Guid-linked assignments match on the copied Guid. Name-only ones match the first
                // component whose name equals the text under current-culture comparison, so a
                // typed name can resolve to a real component.
                if (HasComponent)
                {
                    component = components.FirstOrDefault(c => c.CopiedId == AssignedComponentCopiedId);
                }
                else
                {
                    // For user defined components (only name exists) but no copied id we need to look after name 
                    component = components.FirstOrDefault(c => String.Compare((string)c.Name, ArbitraryName, StringComparison.CurrentCulture) == 0);
                }
            }
            return component;
        }
        #endregion

        #region Implementation

        public object Clone()
        {
            // The copy constructor gives a new object that is detached from this one.
            return new ManualComponentAssignment(this);
        }

        #endregion

    }
}
