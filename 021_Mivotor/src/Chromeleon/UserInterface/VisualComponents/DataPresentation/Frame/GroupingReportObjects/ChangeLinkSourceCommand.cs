/*
 * An undoable change of a link source id, from the old id to the new one, that also records which
 * link source type it applies to.
 */
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
  public class ChangeLinkSourceCommand : ChangeCommand<string, string>
  {
    LinkSourceType m_LinkSourceType;

    public ChangeLinkSourceCommand(LinkSourceType linkSourceType, string commandId, string inverseCommandId, string name, string inverseName, string newSourceId, string oldSourceId)
      : base(commandId, inverseCommandId, name, inverseName, newSourceId, oldSourceId)
    {
      m_LinkSourceType = linkSourceType;
    }

    public LinkSourceType LinkSourceType
    {
      get { return m_LinkSourceType; }
    }

    protected override ChangeCommand<string, string> CreateInverseCommand()
    {
      // Ids, names and values are swapped so that undo restores the old source id, while the link
      // source type stays the same.
      return new ChangeLinkSourceCommand(m_LinkSourceType, InverseCommandId, CommandId, InverseName, Name, InverseValue, Value);
    }
  }
}
