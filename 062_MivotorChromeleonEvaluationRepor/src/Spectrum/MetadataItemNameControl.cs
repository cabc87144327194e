/*
 * A parameter editor that lets the user pick a spectrum metadata item by its short name or type
 * one freely. SetContext fills the combo box from the PDA spectral field of the report context,
 * keeping one entry per short name. Value reads and writes the combo box text, so a typed name not
 * in the list is also returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Syncfusion.Windows.Forms.Tools;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
    internal class MetadataItemNameControl : ParameterControl
    {
        private IContainer components;
        private ComboBoxAdv m_ComboBox;

        public MetadataItemNameControl()
        {
            InitializeComponent();
        }

        public override object Value
        {
            get 
            {
                return m_ComboBox.Text;
            }
            set
            {
                // A non-string value makes this cast throw InvalidCastException.
                m_ComboBox.Text = (string)value;
            }
        }

        public override void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
        {
            // When no PDA field is found, field is null and the list is simply left empty.
            ISpectralField field = ParameterEditorControlUtilities.TryGetSpectralField(context, Chromeleon.RawData.DetectorType.Pda);
            ComboBox.ObjectCollection items = m_ComboBox.Items;

            // Clearing first stops repeated SetContext calls from stacking up duplicate entries.
            items.Clear();
            foreach (IMetadataItem item in GetUniqueProperties(field))
            {
                items.Add(item.ShortName);
            }
        }

        /// <summary>
        /// Lazily yields the first item for each short name. For example, the names A, B, A yield
        /// the items A and B.
        /// </summary>
        private IEnumerable<Chromeleon.RawData.IMetadataItem> GetUniqueProperties(ISpectralField field)
        {
            if (field != null)
            {
                var fields = field.Metadata.StructuredSpectrumMetadata;

                var processedFields = new Set<string>();
                foreach (var fld in fields)
                {
                    var shortName = fld.ShortName;
                    if (processedFields.Contains(shortName))
                    {
                        continue;
                    }

                    processedFields.Add(shortName);
                    yield return fld;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sorted is set here, so the display order does not depend on the order the items are
        /// added.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MetadataItemNameControl));
            m_ComboBox = new ComboBoxAdv();
            ((ISupportInitialize)m_ComboBox).BeginInit();
            SuspendLayout();
            // 
            // m_ComboBox
            // 
            resources.ApplyResources(m_ComboBox, "m_ComboBox");
            m_ComboBox.BackColor = Color.FromArgb(234, 242, 251);
            m_ComboBox.IgnoreThemeBackground = true;
            m_ComboBox.Name = "m_ComboBox";
            m_ComboBox.Office2007ColorTheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            m_ComboBox.Sorted = true;
            m_ComboBox.Style = (Syncfusion.Windows.Forms.VisualStyle)4;
            // 
            // MetadataItemNameControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_ComboBox);
            Name = "MetadataItemNameControl";
            ((ISupportInitialize)m_ComboBox).EndInit();
            ResumeLayout(false);
        }
    }
}
