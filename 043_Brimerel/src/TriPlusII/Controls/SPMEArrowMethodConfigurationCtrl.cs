/*
 * A WinForms panel that lets the user choose which instrument modules an SPME Arrow method uses:
 * four injector ports, a fiber conditioning port, a syringe, a pre-wash station, an agitator, a
 * heatex stirrer and an internal standard station. SetData or SetData2 stores the method data in
 * m_dataInfo and calls SetupUI, which fills each combo from the instrument's module lists and
 * selects the module the method already names. GetData copies the selected items' Tag objects back
 * into the method's MethodObjects. ValidateData checks those choices against the method's other
 * settings, and IsModified compares each combo's text with the stored module IDs. Every public
 * entry point catches exceptions and logs them rather than passing them on.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// This class is a User Control to display and set SPME Arrow method parameters
    /// </summary>
    public partial class SPMEArrowMethodConfigurationCtrl : MethodBaseCtrl
    {
        #region Members
        /// <summary>
        /// Set false by SetData and true by SetData2; SetupUI reads it to choose SetSelectedIndex2
        /// over SetSelectedIndex, and only for injector port A, the syringe, the agitator and the
        /// heatex stirrer. The other combos always use SetSelectedIndex.
        /// </summary>
        bool m_IsUIOverride = false;
        #endregion
        #region Public Methods
        /// <summary>
        /// Constuctor
        /// </summary>
        public SPMEArrowMethodConfigurationCtrl()
        {
            // InitializeComponent must run first, because the two lines below read the panels it
            // creates.
            InitializeComponent();
            tableLayoutPanel.AutoScroll = true;
            // The inner panel's size from the designer becomes the minimum scroll area, so the
            // outer panel shows scroll bars once the control is made smaller than that layout.
            tableLayoutPanel.AutoScrollMinSize = tableLayoutPanel1.Size;
        }
        /// <summary>
        /// Get the data from the controls and store in the method data
        /// </summary>
        public void GetData( )
        {
            // Writes into the m_dataInfo object stored by the last SetData or SetData2 call;
            // before either call it passes whatever the base class holds.
            GetData( ref m_dataInfo );
        }
        /// <summary>
        /// Get the data from the controls and store in the method data
        /// </summary>
        public override void GetData( ref TriPlusIIMethodData dataInfo )
        {
            // The assignments run in order, so if one throws (for example a combo with no selected
            // item), the fields already written keep their new values and the rest keep their old
            // ones.
            try
            {
                // Each Tag is cast straight to the module type, so every item loaded into these
                // combos must carry a Tag of that type.
                dataInfo.MethodObjects.InjectorPortA_Module = ( InjectorModule )this.comboBoxInjectionTypeA.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortB_Module = ( InjectorModule )this.comboBoxInjectionTypeB.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortC_Module = ( InjectorModule )this.comboBoxInjectionTypeC.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortD_Module = ( InjectorModule )this.comboBoxInjectionTypeD.SelectedItem.Tag;
                // A disabled combo is skipped, and the method keeps its earlier module for that
                // slot instead of taking the placeholder shown in the combo.
                if ( comboBoxFiberConditioningPort.Enabled == true )
                { dataInfo.MethodObjects.FiberConditioningPort_Module = ( InjectorModule )this.comboBoxFiberConditioningPort.SelectedItem.Tag; }
                dataInfo.MethodObjects.Syringe_Module = ( SyringeModule )this.comboBoxSyringID.SelectedItem.Tag;
                if ( comboBoxPreWashStationID.Enabled == true )
                { dataInfo.MethodObjects.PreWashStation_Module = ( WashStationModule )this.comboBoxPreWashStationID.SelectedItem.Tag; }
                if ( comboBoxAgitatorID.Enabled == true )
                { dataInfo.MethodObjects.Agitator_Module = ( AgitatorModule )this.comboBoxAgitatorID.SelectedItem.Tag; }
                if ( comboBoxHeatexStirrerID.Enabled == true )
                { dataInfo.MethodObjects.HeatexStirrer_Module = ( HeatexStirrerModule )this.comboBoxHeatexStirrerID.SelectedItem.Tag; }
                if ( comboBoxIntStandardStationID.Enabled == true )
                { dataInfo.MethodObjects.IntStandardStation_Module = ( WashStationModule )this.comboBoxIntStandardStationID.SelectedItem.Tag; }
            }
            catch ( Exception ex )
            {
                // Errors are logged only, so the caller cannot tell a partial write from a full
                // one.
                LogUtility.LogError( ex );
            }
        }
        
        /// <summary>
        /// Configure the UI based on what type should the controls be
        /// </summary>
        public override void SetData( TriPlusIIMethodData dataInfo )
        {
            try
            {
                if ( dataInfo != null )
                {
                    // m_Init stays true while SetupUI changes the combos, and the finally block
                    // clears it even when setup throws or dataInfo is null.
                    m_Init = true;
                    m_dataInfo = dataInfo;
                    // False makes SetupUI use SetSelectedIndex for every combo, unlike SetData2.
                    m_IsUIOverride = false;
                    SetupUI( dataInfo );
                }
            }
            catch ( Exception ex )
            {
                LogUtility.LogError( ex );
            }
            finally
            {
                m_Init = false;
            }
        }

        /// <summary>
        /// Same as SetData except that m_IsUIOverride is true, so SetupUI selects injector A, the
        /// syringe, the agitator and the heatex stirrer through SetSelectedIndex2.
        /// </summary>
        public void SetData2( TriPlusIIMethodData dataInfo )
        {
            try
            {
                if ( dataInfo != null )
                {
                    m_Init = true;
                    m_dataInfo = dataInfo;
                    m_IsUIOverride = true;
                    SetupUI( dataInfo );
                }
            }
            catch ( Exception ex )
            {
                LogUtility.LogError( ex );
            }
            finally
            {
                m_Init = false;
            }
        }

        /// <summary>
        /// Validate the data in this control
        /// </summary>
        public override bool ValidateData(bool isOverride, ref string errMsg)
        {
            // ret is never changed below, so the method returns false only at one of the explicit
            // returns; reaching the end, including after a logged exception, returns true.
            bool ret = true;
            if (errMsg != null)
            {
                // A null errMsg stays null; the pre-wash check below reads that to decide whether
                // to show a message box or hand the text back.
                errMsg = "";
            }
            try
            {
                // SetupUI disables the whole control for custom methods, so those pass without any
                // checks.
                if(!this.Enabled)
                {
                    return true;
                }

                // The syringe check comes first; its failure ends validation before any station is
                // checked.
                if(!MethodConfigurationUtility.ValidateSyringe(m_dataInfo, (SyringeModule)this.comboBoxSyringID.SelectedItem.Tag, ref errMsg))
                    return false;

                //validate internal standard station
                if (!MethodConfigurationUtility.ValidateWashStation(m_dataInfo, ref comboBoxIntStandardStationID, 
                    ref m_dataInfo.FirstInjectorData.SMPEIntStandardStation, " for Derivatization", isOverride, ref errMsg))
                { return false; }

                //check if internal standard has a station
                if (m_dataInfo.IsConnected && !isOverride &&
                   m_dataInfo.FirstInjectorData.SMPEIntStandardAdjTime > 0 &&
                   m_dataInfo.FirstInjectorData.SMPEIntStandardVial != eSolventSeqNumber.None &&
                   comboBoxIntStandardStationID.Enabled)
                {
                    //no station, returns false and prompt an error message
                    WashStationModule stationObj = ( WashStationModule )comboBoxIntStandardStationID.SelectedItem.Tag;
                    // This message box shows even when the caller passed a non-null errMsg, unlike
                    // the pre-wash case below. The check runs only when the instrument is
                    // connected, the call is not an override, the adjust time is positive, a vial
                    // is chosen and the combo is enabled.
                    if ( stationObj.Type == eModuleWashStationType.None )
                    {
                        string sMsg = ResourceUtility.GetString("ConfigurationCtrl_MissingModuleDerivatization");

                        MessageBox.Show(this, sMsg, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType),
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);

                        return false;
                    }
                }

                // A positive conditioning desorb time needs a conditioning port;
                // GetConditioningPortObject returning null or empty counts as none.
                if (m_dataInfo.IsConnected && !isOverride &&
                  m_dataInfo.FirstInjectorData.SPMEConditioningDesorbTime > 0)
                {
                    string sPortName = m_dataInfo.GetConditioningPortObject();
                    if (string.IsNullOrEmpty(sPortName))
                    {
                        string sMsg = ResourceUtility.GetString("ConfigurationCtrl_MissingModuleFiber");

                        MessageBox.Show(this, sMsg, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType),
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);

                        return false;
                    }
                }

                //validate preconditioning station(pre-wash)
                if (!MethodConfigurationUtility.ValidateWashStation(m_dataInfo, ref comboBoxPreWashStationID,
                    ref m_dataInfo.PreWashData.WashStation, " for wash station", isOverride, ref errMsg))
                { return false; }

                // With isOverride true or no instrument connected, the station checks that follow
                // are skipped, so only the helper validations above apply.
                if (m_dataInfo.IsConnected && !isOverride)
                {
                    //check if pre-or-post wash exists
                    if (m_dataInfo.PreWashData.IsWash || m_dataInfo.PostWashData.IsWash)
                    {
                        //if pre-wash station is disabled, we are legit
                        if (comboBoxPreWashStationID.Enabled)
                        {
                            //no station, returns false and prompt an error message
                            WashStationModule stationObj = (WashStationModule)comboBoxPreWashStationID.SelectedItem.Tag;
                            // Fails only when pre-wash or post-wash is on, the pre-wash combo is
                            // enabled and its selected module has type None.
                            if (stationObj.Type == eModuleWashStationType.None)
                            {
                                string sMsg = ResourceUtility.GetString("ConfigurationCtrl_MissingModuleWashStation");

                                // return the string message or pop up a message box
                                if(errMsg == null)
                                    MessageBox.Show(this, sMsg, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType),
                                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                else
                                    errMsg = sMsg;

                                // With a non-null errMsg the message is returned through it and no
                                // box is shown.
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return ret;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Setup the UI controls can be used after this method, that is, the data can be updated to UI
        /// </summary>
        public override void SetupUI( TriPlusIIMethodData dataInfo )
        {
            // Every combo below is set up and then selected, in that order, because the selection
            // depends on the items and the Enabled state that SetupCombobox leaves.
            try
            {
                if ( dataInfo == null )
                { return; }

                // The Enabled state set here is what ValidateData reads to skip all checks.
                if (dataInfo.IsCustomMethod())      // if method is custom, we don't want it to be modified after import
                    this.Enabled = false;
                else
                    this.Enabled = true;
            //Prepare the injector module list for injection port comboboxes:
            List<Module> injectorModuleList = new List<Module>();
            // Only Arrow-type injectors are offered for the four injection ports; other injector
            // types never show up in these combos.
            foreach ( InjectorModule mod in dataInfo.InstrumentObjects.Injectors )
            {
                if ( mod.Type == eInjectorType.Arrow )
                {
                    injectorModuleList.Add( mod );
                }
            }

            //Injection Types
            MethodConfigurationUtility.SetupCombobox( ref this.comboBoxInjectionTypeA, new InjectorModule(), dataInfo.MethodObjects.InjectorPortA_Module, injectorModuleList.ToArray() );
            // For port A only, SetData2 routes the selection through SetSelectedIndex2; ports B to
            // D below always use SetSelectedIndex.
            if (m_IsUIOverride)
            {
                SetSelectedIndex2(ref comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());
            }
                else
            {
                SetSelectedIndex(ref this.comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());
            }
                    // Each port gets its own array from ToArray, built from the same filtered
                    // list.
                    MethodConfigurationUtility.SetupCombobox( ref this.comboBoxInjectionTypeB, new InjectorModule(), dataInfo.MethodObjects.InjectorPortB_Module, injectorModuleList.ToArray() );
            SetSelectedIndex( ref this.comboBoxInjectionTypeB, dataInfo.MethodObjects.InjectorPortB_Module.ModuleID() );
            MethodConfigurationUtility.SetupCombobox( ref this.comboBoxInjectionTypeC, new InjectorModule(), dataInfo.MethodObjects.InjectorPortC_Module, injectorModuleList.ToArray() );
            SetSelectedIndex( ref this.comboBoxInjectionTypeC, dataInfo.MethodObjects.InjectorPortC_Module.ModuleID() );
            MethodConfigurationUtility.SetupCombobox( ref this.comboBoxInjectionTypeD, new InjectorModule(), dataInfo.MethodObjects.InjectorPortD_Module, injectorModuleList.ToArray() );
            SetSelectedIndex( ref this.comboBoxInjectionTypeD, dataInfo.MethodObjects.InjectorPortD_Module.ModuleID() );
            //Fiber Conditioning Station - Uses any CTC PAL Stacks - Arrows and/or PALs.
            List<Module> conditioningPortList = new List<Module>();
            // Conditioning stations are added first and the Arrow injectors after them, so a list
            // with two stations and two injectors holds four items, with the stations first.
            foreach ( Module mod in dataInfo.InstrumentObjects.ArrowConditioningStations )
            {
                conditioningPortList.Add( mod );
            }
            foreach ( InjectorModule mod in injectorModuleList )
            {
                conditioningPortList.Add( mod );
            }
            MethodConfigurationUtility.SetupCombobox( ref this.comboBoxFiberConditioningPort, new InjectorModule(), dataInfo.MethodObjects.FiberConditioningPort_Module, conditioningPortList.ToArray() );
            // The Enabled state after SetupCombobox decides the selection: an enabled combo
            // selects the method's module ID, while a disabled one selects the localized
            // "General_None" text.
            if ( this.comboBoxFiberConditioningPort.Enabled == true )
            {
                SetSelectedIndex( ref this.comboBoxFiberConditioningPort, dataInfo.MethodObjects.FiberConditioningPort_Module.ModuleID() );
            }
            else
            {
                SetSelectedIndex( ref comboBoxFiberConditioningPort, ResourceUtility.GetString( "General_None" ) );
            }
                    // The syringe setup helper receives the whole method data rather than a module
                    // list.
                    MethodConfigurationUtility.SetupComboboxSyringe(ref this.comboBoxSyringID, new SyringeModule(), dataInfo.MethodObjects.Syringe_Module, dataInfo);
            // Selection for the syringe follows the same SetData/SetData2 split as injector A.
            if (m_IsUIOverride)
            {
                SetSelectedIndex2(ref this.comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());
            }
            else
            {
                SetSelectedIndex(ref this.comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());
            }
                    // The pre-wash combo is given every wash station from InstrumentObjects.
                    MethodConfigurationUtility.SetupCombobox( ref this.comboBoxPreWashStationID, new WashStationModule(), dataInfo.MethodObjects.PreWashStation_Module, dataInfo.InstrumentObjects.WashStations.ToArray());
            if (this.comboBoxPreWashStationID.Enabled == true)
            {
                SetSelectedIndex(ref this.comboBoxPreWashStationID, dataInfo.MethodObjects.PreWashStation_Module.ModuleID());
            }
            else
            {
                SetSelectedIndex(ref this.comboBoxPreWashStationID, ResourceUtility.GetString("General_None"));
            }

                    // Agitator selection uses the override split only when the combo is enabled; a
                    // disabled combo always gets "General_None" through SetSelectedIndex.
                    MethodConfigurationUtility.SetupCombobox( ref this.comboBoxAgitatorID, new AgitatorModule(), dataInfo.MethodObjects.Agitator_Module, dataInfo.InstrumentObjects.Agitators.ToArray() );
            if ( this.comboBoxAgitatorID.Enabled == true )
            {
                if (m_IsUIOverride)
                {
                    SetSelectedIndex2(ref this.comboBoxAgitatorID, dataInfo.MethodObjects.Agitator_Module.ModuleID());
                }
                else
                {
                    SetSelectedIndex(ref this.comboBoxAgitatorID, dataInfo.MethodObjects.Agitator_Module.ModuleID());
                }
            }
            else
            {
                SetSelectedIndex( ref this.comboBoxAgitatorID, ResourceUtility.GetString( "General_None" ) );
            }
                    // The heatex stirrer follows the same enabled-then-override pattern as the
                    // agitator.
                    MethodConfigurationUtility.SetupCombobox( ref this.comboBoxHeatexStirrerID, new HeatexStirrerModule(), dataInfo.MethodObjects.HeatexStirrer_Module, dataInfo.InstrumentObjects.HeatexStirrers.ToArray() );
            if ( this.comboBoxHeatexStirrerID.Enabled == true )
            {
                if (m_IsUIOverride)
                {
                    SetSelectedIndex2(ref this.comboBoxHeatexStirrerID, dataInfo.MethodObjects.HeatexStirrer_Module.ModuleID());
                }
                else
                {
                    SetSelectedIndex(ref this.comboBoxHeatexStirrerID, dataInfo.MethodObjects.HeatexStirrer_Module.ModuleID());
                }
            }
            else
            {
                SetSelectedIndex( ref this.comboBoxHeatexStirrerID, ResourceUtility.GetString( "General_None" ) );
            }
            //For the Intenernal Order - We can NOT use Fast_Wash - Only Agitator or Heatex (Prep) Stations
            List<WashStationModule> washStationList = new List<WashStationModule>();
            // Fast_Wash stations are left out of the internal standard list only. The pre-wash
            // combo still receives every wash station.
            foreach ( WashStationModule mod in dataInfo.InstrumentObjects.WashStations )
            {
                // For example, stations of types None, Agitator and Fast_Wash leave two entries;
                // the one of type None stays, so the ValidateData check on
                // eModuleWashStationType.None can still meet it.
                if ( mod.Type != eModuleWashStationType.Fast_Wash )
                {
                    washStationList.Add( mod );
                }
            }
            // The internal standard combo uses the filtered list, not
            // InstrumentObjects.WashStations.
            MethodConfigurationUtility.SetupCombobox( ref this.comboBoxIntStandardStationID, new WashStationModule(), dataInfo.MethodObjects.IntStandardStation_Module, washStationList.ToArray() );
            if ( this.comboBoxIntStandardStationID.Enabled == true )
            {
                SetSelectedIndex( ref this.comboBoxIntStandardStationID, dataInfo.MethodObjects.IntStandardStation_Module.ModuleID() );
            }
            else
            {
                SetSelectedIndex( ref this.comboBoxIntStandardStationID, ResourceUtility.GetString( "General_None" ) );
            }
        }
            catch ( Exception ex )
            {
                // Setup errors are logged; combos handled before the error keep their new items,
                // and the rest keep whatever they held.
                LogUtility.LogError( ex );
            }

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Determine whether any of the control parameters has been modified
        /// </summary>
        public override bool IsModified( TriPlusIIMethodData dataInfo )
        {
            // With no method data, nothing counts as modified.
            if ( dataInfo == null )
            {
                return false;
            }

            try
            {
                // The checks run in order and return true at the first combo whose selected text
                // differs from the stored ModuleID (a case-sensitive string.Compare), so the rest
                // are not examined.
                if ( string.Compare( this.comboBoxInjectionTypeA.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID() ) != 0 ) { return true; }
                if ( string.Compare( this.comboBoxInjectionTypeB.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortB_Module.ModuleID() ) != 0 ) { return true; }
                if ( string.Compare( this.comboBoxInjectionTypeC.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortC_Module.ModuleID() ) != 0 ) { return true; }
                if ( string.Compare( this.comboBoxInjectionTypeD.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortD_Module.ModuleID() ) != 0 ) { return true; }
                // As in GetData, disabled optional combos are left out of the comparison, since
                // they show "General_None" and not the stored module.
                if ( comboBoxFiberConditioningPort.Enabled == true && string.Compare( this.comboBoxFiberConditioningPort.SelectedItem.Text, dataInfo.MethodObjects.FiberConditioningPort_Module.ModuleID() ) != 0 ) { return true; }
                if ( string.Compare( this.comboBoxSyringID.SelectedItem.Text, dataInfo.MethodObjects.Syringe_Module.ModuleID() ) != 0 ) { return true; }
                if ( comboBoxPreWashStationID.Enabled == true && string.Compare( this.comboBoxPreWashStationID.SelectedItem.Text, dataInfo.MethodObjects.PreWashStation_Module.ModuleID() ) != 0 ) { return true; }
                if ( comboBoxAgitatorID.Enabled == true && string.Compare( this.comboBoxAgitatorID.SelectedItem.Text, dataInfo.MethodObjects.Agitator_Module.ModuleID() ) != 0 ) { return true; }
                if ( comboBoxHeatexStirrerID.Enabled == true && string.Compare( this.comboBoxHeatexStirrerID.SelectedItem.Text, dataInfo.MethodObjects.HeatexStirrer_Module.ModuleID() ) != 0 ) { return true; }
                if ( comboBoxIntStandardStationID.Enabled == true && string.Compare( this.comboBoxIntStandardStationID.SelectedItem.Text, dataInfo.MethodObjects.IntStandardStation_Module.ModuleID() ) != 0 ) { return true; }
            }
            catch ( Exception ex )
            {
                // An exception, such as a combo with no selected item, is logged and the method
                // reports the control as unmodified.
                LogUtility.LogError( ex );
            }
            return false;
        }
        #endregion
    }
}
