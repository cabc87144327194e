using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation.SmartX
{
    /// <summary>Makes the smart start-up, shut-down and change methods of a base method (placeholder, filled below).</summary>
    public class SmartXDDKHost : IDisposable
    {
        public IMethod Method { get; set; }

        public static string DisplayNameFromSmartXMethodType(SmartXMethodType type) { return type.ToString(); }

        public IEnumerable<SmartXCheckError> TryCreateMethod(SmartXMethodType type, out IMethod method) { throw new NotImplementedException(); }

        public void Dispose() { }
    }
}
