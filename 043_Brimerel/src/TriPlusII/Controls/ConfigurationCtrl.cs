/*
 * Edits an instrument configuration object through a scrolling table of group boxes. The DataInfo
 * setter keeps the object and SetData copies its fields into the controls; the getter and
 * ValidateData call GetData to copy the controls back into that same object. Combo boxes hold enum
 * display strings that EnumToStringUtility turns back into enum values. The device name row is
 * hidden until ShowDeviceName(true), which also makes ValidateData check the name. Most methods
 * catch exceptions and log them through LogUtility instead of rethrowing.
 */
using System;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;
using System.Net;
using System.Text.RegularExpressions;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// Configuration user control.
    /// </summary>
    public partial class ConfigurationCtrl : UserControl
    {
        /// <summary>Configuration data information.</summary>
        private TriPlusIIConfigurationData m_dataInfo = new TriPlusIIConfigurationData();
        /// <summary>
        /// Written only by ShowDeviceName; when false, ValidateData skips the device name check.
        /// </summary>
        private bool m_IsShowDeviceName;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigurationCtrl()
        {
            try
            {
                InitializeComponent();
                tableLayoutPanel1.AutoScroll = true;
                // With the minimum scroll size set to the designed size, shrinking the control
                // below that size shows scroll bars instead of squeezing the group boxes.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;
                Init();
                // Hidden by default, so hosts that need a device name must call
                // ShowDeviceName(true) after construction.
                m_IsShowDeviceName = false;
                ShowDeviceName(m_IsShowDeviceName);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Gets or sets the Configuration data information.
        /// </summary>
        public Object DataInfo
        {
            get
            {
                if (m_dataInfo != null)
                {
                    // The returned object is the same instance given to the setter, refreshed from
                    // the controls on each read.
                    GetData();
                    return m_dataInfo;
                }
                
                return null;
            }

            set
            {
                // A value of any other type becomes null: the controls keep their old contents and
                // the getter then returns null.
                m_dataInfo = value as TriPlusIIConfigurationData;
                if (m_dataInfo != null)
                {
                    SetData();
                }
            }
        }

        /// <summary>
        /// Validate the configuration data.
        /// </summary>
        /// <returns>True, if validation succeeds.</returns>
        public bool ValidateData()
        {
            bool isValidData = true;
            try
            {
              
                if (m_dataInfo != null)
                {
                    // Copying first means m_dataInfo holds the user's input even when the name
                    // check below fails.
                    GetData();
                }

                // While the row is hidden, any text in textBoxDeviceName passes.
                if (m_IsShowDeviceName)
                {
                    string errorString = "";
                    if (!ValidateDeviceName(textBoxDeviceName.Text, out errorString))
                    {
                        MessageBox.Show(this, errorString, GenericUtilities.GetDeviceName(m_dataInfo.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        isValidData = false;
                    }
                }
                
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return isValidData;
        }

        /// <summary>
        /// Displays the extract injection button(used for Extrct and GC to enable this checkbox).
        /// </summary>
        /// <param name="value">True, if to be displayed.</param>
        public void ShowExtractInjectionButton(bool value)
        {
            checkBoxIsExtractInjectionVolumeFromMethod.Visible = value;
        }

        /// <summary>
        /// Displays the Device Name(every module have its own name, "TriPlus 100 LS", "TriPlus XXL"...).
        /// </summary>
        /// <param name="value">True, if to be displayed.</param>
        public void ShowDeviceName(bool value)
        {
            m_IsShowDeviceName = value;
            if (value)
            {
                // Row 0 holds groupBoxDeviceName, placed at cell (0, 0) by the designer; a height
                // of 58 shows it and 0 collapses it.
                tableLayoutPanel1.RowStyles[0].Height = 58;
            }
            else
            {
                tableLayoutPanel1.RowStyles[0].Height = 0;
            }
        }

        /// <summary>
        /// Initializes the controls.
        /// </summary>
        private void Init()
        {
            try
            {
                // These strings must convert back through StringToEnum in GetData. Index 0
                // (Main, Skip_All) is the default until SetData runs.
                comboBoxInstrumentMode.Items.Add(EnumToStringUtility.EnumToString(eInstrumentMode.Main));
                comboBoxInstrumentMode.Items.Add(EnumToStringUtility.EnumToString(eInstrumentMode.Virtual));
                comboBoxInstrumentMode.SelectedIndex = 0;


                // Only the order matters for the default: Skip_All is added first, so
                // SelectedIndex 0 picks it.
                comboBoxErrorMode.Items.Add(EnumToStringUtility.EnumToString(eErrorHandleMode.Skip_All));
                comboBoxErrorMode.Items.Add(EnumToStringUtility.EnumToString(eErrorHandleMode.Skip_Missing_Vial));
                comboBoxErrorMode.Items.Add(EnumToStringUtility.EnumToString(eErrorHandleMode.Stop));
                comboBoxErrorMode.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
           

        }


        /// <summary>
        /// Gets the configuration data.
        /// </summary>
        private void GetData()
        {
            try
            {
                // Stored as text; SetData reads it back through the IPAddress property of the data
                // object.
                m_dataInfo.IPAddressString = ipAddressControl.IPAddress.ToString();

                // An empty Text means no item is chosen, and the stored enum value is left as it
                // was.
                if (!string.IsNullOrEmpty(comboBoxInstrumentMode.Text))
                {
                    m_dataInfo.InstrumentMode = EnumToStringUtility.StringToEnum<eInstrumentMode>(comboBoxInstrumentMode.Text);
                }

                if (!string.IsNullOrEmpty(comboBoxErrorMode.Text))
                {
                    m_dataInfo.ErrorHandleMode = EnumToStringUtility.StringToEnum<eErrorHandleMode>(comboBoxErrorMode.Text);
                }

                m_dataInfo.IsDisableHandheldControl = checkBoxIsDisableHandheldControl.Checked;
                m_dataInfo.IsExtractInjectionVolumeFromMethod = checkBoxIsExtractInjectionVolumeFromMethod.Checked;

                m_dataInfo.IsReadBarcode = checkBoxIsReadBarcode.Checked;
                // Copied whether or not the row is shown, so a hidden name is still written back.
                m_dataInfo.DeviceName = textBoxDeviceName.Text;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Sets the configuration data.
        /// </summary>
        private void SetData()
        {
            try
            {
                // An empty string leaves the IP control at the address loaded from the designer
                // resources.
                if (!string.IsNullOrEmpty(m_dataInfo.IPAddressString))
                {
                    ipAddressControl.IPAddress = m_dataInfo.IPAddress;
                }

                // The match is by string equality with the items added in Init, so both sides must
                // use EnumToString for the same enum value.
                comboBoxInstrumentMode.SelectedItem = EnumToStringUtility.EnumToString(m_dataInfo.InstrumentMode);
                comboBoxErrorMode.SelectedItem = EnumToStringUtility.EnumToString(m_dataInfo.ErrorHandleMode);
                checkBoxIsDisableHandheldControl.Checked = m_dataInfo.IsDisableHandheldControl;
                checkBoxIsExtractInjectionVolumeFromMethod.Checked = m_dataInfo.IsExtractInjectionVolumeFromMethod;
                checkBoxIsReadBarcode.Checked = m_dataInfo.IsReadBarcode;
                textBoxDeviceName.Text = m_dataInfo.DeviceName;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Checks if the input device name is invalid.
        /// </summary>
        /// <param name="deviceName">The input device name.</param>
        /// <param name="errorString">Error message if validation failed.</param>
        /// <returns>True, if validation succeeds.</returns>
        private bool ValidateDeviceName(string deviceName, out string errorString)
        {
            // Stays empty on success, so callers only show it when the method returns false.
            errorString = string.Empty;

            if (deviceName.Length == 0)
            {
                errorString = ResourceUtility.GetString("ConfigurationCtrl_DeviceNameEmpty");
                return false;
            }

            // A match means failure: either the first character is a digit, or some character is
            // not a letter, digit, underscore or percent sign. For example "9Tri" and "Tri-1"
            // match and are rejected, while "Tri_1" passes.
            Regex regex = new Regex("^\\d|[^a-zA-Z0-9_%]");

            if (regex.Match(deviceName).Success)
            {
                errorString = ResourceUtility.GetString("ConfigurationCtrl_DeviceNameInvalid");
                return false;
            }

            // The checks run in order (empty, bad characters, length), so a 30-character name that
            // also holds a hyphen reports bad characters. A name of exactly 24 characters is
            // accepted.
            if (deviceName.Length > 24)
            {
                errorString = ResourceUtility.GetString("ConfigurationCtrl_DeviceNameTooLong");
                return false;
            }

            return true;
        }
    }
}
