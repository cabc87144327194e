/*
 * Edits a mass-spectrum filter string through an editable combo box. SetContext fills the
 * drop-down with the auto filters of the first MS raw item of the context's injection.
 * SpectrumFilter (exposed as Value) holds the invariant form, where an empty string means no
 * filter and the box shows the localized empty-filter text instead. A typed or picked entry
 * reaches SpectrumFilter only when the box is validated: Enter or a committed selection calls
 * ValidateChildren, and the Validated handler converts the text back to invariant form and raises
 * ValueChanged if it differs. m_Binding is raised during programmatic updates so validation caused
 * by them is ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    public class MassSpectrumFilterSettingsControl : UserControl, IParameterControl, IBaseParameterEditorControlObservable
    {
        /// <summary>
        /// Invariant filter value; null or empty means no filter and is displayed through
        /// ToLocalizedFilter.
        /// </summary>
        private string m_SpectrumFilter;

        ///<summary>
        /// This flag stops the real binding to the actual entity - 
        /// it is an entirely Gui thing - even though the ComboBox can manage everything itself
        /// </summary>
        private bool m_Binding;

        private IContainer components;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxExactFilter;
        private ErrorProvider m_ErrorProvider;
        private Label label1;

        public IEnumerable<string> AutoFilters
        {
            // Every item is mapped back through ToInvariantFilter, so the leading empty-filter
            // entry comes back as an empty string.
            get
            {
                return (from item in m_ComboBoxExactFilter.Items.Cast<string>()
                        select ToInvariantFilter(item));
            }
            set
            {
                // A null list is ignored and the current items stay.
                if (value != null)
                {
                    try
                    {
                        // Raised for the whole refill so OnFilterValidated ignores anything fired
                        // by clearing and adding items; the finally resets it even if adding
                        // throws.
                        m_Binding = true;
                        m_ComboBoxExactFilter.Items.Clear();
                        // The empty-filter entry always comes first, followed by the given
                        // filters, and the box text is then set again from SpectrumFilter so it
                        // shows the stored value.
                        m_ComboBoxExactFilter.Items.Add(MassSpectrometryVariableResources.EmptyFilterText);
                        m_ComboBoxExactFilter.Items.AddRange(value.ToArray());
                        m_ComboBoxExactFilter.Text = ToLocalizedFilter(SpectrumFilter);
                    }
                    finally
                    {
                        m_Binding = false;
                    }
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string SpectrumFilter
        {
            get { return m_SpectrumFilter; }
            set
            {
                // Case is ignored, so changing only letter case keeps the stored value and leaves
                // the box text untouched.
                if (!string.Equals(value, m_SpectrumFilter, StringComparison.OrdinalIgnoreCase))
                {
                    m_SpectrumFilter = value;
                    var localizedValue = ToLocalizedFilter(m_SpectrumFilter);

                    try
                    {
                        // Writing the text under m_Binding keeps this programmatic change from
                        // being taken back as a user edit.
                        m_Binding = true;
                        m_ComboBoxExactFilter.Text = localizedValue;
                    }
                    finally
                    {
                        m_Binding = false;
                    }
                }
            }
        }

        public MassSpectrumFilterSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Validated handler and the only path from a user edit to SpectrumFilter and ValueChanged.
        /// </summary>
        private void OnFilterValidated(object sender, EventArgs e)
        {
            // ignore async triggers when messing around with child nodes 
            if (m_Binding)
            {
                return;
            }

            // Text equal to the empty-filter entry converts to an empty string, so selecting it
            // while no filter is set changes nothing and raises no event.
            var modifiedText = ToInvariantFilter(m_ComboBoxExactFilter.Text);

            // could be different by "empty text" translation
            if (!string.Equals(modifiedText, SpectrumFilter, StringComparison.OrdinalIgnoreCase))
            {
                // Setting SpectrumFilter writes the localized text back into the box under
                // m_Binding, then listeners are told after the stored value is already updated.
                SpectrumFilter = modifiedText;
                m_ValueChangedManager.RaiseEvent(this);
            }
        }

        private void OnFilterKeyUp(object sender, KeyEventArgs e)
        {
            // Only a bare Enter forces validation; Enter with Shift, Ctrl or Alt does not.
            if ((e.Modifiers == Keys.None) && (e.KeyCode == Keys.Return))
            {
                ValidateChildren();
            }
        }

        private void OnFilterSelectionCommitted(object sender, EventArgs e)
        {
            // the SelectedIndex has _not_ been applied to the Text property yet
            ValidateChildren();
        }

        #region string conversion between invariant and localized

        /// <summary>
        /// Null or empty becomes the display text for no filter; any other string is returned
        /// unchanged.
        /// </summary>
        private static string ToLocalizedFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return MassSpectrometryVariableResources.EmptyFilterText;
            }

            return filter;
        }

        /// <summary>
        /// Inverse of ToLocalizedFilter; the empty-filter text matches in any letter case under the
        /// current culture and maps to an empty string.
        /// </summary>
        private static string ToInvariantFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter) ||
                string.Equals(filter, MassSpectrometryVariableResources.EmptyFilterText, StringComparison.CurrentCultureIgnoreCase))
            {
                return string.Empty;
            }

            return filter;
        }

        #endregion

        #region IParameterControl Members

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object Value
        {
            // The parameter value is the invariant filter string.
            get
            {
                return SpectrumFilter;
            }
            set
            {
                // A value that is not a string becomes null through the as cast and is displayed
                // as the empty-filter text.
                SpectrumFilter = value as string;
            }
        }

        public void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
        {
            // Without an injection, or with no raw items, the drop-down keeps its previous items;
            // only the first raw item's file header is read.
            var injection = ParameterEditorControlUtilities.TryGetInjection(context);

            if (injection != null)
            {
                var rawItem = injection.MSRawItems.FirstOrDefault<Mivotor.Chromeleon.Data.IMSRawItem>();

                if (rawItem != null)
                {
                    AutoFilters = rawItem.FileHeader.AutoFilters;
                }
            }
        }

        /// <summary>
        /// Holds the ValueChanged subscribers; OnFilterValidated raises through it.
        /// </summary>
        private readonly Mivotor.Common.Utilities.EventManager m_ValueChangedManager = new Mivotor.Common.Utilities.EventManager();

        public event EventHandler ValueChanged
        {
            add { m_ValueChangedManager.Add(value); }
            remove { m_ValueChangedManager.Remove(value); }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // components owns the ErrorProvider created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the combo box's SelectionChangeCommitted, KeyUp and Validated events to the
        /// handlers above; layout and texts come from the control's resources.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MassSpectrumFilterSettingsControl));
            m_ComboBoxExactFilter = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            m_ErrorProvider = new ErrorProvider(components);
            label1 = new Label();
            ((ISupportInitialize)m_ComboBoxExactFilter).BeginInit();
            ((ISupportInitialize)m_ErrorProvider).BeginInit();
            SuspendLayout();
            //
            // m_ComboBoxExactFilter
            //
            resources.ApplyResources(m_ComboBoxExactFilter, "m_ComboBoxExactFilter");
            m_ComboBoxExactFilter.BackColor = Color.FromArgb(234, 242, 251);
            m_ComboBoxExactFilter.MetroColor = Color.FromArgb(17, 158, 218);
            m_ComboBoxExactFilter.Name = "m_ComboBoxExactFilter";
            m_ComboBoxExactFilter.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            m_ComboBoxExactFilter.SelectionChangeCommitted += new EventHandler(OnFilterSelectionCommitted);
            m_ComboBoxExactFilter.KeyUp += new KeyEventHandler(OnFilterKeyUp);
            m_ComboBoxExactFilter.Validated += new EventHandler(OnFilterValidated);
            //
            // m_ErrorProvider
            //
            m_ErrorProvider.ContainerControl = this;
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            //
            // MassSpectrumFilterSettingsControl
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label1);
            Controls.Add(m_ComboBoxExactFilter);
            DoubleBuffered = true;
            Name = "MassSpectrumFilterSettingsControl";
            ((ISupportInitialize)m_ComboBoxExactFilter).EndInit();
            ((ISupportInitialize)m_ErrorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
