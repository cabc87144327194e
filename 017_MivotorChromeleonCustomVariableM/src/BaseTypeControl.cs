/*
 * Gives WinForms controls a shared base that exposes TypeChanged and ControlModified events, each
 * backed by its own protected EventManager so derived controls can reach the subscribed handlers.
 */
using Mivotor.Common.Utilities;
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    public class BaseTypeControl : UserControl
    {
        public bool AllowEditing { get; set; }

        /// <summary>
        /// Subscriptions to TypeChanged are stored only here, so subclasses must use this field to
        /// reach those handlers.
        /// </summary>
        protected EventManager m_TypeChangedEventManager = new EventManager();

        /// <summary>
        /// Custom accessors replace the compiler-generated delegate field, so the event has no
        /// built-in raise path.
        /// </summary>
        public event EventHandler TypeChanged
        {
            add
            {
                m_TypeChangedEventManager.Add(value);
            }
            remove
            {
                m_TypeChangedEventManager.Remove(value);
            }
        }

        /// <summary>
        /// Kept apart from the TypeChanged manager so each event has its own subscriber list.
        /// </summary>
        protected EventManager m_ControlModifiedEventManager = new EventManager();

        public event EventHandler ControlModified
        {
            add
            {
                m_ControlModifiedEventManager.Add(value);
            }

            remove
            {
                m_ControlModifiedEventManager.Remove(value);
            }
        }

        public BaseTypeControl()
        {
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BaseTypeControl
            // 
            this.Name = "BaseTypeControl";
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code
    }
}
