/*
 * Lets the user choose between using the injection's own adducts and picking one adduct by charge
 * and formula, and exposes the choice as a single string, AdductValue, with a ValueChanged event.
 * Setting AdductValue, from outside or from a UI handler, stores it, rebinds the radio buttons and
 * combos through BindControls and raises ValueChanged. The charge combo drives the adduct combo:
 * changing the charge reloads the adduct formulas for that charge from AdductHelper.AllAdducts.
 * m_Binding and temporarily unhooking SelectedIndexChanged keep programmatic updates from
 * re-entering the handlers.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
    using Mivotor.Chromeleon.Evaluation.Spectrum.Ms.Adducts;
    using Mivotor.Common.Controls;
    using Mivotor.Common.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using BrimerelFisher.CommonCore.Data.Business;

    public partial class AdductControl : UserControl
    {
        /// <summary>
        /// True while BindControls sets the controls, so the CheckChanged and SelectedIndexChanged
        /// handlers it triggers do not write back into AdductValue.
        /// </summary>
        private bool m_Binding = false;

        /// <summary>
        /// Holds either the injection-adducts marker value or an adduct formula; it starts as the
        /// marker, so a new control opens in injection-adduct mode.
        /// </summary>
        private string m_AdductValue = AdductParameters.UseInjectionAdductOptionValue;

        /// <summary>
        /// Charges are kept as strings because they become combo items and are compared against the
        /// charge combo's Text.
        /// </summary>
        private static readonly List<string> s_PositiveAdductCharges =
            new List<string> { "1", "2", "3" };

        private static readonly List<string> s_NegativeAdductCharges =
            new List<string> { "-1", "-2", "-3" };

        private static readonly List<string> s_SupportedAdductCharges =
            new List<string> { "1", "2", "3", "-1", "-2", "-3" };

        private readonly EventManager m_ValueChangedManager = new EventManager();

        public AdductControl()
        {
            InitializeComponent();

            // Binding runs before the handlers are attached, so the initial filling of the combos
            // fires none of them.
            this.BindControls();

            // Hook up events...
            m_RadioButtonUseInjectionAdducts.CheckChanged += OnAdductOptionChanged;
            m_RadioButtonSelectAdduct.CheckChanged += OnAdductOptionChanged;
            m_ComboBoxCharge.SelectedIndexChanged += OnChargeSelectionChanged;
            m_ComboBoxAdduct.SelectedIndexChanged += OnAdductSelectionChanged;
        }

        public string AdductValue
        {
            get
            {
                return m_AdductValue;
            }
            set
            {
                // Null and unchanged values are ignored, so a repeated assignment of the same
                // value neither rebinds nor raises ValueChanged.
                if (value != null && value != m_AdductValue)
                {
                    m_AdductValue = value;
                    this.BindControls();
                    m_ValueChangedManager.RaiseEvent(this);
                }
            }
        }

        public event EventHandler ValueChanged
        {
            add { m_ValueChangedManager.Add(value); }
            remove { m_ValueChangedManager.Remove(value); }
        }

        private void OnAdductOptionChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                // Both radio buttons share this handler; select mode takes the formula shown in
                // the adduct combo, otherwise the injection marker is used.
                this.AdductValue = m_RadioButtonSelectAdduct.Checked
                    ? m_ComboBoxAdduct.Text
                    : AdductParameters.UseInjectionAdductOptionValue;

                // Needed here as well as in BindControls, because the setter skips BindControls
                // when the value does not change.
                this.SetControlEnableStates();
            }
        }

        private void OnChargeSelectionChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                // Reloads the adduct list for the new charge; in injection mode the list is
                // refreshed but AdductValue is left as it was.
                InitializeAdductControl();

                if (m_RadioButtonSelectAdduct.Checked)
                {
                    this.AdductValue = m_ComboBoxAdduct.Text;
                }
            }
        }

        private void OnAdductSelectionChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                this.AdductValue = m_ComboBoxAdduct.TextValue;
            }
        }

        /// <summary>
        /// Does nothing in injection mode or after disposal. A non-blank filter is parsed with
        /// ScanDefinition.FromString: negative polarity gives -1 to -3, any other polarity 1 to 3,
        /// and a null result leaves the charge list unchanged. A blank filter restores all six
        /// charges. The adduct list is then reloaded explicitly, because InitializeChargeControl
        /// unhooks the charge handler that would otherwise do it.
        /// </summary>
        public void PopulateCharges(string msFilter)
        {
            if (this.IsDisposed || !m_RadioButtonSelectAdduct.Checked)
            {
                return;
            }

            // if we have a filter, we keep only the charges relevant of the scan polarity...
            if (!string.IsNullOrWhiteSpace(msFilter))
            {
                var scanDefinition = ScanDefinition.FromString(msFilter);

                if (scanDefinition != null)
                {
                    this.InitializeChargeControl(
                        scanDefinition.Polarity == Polarity.Negative
                            ? s_NegativeAdductCharges
                            : s_PositiveAdductCharges);
                }
            }
            else
            {
                this.InitializeChargeControl(s_SupportedAdductCharges);
            }

            this.InitializeAdductControl();
        }

        /// <summary>
        /// Fills the adduct combo with the formulas of every adduct whose charge equals the charge
        /// combo's value, then restores the selection; selectedText, when given, replaces the
        /// currently shown formula as the one to keep.
        /// </summary>
        private void InitializeAdductControl(string selectedText = null)
        {
            // temporarily disable control updates...
            m_ComboBoxAdduct.SelectedIndexChanged -= OnAdductSelectionChanged;

            // A blank charge combo falls back to charge 1; otherwise the text is parsed, so "-2"
            // becomes -2.
            var charge = 1;

            if (!string.IsNullOrWhiteSpace(m_ComboBoxCharge.Text))
            {
                charge = int.Parse(m_ComboBoxCharge.Text);
            }

            // Let's try to remember what's selected before re-loading the list...
            var previouslySelectedAdduct = selectedText ?? m_ComboBoxAdduct.Text;

            // Select all of the adducts for the selected charge...
            var adductList = AdductHelper.AllAdducts
                .Where(item => item.Charge == charge)
                .OrderBy(item => item.Charge).Select(item => item.Formula);

            m_ComboBoxAdduct.Items.Clear();
            m_ComboBoxAdduct.Items.AddRange(adductList.ToArray());

            // if we don't have any previously selected value OR if the selected charge changed and the adduct
            // selected previously is not within the newly populated list, we select the first item...
            if (string.IsNullOrWhiteSpace(previouslySelectedAdduct)
                || AdductHelper.AllAdducts.Where(item => item.Formula == previouslySelectedAdduct)
                    .Select(item => item.Charge).First() != charge)
            {
                m_ComboBoxAdduct.SelectedIndex = 0;
            }
            else
            {
                m_ComboBoxAdduct.Text = previouslySelectedAdduct;
            }

            m_ComboBoxAdduct.SelectedIndexChanged += this.OnAdductSelectionChanged;
        }

        /// <summary>
        /// Refills the charge combo and keeps the previous charge if the new list contains it, else
        /// selects the first entry: "2" against the negative list becomes "-1". The handler is
        /// unhooked meanwhile, so no adduct reload is triggered.
        /// </summary>
        private void InitializeChargeControl(List<string> adductCharges, string selectedText = null)
        {
            // temporarily disable control updates...
            m_ComboBoxCharge.SelectedIndexChanged -= OnChargeSelectionChanged;

            // Let's try to remember what's selected before re-loading the list...
            var previouslySelectedCharge = selectedText ?? m_ComboBoxCharge.Text;

            // First, let's clear out the charge adduct combo...
            m_ComboBoxCharge.Items.Clear();
            m_ComboBoxCharge.Items.AddRange(adductCharges.ToArray());

            // we need to re-select either the previously selected charge or the first item...
            if (string.IsNullOrWhiteSpace(previouslySelectedCharge)
                || adductCharges.All(item => item != previouslySelectedCharge))
            {
                m_ComboBoxCharge.SelectedIndex = 0;
            }
            else
            {
                m_ComboBoxCharge.Text = previouslySelectedCharge;
            }

            m_ComboBoxCharge.SelectedIndexChanged += OnChargeSelectionChanged;
        }

        /// <summary>
        /// The marker is matched case-insensitively and resets both combos to all charges; any
        /// other value is looked up with AdductHelper.GetAdduct so that its charge and formula are
        /// preselected.
        /// </summary>
        private void BindControls()
        {
            m_Binding = true;

            if (this.AdductValue.Equals(AdductParameters.UseInjectionAdductOptionValue, StringComparison.InvariantCultureIgnoreCase))
            {
                m_RadioButtonUseInjectionAdducts.Checked = true;
                this.InitializeChargeControl(s_SupportedAdductCharges);
                this.InitializeAdductControl();
            }
            else
            {
                m_RadioButtonSelectAdduct.Checked = true;
                var adduct = AdductHelper.GetAdduct(this.AdductValue);

                this.InitializeChargeControl(s_SupportedAdductCharges, adduct.Charge.ToString());
                this.InitializeAdductControl(this.AdductValue);
            }

            this.SetControlEnableStates();
            m_Binding = false;
        }

        private void SetControlEnableStates()
        {
            if (m_RadioButtonSelectAdduct.Checked)
            {
                m_ComboBoxCharge.Enabled = true;
                m_ComboBoxAdduct.Enabled = true;
            }
            else
            {
                m_ComboBoxCharge.Enabled = false;
                m_ComboBoxAdduct.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Make sure we unhook...
            if (disposing)
            {
                if (m_RadioButtonUseInjectionAdducts != null)
                {
                    m_RadioButtonUseInjectionAdducts.CheckChanged -= OnAdductOptionChanged;
                }

                if (m_RadioButtonSelectAdduct != null)
                {
                    m_RadioButtonSelectAdduct.CheckChanged -= OnAdductOptionChanged;
                }

                if (m_ComboBoxCharge != null)
                {
                    m_ComboBoxCharge.SelectedIndexChanged -= OnChargeSelectionChanged;
                }

                if (m_ComboBoxAdduct != null)
                {
                    m_ComboBoxAdduct.SelectedIndexChanged -= OnAdductSelectionChanged;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
