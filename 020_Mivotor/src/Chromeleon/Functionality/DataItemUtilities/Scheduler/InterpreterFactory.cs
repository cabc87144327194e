/*
 * Implements the scheduler's interpreter factory by returning a new Interpreter for each task and
 * task instance info passed to Create, with nothing cached or shared between calls.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	using TaskInterpreter;

	/// <summary>
	/// Creates <see cref="Interpreter"/> instances for scheduler tasks.
	/// </summary>
	public class InterpreterFactory : Common.Scheduler.ISchedulerTaskInterpreterFactory
	{
		#region ISchedulerTaskInterpreterFactory Members

		public Common.Scheduler.ISchedulerTaskInterpreter Create(Common.Scheduler.Contracts.Data.Task task, Common.Scheduler.Contracts.Data.TaskInstanceInfo taskInstanceInfo)
		{
			return new Interpreter(task, taskInstanceInfo);
		}
		#endregion
	}
}
