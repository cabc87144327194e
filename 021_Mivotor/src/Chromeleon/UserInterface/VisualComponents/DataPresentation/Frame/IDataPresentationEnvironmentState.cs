using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// A tracker of the DP environment state.
    /// </summary>
    public interface IDataPresentationEnvironmentState
	{
		/// <summary>
		/// Setting this is expected to raise EnvironmentStateChanged for subscribers.
		/// </summary>
		EnvironmentState EnvironmentState
		{
			get;
			set;
		}

		/// <summary>
		/// Carries the environment state transition of the frame.
		/// </summary>
		event EventHandler<EnvironmentStateEventArgs> EnvironmentStateChanged;
	}
}
