/*
 * Holds the wash settings of an injection as public fields and converts them into the values the
 * instrument uses. Solvent enums become integer positions, with the SPME solvent shifted by one. A
 * SolventsWashVolume of exactly 0 makes both volume getters return 0.1 and the cycle count return
 * 0.
 */
using System;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Contains the wash settings of an injection.
    /// </summary>
    public class TriPlusIIWashData : ICloneable
    {
        #region Member

        public eWashStationType      WashStation;                   // Wash
        public int                   NumberOfCycles = 1;            // Wash
        public double                SolventsWashVolume = 1;        // Wash
        public double                HSSolventsWashVolume = 0.5;    // Wash Headspace Only
        public double                HSDryTime = 5;                 // Wash Headspace Only
        public eSolventSeqNumber     InjectionSolventA;             // Wash
        public eSolventSeqNumber     InjectionSolventB; 		    // Wash
        public eSolventSeqNumber     InjectionSolventC; 		    // Wash
        public eSolventSeqNumber     InjectionSolventD; 		    // Wash    
        public eWashFrequency        HSWashFrequency;               // Wash Headspace only     
        public double                WashSolventDepth = 35;         // Wash
        public double                WashTime = 60;                 // Wash
        /// <summary>
        /// This solvent is converted with a +1 offset, unlike InjectionSolventA to
        /// InjectionSolventD.
        /// </summary>
        public eSolventSeqNumberSPME SPMEInjectionSolventA;         // Arrow / Injection Solvent count offset by 1
        public bool                  IsWash;                        // PreWash/PostWash

        /// <summary>
        /// Adds one to the enum value, so an SPMEInjectionSolventA with value 0 gives position 1.
        /// </summary>
        public int InjectionSolventA_PositionSPME()
        {
            return ((int)SPMEInjectionSolventA) + 1;
        }

        #endregion

        #region Utility

        /// <summary>
        /// The liquid solvent positions are the raw enum values, with no offset.
        /// </summary>
        public int InjectionSolventA_Position()
        {
            return (int)InjectionSolventA;
        }

        public int InjectionSolventB_Position()
        {
            return (int)InjectionSolventB;
        }

        public int InjectionSolventC_Position()
        {
            return (int)InjectionSolventC;
        }

        public int InjectionSolventD_Position()
        {
            return (int)InjectionSolventD;
        }

        /// <summary>
        /// A stored volume of 0 is reported as 0.1; any other value is returned unchanged.
        /// </summary>
        public double GetSolventsWashVolume()
        {
            if (this.SolventsWashVolume == 0)
            {
                return 0.1;
            }
            else
            {
                return SolventsWashVolume;
            }
        }

        /// <summary>
        /// The zero test reads SolventsWashVolume, not HSSolventsWashVolume. A liquid volume of 0
        /// therefore gives 0.1 whatever the headspace value is, and otherwise HSSolventsWashVolume
        /// is returned as stored.
        /// </summary>
        public double GetHSSolventsWashVolume()
        {
            if (this.SolventsWashVolume == 0)
            {
                return 0.1;
            }
            else
            {
                return HSSolventsWashVolume;
            }
        }

        /// <summary>
        /// Also keyed on SolventsWashVolume. With a volume of 0 and the default of 1 cycle, this
        /// returns 0 cycles while GetSolventsWashVolume reports 0.1.
        /// </summary>
        public int GetNumberOfCycles()
        {
            if (this.SolventsWashVolume == 0)
            {
                return 0;
            }
            else
            {
                return NumberOfCycles;
            }
        }       

        public string WashSolventDepthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, WashSolventDepth);
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a deepcopy of the Object.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The copy is made entirely by GenericUtilities.Clone.
            return GenericUtilities.Clone(this);
        }

        #endregion
    }
}
