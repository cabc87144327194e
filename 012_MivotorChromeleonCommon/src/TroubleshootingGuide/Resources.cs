/*
 * Plain data holders for troubleshooting-guide content. TroubleshootingData holds module mappings
 * and troubleshooting entries. A module mapping is a symbolic name linked to driver ids, each
 * driver id with its module numbers. An entry holds a number, the present modules, two filters, a
 * possible cause, an action and tests. The constructors set every string to empty and every list
 * to a new empty list, so these members are never null right after construction. Lists with
 * private setters can only be filled by adding to them.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.TroubleshootingGuide
{
    public class DriverIdEntry
    {
        public DriverIdEntry()
        {
            ModuleNumbers = new List<string>();
            DriverId = "";
        }

        public string DriverId { get; set; }

        /// <summary>
        /// Unlike the other lists, this one has a public setter, so a caller can replace it or set
        /// it to null.
        /// </summary>
        public List<string> ModuleNumbers { get; set; }
    }

    public class ModuleMappingEntry
    {
        public ModuleMappingEntry()
        {
            SymbolicName = "";
            DriverIds = new List<DriverIdEntry>();
        }

        public string SymbolicName { get; set; }
        public List<DriverIdEntry> DriverIds { get; private set; }
    }

    public class TroubleshootingData
    {
        public TroubleshootingData()
        {
            ModuleMapping = new List<ModuleMappingEntry>();
            TroubleshootingEntries = new List<TroubleshootingEntry>();
        }

        public List<ModuleMappingEntry> ModuleMapping { get; private set; }
        public List<TroubleshootingEntry> TroubleshootingEntries { get; private set; }
    }

    public class TroubleshootingEntry
    {
        public TroubleshootingEntry()
        {
            PresentModules = new List<string>();
            Tests = new List<string>();
            Filter1 = "";
            Filter2 = "";
            PossibleCause = "";
            Action = "";
        }

        /// <summary>
        /// Starts at 0 because the constructor does not set it.
        /// </summary>
        public int Entry { get; set; }
        public List<string> PresentModules { get; private set; }
        public string Filter1 { get; set; }
        public string Filter2 { get; set; }
        public string PossibleCause { get; set; }
        public string Action { get; set; }
        public List<string> Tests { get; private set; }

    }
}
