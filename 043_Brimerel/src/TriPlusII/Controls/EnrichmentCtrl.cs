using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    public partial class EnrichmentCtrl : MethodBaseCtrl
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public EnrichmentCtrl()
        {
            try
            {
                InitializeComponent();

                tableLayoutPanel1.AutoScroll = true;
                // The minimum scroll size is the panel's size right after InitializeComponent.
                // Scroll bars therefore appear once the page is shrunk below its designed size.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                Init();

                VisibleChanged += EnrichmentCtrl_VisibleChanged;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Get method data from control
        /// </summary>
        /// <param name="dataInfo">method data</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Empty or non-numeric text throws, and the exception is only logged. Both values
                // are parsed before either field is written, so a failure leaves both at their
                // previous values. Both parses read the text in the current culture.
                int enrichmentInjectionRepetitions = int.Parse(comboBoxEnrichmentInjectionRepetitions.Text);
                double timeBetweenEnrichInj = double.Parse(comboBoxTimeBetweenEnrichInj.Text);
                dataInfo.EnrichmentInjectionRepetitions = enrichmentInjectionRepetitions;
                dataInfo.TimeBetweenEnrichInj = timeBetweenEnrichInj;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Set method data to UI
        /// </summary>
        /// <param name="dataInfo">method data</param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    // before initializing child controls, inform descendant to stop reporting data change
                    // to application or validate data
                    m_Init = true;
                    m_dataInfo = dataInfo;

                    SetSelectedIndex(ref comboBoxEnrichmentInjectionRepetitions, dataInfo.EnrichmentInjectionRepetitions.ToString());
                    SetSelectedIndex(ref comboBoxTimeBetweenEnrichInj, dataInfo.TimeBetweenEnrichInjString);

                    SetupUI(dataInfo);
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
        /// Check if the values of UI is changed against the data
        /// </summary>
        /// <param name="dataInfo"></param>
        /// <returns></returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return false;
                }

                //Enrichment Injection
                if (String.Compare(comboBoxEnrichmentInjectionRepetitions.Text, dataInfo.EnrichmentInjectionRepetitions.ToString()) != 0)
                {
                    return true;
                }
                // Values are compared as text, not as numbers, so "5" and "5.0" count as
                // different. The list items need the same format as TimeBetweenEnrichInjString.
                if (String.Compare(comboBoxTimeBetweenEnrichInj.Text, dataInfo.TimeBetweenEnrichInjString) != 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return false;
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
                    return;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Init UI
        /// </summary>
        private void Init()
        {
            // Repetitions are offered from 0 to 15 in steps of 1. The box is cleared first so that
            // a second Init call does not duplicate the items.
            List<string> strVals = NumberGeneratorUtility.IntNumbers(0, 15, 1);
            comboBoxEnrichmentInjectionRepetitions.Items.Clear();
            AddItemsToComboBox(ref comboBoxEnrichmentInjectionRepetitions, strVals);

            // The time between injections is offered from 0 to 600 in steps of 1, formatted with
            // BigNumberFormat.
            strVals = NumberGeneratorUtility.DoubleNumbers(0d, 600d, 1d, NumberGeneratorUtility.BigNumberFormat);
            comboBoxTimeBetweenEnrichInj.Items.Clear();
            AddItemsToComboBox(ref comboBoxTimeBetweenEnrichInj, strVals);
        }
        #region Event Hander
        private void EnrichmentCtrl_VisibleChanged(object sender, EventArgs e)
        {
            // Runs only when the page becomes visible. Hiding it does nothing.
            if (Visible)
            {
                UnselectText(Controls);
            }
        }
        #endregion
    }
}
