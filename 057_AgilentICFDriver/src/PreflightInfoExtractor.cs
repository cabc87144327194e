/*
 * Reads preflight values for a current sample and an optional next sample: run and injection
 * modes, overlapping, volume specification, injection location and volume, fraction collector
 * start locations and the inject position set in the program. Mode values come from
 * PreflightTracker. It starts from the run context's precondition value of a system-device
 * property and applies the program's assignment steps in order. Injection data starts from each
 * sample's position and volume, which overrides in the run context's ICFDriverCustomData replace.
 * The location becomes empty when IsBlankRun finds no inject command or a skipped blank sample.
 * FractionCollectionInfos is static and needs only the devices and a run context.
 */
namespace Agilent.ICF.Driver
{
    using System;
    using System.Collections.Generic;
    using CmSymbols = Mivotor.Chromeleon.Symbols;
    using Agilent.InstrumentControl.Interface;
    using Agilent.InstrumentControl.Framework;
    using Mivotor.Chromeleon.SharedInterop;

    /// <summary>
    /// Keeps only the three references set at construction, and every property recomputes its
    /// result from the samples' run contexts on each read.
    /// </summary>
    internal class PreflightInfoExtractor
    {
        #region Private fields
        private readonly ICFSystemDevice m_systemDevice;
        /// <summary>
        /// The mode properties, IsBlankRun, EluentConsumptionData and the program-step searches all
        /// read this without a null check; only InjectionInfo tests it for null first.
        /// </summary>
        private readonly CmSymbols.ISamplePreflight m_currSample;
        /// <summary>
        /// May be null; only InjectionInfo reads it, and only after a null check.
        /// </summary>
        private readonly CmSymbols.ISamplePreflight m_nextSample;
        #endregion

        public PreflightInfoExtractor( ICFSystemDevice device, CmSymbols.ISamplePreflight currSample,CmSymbols.ISamplePreflight nextSample )
        {
            m_systemDevice = device;
            m_currSample = currSample;
            m_nextSample = nextSample;
        }

        /// <summary>
        /// The RunMode specifies how a blank run is requested
        /// Create tracking object for SampleRunContext
        /// </summary>
        public RunMode RunMode
        {
            get
            {
                PreflightTracker tracker =
                    new PreflightTracker( m_currSample.RunContext );
                // A fresh tracker is built on every read, so the value reflects the precondition
                // plus every matching assignment in the current sample's program.
                int? value = tracker.CurrentValue( m_systemDevice.RunModeProperty );
                // A null result means neither the precondition nor the program resolved the
                // property, so a normal sample run is assumed.
                return value != null ? (RunMode)value : RunMode.Sample;
            }
        }

        /// <summary>
        /// The Injection mode.
        /// </summary>
        public InjectionMode InjectionMode
        {
            get 
            {
                PreflightTracker tracker =
                    new PreflightTracker( m_currSample.RunContext );
                int? value = tracker.CurrentValue( m_systemDevice.InjectionModeProperty );
                // Falls back to InjectionMode.Standard when the tracker resolves no value.
                return value != null ? (InjectionMode)value : InjectionMode.Standard;
            }
        }

        private int VolumeSpecification
        {
            get
            {
                PreflightTracker tracker =
                    new PreflightTracker( m_currSample.RunContext );
                // Callers compare the result with 1 to set VolumeSpecified, so any other value,
                // including the default 0, marks the volume as unspecified.
                int? value = tracker.CurrentValue( m_systemDevice.VolumeSpecificationProperty );
                return value != null ? (int)value : 0; // 0 means the user has not specified a value
            }
        }

