using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.VisualComponents
{
  /// <summary>
  /// Custom version of Sync fusion SplitConatinerAdv class
  /// </summary>
  public class CustomSplitContainerAdv : SplitContainerAdv      
  {
    #region Constructors

    /// <summary>
    /// The ContainerControl style lets the split container take focus and manage it for its child
    /// controls like a container.
    /// </summary>
    public CustomSplitContainerAdv()
    {
      SetStyle(ControlStyles.ContainerControl, true);
    }

    #endregion Constructors
  }
}
