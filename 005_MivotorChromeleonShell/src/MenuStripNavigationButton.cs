/*
 * Defines a menu item that the designer offers only on menu strips. At construction it sets the
 * item's non-public SupportsDisabledHotTracking property to false through reflection.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Reflection;

namespace Mivotor.Chromeleon.Shell
{
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.MenuStrip)]
	public class MenuStripNavigationButton : ToolStripMenuItem
	{
		public MenuStripNavigationButton()
		{
			FixDisabledHotTracking( this );
		}

		// because SupportsDisabledHotTracking is internal
		private static void FixDisabledHotTracking( ToolStripItem item )
		{
			PropertyInfo propInfo = item.GetType().GetProperty( "SupportsDisabledHotTracking",
				BindingFlags.Instance | BindingFlags.NonPublic );
			// When the lookup finds no such property, nothing is set and no exception is thrown.
			if (propInfo != null)
				propInfo.SetValue( item, false, null );
		}
	}
}
