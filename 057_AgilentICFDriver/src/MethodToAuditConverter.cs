/*
 * Loads an instrument configuration, a method and a pretreatment into IC objects, with an empty
 * method or pretreatment text replaced by that object's default. It then walks the configured
 * devices, finds each device's audit trail target and writes that device's method resource, then
 * its pretreatment resource, as one audit message per readable property.
 */
using System;
using Agilent.InstrumentControl.Framework;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    /// <summary>
    /// Writes the settings of a method and a pretreatment to the audit trail: each module's settings go to
    /// the device of that module as "name = value unit" lines.
    /// </summary>
    internal class MethodToAuditConverter
    {
        private readonly IDeviceFinder m_deviceFinder;

        public MethodToAuditConverter(IDeviceFinder deviceFinder)
        {
            m_deviceFinder = deviceFinder;
        }

        public void Convert(string icfConfiguration, string methodXml, string pretreatmentXml)
        {
            // The three objects are disposed when the block ends, also when writing throws.
            using (IICConfig config = new Config())
            using (IICMethod method = new Method())
            using (IICPretreatment pretreatment = new Pretreatment())
            {
                config.Configuration = icfConfiguration;
                method.Configuration = icfConfiguration;
                pretreatment.Configuration = icfConfiguration;
                // A null or empty text loads the object's default method, so the audit always
                // shows some settings.
                method.Method = String.IsNullOrEmpty(methodXml) ? method.DefaultMethod : methodXml;
                pretreatment.Pretreatment = String.IsNullOrEmpty(pretreatmentXml) ? pretreatment.DefaultPretreatment : pretreatmentXml;
                foreach (IICDeviceDescription device in config.GetDeviceDescriptions())
                {
                    // The target found here receives both the method and the pretreatment lines of
                    // this device.
                    IAuditTrailProcessor target = m_deviceFinder.FindDevice(device.DeviceID);
                    Write(target, method.GetResourcesProvider(device.DeviceID), ResourceIDs.Method);
                    Write(target, pretreatment.GetResourcesProvider(device.DeviceID), ResourceIDs.Pretreatment);
                }
            }
        }

        private static void Write(IAuditTrailProcessor target, IICResourcesProvider provider, string resourceID)
        {
            // A device with no resources provider gets no lines for this resource.
            if (provider == null)
                return;
            foreach (IICResources resource in provider.GetResources())
            {
                // Only the resource whose ID matches the requested one is written. Method and
                // pretreatment each take their own call.
                if (resource.ID != resourceID)
                    continue;
                foreach (IICResourcePropertyDescription description in resource.Descriptions.GetPropertyDescriptions())
                {
                    IICResourcePropertyValueEditable value;
                    IICResourceResult result;
                    // A property is written only when GetResourceProperty returns true; other
                    // properties are skipped and the result object is not read.
                    if (resource.GetResourceProperty(description.ID, out value, out result))
                    {
                        target.AuditMessage(AuditLevel.Normal, String.Format("{0} = {1}", description.Name, ResourceParser.GetValueText(description, value, true)));
                    }
                }
            }
        }
    }
}
