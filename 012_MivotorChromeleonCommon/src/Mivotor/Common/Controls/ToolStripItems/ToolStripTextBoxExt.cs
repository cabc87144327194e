using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A tool strip item that hosts a text box; the hosted box gives its text, validation events and border.
    /// </summary>
    public class ToolStripTextBoxExt : ToolStripControlHost
    {
        public ToolStripTextBoxExt()
            : base(new TextBoxExt())
        {
        }

        public TextBoxExt TextBox
        {
            get { return (TextBoxExt)Control; }
        }

        public Color BorderColor
        {
            get { return TextBox.BorderColor; }
            set { TextBox.BorderColor = value; }
        }

        public BorderStyle BorderStyle
        {
            get { return TextBox.BorderStyle; }
            set { TextBox.BorderStyle = value; }
        }

        /// <summary>The image shown before the text (none by default).</summary>
        public Image NearImage { get; set; }

        /// <summary>The image shown after the text (none by default).</summary>
        public Image FarImage { get; set; }
    }
}
