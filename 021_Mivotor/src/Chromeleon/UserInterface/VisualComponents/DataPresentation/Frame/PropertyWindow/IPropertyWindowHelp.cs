/*
 * Looks up a help topic id for the property window by an int index.
 */
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow
{
    public interface IPropertyWindowHelp
    {
        HelpTopicId GetHelpTopicId(int index);
    }
}
