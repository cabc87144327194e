/*
 * Root of the configuration XML, holding one Driver element that lists the devices.
 */
using System;
using System.Xml.Serialization;
using Brimerel.TriPlusII.DataObjects;

namespace TriPlusII.CmDDK.Common
{
    [XmlRoot("Configuration")]
    [Serializable]
    public class ConfigurationValue : ValueObjectBase
    {
        public DriverValue Driver = new DriverValue();
    }
}
