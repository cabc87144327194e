/*
 * Edits the cooled-tray settings of a TriPlusIIMethodData, with a wait-for-readiness check box and
 * a run-temperature combo for each of a primary and a secondary tray. SetData first calls SetupUI
 * so that only trays with a configured module are shown, then copies the stored values into the
 * controls. GetData writes the controls back, and IsModified compares them with a method. The
 * base-class flag m_Init is true only while SetData fills the controls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Brimerel.GCMS.Controls;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// CoolTrayCtrl class 的摘要说明。
    /// </summary>	
    public partial class CoolTrayCtrl : MethodBaseCtrl
    {
        #region 构造函数
        public CoolTrayCtrl()
        {
            // An exception during construction is only logged, so the control can come back
            // half-built, for example with empty temperature lists if Init throws.
            try
            {
                InitializeComponent();
                // The minimum scroll area is set to the designed size, so a smaller host shows
                // scroll bars rather than squeezing the table cells.
                tableLayoutPanel1.AutoScroll = true;
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                Init();

                this.VisibleChanged += new EventHandler(CoolTrayCtrl_VisibleChanged);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        #endregion

        #region 接口实现
        /// <summary>
        /// dataInfo is passed by ref but is never replaced; only the two tray objects inside it are
        /// written.
        /// </summary>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Both temperatures are parsed before any field is written, so text that fails to
                // parse is logged and leaves both trays at their previous values.
                double primaryTemperature = Double.Parse(comboBoxPrimaryRunTemperature.Text);
                double secondaryTemperature = Double.Parse(comboBoxSecondaryRunTemperature.Text);
                dataInfo.PrimaryCooledTray.WaitForReadiness = this.checkBoxWaitForReadiness.Checked;
                dataInfo.PrimaryCooledTray.Temperature = primaryTemperature;

                dataInfo.SecondaryCooledTray.WaitForReadiness = this.checkBoxSecondaryWaitForReadiness.Checked;
                dataInfo.SecondaryCooledTray.Temperature = secondaryTemperature;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    // m_Init is raised before SetupUI and the value copies, and the finally block
                    // clears it even if one of them throws.
                    m_Init = true;

                    m_dataInfo = dataInfo;
                    SetupUI(dataInfo);

                    checkBoxWaitForReadiness.Checked = dataInfo.PrimaryCooledTray.WaitForReadiness;
                    // The stored temperature is cast to int, which drops the fraction, so 12.7 is
                    // looked up as "12".
                    SetSelectedIndex(ref comboBoxPrimaryRunTemperature, ((int)dataInfo.PrimaryCooledTray.Temperature).ToString());

                    checkBoxSecondaryWaitForReadiness.Checked = dataInfo.SecondaryCooledTray.WaitForReadiness;
                    SetSelectedIndex(ref comboBoxSecondaryRunTemperature, ((int)dataInfo.SecondaryCooledTray.Temperature).ToString());
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                m_Init = false;
            }
        }

        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return false;
                }

                // The checks run in this order: primary check box, primary temperature, secondary
                // check box, secondary temperature. The first difference returns true, and texts
                // are compared as doubles, so "12" equals a stored 12.0.
                if (checkBoxWaitForReadiness.Checked != dataInfo.PrimaryCooledTray.WaitForReadiness)
                {
                    return true;
                }
                if (Double.Parse(comboBoxPrimaryRunTemperature.Text) != dataInfo.PrimaryCooledTray.Temperature)
                {
                    return true;
                }

                if (checkBoxSecondaryWaitForReadiness.Checked != dataInfo.SecondaryCooledTray.WaitForReadiness)
                {
                    return true;
                }
                if (Double.Parse(comboBoxSecondaryRunTemperature.Text) != dataInfo.SecondaryCooledTray.Temperature)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                // Text that cannot be parsed, such as an empty combo, is logged and counted as a
                // modification.
                return true;
            }
            return false;
        }

        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            if (dataInfo == null)
                return;

            // Both group boxes are removed and the column styles cleared, so each call rebuilds
            // the layout and repeated calls don't stack extra columns.
            if (tableLayoutPanel3.Controls.IndexOf(groupBoxSecondaryTray) >= 0)
            {
                tableLayoutPanel3.Controls.Remove(groupBoxSecondaryTray);
            }
            if (tableLayoutPanel3.Controls.IndexOf(groupBoxPrimaryTray) >= 0)
            {
                tableLayoutPanel3.Controls.Remove(groupBoxPrimaryTray);
            }

            tableLayoutPanel3.ColumnStyles.Clear();

            // A tray counts as present when its module ID differs from the localized
            // "General_None" string. When both are present, the primary tray goes to column 0 and
            // the secondary to column 1, each at 50%.
            if (dataInfo.MethodObjects.SecondaryCooledTray_Module.ID != ResourceUtility.GetString("General_None") &&
                dataInfo.MethodObjects.PrimaryCooledTray_Module.ID != ResourceUtility.GetString("General_None"))
            {
                tableLayoutPanel3.Controls.Add(this.groupBoxPrimaryTray, 0, 0);
                tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
                tableLayoutPanel3.Controls.Add(this.groupBoxSecondaryTray, 1, 0);
                tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            }
            else if (dataInfo.MethodObjects.PrimaryCooledTray_Module.ID != ResourceUtility.GetString("General_None"))
            {
                // When only one tray is present, it goes into the next free cell with a single 50%
                // column. When neither is present, the panel stays empty.
                tableLayoutPanel3.Controls.Add(this.groupBoxPrimaryTray);
                tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            }
            else if (dataInfo.MethodObjects.SecondaryCooledTray_Module.ID != ResourceUtility.GetString("General_None"))
            {
                tableLayoutPanel3.Controls.Add(this.groupBoxSecondaryTray);
                tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            }
        }
        #endregion

        #region 私有方法
        private void Init()
        {
            // A single list from IntNumbers(4, 40, 1) feeds both combos. Each combo is cleared
            // first, so its items are not appended a second time.
            List<string> intNumbers = NumberGeneratorUtility.IntNumbers(4, 40, 1);
            comboBoxPrimaryRunTemperature.Items.Clear();
            AddItemsToComboBox(ref comboBoxPrimaryRunTemperature, intNumbers);
            comboBoxSecondaryRunTemperature.Items.Clear();
            AddItemsToComboBox(ref comboBoxSecondaryRunTemperature, intNumbers);
        }

        private void CoolTrayCtrl_VisibleChanged(object sender, EventArgs e)
        {
            // UnselectText is applied to the child controls each time the control becomes visible.
            if (this.Visible)
            {
                UnselectText(this.Controls);
            }
        }
        #endregion
    }
}