        /// <summary>
        /// Checks if blank run is a result of the
        /// command set not including an inject command
        /// </summary>
        /// <returns>True if a blank run results from
        /// a missing injection command otherwise false</returns>
        private bool IsBlankRun()
        {
            // Any exception is caught and reported as not blank. This includes the case where the
            // as-cast yields a null customData or injectorCustomData.
            try
            {
                ICFDriverCustomData customData = m_currSample.RunContext.CustomData as ICFDriverCustomData;
                ICFInjectorDeviceCustomData injectorCustomData =
                    customData.InjectorDeviceCustomData;

                // A command set with no inject command makes the run blank, whatever the sample
                // type.
                if( !injectorCustomData.HasInjectCommand )
                {
                    return true;
                }

                // A blank-type sample counts as a blank run only when the injector is flagged as
                // not injecting blank-run samples.
                if( injectorCustomData.WontInjectBlankRunSamples &&
                    m_currSample.SampleType == CmSymbols.SampleType.Blank )
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// InjectionInfo gathers currentRunContext InjectionInfo
        /// and combines it with info extracted from associated
        /// program steps (if any).
        /// Note that CmSymbols.ISamplesPreflight.SampleEntry.Position
        /// values are case insensitive, so the result of PositionFromPosition
        /// can be different from the value in SampleEntry.Position.
        /// ex: Vial 1 can be ViAl 1 in SampleEntry.Position, and it will be
        /// translated to "Vial 1" by PositionFromPosition, causing the
        /// injectionPositionEqualsPosition to be false, and bypassing 
        /// the overrideDataExtractor.
        /// 
        /// Thus the need for casedCmPosition to make sure position
        /// from SampleEntry will match the intended manifold
        /// position. 
        /// </summary>
        public IICInjectionInfo2 InjectionInfo
        {
            get 
            {
                // Without an injector there is nothing to describe, so the property returns null.
                var injectorDevice = m_systemDevice.FindInjector();
                if( injectorDevice != null )
                {
                    MyInjection currInjection = new MyInjection();
                    // rtn holds both injections; Injection or NextInjection stays unset when the
                    // matching sample is null.
                    var rtn= new MyInjectionInfo( injectorDevice.InjectorID,
                                                  injectorDevice.DeviceID);
                    // Current injection information
                    if( m_currSample != null )
                    {
                        string position = m_currSample.Position;
                        double volume = m_currSample.InjectVolume;
                        var customData = m_currSample.RunContext.CustomData as ICFDriverCustomData;
                        if( customData != null)
                        {
                            var injectorCustomData = customData.InjectorDeviceCustomData;
                            if (injectorCustomData != null)
                            {
                                if( injectorCustomData.PositionOverride.HasValue )
                                {
                                    // PositionOverride is 1-based: an override of 1 selects
                                    // NamedValues[0] of the injector's position property, and that
                                    // name replaces the sample's position text.
                                    position = injectorDevice.PositionProperty().DataType.
                                        NamedValues[injectorCustomData.PositionOverride.Value - 1].Name;
                                }
                                if( injectorCustomData.VolumeOverride.HasValue )
                                {
                                    // A volume override replaces the sample's InjectVolume
                                    // unchanged.
                                    volume = injectorCustomData.VolumeOverride.Value;
                                }
                            }
                        }
                        // Determine if injection is a blank injection
                        PreflightInfoExtractor extractor = 
                            new PreflightInfoExtractor( this.m_systemDevice,
                                                        this.m_currSample,
                                                        null );
                        // If blank run, injection location will be empty string
                        // and it will be interpreted as RotateToStartPosition
                        if( extractor.IsBlankRun() )
                        {
                          currInjection.InjectionLocation = string.Empty;
                        }
                        else
                        {
                            // The injector calls run innermost first: CasedCmPosition, then
                            // PositionFromPosition, then LocationFromPosition.
                            currInjection.InjectionLocation =
                            injectorDevice.LocationFromPosition(
                                injectorDevice.PositionFromPosition(
                                    injectorDevice.CasedCmPosition(position)));
                        }
                        currInjection.Volume = volume;
                        // Reads this instance's VolumeSpecification, which comes from the current
                        // sample's run context; the next-sample branch reads it through its own
                        // extractor instead.
                        currInjection.VolumeSpecified = VolumeSpecification == 1;
                        rtn.Injection = currInjection;
                    }

                    // The next sample goes through the same override, blank-run and location
                    // steps, so the result can also describe the upcoming injection.
                    if( m_nextSample != null )
                    {
                        MyInjection nextInjection = new MyInjection();
                        string position = m_nextSample.Position;
                        double volume = m_nextSample.InjectVolume;
                        // Overrides are taken from the next sample's run context, so each injection
                        // uses the overrides set for its own run.
                        var customData = m_nextSample.RunContext.CustomData as ICFDriverCustomData;
                        if( customData != null )
                        {
                            var injectorCustomData = customData.InjectorDeviceCustomData;
                            if( injectorCustomData != null )
                            {
                                if( injectorCustomData.PositionOverride.HasValue )
                                {
                                    position = injectorDevice.PositionProperty().DataType.
                                        NamedValues[injectorCustomData.PositionOverride.Value - 1].Name;
                                }
                                if( injectorCustomData.VolumeOverride.HasValue )
                                {
                                    volume = injectorCustomData.VolumeOverride.Value;
                                }
                            }
                        }
                        // Determine if injection is a blank injection
                        PreflightInfoExtractor extractor =
                            new PreflightInfoExtractor( this.m_systemDevice,
                                                        this.m_nextSample,
                                                        null );

                        // If blank run, injection location will be empty string
                        // and it will be interpreted as RotateToStartPosition
                        if( extractor.IsBlankRun() )
                        {
                            nextInjection.InjectionLocation = string.Empty;
                        }
                        else
                        {
                            nextInjection.InjectionLocation =
                            injectorDevice.LocationFromPosition(
                                injectorDevice.PositionFromPosition(
                                    injectorDevice.CasedCmPosition(position)));
                        }
                        nextInjection.Volume = volume;
                        // This extractor was built around m_nextSample, so its VolumeSpecification
                        // comes from the next sample's preconditions and program.
                        nextInjection.VolumeSpecified = extractor.VolumeSpecification == 1;
                        rtn.NextInjection = nextInjection;
                    }
                    return rtn;
                }
                return null;
            }
        }

        /// <summary>
        /// The information associated with FractionCollection on the ICF. Includes
        /// the number of injections bracketed by a fraction collection
        /// event, and whether or not collection was turn on or off.
        /// </summary>
        public static IICFractionCollectionInfo[] FractionCollectionInfos(ICFFractionCollectorDevice[] fractionCollectorDevices, 
                                                                          CmSymbols.IRunContext runContext)
        {
            // Holds one slot per input device, but slots are filled in order only for non-null
            // devices. With devices [A, null, B] the result is [infoA, infoB, null].
            IICFractionCollectionInfo[] fractionCollectInfos =
                new IICFractionCollectionInfo[fractionCollectorDevices.GetLength( 0 )];
      
            int index = 0;
            string fcStartLocationOverrideStr;
            foreach( ICFFractionCollectorDevice device in fractionCollectorDevices )
            {
                if( device != null )
                {
                    fractionCollectInfos[index] = 
                        new MyFractionCollectionInfo( device.DeviceID );
                    // Without a run context, SetStartLocation is never called for the device.
                    if( runContext != null )
                    {
                        // Reset for each device so that one device's override never carries over
                        // to the next.
                        fcStartLocationOverrideStr = string.Empty;
                        ICFDriverCustomData customData = runContext.CustomData as ICFDriverCustomData;
                        if( customData != null )
                        {
                            ICFFractionCollectorDeviceCustomData fcc_Cd =
                                customData.FractionCollectorDeviceCustomData[device.DeviceID];
                            if( fcc_Cd != null )
                            {
                                if( fcc_Cd.StartLocationOverride != null &&
                                    !string.IsNullOrEmpty( fcc_Cd.StartLocationOverride ) )
                                {
                                    fcStartLocationOverrideStr = fcc_Cd.StartLocationOverride;
                                }
                            }
                            // Only a non-empty override string is applied as the start location.
                            if( !string.IsNullOrEmpty( fcStartLocationOverrideStr ) )
                            {
                                ((MyFractionCollectionInfo)fractionCollectInfos[index])
                                        .SetStartLocation( fcStartLocationOverrideStr );
                            }
                        }
                    }
                    // The index advances only for non-null devices, which packs the results toward
                    // the front of the array.
                    index++;
                }
            }
            return fractionCollectInfos;
        }

        /// <summary>
        /// The method Name
        /// </summary>
         public string MethodDesc
         {
             get
             {
            // Always returns an empty string; no method name is derived from the sample.
            return string.Empty;
             }
         }

        /// <summary>
        /// The Pretreament description.
        /// </summary>
        public string PretreatmentDesc
        {
            get
            {
                // Always returns an empty string.
                return string.Empty;
            }
        }

        public bool OverlappingEnabled
        {
            get 
            {
                PreflightTracker tracker =
                    new PreflightTracker( m_currSample.RunContext );
                int? value = tracker.CurrentValue( m_systemDevice.OverlappingProperty );
                // Any resolved value other than FlowControl.Off enables overlapping; an unresolved
                // value counts as disabled.
                return value != null && value.Value != (int)FlowControl.Off;
            }
        }

        /// <summary>
        /// The user can provide Eluent consumption data so the instrument can calculate how much
        /// mobile phase is expected to be used during a sequence.  This data is used by the UI to
        /// display a mobile phase usage chart.
        /// </summary>
        public IEnumerable<EluentConsumptionData> EluentConsumptionData
        {
            get
            {
                // The current sample's custom data must be ICFDriverCustomData, because the
                // as-cast result is dereferenced directly.
                var customData = m_currSample.RunContext.CustomData as ICFDriverCustomData;
                return customData.EluentConsumptionData;
            }
        }

        /// <summary>
        /// Tries the Position parameter of the inject command first, then falls back to the last
        /// integer assignment of the injector's position property. Returns null when rc or the
        /// injector is missing.
        /// </summary>
        internal int? GetInjectPositionFromPgm(CmSymbols.IRunContext rc)
        {
            // This initial -1 is always overwritten by the out parameter of GetInjectParameters.
            int? injectPositionInPgm = -1;

            // rc is only tested for null here; the searches read the current sample's run context.
            if (rc == null || m_systemDevice.FindInjector() == null)
            {
                return null;
            }
            
            if(GetInjectParameters(m_systemDevice.FindInjector().InjectHandler().InjectCommand,
                out injectPositionInPgm))
            {
                // A null position (the parameter value is not an integer) falls through to the
                // property search. A matched command without a Position parameter leaves -1, which
                // is returned as is.
                if (injectPositionInPgm != null)
                {
                    return injectPositionInPgm;
                }
            }

            //Otherwise, cannot find inject command in program file, let's still try position property
            //setting in pgm file
            return GetNumericParametersFromPgm(
                m_systemDevice.FindInjector().InjectHandler().PositionProperty);
        }

        /// <summary>
        /// Scans program steps in order and stops at the first command step whose command is
        /// injectCmd. It returns true whenever such a step exists, even if position stays -1 or
        /// becomes null.
        /// </summary>
        internal bool GetInjectParameters(CmSymbols.ICommand injectCmd,
                                        out int? position)
        {
            position = -1;

            // The null check tests the injector's own inject command, while the loop below
            // compares against the injectCmd argument.
            if ((m_systemDevice.FindInjector().InjectHandler().InjectCommand == null) ||
                (m_currSample.RunContext == null) ||
                (m_currSample.RunContext.ProgramSteps == null))
            {
                return false;
            }

            foreach (var pgmStep in m_currSample.RunContext.ProgramSteps)
            {
                var cmdStep = pgmStep as CmSymbols.ICommandStep;
                if ((cmdStep != null) && (cmdStep.Command == injectCmd))
                {
                    var posParam = cmdStep.Command.FindParameter
                        ("Position");
                    if (posParam != null)
                    {
                        position = (cmdStep.ParameterValue(posParam)
                            as CmSymbols.IIntParameterValue)?.Value;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the value of the last integer assignment to prop in the current sample's
        /// program, or null when nothing assigns it.
        /// </summary>
        internal int? GetNumericParametersFromPgm(CmSymbols.IIntProperty prop)
        {
            int? numVal = null;
            if (m_currSample.RunContext == null || prop == null)
            {
                return null;
            }

            if ((m_currSample.RunContext.ProgramSteps != null) &&
                (m_currSample.RunContext.ProgramSteps.Count > 0))
            {
                foreach (var pgmStep in m_currSample.RunContext.ProgramSteps)
                {
                    var propAssignment = pgmStep as Mivotor.Chromeleon.Symbols.IPropertyAssignmentStep;
                    if (propAssignment != null && propAssignment.Property != null && propAssignment.Value != null)
                    {
                        var intProp = propAssignment.Property as Mivotor.Chromeleon.Symbols.IIntProperty;
                        if (intProp == prop && propAssignment.Value is Mivotor.Chromeleon.Symbols.IIntPropertyValue)
                        {
                            var intValue = propAssignment.Value as Mivotor.Chromeleon.Symbols.IIntPropertyValue;
                            numVal = intValue.Value;
                            // A null assigned value is logged as an audit error naming the
                            // property; a later assignment of the same property can still replace
                            // it.
                            if (numVal == null)
                            {
                                string str = String.Format(Properties.Resources.ERR_Position_Not_Resolved, intProp.Name);
                                m_systemDevice.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Error, str);
                            }
                        }
                    }
                }
            }
            return numVal;
        }
    }
}
