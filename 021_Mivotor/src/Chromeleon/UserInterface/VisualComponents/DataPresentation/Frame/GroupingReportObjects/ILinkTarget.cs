using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    // on whom the link settings apply
    // usually control objects
    public interface ILinkTarget : IChangeCommandTarget
    {
        /// <summary>
        /// Gets the name of the link target.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the data presentation environment.
        /// </summary>
        IDataPresentationEnvironment Environment { get; }

        /// <summary>
        /// Gets the link settings collection of the link target.
        /// </summary>
        LinkSettingsCollection LinkSettingsCollection { get; }

    }
}
