/*
 * The driver node of the configuration, holding its devices as repeated <Device> elements.
 */
using System;
using System.Xml.Serialization;
using Brimerel.TriPlusII.DataObjects;

namespace TriPlusII.CmDDK.Common
{
    [XmlRoot("Driver")]
    [Serializable]
    public class DriverValue : ValueObjectBase
    {
        [XmlElement("Device", typeof(DeviceValue))]
        public DeviceValue[] Devices = new DeviceValue[] {};

        /// <summary>
        /// Compares names case-insensitively and keeps scanning after a hit, so with duplicate
        /// names the last match is returned; returns null when nothing matches.
        /// </summary>
        public DeviceValue GetDevice(string name)
        {
            var output = ((DeviceValue) (null));
            
            if (Devices != null)
            {
                foreach (var device in Devices)
                    if (string.Compare(name, device.Name, true) == 0)
                        output = device;
            }

            return output;
        }
    }
}
