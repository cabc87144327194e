namespace Mivotor.Chromeleon.Data.Utilities
{
    using System.Collections.Generic;

    using Mivotor.Chromeleon.Data.Properties;

    /// <summary>
    /// Util class to support lists of peak identification
    /// </summary>
    public class PeakIdentificationListUtil
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PeakIdentificationListUtil"/> class.
        /// </summary>
        private PeakIdentificationListUtil()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Generates a unique name for the passed feature set depending on the type.
        /// </summary>
        /// <param name="filledList">
        /// The filled list.
        /// </param>
        /// <param name="uniqueNames">
        /// The known unique names.
        /// </param>
        /// <returns>
        /// A possible unique name.
        /// </returns>
        public static string GenerateUniqueItemName(IPeakIdentificationList filledList, Dictionary<string, string> uniqueNames)
        {
            // Components are checked first; a list implementing both interfaces gets the component
            // prefix.
            if (filledList is IComponentList)
            {
                return GenerateUniqueItemName(ProcessingMethodResources.Component, filledList, ref uniqueNames);
            }

            if (filledList is IUnidentifiedPeakGroupList)
            {
                return GenerateUniqueItemName(ProcessingMethodResources.UnidentifiedPeakGroup, filledList, ref uniqueNames);
            }

            // Only component lists and unidentified peak group lists have a default name prefix.
            throw new System.NotSupportedException("The type of the given list is not supported, yet.");
        }
                
        /// <summary>
        /// Generates a unique name for the passed feature set depending on the type.
        /// </summary>
        /// <param name="filledList">
        /// The filled list.
        /// </param>
        /// <returns>
        /// A possible unique name.
        /// </returns>
        public static string GenerateUniqueItemName(IPeakIdentificationList filledList)
        {
            // A fresh dictionary is used per call, so names found taken are not remembered between
            // calls.
            Dictionary<string, string> uniqueNames;
            if (filledList is IComponentList)
            {
                uniqueNames = new Dictionary<string, string>();
                return GenerateUniqueItemName(ProcessingMethodResources.Component, filledList, ref uniqueNames);
            }

            if (filledList is IUnidentifiedPeakGroupList)
            {
                uniqueNames = new Dictionary<string, string>();
                return GenerateUniqueItemName(ProcessingMethodResources.UnidentifiedPeakGroup, filledList, ref uniqueNames);
            }

            throw new System.NotSupportedException("The type of the given list is not supported, yet.");
        }

        /// <summary>
        /// Generates a unique name for the passed feature set depending on the type.
        /// </summary>
        /// <param name="components">
        /// The list of components to search for a name match
        /// </param>
        /// <returns>
        /// A possible unique name.
        /// </returns>
        public static string GenerateUniqueItemName(IList<IComponent> components)
        {
            // Same as the list overload but for a plain component list; the dictionary is
            // discarded afterwards.
            Dictionary<string, string> uniqueNames = new Dictionary<string, string>();
            return GenerateUniqueItemName(ProcessingMethodResources.Component, components, ref uniqueNames);
        }

        /// <summary>
        /// Generates a unique name for the passed component depending on the type.
        /// </summary>
        /// <param name="components">
        /// The list of components to search for a name match
        /// </param>
        /// <param name="uniqueNames">
        /// The known unique names.
        /// </param>
        /// <returns>
        /// A possible unique name.
        /// </returns>
        public static string GenerateUniqueItemName(IList<IComponent> components, ref Dictionary<string, string> uniqueNames)
        {
            // The dictionary is passed by ref so names found taken in this call stay recorded for
            // the caller's next call, letting several new names be generated in a row without
            // repeats.
            return GenerateUniqueItemName(ProcessingMethodResources.Component, components, ref uniqueNames);
        }
                
        #endregion

        #region Methods

        /// <summary>
        /// Generates a unique name out of the given data
        /// </summary>
        /// <param name="localizedPrefix">
        /// The prefixed name.
        /// </param>
        /// <param name="components">
        /// The components to take into account when checking the already taken names.
        /// </param>
        /// <param name="uniqueNames">
        /// The known Unique Names.
        /// </param>
        /// <returns>
        /// A unique name
        /// </returns>
        private static string GenerateUniqueItemName(string localizedPrefix, IEnumerable<IComponent> components, ref Dictionary<string, string> uniqueNames)
        {
            bool bNameIsUnique = false;

            if (components != null)
            {
                int count = 1;
                // Names have the form prefix, space, number, starting at 1, for example "Component
                // 1".
                string testName = localizedPrefix + " " + count;

                while (uniqueNames.ContainsKey(testName))
                {
                    count++;
                    testName = localizedPrefix + " " + count;
                }

                // Each pass skips numbers already known as taken, then scans the components; on a
                // clash the name is recorded and the scan restarts from the next number. With
                // "Component 1" and "Component 2" present, the result is "Component 3".
                while (!bNameIsUnique)
                {
                    while (uniqueNames.ContainsKey(testName))
                    {
                        count++;
                        testName = localizedPrefix + " " + count;
                    }

                    bNameIsUnique = true;

                    foreach (IComponent peakIdentification in components)
                    {
                        // Comparison ignores case in the current culture, so "component 1" also
                        // blocks "Component 1". A component with a null Name or Name.Value would
                        // throw here.
                        if (peakIdentification.Name.Value.Equals(testName, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The clashing name is added before the number moves on; since the
                            // inner loop has already skipped every known name, this key is never a
                            // duplicate.
                            uniqueNames.Add(testName, string.Empty);
                            bNameIsUnique = false;
                            count++;
                            testName = localizedPrefix + " " + count;
                            break;
                        }
                    }
                }

                return testName;
            }
            else
            {
                // With no components to check, a GUID suffix gives a name that is unique without
                // any lookup.
                return localizedPrefix + " " + System.Guid.NewGuid();
            }
        }

        /// <summary>
        /// Generates a unique name out of the given data
        /// </summary>
        /// <param name="localizedPrefix">
        /// The prefixed name.
        /// </param>
        /// <param name="filledList">
        /// The filled list.
        /// </param>
        /// <param name="uniqueNames">
        /// The known Unique Names.
        /// </param>
        /// <returns>
        /// A unique name
        /// </returns>
        private static string GenerateUniqueItemName(string localizedPrefix, IPeakIdentificationList filledList, ref Dictionary<string, string> uniqueNames)
        {
            bool bNameIsUnique = false;

            if (filledList != null)
            {
                int count = 1;
                string testName = localizedPrefix + " " + count;

                while (uniqueNames.ContainsKey(testName))
                {
                    count++;
                    testName = localizedPrefix + " " + count;
                }

                // Same search as the component overload, applied to any peak identification list,
                // so components and peak groups follow one naming rule.
                while (!bNameIsUnique)
                {
                    while (uniqueNames.ContainsKey(testName))
                    {
                        count++;
                        testName = localizedPrefix + " " + count;
                    }

                    bNameIsUnique = true;

                    foreach (IPeakIdentification peakIdentification in filledList)
                    {
                        if (peakIdentification.Name.Value.Equals(testName, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            uniqueNames.Add(testName, string.Empty);
                            bNameIsUnique = false;
                            count++;
                            testName = localizedPrefix + " " + count;
                            break;
                        }
                    }
                }

                return testName;
            }
            else
            {
                // A null list falls back to a GUID-suffixed name instead of a numbered one.
                return localizedPrefix + " " + System.Guid.NewGuid();
            }
        }
        
        #endregion
    }
}
