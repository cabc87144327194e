/*
 * Shows a form modelessly over an owner while keeping the owner disabled, and runs a callback when
 * the dialog closes. Each call creates a DialogHelper that subscribes to FormClosed on both forms.
 * Its Owner setter passes false to NativeMethods.EnableWindow for a new owner and true for the one
 * it releases. Closing the dialog re-enables the owner and hands the dialog to the callback;
 * closing the owner first clears the callback and closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.Common.Utilities
{
    public static class FormExtensions
    {
        public static void ShowAndDisableOwner(this Form dialog, Form owner, Action<Form> dialogCallback)
        {
            // The helper is not stored anywhere; the event handlers it attaches to the two forms
            // keep it reachable.
            var helper = new DialogHelper();
            helper.ShowDialog(dialog, owner, dialogCallback);
        }
        
        private class DialogHelper
        {
            private Form m_Owner;

            private Form m_Dialog;

            public DialogHelper()
            {
            }

            private Form Owner
            {
                get
                {
                    return m_Owner;
                }
                set
                {
                    // The old owner is detached, re-enabled and, if visible, activated. A new
                    // owner is watched and disabled only if it has a handle and is not disposed,
                    // so assigning null just restores the current owner.
                    if (!ReferenceEquals(value, m_Owner))
                    {
                        if (m_Owner != null)
                        {
                            m_Owner.FormClosed -= OnOwnerFormClosed;

                            if (!m_Owner.IsDisposed && m_Owner.IsHandleCreated)
                            {
                                NativeMethods.EnableWindow(m_Owner.Handle, true);

                                if (m_Owner.Visible)
                                {
                                    m_Owner.Activate();
                                }
                            }
                        }

                        m_Owner = value;

                        if ((m_Owner != null) && !m_Owner.IsDisposed && m_Owner.IsHandleCreated)
                        {
                            m_Owner.FormClosed += OnOwnerFormClosed;
                            NativeMethods.EnableWindow(m_Owner.Handle, false);
                        }
                    }
                }
            }

            private Form Dialog
            {
                get
                {
                    return m_Dialog;
                }
                set
                {
                    if (!ReferenceEquals(value, m_Dialog))
                    {
                        if (m_Dialog != null)
                        {
                            m_Dialog.FormClosed -= OnDialogFormClosed;
                        }

                        m_Dialog = value;

                        if (m_Dialog != null)
                        {
                            m_Dialog.FormClosed += OnDialogFormClosed;
                        }
                    }
                }
            }

            private Action<Form> DialogCallback { get; set; }

            /// <summary>
            /// The dialog's FormClosed handler is attached before Show, and the owner is disabled
            /// only after Show(owner). An owner without a handle is rejected because the Owner
            /// setter would otherwise skip disabling it. A null callback is accepted and is simply
            /// not invoked.
            /// </summary>
            public void ShowDialog(Form dialog, Form owner, Action<Form> dialogCallback)
            {
                if (dialog == null)
                {
                    throw new ArgumentNullException("dialog");
                }
                else if (owner == null)
                {
                    throw new ArgumentNullException("owner");
                }
                else if (!owner.IsHandleCreated)
                {
                    throw new ArgumentException("owner not created yet");
                }

                DialogCallback = dialogCallback;

                Dialog = dialog;
                Dialog.Show(owner);
                Owner = owner;
            }

            private void OnOwnerFormClosed(object sender, FormClosedEventArgs e)
            {
                // The callback is cleared before the dialog is closed, so OnDialogFormClosed,
                // which Close raises, finds no callback to run.
                Owner = null;
                DialogCallback = null;

                if (Dialog != null)
                {
                    if (!Dialog.IsDisposed && Dialog.Visible)
                    {
                        Dialog.Close();
                    }

                    Dialog = null;
                }
            }

            private void OnDialogFormClosed(object sender, FormClosedEventArgs e)
            {
                // The owner is re-enabled before the callback runs, and the callback is cleared
                // after its single call.
                Owner = null;

                if (DialogCallback != null)
                {
                    DialogCallback(Dialog);
                    DialogCallback = null;
                }

                Dialog = null;
            }
        }
    }
}
