using System;
using System.IO;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK
{
  /// <summary>Help topics a driver can open in the Chromeleon help.</summary>
  public static class HelpTopics
  {
    /// <summary>A topic number of the Chromeleon help; drivers pass their numbers cast to it.</summary>
    public enum TopicId
    {
    }
  }

  /// <summary>Opens the Chromeleon help (CM7Help_EN.chm beside the program) for a driver's dialogs.</summary>
  public class HelpManager
  {
    public const string HelpFileName = "CM7Help_EN.chm";

    /// <summary>Shows the topic over the given window; does nothing when the help file is not installed.</summary>
    public void CallHelpSystem(IntPtr parentWindow, HelpTopics.TopicId topicId)
    {
      string helpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelpFileName);
      if (File.Exists(helpFile))
      {
        Help.ShowHelp(Control.FromHandle(parentWindow), helpFile, HelpNavigator.TopicId, ((int)topicId).ToString());
      }
    }
  }
}
