/*
 * Download action for a task, keyed by a single OriginalUrl string that is serialized, copied on
 * Clone and returned as its parameter description.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
	[CmDataContract]
	public class Download : TaskAction
	{
		public Download() { }

		private Download(Download other)
			: base(other)
		{
			OriginalUrl = other.OriginalUrl;
		}

		public override ActionType ActionType
		{
			get { return ActionType.Download; }
		}

		[CmDataMember]
		public string OriginalUrl { get; set; }

		public override object Clone()
		{
			return new Download(this);
		}

		public override string GetParameterDescription()
		{
			return OriginalUrl;
		}

		/// <summary>
		/// Together, the four capability answers say this action needs source items and accepts
		/// redirected items, but not copied or query items.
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
