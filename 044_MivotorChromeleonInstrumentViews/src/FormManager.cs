using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// A FormManager is responsible to manage the instances of a specific form. 
    /// </summary>
    /// <typeparam name="T">The type of forms that are managed by this instance.</typeparam>
    internal class FormManager<T> where T : Form
    {
        public event EventHandler<FormClosedEventArgs> FormClosed
        {
            add { m_FormClosedHandler += value; }
            remove { m_FormClosedHandler -= value; }
        }

        /// <summary>
        /// Returns true if an instance of T exists, otherwise false
        /// </summary>
        public static bool HasInstance { get; protected set; }

        public FormManager()
        {
        }

        /// <summary>
        /// Closes all forms that this objects manages.
        /// </summary>
        /// <returns>true if all forms have been closed.</returns>
        public bool CloseAllForms()
        {
            // Set before closing so that OnFormClosed reports every form closed here with
            // CloseReason.FormOwnerClosing instead of the form's own reason.
            m_IsMainFormClosing = true;

            // close all forms; this will call our CloseQuery method for each form
            // NOTE: ToList is here to protect against exceptions that may result from modifying the list
            // while enumerating over it. This appears to occur during repeated clicking of the "Add Image/Chart" button
            foreach (var form in m_FormList.ToList())
            {
                // Close disposes a modeless form unless a FormClosing handler cancels it. A form
                // still undisposed means its close was cancelled, so the loop stops, the flag is
                // cleared and the remaining forms stay open.
                form.Close();
                if (!form.IsDisposed)
                {
                    m_IsMainFormClosing = false;
                    break;
                }
            }
            // True only when OnFormClosed removed every form. A cancelled close leaves that form
            // and all later ones in the list.
            return m_FormList.Count == 0;
        }

        /// <summary>
        /// Adds a form which is managed by this FormManager object.
        /// </summary>
        /// <param name="form">The form to be added.</param>
        protected virtual void AddForm(T form)
        {
            if (form == null)
            {
                throw new ArgumentNullException("form");
            }
            if (!m_FormList.Contains(form))
            {
                m_FormList.Add(form);
            }
            form.FormClosed += OnFormClosed;
        }

        /// <summary>
        /// Returns a form which is managed by this Form Manager object. If no form matches the given predicate then null is returned.
        /// </summary>
        /// <param name="predicate">Used to test the identity of a form</param>
        /// <returns>The form corresponding to the identity, or null if no such form is managed by this FormManager object.</returns>
        protected virtual T FindForm(Func<T, bool> predicate)
        {
            // Returns the first match in the order the forms were added, or null when none match
            // or the list is empty.
            return m_FormList.FirstOrDefault(item => predicate(item));
        }

        /// <summary>
        /// Displays a given form.
        /// </summary>
        /// <param name="form">The form to be shown.</param>
        protected virtual void ShowForm(T form)
        {
            // An already visible form is restored from minimized and raised rather than shown
            // again.
            if (form.Visible)
            {
                // if minimized, restore it, then bring it to the front
                if (form.WindowState == FormWindowState.Minimized)
                {
                    form.WindowState = FormWindowState.Normal;
                }
                form.BringToFront();
            }
            else
            {
                form.Show();
            }
        }

        /// <summary>
        /// Subscribers are notified before the form leaves the list. Unhooking afterwards stops the
        /// closed form from holding a reference to this manager.
        /// </summary>
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            var form = sender as T;
            if (form != null)
            {
                var args = !m_IsMainFormClosing 
                    ? e 
                    : new FormClosedEventArgs(CloseReason.FormOwnerClosing);
                Mivotor.EventsHelper.EventsHelper.Fire(m_FormClosedHandler, form, args);

                if (m_FormList.Contains(form))
                {
                    m_FormList.Remove(form);
                }

                form.FormClosed -= OnFormClosed;
            }
        }

        private readonly List<T> m_FormList = new List<T>();
        private EventHandler<FormClosedEventArgs> m_FormClosedHandler;
        private bool m_IsMainFormClosing;
    }
}
