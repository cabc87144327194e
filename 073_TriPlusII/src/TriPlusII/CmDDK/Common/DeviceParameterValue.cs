/*
 * One named parameter, serialized as a Parameter element with the name as an attribute and the
 * value as element text; New builds one in a single call.
 */
using System;
using System.Xml.Serialization;
using Brimerel.TriPlusII.DataObjects;

namespace TriPlusII.CmDDK.Common
{
    [XmlRoot("Parameter")]
    [Serializable]
    public class DeviceParameterValue : ValueObjectBase
    {
        [XmlAttribute("name")]
        public string Name = "";

        [XmlText]
        public string Value = "";

        public static DeviceParameterValue New(string name, string value)
        {
            var output = new DeviceParameterValue();
            
            output.Name = name;
            output.Value = value;

            return output;
        }
    }
}
