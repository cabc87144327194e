/*
 * Property window state: whether a window exists, whether it is visible, the content it shows, and
 * the active page index.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow
{
	public interface IDataPresentationPropertyWindow
	{
		bool HasWindow { get; }

		bool Visible { get; set; }

		IPropertyWindowContent Content { get; set; }

		int ActivePage { get; set; }
	}
}
