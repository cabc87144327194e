/*
 * Keeps at most one audit trail window per caller-supplied handle in a static dictionary. Opening
 * a handle first closes and disposes any window already registered for it, then builds a new form
 * from the view context and shows it. Closing by handle, or the user closing the window, both end
 * in the same routine, which detaches the handlers, disposes the form and drops its entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    public static class AuditTrailFormManager
    {
        /// <summary>
        /// Stays null until the first form is created, which is why every lookup checks it first.
        /// </summary>
        private static Dictionary<String, AuditTrailForm> m_Forms;

        #region Private Methods

        private static AuditTrailForm FindAuditTrailFormInternal(String formHandle)
        {
            if (formHandle == null)
            {
                return null;
            }

            if (m_Forms == null)
            {
                return null;
            }
 
            AuditTrailForm form;
            
            // Leaves form null when the handle is unknown, so an unknown handle returns null
            // rather than throwing.
            m_Forms.TryGetValue(formHandle, out form);

            return form;
        }

        private static AuditTrailForm CreateFormInternal(String formHandle, AuditTrailViewContext context)
        {
            if (formHandle == null)
            {
                throw new ArgumentNullException("formHandle");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (m_Forms == null)
            {
                m_Forms = new Dictionary<string, AuditTrailForm>();
            }

            AuditTrailForm form = new AuditTrailForm(context);
            // The indexer overwrites any earlier entry for the handle; OpenAuditTrailForm closes
            // that earlier form first so it is not orphaned.
            m_Forms[formHandle] = form;

            form.FormClosed += AuditTrailFormClosed;
            form.Activated += OnAuditTrailFormActivated;
            
            // Uses the context's image if it has one, otherwise the default audit trail image; the
            // icon is only assigned when the conversion yields one.
            var image = context.Image ?? UserManagementImages.AuditTrailImage_16x16;
            var icon = UserManagementImages.ToIcon(image);
            if (icon != null)
            {
                form.Icon = icon;
            }

            context.InitializeAuditTrailControl(form.AuditTrailControl);

            return form;
        }

        private static void OnAuditTrailFormActivated(object sender, EventArgs eventArgs)
        {
            // Whenever an audit trail window gains focus, an open form named "UnlockClientForm" is
            // activated instead, so that form stays in front.
            var unlockForm =
                Application.OpenForms.OfType<Form>()
                           .FirstOrDefault(form => (form.Name == "UnlockClientForm"));

            if (unlockForm != null)
            {
                unlockForm.Activate();
            }
        }

        private static bool CloseFormInternal(AuditTrailForm form)
        {
            if (form == null)
            {
                return false;
            }

            if (m_Forms == null)
            {
                return false;
            }

            // Looks up the key by value, linear in the number of open forms; it returns right
            // after the inner call removes the entry, so enumeration never continues over the
            // changed dictionary.
            foreach (var item in m_Forms)
            {
                if (form == item.Value)
                {
                    return CloseFormInternal(item.Key);
                }
            }

            return false;
        }

        private static bool CloseFormInternal(string formHandle)
        {
            if (formHandle == null)
            {
                return false;
            }

            if (m_Forms == null)
            {
                return false;
            }

            AuditTrailForm form;
            
            m_Forms.TryGetValue(formHandle, out form);
            
            if (form == null)
            {
                return false;
            }

            // Handlers are detached before Close, so the FormClosed event raised by Close does not
            // route back into this method for the same form.
            form.FormClosed -= AuditTrailFormClosed;
            form.Activated -= OnAuditTrailFormActivated;
            
            form.Close();
            form.Dispose();

            m_Forms.Remove(formHandle);
            
            return true;
        }

        #endregion

        #region Public Methods

        public static bool CloseAuditTrailForm(string formHandle)
        {
            // Audit Trail Fenster schließen

            return CloseFormInternal(formHandle);
        }

        public static Form FindAuditTrailForm(string formHandle)
        {
            // Existierendes Audit Trail Fenster suchen.

            return FindAuditTrailFormInternal(formHandle);
        }

        public static Form OpenAuditTrailForm(String formHandle, AuditTrailViewContext context, IWin32Window ownerForm)
        {
            if (formHandle == null)
            {
                throw new ArgumentNullException("formHandle");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Fenster schließen

            CloseFormInternal(formHandle);

            AuditTrailForm form = CreateFormInternal(formHandle, context);

            // With no message loop running, Application.Run blocks until the form closes; by then
            // the FormClosed handler has disposed and unregistered it, so null is returned.
            if (Application.MessageLoop == false)
            {
                Application.Run(form);

                return null;
            }

            form.Show(ownerForm);

            return form;
        }

        #endregion

        #region Event Handlers

        private static void AuditTrailFormClosed(object sender, FormClosedEventArgs e)
        {
            // A close by the user ends in the same cleanup as CloseAuditTrailForm.
            CloseFormInternal(sender as AuditTrailForm);
        }

        #endregion
    }
}
