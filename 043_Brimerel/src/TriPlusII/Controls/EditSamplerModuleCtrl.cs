/*
 * Hosts five sampler-mode configuration controls in the same space and routes every data operation
 * to the one that matches the method's working mode. SetData or SetData2 stores the method in
 * m_dataInfo, enables or disables the page, shows only the matching child and hands it the data;
 * SetData2 calls the children's SetData2 instead of their SetData. GetData and ValidateData later
 * pick the child from the stored m_dataInfo, so one of the setters must run first, while
 * IsModified picks it from the method passed in. Each entry point catches and logs exceptions
 * instead of passing them to the caller.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// Sampler Module edit control page
    /// </summary>
    public partial class EditSamplerModuleCtrl : MethodBaseCtrl
    {
        /// <summary>
        /// Form constructor
        /// </summary>
        public EditSamplerModuleCtrl()
        {
            // Creates the five children and adds them to Controls. The docking below must come
            // after this call, because the fields are null until it runs.
            InitializeComponent();

            // Each child fills the whole page, so the five overlap and SetupUI must hide all but
            // one for the right editor to be seen and used.
            liquidMethodConfigurationCtrl.Dock = DockStyle.Fill;
            hsMethodConfigurationCtrl.Dock = DockStyle.Fill;
            spmeMethodConfigurationCtrl.Dock = DockStyle.Fill;
            spmeArrowMethodConfigurationCtrl.Dock = DockStyle.Fill;
            itexMethodConfigurationCtrl.Dock = DockStyle.Fill;            

            // Init has an empty body, so this call adds nothing to construction.
            Init();
        }

        public void GetData()
        {
            // Passes the stored method by reference, so the active child writes its edited values
            // straight into the object last given to SetData or SetData2.
            GetData(ref m_dataInfo);
        }

        /// <summary>
        /// Get method data from control
        /// </summary>
        /// <param name="dataInfo">method data</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // The child is chosen from the stored m_dataInfo, not from the argument, so the
                // argument's own WorkingMode is ignored. If no setter has run and m_dataInfo is
                // null, this access throws and the exception is only logged. A working mode that
                // matches none of the five branches leaves dataInfo untouched.
                if (m_dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
                {
                    liquidMethodConfigurationCtrl.GetData(ref dataInfo);
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    hsMethodConfigurationCtrl.GetData(ref dataInfo);
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.SPME)
                {
                    spmeMethodConfigurationCtrl.GetData(ref dataInfo);
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.SPMEArrow)
                {
                    spmeArrowMethodConfigurationCtrl.GetData(ref dataInfo);
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.ITEX)
                {
                    itexMethodConfigurationCtrl.GetData(ref dataInfo);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so a caller cannot tell that no child copied its
                // values.
                LogUtility.LogError(ex);
            }
        }

        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // A null argument changes nothing: the earlier m_dataInfo and the child already
                // shown stay as they were.
                if (dataInfo != null)
                {
                    // before initializing child controls, inform descendant to stop reporting data change
                    // to application or validate data
                    m_Init = true;
                    // Stored so that GetData and ValidateData can later pick the same child that
                    // SetupUI shows.
                    m_dataInfo = dataInfo;

                    SetupUI(dataInfo);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                // Runs even when dataInfo is null or SetupUI throws, so m_Init never stays true
                // after this call returns.
                m_Init = false;
            }
        }

        /// <summary>
        /// Operation for procedure/sequence template
        /// </summary>
        /// <param name="dataInfo"></param>
        public void SetData2(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    // before initializing child controls, inform descendant to stop reporting data change
                    // to application or validate data
                    m_Init = true;
                    m_dataInfo = dataInfo;

                    // Same flow as SetData, but SetupUI2 passes the data to the children's
                    // SetData2, the variant documented for procedure/sequence templates.
                    SetupUI2(dataInfo);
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

        /// <summary>
        /// Validate the input
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns>is input valid?</returns>
        public override bool ValidateData(bool isOverride, ref string errMsg)
        {
            bool valid = true;

            try
            {
                // A disabled page, which SetupUI produces for custom methods, passes validation
                // without asking any child, and errMsg is left as it was.
                if (!Enabled)
                {
                    return true;
                }

                // The child's result is returned directly. A working mode that matches none of the
                // branches, or an exception here such as one from a null m_dataInfo, falls through
                // to return true.
                if (m_dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
                {
                    return liquidMethodConfigurationCtrl.ValidateData(isOverride, ref errMsg);
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    return hsMethodConfigurationCtrl.ValidateData(isOverride, ref errMsg);
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.SPME)
                {
                    return spmeMethodConfigurationCtrl.ValidateData(isOverride, ref errMsg);
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.SPMEArrow)
                {
                    return spmeArrowMethodConfigurationCtrl.ValidateData(isOverride, ref errMsg);
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.ITEX)
                {
                    return itexMethodConfigurationCtrl.ValidateData(isOverride, ref errMsg);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return valid;
        }

        /// <summary>
        /// Set up UI for different data
        /// </summary>
        /// <param name="dataInfo">method data</param>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    // Returns before Enabled or any visibility is touched, so the page keeps its
                    // previous state.
                    return;
                }

                // Custom methods get a disabled page, which also makes ValidateData return true.
                // Any other method enables the page again, because the same instance can be loaded
                // with different methods in turn.
                if (dataInfo.IsCustomMethod())
                {
                    Enabled = false;
                }
                else
                {
                    Enabled = true;
                }

                   //if liquid injection
                if (dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
                {
                    // Exactly one child is made visible before its data is loaded. If WorkingMode
                    // matches none of the five branches, no visibility changes, so the child shown
                    // for the previous method stays visible with its old values.
                    liquidMethodConfigurationCtrl.Visible = true;
                    hsMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.Visible = false;
                    itexMethodConfigurationCtrl.Visible = false;
                    // The child's own SetData fills its fields once it is the visible one.
                    liquidMethodConfigurationCtrl.SetData(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    liquidMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.Visible = true;
                    spmeMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.Visible = false;
                    itexMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.SetData(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.SPME)
                {
                    liquidMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.Visible = true;
                    spmeArrowMethodConfigurationCtrl.Visible = false;
                    itexMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.SetData(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.SPMEArrow)
                {
                    liquidMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.Visible = true;
                    itexMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.SetData(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.ITEX)
                {
                    liquidMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.Visible = false;
                    itexMethodConfigurationCtrl.Visible = true;
                    itexMethodConfigurationCtrl.SetData(dataInfo);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

        }

        /// <summary>
        /// Operation for procedure/sequence template
        /// </summary>
        /// <param name="dataInfo"></param>
        public void SetupUI2(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }

                // Same enabling and visibility rules as SetupUI. Only the call to the child
                // differs: it uses SetData2.
                if (dataInfo.IsCustomMethod())
                {
                    Enabled = false;
                }
                else
                {
                    Enabled = true;
                }

                //if liquid injection
                if (dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
                {
                    liquidMethodConfigurationCtrl.Visible = true;
                    hsMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.Visible = false;
                    itexMethodConfigurationCtrl.Visible = false;
                    liquidMethodConfigurationCtrl.SetData2(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    liquidMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.Visible = true;
                    spmeMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.Visible = false;
                    itexMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.SetData2(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.SPME)
                {
                    liquidMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.Visible = true;
                    spmeArrowMethodConfigurationCtrl.Visible = false;
                    itexMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.SetData2(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.SPMEArrow)
                {
                    liquidMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.Visible = true;
                    itexMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.SetData2(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.ITEX)
                {
                    liquidMethodConfigurationCtrl.Visible = false;
                    hsMethodConfigurationCtrl.Visible = false;
                    spmeMethodConfigurationCtrl.Visible = false;
                    spmeArrowMethodConfigurationCtrl.Visible = false;
                    itexMethodConfigurationCtrl.Visible = true;
                    itexMethodConfigurationCtrl.SetData2(dataInfo);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Check if the values of UI is changed against the data
        /// </summary>
        /// <param name="dataInfo"></param>
        /// <returns></returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            // A null method counts as unmodified. Unlike GetData, the child is chosen from this
            // argument's WorkingMode rather than from m_dataInfo.
            if (dataInfo == null)
            {
                return false;
            }

            try
            {
                //if liquid injection
                if (dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
                {
                    return liquidMethodConfigurationCtrl.IsModified(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    return hsMethodConfigurationCtrl.IsModified(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.SPME)
                {
                    return spmeMethodConfigurationCtrl.IsModified(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.SPMEArrow)
                {
                    return spmeArrowMethodConfigurationCtrl.IsModified(dataInfo);
                }
                else if (dataInfo.WorkingMode == eWorkingMode.ITEX)
                {
                    return itexMethodConfigurationCtrl.IsModified(dataInfo);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            // Reached for a working mode that matches no branch, or after a logged exception, so
            // both cases report no modification.
            return false;
        }

        /// <summary>
        /// Empty; the constructor calls it once.
        /// </summary>
        private void Init()
        {
        }
    }    
}
