/*
 * Specializes the generic setup grid for external program execution. It gives the Name column a
 * localized header, removes the sheet icon the base grid places in that column, and centers the
 * column's text. It also shows localized names for the online and offline batch setups, and greys
 * out and locks every setup listed in DisabledSetupCollection. The base grid calls both overrides
 * each time it styles a cell. ProgramParameters and DisabledSetupCollection should therefore be
 * assigned before the grid paints; while they are null, names and enabled state come from the base
 * behaviour.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.GridExtensions.Syncfusion;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;

// Resharper disable once CheckNamespace

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class ExternalProgramSetupControl : SetupControl
    {
        private IExternalProgramParameters m_ProgramParameters;
        private IEnumerable<ISetup> m_DisabledSetupCollection;

        /// <summary>
        /// The parameterless constructor chains to the base default constructor, which creates the
        /// column autosizer and has already assigned the image list and "Sheet" icon to the Name
        /// column by the time this body runs.
        /// </summary>
        public ExternalProgramSetupControl()
        {
            // Setting ImageIndex to -1 below hides the icon the base constructor set, while the
            // image list stays attached.
            InitializeComponent();
            if (GridGroupingControl.TableDescriptor.Columns.Contains("Name"))
            {
                GridColumnDescriptor col = GridGroupingControl.TableDescriptor.Columns["Name"];
                col.HeaderText = Resources.ProgramExecutionSetupColumnName;
            }

            // Remove imageList
            GridGroupingControl.TableDescriptor.Columns["Name"].Appearance.AnyRecordFieldCell.ImageIndex = -1;
            ((GridStyleInfo)GridGroupingControl.TableDescriptor.Columns["Name"].Appearance.AnyRecordFieldCell).HorizontalAlignment = GridHorizontalAlignment.Center;
        }

        internal IExternalProgramParameters ProgramParameters
        {
            get
            {
                return m_ProgramParameters;
            }

            set
            {
                m_ProgramParameters = value;
            }
        }

        internal IEnumerable<ISetup> DisabledSetupCollection
        {
            get
            {
                return m_DisabledSetupCollection;
            }

            set
            {
                m_DisabledSetupCollection = value;
            }
        }

        /// <summary>
        /// Matching uses reference identity against the two batch setup objects. A different ISetup
        /// instance with the same name as the offline batch setup falls through and shows its own
        /// Name.
        /// </summary>
        protected override string GetLocalizedSetupName(ISetup setup)
        {
            if (ProgramParameters == null)
            {
                return setup.Name;
            }

            if (setup == ProgramParameters.OnlineBatchSetup)
            {
                return Resources.ProgramExecutionOnlineBatchSetup;
            }

            if (setup == ProgramParameters.OfflineBatchSetup)
            {
                return Resources.ProgramExecutionOfflineBatchSetup;
            }

            return setup.Name;
        }

        /// <summary>
        /// When a collection is assigned, membership alone decides, using LINQ Contains with
        /// default equality. An empty collection disables nothing, and a null collection falls back
        /// to the base, which disables nothing either.
        /// </summary>
        protected override bool IsDisabled(ISetup setup)
        {
            if (DisabledSetupCollection != null)
            {
                return DisabledSetupCollection.Contains(setup);
            }

            return base.IsDisabled(setup);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is only non-null if designer code creates it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalProgramSetupControl));
            this.SuspendLayout();
            // 
            // ExternalProgramSetupControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ExternalProgramSetupControl";
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
