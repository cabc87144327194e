using System;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// This class containt all values associated with CommandData
    /// </summary>
    internal class ConcentrationLevelCommandValue
    {
        /// <summary>
        /// The associated injection
        /// </summary>
        public IInjection Injection { get; private set; }

        /// <summary>
        /// The column where concenctration level was edited
        /// </summary>
        public string MappingName { get; private set; }

        /// <summary>
        /// The original concentration level
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// New edited concentration level
        /// </summary>
        public string NewName { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="injection">The associated injection</param>
        /// <param name="mappingName">The column where concenctration level was edited</param>
        /// <param name="name">The original concentration level</param>
        /// <param name="newName">New edited concentration level</param>
        public ConcentrationLevelCommandValue(IInjection injection, string mappingName, string name, string newName)
        {
            // Only the injection is required. The mapping name and both levels may be null or
            // empty, for example to record that a level was cleared.
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            // Every value is fixed at construction, so a recorded edit cannot change after it has
            // been stored.
            Injection = injection;
            MappingName = mappingName;
            Name = name;
            NewName = newName;
        }
    }
}
