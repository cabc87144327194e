/*
 * Keeps the wash settings of a method in step with a set of combo boxes, and fills their option
 * lists from enums and generated number lists. SetData loads a method by storing it in m_dataInfo,
 * rebuilding the lists with SetupUI and then picking the stored values. GetData writes the
 * selections back, and IsModified compares them against a method. SetupUIOnDataChanged enables or
 * disables boxes and rebuilds the eight solvent lists from the solvent count, the pre-wash station
 * and the injection mode. The m_Init flag is set while SetData runs so that changing the wash
 * station from code does not publish an event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Interfaces;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// Washes 控件
    /// </summary>
    public partial class WashesCtrl : MethodBaseCtrl
    {
         #region 构造
      
        /// <summary>
        /// 构造函数
        /// </summary>
        public WashesCtrl()
        {
            try
            {
                InitializeComponent();

                // Setting the minimum scroll size to the designed size makes the table show
                // scrollbars when the control is shrunk below it, instead of squeezing its
                // contents.
                tableLayoutPanel1.AutoScroll = true;
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                // Init replaces the two resource items the designer put in the solvent-count box,
                // so it must run after InitializeComponent.
                Init();
            }
            catch (Exception ee)
            {
                // A failure here is only logged, so the control can still be created with partly
                // filled lists.
                LogUtility.LogError(ee);
            }
        }
        
        #endregion
        #region 方法
        /// <summary>
        /// 获取数据接口
        /// </summary>
        /// <param name="dataInfo">获取到的数据</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Each enum is cast straight from its list position, so the item order in Init and
                // SetupInjectionSolvent must follow the enum's numeric order. Position -1, meaning
                // nothing is selected, is cast unchanged.
                dataInfo.NumberOfSolvents = (eSolventNumber)(comboBoxNumberOfSolvents.SelectedIndex);
                // There is a single station box, so only the pre-wash data gets a station. The
                // post-wash solvent lists are built from this same value.
                dataInfo.PreWashData.WashStation = (eWashStationType)(comboBoxWashStation.SelectedIndex);
                // Parsing reads the box text, because these boxes also accept typed values. If a
                // parse throws, the fields already assigned keep their new values and the later
                // ones are left as they were.
                dataInfo.PreWashData.NumberOfCycles = int.Parse(comboBoxPreInjectionCycles.Text);
                dataInfo.PreWashData.InjectionSolventA = (eSolventSeqNumber)(comboBoxPreInjectionSolventA.SelectedIndex);
                dataInfo.PreWashData.InjectionSolventB = (eSolventSeqNumber)(comboBoxPreInjectionSolventB.SelectedIndex);
                dataInfo.PreWashData.InjectionSolventC = (eSolventSeqNumber)(comboBoxPreInjectionSolventC.SelectedIndex);
                dataInfo.PreWashData.InjectionSolventD = (eSolventSeqNumber)(comboBoxPreInjectionSolventD.SelectedIndex);
                dataInfo.PreWashData.SolventsWashVolume = double.Parse(comboBoxPreInjectionSolventVolume.Text);

                dataInfo.PostWashData.NumberOfCycles = int.Parse(comboBoxPostInjectionCycles.Text);
                dataInfo.PostWashData.InjectionSolventA = (eSolventSeqNumber)(comboBoxPostInjectionSolventA.SelectedIndex);
                dataInfo.PostWashData.InjectionSolventB = (eSolventSeqNumber)(comboBoxPostInjectionSolventB.SelectedIndex);
                dataInfo.PostWashData.InjectionSolventC = (eSolventSeqNumber)(comboBoxPostInjectionSolventC.SelectedIndex);
                dataInfo.PostWashData.InjectionSolventD = (eSolventSeqNumber)(comboBoxPostInjectionSolventD.SelectedIndex);
                dataInfo.PostWashData.SolventsWashVolume = double.Parse(comboBoxPostInjectionSolventVolume.Text);

                dataInfo.SampleRinsesVolume = double.Parse(comboBoxRinseVolume.Text);
                dataInfo.SampleRinses = int.Parse(comboBoxRinses.Text);
            }
            catch (Exception ee)
            {
                // The exception is logged and not rethrown, so the caller cannot tell that
                // dataInfo may be only partly updated.
                LogUtility.LogError(ee);
            }
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="dataInfo">数据</param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }

                // While m_Init is true, the wash-station handler returns early, so the station set
                // below publishes no event. The solvent-count handler does not check the flag and
                // still calls UpdateData.
                m_Init = true;

                // This is stored before SetupUI because SetupUIOnDataChanged reads m_dataInfo, not
                // its parameter.
                m_dataInfo = dataInfo;

                // The lists must be rebuilt before any selection is made. Otherwise the volume
                // boxes would be empty and the solvent boxes would hold the previous station's
                // options.
                SetupUI(dataInfo);

                comboBoxNumberOfSolvents.SelectedIndex = (int)dataInfo.NumberOfSolvents;

                comboBoxWashStation.SelectedIndex = (int)dataInfo.PreWashData.WashStation;              

                // Cycle counts are matched by text against Init's number list, so a count that is
                // not in that list cannot be selected from the list.
                SetSelectedIndex(ref comboBoxPreInjectionCycles, dataInfo.PreWashData.NumberOfCycles.ToString());

                SetSelectedIndex(ref comboBoxPostInjectionCycles, dataInfo.PostWashData.NumberOfCycles.ToString());
             
                SetSelectedIndex(ref comboBoxRinses, dataInfo.SampleRinses.ToString());
            }
            catch (Exception ee)
            {
                LogUtility.LogError(ee);
            }
            finally
            {
                // This runs even on the early return for null, where it only clears a flag that
                // was never set.
                m_Init = false;
            }
        }
        /// <summary>
        /// 判断数据是否改变接口
        /// </summary>
        /// <param name="dataInfo">数据</param>
        /// <returns>是否改变</returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return false;
                }

                // The checks stop at the first difference, so their order only affects how much
                // work is done, not the result.
                if (comboBoxNumberOfSolvents.SelectedIndex != (int)dataInfo.NumberOfSolvents) return true;

                if (comboBoxWashStation.SelectedIndex != (int)dataInfo.PreWashData.WashStation) return true;

                if (comboBoxPreInjectionSolventA.SelectedIndex != (int)dataInfo.PreWashData.InjectionSolventA) return true;

                if (comboBoxPreInjectionSolventB.SelectedIndex != (int)dataInfo.PreWashData.InjectionSolventB) return true;

                if (comboBoxPreInjectionSolventC.SelectedIndex != (int)dataInfo.PreWashData.InjectionSolventC) return true;

                if (comboBoxPreInjectionSolventD.SelectedIndex != (int)dataInfo.PreWashData.InjectionSolventD) return true;

                // Volumes are compared as text, not as numbers, so the box text must equal the
                // method's formatted string exactly. Any other spelling of the same volume counts
                // as a change.
                if (string.Compare(comboBoxPreInjectionSolventVolume.Text, dataInfo.PreSolventsWashVolumeString) != 0) return true;

                if (comboBoxPostInjectionSolventA.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventA) return true;

                if (comboBoxPostInjectionSolventB.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventB) return true;

                if (comboBoxPostInjectionSolventC.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventC) return true;

                if (comboBoxPostInjectionSolventD.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventD) return true;

                if (string.Compare(comboBoxPostInjectionSolventVolume.Text, dataInfo.PostSolventsWashVolumeString) != 0) return true;

                if (string.Compare(comboBoxPreInjectionCycles.Text, dataInfo.PreWashData.NumberOfCycles.ToString()) != 0) return true;

                if (string.Compare(comboBoxPostInjectionCycles.Text, dataInfo.PostWashData.NumberOfCycles.ToString()) != 0) return true;

                if (string.Compare(comboBoxRinseVolume.Text, dataInfo.SampleRinsesVolumeString) != 0) return true;

                if (string.Compare(comboBoxRinses.Text, dataInfo.SampleRinses.ToString()) != 0) return true;
            }
            catch (Exception ee)
            {
                // After an exception is logged the method falls through to return false, so a
                // failed check reads as unmodified.
                LogUtility.LogError(ee);
            }
            return false;

        }

        /// <summary>
        /// 设置UI接口
        /// </summary>
        /// <param name="dataInfo">数据</param>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }

                // One list, based on the method's largest syringe volume, feeds all three volume
                // boxes.
                List<string> volumeNumbers = NumberGeneratorUtility.VolumeNumbers(dataInfo.MaxSyringeVolume());

                // Clearing first keeps repeated calls from adding duplicate items.
                comboBoxPreInjectionSolventVolume.Items.Clear();
                AddItemsToComboBox(ref comboBoxPreInjectionSolventVolume, volumeNumbers);
                SetSelectedIndex(ref comboBoxPreInjectionSolventVolume, dataInfo.PreSolventsWashVolumeString);

                comboBoxPostInjectionSolventVolume.Items.Clear();
                AddItemsToComboBox(ref comboBoxPostInjectionSolventVolume, volumeNumbers);
                SetSelectedIndex(ref comboBoxPostInjectionSolventVolume, dataInfo.PostSolventsWashVolumeString);

                comboBoxRinseVolume.Items.Clear();
                AddItemsToComboBox(ref comboBoxRinseVolume, volumeNumbers);
                SetSelectedIndex(ref comboBoxRinseVolume, dataInfo.SampleRinsesVolumeString);

                // This step works on m_dataInfo, so a call with a different dataInfo updates the
                // volumes from the argument but the solvents from the stored method.
                SetupUIOnDataChanged();
            }
            catch (Exception ee)
            {
                LogUtility.LogError(ee);
            }
        }

        /// <summary>
        /// 设置参数改变时的UI接口
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
            if (m_dataInfo == null)
            {
                return;
            }

            // The boxes follow the stored method's solvent count, not the count box directly, so
            // UpdateData must have copied the box into m_dataInfo before this runs.
            if (m_dataInfo.NumberOfSolvents == eSolventNumber.Single)
            {
                comboBoxPreInjectionSolventB.Enabled = false;
                comboBoxPreInjectionSolventC.Enabled = false;
                comboBoxPreInjectionSolventD.Enabled = false;

                comboBoxPostInjectionSolventB.Enabled = false;
                comboBoxPostInjectionSolventC.Enabled = false;
                comboBoxPostInjectionSolventD.Enabled = false;

                // In one-solvent mode this writes None into the method data itself for
                // pre-wash B to D, not just into the combo boxes.
                m_dataInfo.PreWashData.InjectionSolventB = eSolventSeqNumber.None;
                m_dataInfo.PreWashData.InjectionSolventC = eSolventSeqNumber.None;
                m_dataInfo.PreWashData.InjectionSolventD = eSolventSeqNumber.None;
            }
            else
            {
                comboBoxPreInjectionSolventB.Enabled = true;
                comboBoxPreInjectionSolventC.Enabled = true;
                comboBoxPreInjectionSolventD.Enabled = true;

                comboBoxPostInjectionSolventB.Enabled = true;
                comboBoxPostInjectionSolventC.Enabled = true;
                comboBoxPostInjectionSolventD.Enabled = true;
            }


            // Every solvent list is rebuilt on each call. A station change can shrink the choices
            // from five to three, and an existing selection only survives if its text is still in
            // the list.
            SetupInjectionSolvent(ref comboBoxPreInjectionSolventA, m_dataInfo.PreWashData.WashStation, m_dataInfo.PreWashData.InjectionSolventA);
            SetupInjectionSolvent(ref comboBoxPreInjectionSolventB, m_dataInfo.PreWashData.WashStation, m_dataInfo.PreWashData.InjectionSolventB);
            SetupInjectionSolvent(ref comboBoxPreInjectionSolventC, m_dataInfo.PreWashData.WashStation, m_dataInfo.PreWashData.InjectionSolventC);
            SetupInjectionSolvent(ref comboBoxPreInjectionSolventD, m_dataInfo.PreWashData.WashStation, m_dataInfo.PreWashData.InjectionSolventD);

            // The post-wash lists also use the pre-wash station, since the method has a single
            // station box.
            SetupInjectionSolvent(ref comboBoxPostInjectionSolventA, m_dataInfo.PreWashData.WashStation, m_dataInfo.PostWashData.InjectionSolventA);
            SetupInjectionSolvent(ref comboBoxPostInjectionSolventB, m_dataInfo.PreWashData.WashStation, m_dataInfo.PostWashData.InjectionSolventB);
            SetupInjectionSolvent(ref comboBoxPostInjectionSolventC, m_dataInfo.PreWashData.WashStation, m_dataInfo.PostWashData.InjectionSolventC);
            SetupInjectionSolvent(ref comboBoxPostInjectionSolventD, m_dataInfo.PreWashData.WashStation, m_dataInfo.PostWashData.InjectionSolventD);

            // Sample rinses are turned off for the four post and double injection modes listed
            // here, and turned on for every other mode.
            if (m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Post" ||
                m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Double" ||
                m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Post" ||
                m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Double")
            {
                comboBoxRinses.Enabled = false;
                comboBoxRinseVolume.Enabled = false;
            }
            else
            {
                comboBoxRinses.Enabled = true;
                comboBoxRinseVolume.Enabled = true;
            }
        }
 #endregion
 
        #region 私有方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Both lists are cleared first because the designer's resource items would otherwise
            // stay in front of these.
            comboBoxNumberOfSolvents.Items.Clear();            
            comboBoxNumberOfSolvents.Items.Add(EnumToStringUtility.EnumToString(eSolventNumber.Single));
            comboBoxNumberOfSolvents.Items.Add(EnumToStringUtility.EnumToString(eSolventNumber.Multiple));

            comboBoxWashStation.Items.Clear();
            comboBoxWashStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Standard));
            comboBoxWashStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Large_Volume));
            comboBoxWashStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Fast_Wash));
            
            // This one generated list is shared by the pre-wash cycles, post-wash cycles and
            // rinse-count boxes, so all three offer the same choices.
            List<string> intNumbers = NumberGeneratorUtility.IntNumbers(0, 15, 1);

            comboBoxPreInjectionCycles.Items.Clear();
            AddItemsToComboBox(ref comboBoxPreInjectionCycles, intNumbers);

            comboBoxPostInjectionCycles.Items.Clear();
            AddItemsToComboBox(ref comboBoxPostInjectionCycles, intNumbers);

            comboBoxRinses.Items.Clear();
            AddItemsToComboBox(ref comboBoxRinses, intNumbers);

        }

        /// <summary>
        /// Standard offers five entries (None, A to D) and every other station offers three (None, A, B).
        /// The stored solvent is selected by its display text, so it is shown only if it is in the
        /// rebuilt list.
        /// </summary>
        private void SetupInjectionSolvent(ref ComboBox comboBox, eWashStationType eWashStationType, eSolventSeqNumber eSolventSeqNumber)
        {
            if (eWashStationType == eWashStationType.Standard)
            {
                comboBox.Items.Clear();
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.None));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.A));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.B));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.C));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.D));
                
            }
            else
            {
                comboBox.Items.Clear();
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.None));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.A));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.B));

            }
            // The item texts and the lookup key both come from EnumToString, so they must stay in
            // step. For example, with Large_Volume selected and D stored, D's text is not among
            // the three items.
            SetSelectedIndex(ref comboBox, EnumToStringUtility.EnumToString(eSolventSeqNumber));
        }

        /// <summary>
        /// This handler has no m_Init check, so it also runs when SetData sets the solvent count.
        /// </summary>
        private void comboBoxNumberOfSolvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        private void comboBoxWashStation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This skips the event for changes made while SetData is loading a method.
            if (m_Init)
            {
                return;
            }

            // UpdateData runs before the event is published. The event name ends with the
            // instrument and view IDs, so it is keyed to this one editor, and it carries the
            // pre-wash station as its payload.
            UpdateData();
            EventUtility.PublishEvent(this, eEventType.DataChanged, "EVENT_METHOD_EDITOR_PreWashStation" + m_dataInfo.AppEnvironment.InstID + m_dataInfo.AppEnvironment.ViewID, m_dataInfo.PreWashData.WashStation);
        }

        #endregion
    }
}
