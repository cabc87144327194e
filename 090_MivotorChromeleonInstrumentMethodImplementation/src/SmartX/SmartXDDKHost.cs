using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation.SmartX
{
    /// <summary>
    /// The smart start-up, shut-down and standby procedures of a method: the settings the method carries for
    /// them (its data blocks that are smart procedures). Making the smart methods (TryCreateMethod) is not
    /// written yet.
    /// </summary>
    public class SmartXDDKHost : IDisposable
    {
        public IMethod Method { get; set; }

        /// <summary>Whether the method carries the settings of smart procedures.</summary>
        public bool SupportsSmartX
        {
            get { return SmartXs.Any(); }
        }

        private IEnumerable<ISmartX> SmartXs
        {
            get { return Method == null || Method.MethodData == null ? Enumerable.Empty<ISmartX>() : Method.MethodData.OfType<ISmartX>(); }
        }

        /// <summary>The method's procedure of the type; an InvalidOperationException when the method holds none.</summary>
        public ISmartX GetSmartX(SmartXType type)
        {
            ISmartX smartX = SmartXs.FirstOrDefault(s => s.SmartXType == type);
            if (smartX == null)
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "The method holds no {0} settings.", type));
            return smartX;
        }

        public static string DisplayNameFromSmartXMethodType(SmartXMethodType type) { return type.ToString(); }

        public IEnumerable<SmartXCheckError> TryCreateMethod(SmartXMethodType type, out IMethod method) { throw new NotImplementedException(); }

        public void Dispose() { }
    }
}
