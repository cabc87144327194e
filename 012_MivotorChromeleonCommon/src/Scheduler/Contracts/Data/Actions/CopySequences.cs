/*
 * Copy flavour of the sequence transfer action: it reports ActionType.Copy and clones through the
 * base copy constructor, adding no fields of its own.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
	[CmDataContract]
	public class CopySequences : TransferSequencesBase
	{
		public CopySequences()
		{
		}

		private CopySequences(TransferSequencesBase other)
			: base(other)
		{
		}

		public override ActionType ActionType
		{
			get { return ActionType.Copy; }
		}

		public override object Clone()
		{
			return new CopySequences(this);
		}
	}
}
