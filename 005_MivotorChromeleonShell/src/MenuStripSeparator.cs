/*
 * Provides a separator type that the designer offers only on menu strips.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Mivotor.Chromeleon.Shell
{
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.MenuStrip)]
	public class MenuStripSeparator : ToolStripSeparator
	{

	}
}
