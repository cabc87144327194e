using System;
using System.Drawing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// This class is responsible for the data provider of a CommonUICommand.
    /// </summary>
    public class CommonUICommandInfo
    {
        /// <summary>
        /// Constructor that requires a command type.
        /// </summary>
        /// <param name="commandType">The type of command to be created</param>
        public CommonUICommandInfo(CommonUICommandType commandType)
        {
            // Image, Text and HelpText start as null until they are set.
            m_CommandType = commandType;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="commandInfoToCopy">CommonUICommandInfo object to copy</param>
        public CommonUICommandInfo(CommonUICommandInfo commandInfoToCopy)
        {
            // The copy is shallow: the Image instance is shared with the source object, not
            // duplicated.
            if (commandInfoToCopy == null) throw new ArgumentNullException("commandInfoToCopy");

            m_CommandType = commandInfoToCopy.CommandType;
            Image = commandInfoToCopy.Image;
            Text = commandInfoToCopy.Text;
            HelpText = commandInfoToCopy.HelpText;
        }

        #region Public properties

        /// <summary>
        /// Returns the CommandType that was specified in the constructor
        /// </summary>
        public CommonUICommandType CommandType
        {
            get { return m_CommandType; }
        }

        /// <summary>
        /// The image to be displayed at the end of a menu iem.
        /// (Used to provide an alternative image to the image specified by the System.Windows.Application - ToolBar or MenuItem.)
        /// </summary>
        public Image Image { get; set; }

        /// <summary>
        /// Overrides the menu item string provided by the CommonUICommandType.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The help text to be displayed at the bottom of the popup window.
        /// (Used to provide a different help text than the text provided by the System.Windows.MenuItem
        /// </summary>
        public string HelpText { get; set; }
        #endregion

        #region Member variables

        private CommonUICommandType m_CommandType;
        #endregion
    }
}
