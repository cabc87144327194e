// Written from the callers in 038.
namespace Mivotor.Chromeleon.Help
{
    /// <summary>The kinds of help a control can be asked to show for its content.</summary>
    public enum HelpTopic
    {
        Hardware,
        Processing
    }

    /// <summary>A control that shows the help of the given kind for its content.</summary>
    public interface IChromeleonHelpProvider
    {
        void InvokeHelp(HelpTopic topic);
    }
}
