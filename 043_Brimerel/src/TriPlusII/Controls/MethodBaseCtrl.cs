/*
 * Base user control for panels that show a TriPlusIIMethodData. Derived panels override SetData,
 * GetData, SetupUI and IsModified and use the combo box helpers here to fill lists and choose
 * selections. m_Init is a re-entry guard: while it is true UpdateData does nothing, so code that
 * sets selections cannot feed half-updated values back into m_dataInfo. ValidateUI checks the
 * focused auto-complete box and reports a bad value by message box or string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.GCMS.Controls;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;
using System.Linq;

namespace Brimerel.TriPlusII.Controls
{
    public class MethodBaseCtrl : UserControl
    {
        #region Fields

        /// <summary>
        /// Data shown by the panel; UpdateData writes current box values into it, and ValidateUI
        /// reads its configuration for the message caption.
        /// </summary>
        protected TriPlusIIMethodData m_dataInfo;
        protected bool m_Init;

        #endregion

        #region Constructors

        public MethodBaseCtrl()
        { }

        #endregion

        #region Methods

        protected void AddItemsToComboBox(ref ComboBox comboBox, List<string> volumeList)
        {
            foreach (string item in volumeList)
            {
                var index = comboBox.Items.Add(item);
            }
        }

        /// <summary>
        /// A ref argument must match its declared type exactly, so the box is cast into a ComboBox
        /// local. Both refer to the same object, so the items land in the caller's box.
        /// </summary>
        protected void AddItemsToComboBox(ref AutoCompleteComboBox comboBox, List<string> volumeList)
        {
            var comboBox1 = (ComboBox)comboBox;
            AddItemsToComboBox(ref comboBox1, volumeList);
        }

        /// <summary>
        /// Items.IndexOf matches by Equals, so a string value must match an item exactly, including
        /// case. A missing value selects index 0, which throws on an empty list. Select(0, 0)
        /// removes the text highlight left by the new selection.
        /// </summary>
        protected void SetSelectedIndex(ref ComboBox comboBox, string value)
        {
            if (comboBox.Items.IndexOf(value) >= 0)
            {
                comboBox.SelectedItem = value;
            }
            else
            {
                comboBox.SelectedIndex = 0;
            }
            comboBox.Select(0, 0);
        }

        protected void SetSelectedIndex(ref AutoCompleteComboBox comboBox, string value)
        {
            var comboBox1 = (ComboBox)comboBox;
            SetSelectedIndex(ref comboBox1, value);
        }

        /// <summary>
        /// Selects the first item whose Text matches ignoring case; when nothing matches, the
        /// current selection is left unchanged.
        /// </summary>
        protected void SetSelectedIndex(ref ColoredComboBox comboBox, string value)
        {
            var items = comboBox.Items;
            var idx = -1;
            var found = false;
            foreach (var item in items)
            {
                ++idx;
                if (string.Compare(item.Text, value, true) == 0)
                {
                    found = true;
                    break;
                }
            }
            if (found && idx >= 0)
            {
                comboBox.SelectedIndex = idx;
            }
        }

        /// <summary>
        /// Works like the text lookup but compares, ignoring case, the Address of the Module in
        /// each item's Tag, so every Tag must hold a Module.
        /// </summary>
        protected void SetSelectedIndexByAddress(ref ColoredComboBox comboBox, Module module)
        {
            var items = comboBox.Items;
            var idx = -1;
            var found = false;
            foreach (var item in items)
            {
                ++idx;
                if (string.Compare(((Module)item.Tag).Address, module.Address, true) == 0)
                {
                    found = true;
                    break;
                }
            }
            if (found && idx >= 0)
            {
                comboBox.SelectedIndex = idx;
            }
        }


        /// <summary>
        /// If the selection ends at index 0 and more items exist, it moves to index 1. That happens
        /// when the value matches the first item, or when nothing matches and the box was already
        /// at 0.
        /// </summary>
        protected void SetSelectedIndex2(ref ColoredComboBox comboBox, string value)
        {
            SetSelectedIndex(ref comboBox, value);
            if (comboBox.SelectedIndex == 0 && comboBox.Items.Count() > 1)
            {
                comboBox.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Adds the Data of each child; a null item or null Children adds nothing.
        /// </summary>
        protected void AddItemsToComboBox(ref ComboBox comboBox, ItemValue item)
        {
            if (item != null && item.Children != null)
            {
                foreach (ItemValue item1 in item.Children.Items)
                {
                    comboBox.Items.Add(item1.Data);
                }
            }
        }

        protected void AddItemsToComboBox(ref AutoCompleteComboBox comboBox, ItemValue item)
        {
            var comboBox1 = (ComboBox)comboBox;
            AddItemsToComboBox(ref comboBox1, item);
        }

        /// <summary>
        /// SetupUIOnDataChanged may change selections whose handlers call UpdateData again. m_Init
        /// makes those nested calls return at once, and finally clears it even after a logged
        /// error.
        /// </summary>
        protected void UpdateData()
        {
            //It prevents endless loop caused by SelectedIndexChanged event. 
            if (m_Init == true)
            {
                return;
            }

            try
            {
                m_Init = true;
                GetData(ref m_dataInfo);
                SetupUIOnDataChanged();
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


        /// <summary>
        /// Make sure text in a control is displayed properly after validated.
        /// </summary>
        /// <param name="controls"></param>
        protected void UnselectText(Control.ControlCollection controls)
        {
            try
            {
                if (controls != null)
                {
                    // Walks every descendant depth-first, so auto-complete boxes inside panels and
                    // group boxes are cleared too.
                    foreach (var activeControl in controls)
                    {
                        var ctrl = activeControl as AutoCompleteComboBox;
                        if (ctrl != null)
                        {
                            ctrl.Select(0, 0);
                        }
                        UnselectText(((Control)activeControl).Controls);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        protected virtual void SetupUIOnDataChanged()
        { }

        public virtual void GetData(ref TriPlusIIMethodData dataInfo)
        { }

        public virtual void SetData(TriPlusIIMethodData dataInfo)
        { }

        public virtual bool IsModified(TriPlusIIMethodData dataInfo)
        {
            return false;
        }

        public virtual void SetupUI(TriPlusIIMethodData dataInfo)
        { }

        public virtual bool ValidateData(bool isOverride, ref string errMsg)
        {
            return true;
        }

        /// <summary>
        /// Checks only the focused active control, and only when it is an auto-complete box whose
        /// text matches no item. With isOverride, a non-empty box falls back to its first item and
        /// passes. Otherwise a null errMsg shows the error in a message box, and a non-null one
        /// receives the text after first being reset to empty.
        /// </summary>
        public virtual bool ValidateUI(bool isOverride, ref string errMsg)
        {
            try
            {
                if (errMsg != null)
                {
                    errMsg = "";
                }
                if (ActiveControl != null && ActiveControl.Focused)
                {
                    var ctrl = ActiveControl as AutoCompleteComboBox;
                    if (ctrl != null)
                    {
                        var result = ctrl.ValidateData(ctrl, ctrl.Text);
                        if (result == -1)
                        {
                            if (isOverride)
                            {
                                if (ctrl.Items != null && ctrl.Items.Count > 0)
                                {
                                    ctrl.SelectedIndex = 0;
                                }
                                return true;
                            }
                            var errStr = ResourceUtility.GetString("MethodBaseCtrl_ErrorMessage_SelectValidValue");
                            if (errMsg == null)
                            {
                                // The caption is read from m_dataInfo's configuration, so data
                                // must have been set first. If not, the exception is logged and
                                // the method returns true.
                                MessageBox.Show(this, errStr, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType),
                                                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                errMsg = errStr;
                            }
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return true;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "MethodBaseCtrl";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
