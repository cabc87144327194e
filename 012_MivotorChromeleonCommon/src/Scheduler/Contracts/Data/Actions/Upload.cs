/*
 * Upload action for a task with one serialized OriginalUrl string, copied by Clone through the
 * private copy constructor and returned as the parameter description.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
	[CmDataContract]
	public class Upload : TaskAction
	{
		public Upload()
		{
		}

		private Upload(Upload other)
			: base(other)
		{
			OriginalUrl = other.OriginalUrl;
		}

		public override ActionType ActionType
		{
			get { return ActionType.Upload; }
		}

		[CmDataMember]
		public string OriginalUrl { get; set; }

		public override object Clone()
		{
			return new Upload(this);
		}

		public override string GetParameterDescription()
		{
			return OriginalUrl;
		}

		/// <summary>
		/// It requires source items and accepts only redirected items, refusing copy and query
		/// items.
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
