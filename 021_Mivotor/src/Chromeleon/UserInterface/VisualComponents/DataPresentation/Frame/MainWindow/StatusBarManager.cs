/*
 * Exposes an optional Windows Forms status strip through IDataPresentationStatusBar by reading and
 * writing the text of the strip's first item. A null strip is accepted, which makes HasStatusBar
 * false; the getter then returns an empty string and the setter does nothing.
 */
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow {

    internal class StatusBarManager : IDataPresentationStatusBar {

        #region Constructor

        public StatusBarManager(IDataPresentationEnvironment environment, StatusStripEx statusBar) {
            if (environment == null) {
                throw new ArgumentNullException("environment");
            }

            this.m_Environment = environment;
            this.m_StatusBar = statusBar;
        }

        #endregion

        #region IDataPresentationStatusBar Members

        public bool HasStatusBar {
            get { return m_StatusBar != null; }
        }

        public string Text {
            get {
                if (this.HasStatusBar) {
                    // The strip must hold at least one item, because the text always lives in item
                    // zero. The getter returns the stored text, so "A&B" set earlier reads back as
                    // "A&&B".
                    var label = m_StatusBar.Items[0];
                    return label.Text;
                }
                else {
                    return string.Empty;
                }
            }
            set {
                if (this.HasStatusBar) {
                    // Null or empty becomes a single space. Each ampersand is doubled so that it
                    // shows literally instead of marking a mnemonic.
                    string text = string.IsNullOrEmpty(value) ? " " : value;
                    text = text.Replace("&", "&&");

                    m_StatusBar.Items[0].Text = text;
                    // Update redraws the strip at once, so the new text appears even while the UI
                    // thread stays busy.
                    m_StatusBar.Update();
                }
            }
        }

        #endregion

        #region Data

        private IDataPresentationEnvironment m_Environment;
        private StatusStripEx m_StatusBar;

        #endregion
    }
}
