/*
 * Shows a single-select list of large-icon items, which the host fills through Groups, Items and
 * Images, and reports the user's choice through events. Picking an item enables the add button.
 * Clicking that button or double-clicking the list stores the chosen item's string Tag in
 * SelectedSheetObject and then raises OkButtonClicked. The cancel button only raises
 * CancelButtonClicked, and closing or hiding the control is left to the event handlers.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Description of InsertSheetObjectControl.
    /// </summary>
    internal class InsertSheetObjectControl : UserControl
    {
        /// <summary>
        /// Only SelectionCompleted sets this. It stays null until the first confirmation and keeps
        /// its earlier value if a confirmation happens with nothing selected.
        /// </summary>
        private string m_SelectedSheetObject;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView listView;
        private Syncfusion.Windows.Forms.ButtonAdv buttonCancel;
        private Syncfusion.Windows.Forms.ButtonAdv buttonOkay;
        private System.Windows.Forms.ImageList imageList;

        public InsertSheetObjectControl()
        {
            // The InitializeComponent() call is required for Windows Forms designer support.
            InitializeComponent();
        }
        
        public event EventHandler OkButtonClicked;
        public event EventHandler CancelButtonClicked;

        /// <summary>
        /// Gets of sets the text of the add button.
        /// </summary>
        public string AddButtonText {
            get {
                return buttonOkay.Text;
            } 
            set {
                buttonOkay.Text = value;
            }
        }

        /// <summary>
        /// Gets the selected sheet object
        /// </summary>
        public string SelectedSheetObject
        {
            get
            {
                return m_SelectedSheetObject;
            }
        }

        /// <summary>
        /// Gets the groups for the control.
        /// </summary> 
        public ListViewGroupCollection Groups {
            get {
                return this.listView.Groups;
            }
        }

        /// <summary>
        /// Gets the images for the control.
        /// </summary>
        public ImageList.ImageCollection Images {
            get {
                return this.imageList.Images;
            }
        }

        /// <summary>
        /// Gets the items for the control.
        /// </summary>
        public ListView.ListViewItemCollection Items {
            get {
                return this.listView.Items;
            }
        }

        /// <summary>
        /// Gets the cancel button.
        /// </summary>
        /// <value>The cancel button.</value>
        /// <remarks>This property is required to enable switching between own and foreign controls.</remarks>
        internal Syncfusion.Windows.Forms.ButtonAdv CancelButton
        {
            get { return buttonCancel; }
        }

        /// <summary>
        /// determines that the selection has been completed.
        /// </summary>
        private void SelectionCompleted() {
            // MultiSelect is off, so index 0 is the only selected item. A Tag that is not a string
            // gives null here rather than an exception.
            if (this.listView.SelectedItems.Count > 0) {
                m_SelectedSheetObject = this.listView.SelectedItems[0].Tag as string;
            }

            // raise the OkButtonClicked event.
            if (OkButtonClicked != null)
            {
                // The field is set before this event is raised, so handlers that read
                // SelectedSheetObject see the new choice.
                OkButtonClicked(this, new EventArgs());
            }
        }

        void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing in this control disables the button again, so it stays enabled even if the
            // selection is later cleared.
            this.buttonOkay.Enabled = true;
        }

        void buttonOkay_Click(object sender, EventArgs e)
        {
            SelectionCompleted();
        }

        void buttonCancel_Click(object sender, EventArgs e)
        {
            if (CancelButtonClicked != null)
            {
                CancelButtonClicked(this, e);
            }
        }

        void OnListViewDoubleClick(object sender, EventArgs e)
        {
            // A double-click confirms just as the add button does, even while that button is still
            // disabled.
            SelectionCompleted();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, texts and initial states come from the resource file. The list draws its large
        /// icons from imageList, so images added through Images can be shown with the items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertSheetObjectControl));
            this.listView = new System.Windows.Forms.ListView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonOkay = new Syncfusion.Windows.Forms.ButtonAdv();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            resources.ApplyResources(this.listView, "listView");
            this.listView.HideSelection = false;
            this.listView.LargeImageList = this.imageList;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            this.listView.DoubleClick += new System.EventHandler(this.OnListViewDoubleClick);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList, "imageList");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOkay
            // 
            resources.ApplyResources(this.buttonOkay, "buttonOkay");
            this.buttonOkay.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.buttonOkay.Name = "buttonOkay";
            this.buttonOkay.Click += new System.EventHandler(this.buttonOkay_Click);
            // 
            // InsertSheetObjectControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.listView);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOkay);
            this.Name = "InsertSheetObjectControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
    }
}
