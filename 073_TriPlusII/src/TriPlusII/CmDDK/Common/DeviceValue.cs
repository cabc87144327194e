/*
 * A named device with a loose list of parameters that are looked up and updated by name.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using Brimerel.TriPlusII.DataObjects;

namespace TriPlusII.CmDDK.Common
{
    [XmlRoot("Device")]
    [Serializable]
    public class DeviceValue : ValueObjectBase
    {
        [XmlAttribute("name")]
        public string Name = "";

        /// <summary>
        /// ArrayList items are untyped; this attribute tells XmlSerializer to read and write them
        /// as DeviceParameterValue &lt;Parameter&gt; elements.
        /// </summary>
        [XmlElement("Parameter", typeof(DeviceParameterValue))]
        public ArrayList Parameters = new ArrayList();

        /// <summary>
        /// Matches names case-insensitively and returns the value of the first match, or null when
        /// nothing matches or the list is null.
        /// </summary>
        public string GetParValue(string name)
        {
            var output = ((string)null);

            if (Parameters != null)
            {
                foreach(var paramter in Parameters)
                {
                    var parameterValue = paramter as DeviceParameterValue;
                    if (string.Compare(name, parameterValue.Name, true) == 0)
                    {
                        output = parameterValue.Value;
                        break;
                    }
                }
            }

            return output;
        }

		/// <summary>
		/// Updates only the first case-insensitive match; an unknown name adds nothing.
		/// </summary>
		public void SetParValue(string name, string value)
		{
			if (Parameters != null)
			{
				foreach(var paramter in Parameters)
				{
					var parameterValue = paramter as DeviceParameterValue;
					if (string.Compare(name, parameterValue.Name, true) == 0)
					{
						parameterValue.Value = value;
						break;
					}
				}
			}
		}
    }
}
