
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// A tracker of the presentation visibility states.
    /// </summary>
    public enum HiddenState
	{
		/// <summary>
		/// The two Soon values mark a visibility change that has been requested but not yet
		/// finished.
		/// </summary>
		Visible,
		SoonHidden,
		Hidden,
		SoonVisible
	}
}
