/*
 * Supplies controller property names as strings. Each field's value is its own identifier via
 * nameof, so renaming a field also changes the string it yields.
 */
namespace Mivotor.Chromeleon.SequenceEditorControl
{
	/// <summary>
	/// This class defines the names of the controller properties.
	/// </summary>
	internal static class ControllerPropertyNames
	{
	    /// <summary>
	    /// Because these are static readonly rather than const, other assemblies read the values at
	    /// run time instead of copying them at compile time.
	    /// </summary>
	    public static readonly string InstrumentName = nameof(InstrumentName);
	    public static readonly string InstrumentStatus = nameof(InstrumentStatus);
	    public static readonly string SequenceName = nameof(SequenceName);
	    public static readonly string SequenceQueueItemState = nameof(SequenceQueueItemState);
	    public static readonly string SequenceStatus = nameof(SequenceStatus);
	    public static readonly string SchedulerProgress = nameof(SchedulerProgress);
	    public static readonly string SequenceImportedResults = nameof(SequenceImportedResults);
	}
}
