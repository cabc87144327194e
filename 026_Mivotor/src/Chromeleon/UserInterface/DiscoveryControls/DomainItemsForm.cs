/*
 * Shows a combo box of item types above a grid and binds the grid to a new list for whichever type
 * is selected. The first list is shown on load, and each later change of selection rebuilds the
 * grid's data source.
 */
#region using
using Mivotor.Chromeleon.Help;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
#endregion
namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    /// <summary>
    /// User form to query the domain for resources and show the items in a grid.
    /// </summary>
    public class DomainItemsForm : Form
    {
        private IContainer components;
        private ComboBox m_ComboBoxItemType;
        private DataGridView m_DataGridView;
        private SimpleHelpManagerProvider m_HelpManagerProvider;

        /// <summary>
        /// Constructor for clients to create a default Domain Items form.
        /// </summary>
        public DomainItemsForm()
        {
            InitializeComponent();
            // Items are added with runningSequence first, so index 0 selects runningSequence, not
            // the enum's first member.
            m_ComboBoxItemType.Items.Add(ItemType.runningSequence);
            m_ComboBoxItemType.Items.Add(ItemType.eWorkflow);
            m_ComboBoxItemType.SelectedIndex = 0;
            // The handler is attached after the initial selection is set, so that selection does
            // not fill the grid; OnLoad does that.
            m_ComboBoxItemType.SelectedIndexChanged += OnItemTypeChanged;
        }

        private void OnItemTypeChanged(object sender, EventArgs e)
        {
            DisplayItems();
        }

        private void DisplayItems()
        {
            // Reads SelectedItem rather than SelectedIndex because the combo's order differs from
            // the enum's order.
            switch ((ItemType) m_ComboBoxItemType.SelectedItem)
            {
                case ItemType.eWorkflow:
                    m_DataGridView.DataSource = new ProcedureUriList();
                    break;
                case ItemType.runningSequence:
                    m_DataGridView.DataSource = new RunningSequenceList();
                    break;
            }
            m_DataGridView.Refresh();
        }

        /// <summary>
        /// Cleanup our dialog
        /// </summary>
        /// <param name="disposing">Indicates if called from our Dispose() or through interitance</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // In the designer no list is built.
            if (!DesignMode)
            {
                DisplayItems();
            }
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DomainItemsForm));
            m_ComboBoxItemType = new ComboBox();
            m_DataGridView = new DataGridView();
            m_HelpManagerProvider = new SimpleHelpManagerProvider(components);
            ((ISupportInitialize)m_DataGridView).BeginInit();
            SuspendLayout();
            // 
            // m_ComboBoxItemType
            // 
            m_HelpManagerProvider.SetAssociatedHelpTopic(m_ComboBoxItemType, (HelpTopicId)21600200);
            m_ComboBoxItemType.FormattingEnabled = true;
            resources.ApplyResources(m_ComboBoxItemType, "m_ComboBoxItemType");
            m_ComboBoxItemType.Name = "m_ComboBoxItemType";
            // 
            // m_DataGridView
            // 
            resources.ApplyResources(m_DataGridView, "m_DataGridView");
            m_HelpManagerProvider.SetAssociatedHelpTopic(m_DataGridView, (HelpTopicId)21600200);
            m_DataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_DataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            m_DataGridView.Name = "m_DataGridView";
            m_DataGridView.RowTemplate.Height = 24;
            // 
            // DomainItemsForm
            // 
            m_HelpManagerProvider.SetAssociatedHelpTopic(this, 0);
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_DataGridView);
            Controls.Add(m_ComboBoxItemType);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DomainItemsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            ((ISupportInitialize)m_DataGridView).EndInit();
            ResumeLayout(false);
        }

       private enum ItemType
        {
            eWorkflow,
            runningSequence,
        }
    }
}
