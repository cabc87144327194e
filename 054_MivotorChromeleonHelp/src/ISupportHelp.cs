namespace Mivotor.Chromeleon.Help
{
  /// <summary>
  /// Interface to indicate a Control or Form supports help.
  /// </summary>
  public interface ISupportHelp
  {
    /// <summary>Returns the helptopic for the Feature.</summary>
    /// <value>The HelpTopicId if not null.</value>
    HelpTopicId HelpTopic { get; }
  }
}
