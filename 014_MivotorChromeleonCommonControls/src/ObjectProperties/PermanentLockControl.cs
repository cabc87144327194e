/*
 * Shows a sequence's redirect state as a label with a tooltip, and offers a revoke button that is
 * visible only in service mode. Clicking the button only hides the label and sets a flag. The
 * redirect data is cleared later, when the owner calls Save, which does nothing unless NeedsSaving
 * is true. Assigning Sequence again refreshes the display but leaves the flag as it was.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    public partial class PermanentLockControl : UserControl
    {
        private ISequence m_Sequence;
        bool m_ButtonClicked;


        public PermanentLockControl()
        {
            InitializeComponent();
        }


        [Browsable(false)]
        public ISequence Sequence
        {
            get { return m_Sequence; }
            set
            {
                m_Sequence = value;

                if (DesignMode)
                    return;

                if (m_Sequence != null)
                {
                    if (m_Sequence.RedirectInfo.RedirectUrl != null || m_Sequence.RedirectInfo.OriginalUrl != null)
                    {
                        var originalUrl = m_Sequence.RedirectInfo.OriginalUrl;
                        // The original URL is shown only if it exists and differs from the
                        // sequence's URL after unescaping and lowercasing; otherwise the redirect
                        // target is shown. For example, "a%20b" and "A B" both become "a b", so
                        // RedirectedTo is used.
                        label1.Text = null != originalUrl && 
                            string.Compare(Uri.UnescapeDataString(m_Sequence.Url.OriginalString).ToLower(), 
                            Uri.UnescapeDataString(originalUrl.OriginalString).ToLower(), StringComparison.Ordinal) != 0
                            ? string.Format(Resources.OriginalIs, m_Sequence.RedirectInfo.OriginalUrl)
                            : string.Format(Resources.RedirectedTo,
                                m_Sequence.RedirectInfo.RedirectUrl);
                        label1.Visible = true;
                        toolTip1.SetToolTip(label1, label1.Text);
                        toolTip1.Active = true;
                        buttonRevoke.Visible = UserProfiles.ServiceMode;
                        buttonRevoke.Enabled = true;

                        return;
                    }
                }
                // Reached for a null sequence or one with neither URL set; the button may still be
                // visible in service mode, but it is disabled because there is nothing to revoke.
                label1.Visible = false;
                toolTip1.Active = false;
                buttonRevoke.Visible = UserProfiles.ServiceMode;
                buttonRevoke.Enabled = false;
            }
        }


        [Browsable(false)]
        internal bool NeedsSaving
        {
            get
            {
                // True only once revoke was clicked and a sequence is assigned.
                return Sequence != null && m_ButtonClicked;

            }
        }

        internal void Save()
        {
            if (!NeedsSaving)
                return;

            RemoveRedirectInfo(Sequence);
            // Resetting the flag makes a repeated Save a no-op.
            m_ButtonClicked = false;
        }

        private static void RemoveRedirectInfo(ISequence sequence)
        {
            if ((sequence == null) || (sequence.RedirectInfo == null))
                return;

            sequence.RedirectInfo.OriginalUrl = null;
            sequence.RedirectInfo.RedirectUrl = null;
            sequence.RedirectInfo.User = null;
            sequence.RedirectInfo.OriginalDataVaultSchemaVersion = null;
            sequence.RedirectInfo.OriginalItemId = Guid.Empty;
            sequence.RedirectInfo.RedirectedItemId = Guid.Empty;
        }


        void ButtonRevokeClick(object sender, EventArgs e)
        {
            // Only marks the revoke; the sequence itself is untouched until Save.
            m_ButtonClicked = true;
            label1.Visible = false;
            toolTip1.Active = false;
            buttonRevoke.Enabled = false;
        }
    }
}
