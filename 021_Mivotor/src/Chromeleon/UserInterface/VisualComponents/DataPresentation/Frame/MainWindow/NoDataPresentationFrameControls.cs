/*
 * Null-object implementation of the frame controls for a frame without real ones. It reports no
 * ribbon and no navigation pane. It returns null for ribbon presence and key accelerators, and
 * ignores every set, activate and place call. For the status bar and message bar it returns the
 * matching no-op singletons instead of null, so callers can use those two members without checks.
 */
#region Using Directives

using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
using Mivotor.Common.Controls;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    public class NoDataPresentationFrameControls : IDataPresentationFrameControls
    {
        static IDataPresentationFrameControls m_NoFrameControls;
        /// <summary>
        /// One shared instance, created on first read. It holds no state, so every caller gets the
        /// same behavior.
        /// </summary>
        public static IDataPresentationFrameControls NoFrameControls
        {
            get
            {
                if (m_NoFrameControls == null)
                {
                    m_NoFrameControls = new NoDataPresentationFrameControls();
                }
                return m_NoFrameControls;
            }
        }

        #region IDataPresentationFrameControls Member

        /// <summary>
        /// Explicit interface members are reachable only through an IDataPresentationFrameControls
        /// reference, which is the declared type of NoFrameControls.
        /// </summary>
        bool IDataPresentationFrameControls.HasRibbon
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Callers get null here and from GetKeyAccelerator, so they must handle a missing presence
        /// or accelerator.
        /// </summary>
        IRibbonPresence IDataPresentationFrameControls.GetRibbonPresence(string id)
        {
            return null;
        }

        void IDataPresentationFrameControls.SetRibbonPresence(IRibbonPresence presence)
        {
        }

        void IDataPresentationFrameControls.ActivateRibbonPresence(string id)
        {
        }

        void IDataPresentationFrameControls.DeactivateRibbonPresence(string id)
        {
        }

        void IDataPresentationFrameControls.ActivateRibbonTabItem(string presenceId, int indexOfRibbonItem, int indexOfTabItem)
        {
        }

        #region Navigation Control

        bool IDataPresentationFrameControls.HasNavigationPane
        {
            get { return false; }
        }

        void IDataPresentationFrameControls.PlaceNavigationControl(Control navigationControl)
        {
        }

        #endregion

        #region Accelerator Support

        SuperAccelerator IDataPresentationFrameControls.GetKeyAccelerator(string categoryID)
        {
            return null;
        }
        
        #endregion

        IDataPresentationStatusBar IDataPresentationFrameControls.StatusBar
        {
            get
            {
                // Returns the no-op status bar rather than null, so text can be written without a
                // null check.
                return NoDataPresentationStatusBar.NoStatusBar;
            }
        }

        IMultiMessageBarController IDataPresentationFrameControls.MessageBarController
        {
            get
            {
                return NoMessageBarController.NoMessageBar;
            }
        }

        #endregion
    }
}
