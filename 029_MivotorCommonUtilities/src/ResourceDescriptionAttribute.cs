/*
 * Supplies a DescriptionAttribute whose text comes from a named string resource. A ResourceManager
 * built from the given type performs the lookup. The text is looked up once during construction,
 * and the getter tries again while the cached value is still empty. Once a non-empty string is
 * stored, it is kept, so later changes to the UI culture do not change it.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Attribute to define descriptions
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public sealed class ResourceDescriptionAttribute : DescriptionAttribute
    {
        private string m_ResourceName;
        private Type m_ResourceSource;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resourceName">Resource to pull from</param>
        /// <param name="resourceSource">Type of resource</param>
        public ResourceDescriptionAttribute(string resourceName, Type resourceSource)
        {
            m_ResourceName = resourceName;
            m_ResourceSource = resourceSource;

            // GetString returns null when the resource is missing, which leaves DescriptionValue
            // empty and lets the getter retry later.
            DescriptionValue = GetResourceDescription();
        }

        /// <summary>
        /// Gets the description
        /// </summary>
        public override string Description
        {
            get
            {
                // Each read repeats the lookup until a non-empty string is found; with no resource
                // type there is nothing to retry.
                if(m_ResourceSource != null && string.IsNullOrEmpty(DescriptionValue))
                {
                    DescriptionValue = GetResourceDescription();
                }

                return DescriptionValue;
            }
        }

        /// <summary>
        /// Resource Name
        /// </summary>
        public string ResourceName
        {
            get
            {
                return m_ResourceName;
            }
        }

        /// <summary>
        /// Type of Resource
        /// </summary>
        public Type ResourceSource
        {
            get
            {
                return m_ResourceSource;
            }
        }

        private string GetResourceDescription()
        {
            // A new ResourceManager is created on every lookup, and GetString uses the current UI
            // culture at that moment.
            ResourceManager resourceManager = new ResourceManager(m_ResourceSource);
            string description = resourceManager.GetString(m_ResourceName);

            return description;
        }
    }
}
