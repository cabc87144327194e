/*
 * Synchronization action for a task, carrying one serialized OriginalUrl string that the private
 * copy constructor passes to each clone and that doubles as the parameter description.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
	[CmDataContract]
	public class Synchronization : TaskAction
	{
		public Synchronization()
		{
		}

		private Synchronization(Synchronization other)
			: base(other)
		{
			OriginalUrl = other.OriginalUrl;
		}

		public override ActionType ActionType
		{
			get { return ActionType.Synchronize; }
		}

		[CmDataMember]
		public string OriginalUrl { get; set; }

		public override object Clone()
		{
			return new Synchronization(this);
		}

		public override string GetParameterDescription()
		{
			return OriginalUrl;
		}

		/// <summary>
		/// It cannot run without source items, and of the item kinds only redirected items are
		/// supported; copy and query items are not.
		/// </summary>
		public override bool CanStartWithoutSourceItems()
		{
			return false;
		}

		public override bool SupportsRedirectItems()
		{
			return true;
		}

		public override bool SupportsCopyItems()
		{
			return false;
		}

		public override bool SupportsQueryItems()
		{
			return false;
		}
	}
}
