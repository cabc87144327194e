namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
	/// <summary>
	/// Provides singleton access for the entire lifecycle of the clients
	/// </summary>
	public class ClientSingletonProvider<T> where T : new()
	{
		private ClientSingletonProvider() {}

		public static T Instance { get { return SingletonCreator.instance; } }
 
		private class SingletonCreator
		{
			/// <summary>
			/// Nested class, so the instance is created on first use of Instance; a value type T
			/// takes its default value.
			/// </summary>
			internal static readonly T instance = default(T) != null ? default(T) : new T();
		}
	}
}
