/*
 * Shows a preferences dialog whose one working setting is the drag-and-drop option. On load
 * outside the designer, it fills a drop-down list with the descriptions of the visible
 * `DragDropOption` values and selects the description of the current profile value. Each later
 * selection converts the chosen text back to an enum value and writes it to `UserProfiles` at
 * once, whichever button then closes the dialog.
 */
#region Using.

using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Common.Utilities;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

#endregion
namespace Mivotor.Chromeleon.Shell
{
    class PreferencesForm : Form
    {
        #region Ctor.

        public PreferencesForm()
        {
            InitializeComponent();
        }

        #endregion

        #region Overrides.

        /// <param name="e">Event parameter</param>
        protected override void OnLoad(EventArgs e)
        {
            // The list is filled only at run time, not when the form is hosted in the designer.
            if (!DesignMode)
            {
                InitializeDragDropOptions();
            }
            base.OnLoad(e);
        }

        #endregion

        private void InitializeDragDropOptions()
        {
            // The handler is detached while items are cleared and the current value is shown, so
            // filling the list does not write back to the profile. Reattaching it afterwards
            // leaves exactly one subscription.
            m_DragOptions.SelectedIndexChanged -= new EventHandler(OnDragOptionChanged);
            m_DragOptions.Items.Clear();

            foreach (Enum en in Enum.GetValues(typeof(DragDropOption)))
            {
                BrowsableAttribute attNonPublic = EnumHelper.GetEnumAttribute(en, typeof(BrowsableAttribute)) as BrowsableAttribute;
                // Values marked Browsable(false) are hidden, and values without the attribute are
                // shown.
                if (attNonPublic == null || attNonPublic.Browsable)
                {
                    string str = EnumHelper.GetEnumDescription(en);
                    if (!string.IsNullOrEmpty(str))
                    {
                        m_DragOptions.Items.Add(str);
                    }
                }
            }
            // Setting Text on a drop-down list selects the item with that text.
            m_DragOptions.Text = EnumHelper.GetEnumDescription(UserProfiles.DragDropOption);
            m_DragOptions.SelectedIndexChanged += new EventHandler(OnDragOptionChanged);
        }

        private void OnDragOptionChanged(object sender, EventArgs e)
        {
            // The list holds only description strings, so the enum value is recovered from the
            // displayed text.
            DragDropOption option = (DragDropOption)EnumHelper.GetEnumValue(m_DragOptions.Text, typeof(DragDropOption));
            UserProfiles.DragDropOption = option;
        }

        #region Dispose.
        protected override void Dispose(bool disposing)
        {
            // The components container owns the help provider created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesForm));
            this.m_ButtonOK = new System.Windows.Forms.Button();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.m_TabSettings = new System.Windows.Forms.TabControl();
            this.m_PageData = new System.Windows.Forms.TabPage();
            this.m_SeparatorLineDragDrop = new Mivotor.Common.Controls.SeparatorLine();
            this.m_DragOptions = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_PanelButtons = new System.Windows.Forms.Panel();
            this.m_TabSettings.SuspendLayout();
            this.m_PageData.SuspendLayout();
            this.m_PanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ButtonOK
            // 
            resources.ApplyResources(this.m_ButtonOK, "m_ButtonOK");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonOK, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ButtonOK.Name = "m_ButtonOK";
            this.m_ButtonOK.UseVisualStyleBackColor = true;
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_TabSettings
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabSettings, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_TabSettings.Controls.Add(this.m_PageData);
            resources.ApplyResources(this.m_TabSettings, "m_TabSettings");
            this.m_TabSettings.Name = "m_TabSettings";
            this.m_TabSettings.SelectedIndex = 0;
            // 
            // m_PageData
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PageData, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PageData.Controls.Add(this.m_SeparatorLineDragDrop);
            this.m_PageData.Controls.Add(this.m_DragOptions);
            this.m_PageData.Controls.Add(this.label1);
            resources.ApplyResources(this.m_PageData, "m_PageData");
            this.m_PageData.Name = "m_PageData";
            this.m_PageData.UseVisualStyleBackColor = true;
            // 
            // m_SeparatorLineDragDrop
            // 
            resources.ApplyResources(this.m_SeparatorLineDragDrop, "m_SeparatorLineDragDrop");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_SeparatorLineDragDrop, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_SeparatorLineDragDrop.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineDragDrop.Image = null;
            this.m_SeparatorLineDragDrop.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineDragDrop.Name = "m_SeparatorLineDragDrop";
            this.m_SeparatorLineDragDrop.TabStop = false;
            // 
            // m_DragOptions
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_DragOptions, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_DragOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_DragOptions.FormattingEnabled = true;
            resources.ApplyResources(this.m_DragOptions, "m_DragOptions");
            this.m_DragOptions.Name = "m_DragOptions";
            this.m_DragOptions.SelectedIndexChanged += new System.EventHandler(this.OnDragOptionChanged);
            // 
            // label1
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.label1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_PanelButtons
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelButtons, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PanelButtons.Controls.Add(this.m_ButtonOK);
            this.m_PanelButtons.Controls.Add(this.m_ButtonCancel);
            resources.ApplyResources(this.m_PanelButtons, "m_PanelButtons");
            this.m_PanelButtons.Name = "m_PanelButtons";
            // 
            // PreferencesForm
            // 
            this.AcceptButton = this.m_ButtonOK;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.Console_Tools_Preferences);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_TabSettings);
            this.Controls.Add(this.m_PanelButtons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreferencesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.m_TabSettings.ResumeLayout(false);
            this.m_PageData.ResumeLayout(false);
            this.m_PageData.PerformLayout();
            this.m_PanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        #region Fields
        private IContainer components;
        private Button m_ButtonOK;
        private Button m_ButtonCancel;
        private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private TabControl m_TabSettings;
        private TabPage m_PageData;
        private SeparatorLine m_SeparatorLineDragDrop;
        private ComboBox m_DragOptions;
        private Label label1;
        private Panel m_PanelButtons;
        #endregion
    }
}
