using System.Collections.Generic;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// Simple interface that allows the container to request saving of all or nothing of all objects in a
    /// multi selection.
    /// </summary>
    internal interface ISavableControl
    {
        /// <summary>
        /// Returns TRUE if a save is needed
        /// </summary>
        bool NeedsSaving { get; }

        /// <summary>
        /// Activity can determine if it has a right to be updated or not
        /// </summary>
        void GetSaveInfo(out IList<string> privilegeIds, out IList<string> privilegedActionIds);

        /// <summary>
        /// Executes saving of the object
        /// </summary>
        void Save();
    }
}
