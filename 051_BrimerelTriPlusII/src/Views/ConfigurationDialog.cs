/*
 * Hosts a ConfigurationView that fills the form, with a tools menu strip and a button row from
 * DialogButtons. Most public members forward straight to the view. OnLoad calls the view's
 * Initialize, so values set before the form is shown are in place when it runs. The menu items and
 * the help button only raise events carrying the ConfigurationManager's DataInfo, and both start
 * hidden until ShowToolMenu or ShowHelpButton turns them on.
 */
namespace Brimerel.TriPlusII.Views
{
    using System;
    using System.Windows.Forms;
    using Brimerel.TriPlusII.DataObjects;
    using Brimerel.TriPlusII.Definitions;
    using Brimerel.TriPlusII.Instrument;
    using Brimerel.TriPlusII.Utilities;

    /// <summary>
    /// Window around the configuration view, with a tools menu (virtual terminal, tray
    /// configuration) and a help button whose actions are left to the caller through events.
    /// OK closes only when the view accepts the configuration (IsCanClose).
    /// </summary>
    public class ConfigurationDialog : Form
    {
        private ConfigurationView configurationView;
        private MenuStrip menuStrip;
        private Button buttonHelp;

        public bool IsProcessOnHelpRequested;
        public string HelpFileName = "";
        public string HelpTopicID = "";

        /// <summary>
        /// Subscriptions go straight to the view's event; the dialog never raises it itself.
        /// </summary>
        public event DataEventHandler CheckAvailibility
        {
            add { this.configurationView.CheckAvailibility += value; }
            remove { this.configurationView.CheckAvailibility -= value; }
        }

        public event DataEventHandler ShowVirtualTerminal;
        public event DataEventHandler ShowTrayConfiguration;
        public event DataEventHandler ShowHelpRequest;

        public ConfigurationDialog()
        {
            this.configurationView = new ConfigurationView();
            this.configurationView.Dock = DockStyle.Fill;

            this.menuStrip = new MenuStrip();
            ToolStripMenuItem tools = new ToolStripMenuItem("Tools");
            // Captions come from the command IDs through EnumToString. Each handler discards the
            // menu item's sender and arguments and raises the dialog's own event.
            tools.DropDownItems.Add(EnumToStringUtility.EnumToString(eMenuCommandID.ShowVirtualTerminal), null, delegate { Raise(this.ShowVirtualTerminal); });
            tools.DropDownItems.Add(EnumToStringUtility.EnumToString(eMenuCommandID.ShowTrayConfiguration), null, delegate { Raise(this.ShowTrayConfiguration); });
            this.menuStrip.Items.Add(tools);
            // Hidden until ShowToolMenu(true) is called.
            this.menuStrip.Visible = false;

            // The view's IsCanClose is passed as the check behind OK. The returned panel also
            // receives the help button.
            FlowLayoutPanel buttons = DialogButtons.Create(this, this.configurationView.IsCanClose);
            this.buttonHelp = new Button();
            this.buttonHelp.Text = "Help";
            this.buttonHelp.Visible = false;
            this.buttonHelp.Click += delegate { Raise(this.ShowHelpRequest); };
            buttons.Controls.Add(this.buttonHelp);

            // WinForms docks controls in reverse order of adding, so the menu strip, added last,
            // takes its edge first and the view's Fill gets the remaining space.
            this.Controls.Add(this.configurationView);
            this.Controls.Add(buttons);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Text = ResourceUtility.GetString("ConfigurationDialog_Title");
            this.Size = new System.Drawing.Size(520, 480);
            this.StartPosition = FormStartPosition.CenterParent;
        }

        private void Raise(DataEventHandler handler)
        {
            if (handler != null)
            {
                // The first argument is an empty string. The data is read through
                // ConfigurationManager, that is through the view, so a ConfigurationManager must
                // be set before any menu or help click. With no subscriber, nothing is raised.
                handler(this, new DataEventArgs("", this.ConfigurationManager.DataInfo));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad runs first, so Load subscribers run before the view initializes.
            base.OnLoad(e);
            this.configurationView.Initialize();
        }

        public AppEnvironment AppEnvironment
        {
            get { return this.configurationView.AppEnvironment; }
            set { this.configurationView.AppEnvironment = value; }
        }

        public bool IsAutoLoadAndSave
        {
            get { return this.configurationView.IsAutoLoadAndSave; }
            set { this.configurationView.IsAutoLoadAndSave = value; }
        }

        public TriPlusIIConfigurationManager ConfigurationManager
        {
            get { return this.configurationView.ConfigurationManager; }
            set { this.configurationView.ConfigurationManager = value; }
        }

        public bool IsDirectServerAccess
        {
            get { return this.configurationView.IsDirectServerAccess; }
            set { this.configurationView.IsDirectServerAccess = value; }
        }

        public bool IsCheckAvailability
        {
            get { return this.configurationView.IsCheckAvailability; }
            set { this.configurationView.IsCheckAvailability = value; }
        }

        public void ShowExtractInjectionButton(bool value)
        {
            this.configurationView.ShowExtractInjectionButton(value);
        }

        public void ShowDeviceName(bool value)
        {
            this.configurationView.ShowDeviceName(value);
        }

        public void ShowHelpButton(bool value)
        {
            this.buttonHelp.Visible = value;
        }

        public void ShowToolMenu(bool value)
        {
            this.menuStrip.Visible = value;
        }
    }
}
