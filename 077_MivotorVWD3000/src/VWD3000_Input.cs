/*
 * Exposes one digital input of the instrument as its own device, owned by the main device. Its
 * single State property uses 0 and 1, named Off and On. Create must run before State is set, and
 * values arrive from outside through the write-only State setter.
 */
using CmHelpers;
using Mivotor.VWD3000.Properties;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

namespace Mivotor.VWD3000
{
    //=======================================================================
    //=======================================================================
    internal class VWD3000_Input
    {
        //=======================================================================
        //=======================================================================
        public VWD3000_Input(Driver driver)
        {
            // remember the components
            m_driver = driver;
        }
        //=======================================================================
        //=======================================================================
        public void Create(IDDK ddk, string deviceName)
        {
            // create the device
            m_dev = ddk.CreateDevice(deviceName, Mivotor.VWD3000.Properties.Resources.hidInput);
            m_dev.SetOwner(Driver.Main.Device);

            // create properties
            ITypeInt T = ddk.CreateInt(0, 1);
            // The named values let the data system show 0 and 1 as Off and On.
            T.AddNamedValue("Off", 0);
            T.AddNamedValue("On", 1);
            m_prop_State = Device.CreateProperty("State", Mivotor.VWD3000.Properties.Resources.hidStateI, T);
        }
        // ===============================================================================
        // public properties
        // ===============================================================================
        internal IDevice Device { get { return m_dev; } }
        internal Driver Driver { get { return m_driver; } }

        /// <summary>
        /// Write-only. Before Create the property is null and the value is silently dropped. A null
        /// value is passed to Update unchanged.
        /// </summary>
        internal int? State { set { if (m_prop_State != null) m_prop_State.Update(value); } }


        // ===============================================================================
        // data members
        // ===============================================================================
        private Driver m_driver = null;
        private IDevice m_dev = null;

        private IIntProperty m_prop_State;
    }
}
