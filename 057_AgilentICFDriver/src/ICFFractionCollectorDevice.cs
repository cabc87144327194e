/*
 * Exposes a fraction collector to the host as a device with a StartLocation property, and reports
 * tray changes read from the instrument's status resources. At preflight begin it copies the
 * property value into a per-run entry keyed by DeviceID. Preflight property sets and per-sample
 * preflight then update or read that entry, checking non-empty locations against the collector and
 * only auditing a warning when a check fails. OnStatusChanged rescans the status properties,
 * compares them with cached tray strings, and audits one summary message when any differ.
 */
using System;
using System.Text;
using Agilent.InstrumentControl.Interface;
using IICInterface = Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using Agilent.ICF.Driver.Properties;

namespace Agilent.ICF.Driver
{
    class ICFFractionCollectorDevice : ICFGenericDevice
    {
        /// <summary>
        /// Collector used to check start locations; it is assigned once in the constructor.
        /// </summary>
        private readonly IICFractionCollector m_FractionCollector;

        /// <summary>
        /// Last tray values read from the 'status' resource. They start empty, so a first scan that
        /// finds any non-empty value counts as a change.
        /// </summary>
        private string m_TrayType = String.Empty;
        private string m_Tray2Type = String.Empty;
        private string m_Tray3Type = String.Empty;
        private string m_TrayWellplateIdentifier = String.Empty;
        private string m_TrayWellplate2Identifier = String.Empty;

        /// <summary>
        /// Host-visible StartLocation property; its value is the default override captured for each
        /// run at preflight begin.
        /// </summary>
        readonly IStringProperty m_StartLocationProperty;

        internal ICFFractionCollectorDevice(ICFDriver driver, IDDK ddk, IICMethod method, IICFractionCollector fractionCollector, IICDeviceDescription deviceDescription)
            : base(driver, ddk, deviceDescription, Resources.HID_InjectorDevice)
        {
            m_FractionCollector = fractionCollector;

            ITypeString startLocationType = m_ddk.CreateString(32);
            m_StartLocationProperty = m_device.CreateProperty("StartLocation", Resources.HID_StartLocation, startLocationType);
            // OnSetProperty only updates the displayed value, while OnPreflightSetProperty writes
            // into the running run's custom data.
            m_StartLocationProperty.OnSetProperty += new SetPropertyEventHandler(StartLocationProperty_OnSetProperty);
            m_StartLocationProperty.OnPreflightSetProperty += new SetPropertyEventHandler(StartLocationProperty_OnPreflightSetProperty);

            // Preflight begin must run before per-sample preflight, because MyCustomData expects
            // the entry that OnPreflightBegin adds.
            m_device.OnBatchPreflightSample += new SamplePreflightEventHandler(OnBatchPreflightSample);
            m_device.OnPreflightBegin += new PreflightEventHandler(OnPreflightBegin);
        }
    
        internal void OnConnect()
        {
            // Clearing the cached tray types makes the next OnStatusChanged audit the current tray
            // types again whenever they are non-empty.
            m_TrayType = String.Empty;
            m_Tray2Type = String.Empty;
            m_Tray3Type = String.Empty;
        }

        private void OnPreflightBegin(PreflightEventArgs args)
        {
            // This creates the per run custom data object if it doesn't already exist
            if (args.RunContext.CustomData == null)
                args.RunContext.CustomData = new ICFDriverCustomData();
            ICFDriverCustomData runData = args.RunContext.CustomData as ICFDriverCustomData;

            // Create a new entry for my device
            ICFFractionCollectorDeviceCustomData myData = new ICFFractionCollectorDeviceCustomData();
            // The current property value becomes the run's starting override; a later preflight
            // set of StartLocation replaces it.
            myData.StartLocationOverride = m_StartLocationProperty.Value;
            runData.FractionCollectorDeviceCustomData.Add(DeviceID, myData);
        }

        private void ValidateStartLocation(string startLocation)
        {
            string error;
            // A failed check is only audited as a warning carrying the collector's error text.
            // Nothing is thrown, so preflight continues.
            if (!m_FractionCollector.ValidateLocation(startLocation, out error))
            {            
                string msg = String.Format(Resources.ERR_StartLocationInvalid, startLocation, error);
                m_device.AuditMessage(AuditLevel.Warning, msg);
            }
        }

