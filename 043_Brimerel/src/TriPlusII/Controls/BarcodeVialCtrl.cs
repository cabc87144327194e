using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// Defines a custom control for viewing and modifying method data.
    /// </summary>
    public partial class BarcodeVialCtrl : MethodBaseCtrl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public BarcodeVialCtrl()
        {
            try
            {
                InitializeComponent();
                // AutoScrollMinSize is fixed at the designed size, so the panel scrolls instead of
                // squeezing its contents when the control is made smaller.
                tableLayoutPanel.AutoScroll = true;
                tableLayoutPanel.AutoScrollMinSize = tableLayoutPanel.Size;
                Init();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Gets the method data in user interface.
        /// </summary>
        /// <param name="dataInfo">Method data.</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            // Fields are written in the order syringe, tray, rack. An exception is logged and
            // swallowed, so fields assigned before the failing line keep their new values.
            try
            {
                // The tray box accepts typed text. Non-numeric text makes int.Parse throw, and no
                // field is then changed.
                int trayPosition = int.Parse(comboBoxTrayPosition.Text);
                dataInfo.MethodObjects.Syringe_Module = (SyringeModule)comboBoxSyringID.SelectedItem.Tag;
                dataInfo.TrayPosition = trayPosition;
                dataInfo.MethodObjects.Rack_Module = (RackModule)comboBoxRackID.SelectedItem.Tag;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Sets the method data to user interface.
        /// </summary>
        /// <param name="dataInfo">Method data.</param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    m_Init = true;
                    m_dataInfo = dataInfo;

                    // SetupUI fills the syringe and rack lists before the tray position is
                    // selected. The tray items are filled only once, in Init.
                    SetupUI(dataInfo);

                    SetSelectedIndex(ref comboBoxTrayPosition, dataInfo.TrayPosition.ToString());
                }

            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Setup UI with method data.
        /// </summary>
        /// <param name="dataInfo">Method data.</param>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                    return;
               
                // Set Syringe Names
                MethodConfigurationUtility.SetupComboboxSyringe(ref comboBoxSyringID, new SyringeModule(), dataInfo.MethodObjects.Syringe_Module, dataInfo);
                // Selection is by ModuleID, so the combo must be filled before it is selected.
                SetSelectedIndex2(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());

                MethodConfigurationUtility.SetupCombobox(ref comboBoxRackID, new RackModule(), dataInfo.MethodObjects.Rack_Module, dataInfo.InstrumentObjects.Racks.ToArray());
                SetSelectedIndex2(ref comboBoxRackID, dataInfo.MethodObjects.Rack_Module.ModuleID());
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Checks if method data has been user modified.
        /// </summary>
        /// <param name="dataInfo">Orignal data.</param>
        /// <returns>True, if data has been modified.</returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                    return false;

                // The item text is compared with ModuleID, so the item text must equal the module
                // ID. If nothing is selected this throws, and the method reports false.
                if (String.Compare(comboBoxSyringID.SelectedItem.Text, dataInfo.MethodObjects.Syringe_Module.ModuleID(), StringComparison.CurrentCulture) != 0)
                {
                    return true;
                }
                if (String.Compare(comboBoxTrayPosition.Text, dataInfo.TrayPosition.ToString(), StringComparison.CurrentCulture) != 0)
                {
                    return true;
                }
                if (String.Compare(comboBoxRackID.SelectedItem.Text, dataInfo.MethodObjects.Rack_Module.ModuleID(), StringComparison.CurrentCulture) != 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Initalfunction
        /// </summary>
        private void Init()
        {
            // The tray choices are built once here. SetData only selects among them.
            List<string> trayPositionStrings = NumberGeneratorUtility.IntNumbers(1, 54, 1);
            comboBoxTrayPosition.Items.Clear();
            AddItemsToComboBox(ref comboBoxTrayPosition, trayPositionStrings);   
        }
    }
}
