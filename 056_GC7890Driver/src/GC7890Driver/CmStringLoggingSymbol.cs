/*
 * Extends the string status symbol so that each changed, non-empty reading is also written to the
 * property's log. The reading is reflected out of the status object under the shared mutex, as in
 * CmStringSymbol. An unchanged value does nothing, and a change to null or empty updates the
 * property without logging it.
 */
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using GC7890Helper;
using GC7890ConfigHelper;
using GC7890Toolbox;
using Agilent.Analytical.WS7890.Client;


namespace GC7890Driver
{
    class CmStringLoggingSymbol : CmStringSymbol
    {
        /// <summary>
        /// Adds no state; the property is created by the base constructor.
        /// </summary>
        public CmStringLoggingSymbol(Mivotor.Chromeleon.DDK.IDDK ddk, Mivotor.Chromeleon.Symbols.IDevice ParentDevice, string sDeviceName, string sHelpString, int stringLength)
            : base(ddk, ParentDevice, sDeviceName, sHelpString, stringLength)
        {
        }
        public override bool UpdateSymbolValue(object GCStatusInformation)
        {
            string newValue;
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_UpdateSymbolValue(GCStatusInformation))
                {
                    return false;
                }
                PropertyReflector<string> pr = new PropertyReflector<string>();
                newValue = pr.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }
            if (this.m_StringProperty.Value != newValue)
            {
                this.m_StringProperty.Update(newValue);
                if (!string.IsNullOrEmpty(newValue)) m_StringProperty.LogValue();
            }
            return true;
        }

    }
}
