using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brimerel.TriPlusII.Services
{
    /// <summary>
    /// Named parameters of a command sent to the instrument.
    /// </summary>
    [DataContract(Namespace = "Brimerel.TriPlusII.Services")]
    public class MessageData
    {
        [DataMember] public Dictionary<string, object> Parameters = new Dictionary<string, object>();

        /// <summary>
        /// The value of the named parameter, or null when it is not set.
        /// </summary>
        public object GetParameter(string name)
        {
            object value;
            return Parameters.TryGetValue(name, out value) ? value : null;
        }
    }
}
