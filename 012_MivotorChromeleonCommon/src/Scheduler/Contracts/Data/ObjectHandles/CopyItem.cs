/*
 * Task object handle for a copy, reported as ObjectHandleType.CopyItem and carrying a URL. Clone
 * copies the base members through the base copy constructor, then the Url.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles
{
  [CmDataContract]
  public class CopyItem : TaskObjectHandle
  {
    public CopyItem()
    { }

    private CopyItem(CopyItem other) : base(other)
    {
      Url = other.Url;
    }

    [CmDataMember]
    public string Url { get; set; }

    public override ObjectHandleType Type
    {
      get { return ObjectHandleType.CopyItem; }
    }

    public override object Clone()
    {
      return new CopyItem(this);
    }
  }
}
