using Brimerel.TriPlusII.Utilities;
using System;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Holds the temperature setting for the cooled tray and whether a run waits for that
    /// temperature to be reached.
    /// </summary>
    public class TriPlusIICooledTrayData : ICloneable
    {
        public double Temperature = 20; // Sample Prep Settable temperature of the cooler station in the tray.
        public bool   WaitForReadiness; // Do not start until target temperature is reached. 

        public string TemperatureString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, Temperature);
            }
        }

        /// <summary>
        /// Creates a deepcopy of the Object.
        /// </summary>
        /// <returns></returns>
        public Object Clone()
        {
            // The clone is an independent copy of both settings.
            return GenericUtilities.Clone(this);
        }
    }
}
