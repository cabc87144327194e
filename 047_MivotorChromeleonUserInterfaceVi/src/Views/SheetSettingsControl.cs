/*
 * Edits the sheet-printing options of an IPageSetup: four check boxes for gridlines, black and
 * white, row headings and column headings, and two radio buttons for page order. Assigning
 * PageSetup stores the object and copies its values into the controls. After that, the check
 * boxes' CheckedChanged events reach OnCheckedChanged and the radio buttons' CheckChanged events
 * reach OnCheckChanged, which write each change straight back to the stored object. Both handlers
 * do nothing while no setup is assigned.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class SheetSettingsControl : UserControl, IPageSetupControl
    {
        #region Constructor
        public SheetSettingsControl()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region IPageSetupControl Members
        [Browsable(false)]
        public Mivotor.Common.Controls.IPageSetup PageSetup
        {
            get
            {
                return m_PageSetup;
            }
            set
            {
                // The field is stored before the controls are filled, so any change events raised
                // while filling already reach the new setup.
                m_PageSetup = value;

                // A null value clears the link but leaves the controls showing the previous
                // values.
                if (value != null)
                {
                    InitializePageSetup(value);
                }
            }
        }

        /// <summary>
        /// Every control here is a check box or radio button, so there is no input to reject.
        /// </summary>
        public bool ValidateControl()
        {
            return true;
        }
        #endregion

        #region Private methods
        void InitializePageSetup(Mivotor.Common.Controls.IPageSetup pageSetup)
        {
            m_PrintGridlines.Checked = pageSetup.PrintGridlines;
            m_PrintBlackAndWhite.Checked = pageSetup.PrintBlackAndWhite;
            m_PrintRowHeadings.Checked = pageSetup.PrintRowHeadings;
            m_PrintColumnHeadings.Checked = pageSetup.PrintColumnHeadings;
            // Any order other than DownThenOver selects left-to-right.
            if (pageSetup.PageOrder == PageOrder.DownThenOver)
            {
                m_PageOrderTopToBottom.Checked = true;
            }
            else
            {
                m_PageOrderLeftToRight.Checked = true;
            }
        }
        
        private void OnCheckChanged(object sender, EventArgs e)
        {
            if (m_PageSetup != null)
            {
                // Both radio buttons report changes, and either one yields the same order.
                // Switching to top-to-bottom gives DownThenOver from the newly checked button and
                // DownThenOver again from the unchecked one.
                if (sender == m_PageOrderTopToBottom)
                {
                    if(m_PageOrderTopToBottom.Checked)
                    {
                        m_PageSetup.PageOrder = Mivotor.Common.Controls.PageOrder.DownThenOver;
                    }
                    else
                    {
                        m_PageSetup.PageOrder = Mivotor.Common.Controls.PageOrder.OverThenDown;
                    }                        
                }
                else if (sender == m_PageOrderLeftToRight)
                {
                    if (m_PageOrderLeftToRight.Checked)
                    {
                        m_PageSetup.PageOrder = Mivotor.Common.Controls.PageOrder.OverThenDown;
                    }
                    else
                    {
                        m_PageSetup.PageOrder = Mivotor.Common.Controls.PageOrder.DownThenOver;
                    }
                }
            }
        }
    
        private void OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Without a setup, toggling a box only changes the control itself.
            if (m_PageSetup == null)
            {
                return;
            }

            if (sender == m_PrintGridlines)
            {
                m_PageSetup.PrintGridlines = m_PrintGridlines.Checked;
            }
            else if (sender == m_PrintBlackAndWhite)
            {
                m_PageSetup.PrintBlackAndWhite = m_PrintBlackAndWhite.Checked;
            }
            else if (sender == m_PrintRowHeadings)
            {
                m_PageSetup.PrintRowHeadings = m_PrintRowHeadings.Checked;
            }
            else if (sender == m_PrintColumnHeadings)
            {
                m_PageSetup.PrintColumnHeadings = m_PrintColumnHeadings.Checked;
            }            
        }
        #endregion

        #region Fields
        private Mivotor.Common.Controls.IPageSetup m_PageSetup = null;
        #endregion
    }
}