        #region CustomData Methods
        /// <summary>
        /// Accessor for the custom data associated with this device. 
        /// </summary>
        /// <returns>A ICFFractionCollectorDeviceCustomData object.</returns>
        private ICFFractionCollectorDeviceCustomData MyCustomData(IRunContext runContext)
        {
            ICFDriverCustomData runData = runContext.CustomData as ICFDriverCustomData;
            // Looks up this device's entry by DeviceID, which OnPreflightBegin must already have
            // added for this run.
            return runData.FractionCollectorDeviceCustomData[DeviceID];
        }
        #endregion

        private void OnBatchPreflightSample(SamplePreflightEventArgs args)
        {
            // Grab my custom data
            ICFFractionCollectorDeviceCustomData myData = MyCustomData(args.SamplePreflight.RunContext);

            // Does the user wish to override the Start Location per injection?
            if (myData != null && !String.IsNullOrEmpty(myData.StartLocationOverride))
                ValidateStartLocation(myData.StartLocationOverride);
        }

        internal void OnStatusChanged(IICMethod method) 
        {
            // Scan tray types. If any have been change, put up an Audit Message
            // to indicate this
            bool anyChanges = false;
            
            // View iC's settings
            IICResourcesProvider resourceProvider = m_driver.Control.GetResourcesProvider(DeviceID);
            if (resourceProvider != null)
            {
                IICResources[] methodResources=resourceProvider.GetResources();

                foreach(IICResources resource in methodResources)
                {
                    if (resource.ID =="status")
                    {         
                        IICResourcePropertyDescription[] resourceObjects = resource.Descriptions.GetPropertyDescriptions();
                        foreach(IICResourcePropertyDescription obj in resourceObjects)
                        {
                            if (obj.ID =="Tray_Type")
                            { 
                                string val= ParseStatusValue(obj.ID);
                                // Each comparison flags a change before the cache is overwritten,
                                // so any single differing value triggers one message listing all
                                // trays.
                                if (m_TrayType !=val)
                                {
                                    anyChanges =true;
                                }
                                m_TrayType = val; 
                            }
                            if (obj.ID =="Tray2_Type")
                            {
                                string val= ParseStatusValue(obj.ID);
                                if (m_Tray2Type !=val)
                                {
                                    anyChanges =true;
                                }
                                m_Tray2Type = val; 
                            }
                            if (obj.ID =="Tray3_Type")
                            {
                                string val = ParseStatusValue(obj.ID);
                                if (m_Tray3Type != val)
                                {
                                    anyChanges = true;
                                }
                                m_Tray3Type = val;
                            }
                            if (obj.ID == "Tray_Wellplate_Identifier")
                            {
                                string val = ParseStatusValue(obj.ID);
                                if (m_TrayWellplateIdentifier != val)
                                {
                                    anyChanges = true;
                                }
                                m_TrayWellplateIdentifier = val;
                            }
                            if (obj.ID == "Tray_Wellplate2_Identifier")
                            {
                                string val = ParseStatusValue(obj.ID);
                                if (m_TrayWellplate2Identifier != val)
                                {
                                    anyChanges = true;
                                }
                                m_TrayWellplate2Identifier = val;
                            }
                        }
                    }
                }

                // Only non-empty values are listed. With just Tray_Type cached as X, the text
                // becomes the resource message plus " Tray_Type:X,", and TrimEnd then drops the
                // final comma. If every value is empty, the message is audited alone, minus any
                // trailing commas it ends with.
                if (anyChanges)
                {
                    //2 or 3Tray systems may have different Tray Types for each tray
                    StringBuilder traySettings = new StringBuilder();
                    traySettings.Append(Resources.MSG_TrayHasChanged);
                    if (!String.IsNullOrEmpty(m_TrayType))
                    {
                        traySettings.Append(" ");
                        traySettings.Append("Tray_Type");
                        traySettings.Append(":");
                        traySettings.Append(m_TrayType);
                        traySettings.Append(",");
                    }
                    if (!String.IsNullOrEmpty(m_Tray2Type))
                    {
                        traySettings.Append(" ");
                        traySettings.Append("Tray2_Type");
                        traySettings.Append(":");
                        traySettings.Append(m_Tray2Type);
                        traySettings.Append(",");
                    }
                    if (!String.IsNullOrEmpty(m_Tray3Type))
                    {
                        traySettings.Append(" ");
                        traySettings.Append("Tray3_Type");
                        traySettings.Append(":");
                        traySettings.Append(m_Tray3Type);
                        traySettings.Append(",");
                    }
                    if (!String.IsNullOrEmpty(m_TrayWellplateIdentifier))
                    {
                        traySettings.Append(" ");
                        traySettings.Append("Tray_Wellplate_Identifier");
                        traySettings.Append(":");
                        traySettings.Append(m_TrayWellplateIdentifier);
                        traySettings.Append(",");
                    }
                    if (!String.IsNullOrEmpty(m_TrayWellplate2Identifier))
                    {
                        traySettings.Append(" ");
                        traySettings.Append("Tray_Wellplate2_Identifier");
                        traySettings.Append(":");
                        traySettings.Append(m_TrayWellplate2Identifier);
                        traySettings.Append(",");
                    }
                    string messageString = traySettings.ToString();
                    messageString = messageString.TrimEnd(',');
                    //iC tray changes are a normal level audit
                    m_device.AuditMessage(AuditLevel.Normal, messageString);
                }
            }
        }

