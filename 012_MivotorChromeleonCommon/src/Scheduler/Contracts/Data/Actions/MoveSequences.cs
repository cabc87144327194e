/*
 * Move flavour of the sequence transfer action: it reports ActionType.Move and clones through the
 * base copy constructor with no extra state.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
	public class MoveSequences : TransferSequencesBase
	{
		public MoveSequences()
		{
		}

		private MoveSequences(TransferSequencesBase other)
			: base(other)
		{
		}

		public override ActionType ActionType
		{
			get { return ActionType.Move; }
		}

		public override object Clone()
		{
			return new MoveSequences(this);
		}
	}
}
