using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Brimerel.DataImport.Utilities;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// This class represents a sequence node in the sequence arrangement tree-view.  
    /// </summary>
    internal class SequenceTreeNodeAdv : SequenceArrangementKeyedTreeNodeAdv
    {
        #region Private Constants

        /// <summary>
        /// The key that identifies the type of node.
        /// </summary>
        private const string Key = "Sequence";

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets whether or not the sequence tree node is part of a group.
        /// </summary>
        public bool IsGrouped { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SequenceTreeNodeAdv class.
        /// </summary>
        /// <param name="name">The name of the sequence tree node.</param>
        /// <param name="imageList">The image list for the sequence tree node.</param>
        public SequenceTreeNodeAdv(string name, ImageList imageList)
            : base(imageList, Key)
        {
            // Update the text property to the given name.
            this.Text = name;
        }

        #endregion
    }
}
