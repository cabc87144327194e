/*
 * Base UserControl for the user manager's editing pages. It keeps a modified flag and raises
 * ModifiedStateChanged only when that flag actually flips. Derived pages override
 * HasSomethingChanged and call UpdateModifiedState after edits, and containers subscribe to the
 * event. OnActivate runs OnInitializeData lazily, and OnDeactivate lets a page refuse to be left
 * by returning false from CheckForValidInputAndUpdateData. Static helpers convert between Uri
 * values and display strings.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.Common
{
    class EditControlBase : UserControl, ISupportHelp
    {
        //----------------------------------------------------------------------

        private event EventHandler m_ModifiedStateChanged;
        /// <summary>
        /// Written only through the ModifiedState setter, so every change raises the event.
        /// </summary>
        private bool m_ModifiedState = false;
        private string m_PageName;
        /// <summary>
        /// Set by the base OnInitializeData. An override that doesn't call base leaves it false,
        /// and the data is then initialized again on every OnActivate.
        /// </summary>
        private bool m_DataInitialized = false;
        private IContainer components;

        //----------------------------------------------------------------------

        #region Construction and Destruction

        //----------------------------------------------------------------------

        public EditControlBase()
        {
            InitializeComponent();
        }

        //----------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        //----------------------------------------------------------------------

        #region Public Properties

        //----------------------------------------------------------------------

        /// <summary>
        /// Returns the name of the control. If the m_PageName data member
        /// is set, the value of m_PageName will be returned. Otherwise, the name
        /// of the control will be returned.
        /// </summary>
        [Localizable(true)]
        public string PageName
        {
            get {
                    // Only null counts as unset; an empty m_PageName is returned as is rather than
                    // falling back to Name.
                    if (m_PageName == null)
                        return this.Name;
                    else
                        return m_PageName; 
            }
            set { m_PageName = value; }
        }

        //----------------------------------------------------------------------

        public CmUserAccess CmUserAccess
        {
            get 
            {
                // Looked up through AdminConsoleServices on every access.
                return AdminConsoleServices.GetService<CmUserAccess>();
            }
        }

        //----------------------------------------------------------------------

        public bool ModifiedState
        {
            get { return m_ModifiedState; }
            set 
            {
                // An equal value returns early, so a repeated true after true raises no event;
                // only transitions such as false to true notify listeners.
                if (m_ModifiedState == value)
                    return;

                m_ModifiedState = value;
                OnModifiedStateChanged();
            }
        }

        //----------------------------------------------------------------------

        #endregion

        //----------------------------------------------------------------------

        #region Public Methods

        //----------------------------------------------------------------------

        public virtual void OnActivate()
        {
            // Data is initialized on the first activation, not in the constructor.
            if(!m_DataInitialized)
                OnInitializeData();
        }

        //----------------------------------------------------------------------

        public virtual void OnInitializeData()
        {
            m_DataInitialized = true;
        }

        //----------------------------------------------------------------------

        public virtual bool OnDeactivate()
        {
            // Returning false tells the caller to keep this page active; by default the page is
            // valid.
            return CheckForValidInputAndUpdateData();
        }

        //----------------------------------------------------------------------

        public virtual bool CheckForValidInputAndUpdateData()
        {
            return true;
        }

        //------------------------------------------------------------------

        public virtual void ShowHelp()
        {
            HelpTopicId topic = HelpTopic;
            AdminConsoleCommands.ShowHelp(this, topic);
        }

        //------------------------------------------------------------------

        public virtual bool HasSomethingChanged()
        {
            return false;
        }

        //----------------------------------------------------------------------

        protected virtual void OnModifiedStateChanged()
        {
            // With no subscribers the field is null, hence the check.
            if (m_ModifiedStateChanged != null)
                m_ModifiedStateChanged(this, EventArgs.Empty);
        }

        //----------------------------------------------------------------------

        public event EventHandler ModifiedStateChanged
        {
            // The public event forwards to the private field that OnModifiedStateChanged raises.
            add { m_ModifiedStateChanged += value; }
            remove { m_ModifiedStateChanged -= value; }
        }

        //----------------------------------------------------------------------

        public void UpdateModifiedState()
        {
            // The flag is recomputed from HasSomethingChanged. Since the base version returns
            // false, a page that doesn't override it never shows as modified.
            ModifiedState = HasSomethingChanged();
        }

        #endregion

        //----------------------------------------------------------------------

        #region Static Methods

        //----------------------------------------------------------------------

        public static string UriToString(Uri uri)
        {
            if(uri==null)
                return string.Empty;
            return Uri.UnescapeDataString(uri.ToString());
        }

        //----------------------------------------------------------------------

        public static string UriToString(string text)
        {
            if(string.IsNullOrEmpty(text))
                return string.Empty;

            // Text that doesn't parse as an absolute URI comes back unchanged; for example "Data"
            // throws UriFormatException and is returned as "Data".
            try
            {
                Uri uri = new Uri(text);
                return UriToString(uri);
            }
            catch(UriFormatException)
            {}

            return text;
        }

        //----------------------------------------------------------------------

        public static Uri StringToUri(string text)
        {
            if(string.IsNullOrEmpty(text))
                return null;

            try
            {
                text = text.Replace("#", "%23");
                Uri uri = new Uri(text);
                return uri;
            }
            catch(UriFormatException)
            {}

            return null;
        }

        #endregion

        //----------------------------------------------------------------------

        #region Overrides of EditControlBase

        //------------------------------------------------------------------

        public virtual HelpTopicId HelpTopic
        {
            get
            {
                // Default topic for pages that don't override HelpTopic.
                if (DesignMode)
                    return HelpTopicId.Help_CmsUserManager;
                else
                    return HelpTopicId.Help_CmsUserManager;
            }
        }

        #endregion

        //----------------------------------------------------------------------

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditControlBase));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "EditControlBase";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
