using System;

using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.Common.RawFileService.Server
{
    /// <summary>
    /// Some conversion functions from WCF to common core data types.
    /// </summary>
    public static class WcfToCommonCoreConverter
    {
        /// <summary>
        /// Converts WCF ChromatogramSettings into Common Core ChromatogramSettings and out parameters
        /// </summary>
        /// <param name="cmSettings">The ChromatogramSettings</param>
        /// <param name="start">Where to put the start time in the common core system</param>
        /// <param name="end">Where to put the end time in the common core system</param>
        /// <param name="algorithmVersion">Where to put the read algorithm version in the common core system</param>
        /// <returns>The corresponding CommonCore ChromatogramSettings</returns>
        public static BrimerelFisher.CommonCore.Data.Interfaces.IChromatogramSettings ConvertInput(this SignalSettings cmSettings, out double? start, out double? end, out int algorithmVersion)
        {
            // ConvertTraceTypeInput runs first. An unsupported trace type throws before any other
            // setting is read. A null cmSettings throws a null reference error.
            var settings = new BrimerelFisher.CommonCore.Data.Business.ChromatogramTraceSettings(ConvertTraceTypeInput(cmSettings.TraceType));
            settings.DelayInMin = cmSettings.DelayInMin;
            settings.Filter = cmSettings.AutoFilter;
            // FragmentMass is set only when given, so the library's own default stays in place
            // otherwise.
            if (cmSettings.FragmentMass != null)
            {
                settings.FragmentMass = cmSettings.FragmentMass.Value;
            }
            settings.IncludeReference = cmSettings.IncludeReference;
            if (cmSettings.MassRanges != null)
            {
                // The count must be set before SetMassRange, because the slots for indexes 0 to
                // Length-1 are addressed by position.
                settings.MassRangeCount = cmSettings.MassRanges.Length;
                for(int i = 0; i < cmSettings.MassRanges.Length; ++i)
                {
                    CmMassRange cmMR = cmSettings.MassRanges[i];
                    var massRange = new BrimerelFisher.CommonCore.Data.Business.Range(cmMR.Low, cmMR.High);
                    settings.SetMassRange(i, massRange);
                }
            }
            // Start, end and algorithm version are not part of the library settings object, so
            // they come back through out parameters.
            start = cmSettings.StartRetentionTime;
            end = cmSettings.EndRetentionTime;
            algorithmVersion = cmSettings.AlgorithmVersion;
            return settings;
        }
        
        /// <summary>
        /// Convert the CmTraceType to its Brimerel equivalent
        /// </summary>
        /// <param name="cmTraceType">The Chromeleon trace type</param>
        /// <returns>The corresponding Brimerel trace type</returns>
        public static BrimerelFisher.CommonCore.Data.Business.TraceType ConvertTraceTypeInput(int cmTraceType)
        {
            // Only 0 to 3 are accepted. For example, 4 or -1 throws RawDataException with the
            // unsupported trace type message.
            if (cmTraceType <= -1 || 
                cmTraceType >= 4)
            {
                throw new RawDataException(String.Format(ErrorMessages.MS_UnsupportedTraceType, cmTraceType));
            }
            return (BrimerelFisher.CommonCore.Data.Business.TraceType)cmTraceType;
        }

        /// <summary>
        /// Converts WCF MassOptions to Common Core MassOptions
        /// </summary>
        /// <param name="cmMassOptions">The WCF MassOptions</param>
        /// <returns>The corresponding Common Core MassOptions</returns>
        public static BrimerelFisher.CommonCore.Data.Business.MassOptions ConvertInput(CmMassOptions cmMassOptions)
        {
            // Null stays null, so the caller's choice of "no options" is passed through.
            if (cmMassOptions == null)
            {
                return null;
            }
            return new BrimerelFisher.CommonCore.Data.Business.MassOptions()
            {
                Precision = cmMassOptions.Precision, 
                Tolerance = cmMassOptions.Tolerance,
                ToleranceUnits = ConvertToleranceInput(cmMassOptions.ToleranceUnits)
            };
        }

        /// <summary>
        /// Only amu, mmu and ppm are accepted. Any other integer throws RawDataException rather
        /// than being cast.
        /// </summary>
        public static BrimerelFisher.CommonCore.Data.ToleranceUnits ConvertToleranceInput(int cmToleranceUnits)
        {
            switch (cmToleranceUnits)
            {
                case (int)BrimerelFisher.CommonCore.Data.ToleranceUnits.amu: 
                    return BrimerelFisher.CommonCore.Data.ToleranceUnits.amu;
                case (int)BrimerelFisher.CommonCore.Data.ToleranceUnits.mmu: 
                    return BrimerelFisher.CommonCore.Data.ToleranceUnits.mmu;
                case (int)BrimerelFisher.CommonCore.Data.ToleranceUnits.ppm: 
                    return BrimerelFisher.CommonCore.Data.ToleranceUnits.ppm;
                default: 
                    throw new RawDataException(string.Format(ErrorMessages.MS_UnsupportedToleranceUnits, cmToleranceUnits));
            }
        }

        /// <summary>
        /// Converts an int into a Brimerel Device
        /// </summary>
        /// <param name="deviceType">The device int</param>
        /// <returns>The corresponding Brimerel device</returns>
        public static BrimerelFisher.CommonCore.Data.Business.Device ConvertDeviceType(this int deviceType)
        {
            // Unlike the output side, this maps known values one by one. An integer outside the
            // listed devices throws instead of producing an undefined enum value.
            switch (deviceType)
            {
                case (int)BrimerelFisher.CommonCore.Data.Business.Device.Analog: 
                    return BrimerelFisher.CommonCore.Data.Business.Device.Analog;
                case (int)BrimerelFisher.CommonCore.Data.Business.Device.MS: 
                    return BrimerelFisher.CommonCore.Data.Business.Device.MS;
                case (int)BrimerelFisher.CommonCore.Data.Business.Device.MSAnalog: 
                    return BrimerelFisher.CommonCore.Data.Business.Device.MSAnalog;
                case (int)BrimerelFisher.CommonCore.Data.Business.Device.Other: 
                    return BrimerelFisher.CommonCore.Data.Business.Device.Other;
                case (int)BrimerelFisher.CommonCore.Data.Business.Device.Pda: 
                    return BrimerelFisher.CommonCore.Data.Business.Device.Pda;
                case (int)BrimerelFisher.CommonCore.Data.Business.Device.UV: 
                    return BrimerelFisher.CommonCore.Data.Business.Device.UV;
                default:
                    throw new RawDataException(String.Format(ErrorMessages.MS_UnsupportedDeviceType, deviceType));
            }
        }
    }
}
