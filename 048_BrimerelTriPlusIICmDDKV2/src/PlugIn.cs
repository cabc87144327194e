/*
 * Registers the sampler device with the instrument method editor and places its one settings page
 * in both the wizard and the general editor view. Initialize creates a TriPlusIIPage and passes it
 * to CreatePage. It then hooks the device view session events so the page reads stored method data
 * when a session starts and saves it when the session ends. The injector component's
 * device-selection event switches the page's Enabled state, and the finalizer removes the handlers
 * Initialize added.
 */
using System;
using Brimerel.TriPlusII.CmDDKV2.Properties;
using Brimerel.TriPlusII.Utilities;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Brimerel.TriPlusII.CmDDK.Common;

namespace Brimerel.TriPlusII.CmDDKV2
{
    [DriverIDAttribute("Brimerel.TriPlus100LS")]
    public class PlugIn : IInitEditorPlugIn
    {
        private IDeviceModel m_DeviceModel;
        private TriPlusIIPage m_TriPlusIIPage;
        /// <summary>
        /// The wrapped page returned by CreatePage; this one object is added to both the wizard and
        /// the editor view, so setting Enabled on it affects both places.
        /// </summary>
        private IPage m_Page;
        private BasicInjectorComponent m_BasicInjectorComponent;

        public void Initialize(IEditorPlugIn plugIn)
        {
            m_DeviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Sampler);

            // Create the page and place it on the wizard
            m_TriPlusIIPage = new TriPlusIIPage(plugIn);
            m_Page = m_DeviceModel.CreatePage(m_TriPlusIIPage, Resources.MethodPage_Settings, plugIn.Symbol);
            m_DeviceModel.WizardPages.Add(m_Page, WizardPageOrder.Settings);

            // Create the editor view, add the page
            IEditorDeviceView editorView = m_DeviceModel.EditorDeviceViews.Add(EditorViewOrder.General);
            editorView.Pages.Add(m_Page);

            m_BasicInjectorComponent = new BasicInjectorComponent(m_DeviceModel, plugIn.Symbol, "Blank=Inject");
            // The page follows the injector selection, so deselecting the injector disables the
            // settings page.
            m_BasicInjectorComponent.InjectorDevice.OnApplyDeviceSelection += new EventHandler<DeviceSelectionChangeArgs>(InjectorDevice_OnApplyDeviceSelection);

            // Enter reads stored method data into the page and leave writes it back; ReadMethod
            // and SaveMethod do nothing until the page's own Initialize has supplied an edit
            // method.
            m_DeviceModel.Component.DeviceViewSessionEnterEvent += new EventHandler<SessionEventArgs>(Component_DeviceViewSessionEnterEvent);
            m_DeviceModel.Component.DeviceViewSessionLeaveEvent += new EventHandler<SessionEventArgs>(Component_DeviceViewSessionLeaveEvent);
        }

        ~PlugIn()
        {
            if (m_BasicInjectorComponent != null && m_BasicInjectorComponent.InjectorDevice != null)
            {
                m_BasicInjectorComponent.InjectorDevice.OnApplyDeviceSelection -= new EventHandler<DeviceSelectionChangeArgs>(InjectorDevice_OnApplyDeviceSelection);
            }
            if (m_DeviceModel != null && m_DeviceModel.Component != null)
            {
                m_DeviceModel.Component.DeviceViewSessionEnterEvent -= new EventHandler<SessionEventArgs>(Component_DeviceViewSessionEnterEvent);
                m_DeviceModel.Component.DeviceViewSessionLeaveEvent -= new EventHandler<SessionEventArgs>(Component_DeviceViewSessionLeaveEvent);
            }
        }

        void Component_DeviceViewSessionLeaveEvent(object sender, SessionEventArgs e)
        {
            m_TriPlusIIPage.SaveMethod();
        }

        void Component_DeviceViewSessionEnterEvent(object sender, SessionEventArgs e)
        {
            m_TriPlusIIPage.ReadMethod();
        }

        private void InjectorDevice_OnApplyDeviceSelection(object sender, DeviceSelectionChangeArgs e)
        {
            m_Page.Enabled = m_BasicInjectorComponent.InjectorDevice.Selected;
        }
    }
}
