/*
 * Task object handle for a redirected item: one serialized Url string, copied by Clone through the
 * private copy constructor, with the type RedirectedItem.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles
{
	[CmDataContract]
	public class RedirectedItem : TaskObjectHandle
	{
		public RedirectedItem()
		{
		}

		private RedirectedItem(RedirectedItem other)
			: base(other)
		{
			Url = other.Url;
		}

		[CmDataMember]
		public string Url { get; set; }

		public override ObjectHandleType Type
		{
			get { return ObjectHandleType.RedirectedItem; }
		}

		public override object Clone()
		{
			return new RedirectedItem(this);
		}
	}
}