        /// <summary>
        /// Parses the status value. To get runtime value information, loop through
        /// the property descriptions and ask IC for the value of named item in agilent.xml
        /// </summary>
        /// <param name="resourceID">ID of resource.</param>
        /// <returns>returns current value as a string</returns>
        private string ParseStatusValue(string resourceID)
        {
            // Returns the first string value found for resourceID in a 'status' resource. A null
            // provider, no status resource, a failed lookup or a non-string property all yield the
            // empty string, which the caller cannot tell apart from an unset tray.
            IICResourcesProvider result = m_driver.Control.GetResourcesProvider(DeviceID);
            if (result != null)
            {
                // These are the resources for a given method
                IICResources[] resources = result.GetResources();
                foreach (IICResources resource in resources)
                {
                    if(resource.ID !="status")
                        continue;

                    // Retrieve resource properties values. 
                    IICResourcePropertyValueEditable property;
                    IICResourceResult propertyResult;
                    if (resource.GetResourceProperty(resourceID, out property, out propertyResult))
                    {
                        IICResourcePropertyValueString stringValue;

                        stringValue = property as IICResourcePropertyValueString;
                        if (stringValue != null)
                        {
                            // resource mode is active 
                            string value = stringValue.Value;
                            return value;
                        }
                    }
                }
            }
            return ""; //empty string as default
        }

        void StartLocationProperty_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            // Always store the change into my entry of the per run custom data. This 
            // applies in the case of Start or Restart
            SetStringPropertyEventArgs stringArgs = args as SetStringPropertyEventArgs;

            // Grab my custom data
            ICFFractionCollectorDeviceCustomData myData = MyCustomData(args.RunContext);

            // Only non-empty values are checked. An empty value is still stored and clears the
            // override, because per-sample preflight skips empty overrides.
            if (!String.IsNullOrEmpty(stringArgs.NewValue))
                ValidateStartLocation(stringArgs.NewValue);

            // The value is stored even if the check warned, so a location the collector rejects
            // still becomes the run's override.
            myData.StartLocationOverride = stringArgs.NewValue;
        }

        /// <summary>
        /// This affects only the property value. This does not affect the override behavior.
        /// </summary>
        /// <param name="args"></param>
        void StartLocationProperty_OnSetProperty(SetPropertyEventArgs args)
        {
            // The new value reaches a run only when OnPreflightBegin next copies the property into
            // that run's custom data.
            SetStringPropertyEventArgs stringArgs = args as SetStringPropertyEventArgs;

            // Update my property value - This occurs for Mivotor 
            m_StartLocationProperty.Update(stringArgs.NewValue);

        }
    }

    /// <summary>
    /// Per-run, per-device holder kept in ICFDriverCustomData under the device's ID; a null or
    /// empty StartLocationOverride means no override.
    /// </summary>
    class ICFFractionCollectorDeviceCustomData
    {
        internal string StartLocationOverride;
    }
}
