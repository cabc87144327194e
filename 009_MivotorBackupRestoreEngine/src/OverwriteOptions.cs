namespace Mivotor.BackupRestore.Engine
{
	/// <summary>
	/// Provides options/configuration parameters for overwriting items during restore
    /// </summary>
	public class OverwriteOptions
    {
		public OverwriteOptions(OverwriteActions defaultAction, bool applyForAll)
        {
			DefaultAction = defaultAction; 
			ApplyForAll = applyForAll;
		}

		public OverwriteActions DefaultAction { get; set; }

		public bool ApplyForAll { get; set; } 
	}
}
