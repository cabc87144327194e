using Ctc.Palplus.Integration.Driver;
using System.Collections;
using System.Collections.Generic;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Holds the per-run dictionaries keyed by vial ID, script name or command display name. Reset
    /// clears them all but leaves Status untouched, so the driver state survives a task reset.
    /// </summary>
    public class PalPlusDriverData
    {
        /// <summary>
        /// Status of specified driver
        /// </summary>
        public PalPlusDriverState Status = PalPlusDriverState.Unloaded;

        // in autosampler instrument, vialID is used as key; for SPE, script name is used as key due to no vialID
        /// <summary>
        /// key: vialID or script name (for SPE); value: actual parameters 
        /// </summary>
        public IDictionary<string, SampleInfoValue> SampleInfos = new Dictionary<string, SampleInfoValue>();

        /// <summary>
        /// key: vialID or script name (for SPE); value: sample parameter
        /// </summary>
        public IDictionary<string, SampleValue> SampleDefs = new Dictionary<string, SampleValue>();

        /// <summary>
        /// key: command display name, value: actual parameters
        /// </summary>
        public IDictionary<string, SampleInfoValue> CommandInfos = new Dictionary<string, SampleInfoValue>();

        /// <summary>
        /// key: command display name, value: sample parameter
        /// </summary>
        public IDictionary<string, SampleValue> CommandDefs = new Dictionary<string, SampleValue>();

        /// <summary>
        /// reset all task related variables
        /// </summary>
        public void Reset()
        {
            // All four dictionaries are cleared together so info and definition entries never
            // outlive each other across tasks.
            SampleInfos.Clear();
            CommandInfos.Clear();
            SampleDefs.Clear();
            CommandDefs.Clear();
        }
    }
}
