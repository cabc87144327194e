/*
 * Paged property window content. Each page has an int index, a name and a control, next to a
 * source name and the index of the last active page.
 */
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow
{
	public interface IPropertyWindowContent
	{
		string SourceName { get; }

		int NumberOfPages { get; } 

		string GetPageName( int index );

		Control GetPage( int index );

		int LastActivePageIndex { get; }
	}
}
