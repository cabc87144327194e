/*
 * Subclass of ConcentrationLevelCommandValue that adds no members of its own.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    internal class ConcentrationLevelUndoRedoCommandValue : ConcentrationLevelCommandValue
    {
        /// <summary>
        /// Hands every value to the base, which rejects a null injection.
        /// </summary>
        public ConcentrationLevelUndoRedoCommandValue(IInjection injection, string mappingName, string name, string newName)
            : base(injection, mappingName, name, newName)
        {}
    }
}
