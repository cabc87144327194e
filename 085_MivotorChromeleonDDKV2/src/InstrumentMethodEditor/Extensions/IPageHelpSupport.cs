using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions
{
  /// <summary>A page whose help topic the plug-in sets (F1 on the page opens it).</summary>
  public interface IPageHelpSupport
  {
    HelpTopicId TopicId { get; set; }
  }
}
