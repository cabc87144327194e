using System;
using System.Globalization;
using Mivotor.Chromeleon.Common.Scheduler;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the local config loaded state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class LocalConfigLoaded : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="LocalConfigLoaded"/> state.
		/// </summary>
		/// <param name="instance">The cache algorithm instance to deal with.</param>
		public LocalConfigLoaded(CacheAlgorithm instance) : base(instance)
		{
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Cache algorithm settings loaded from local configuration file.");
		}

		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.LocalConfigLoaded; }
		}

		/// <summary>
		/// Informs the state about the progress and transforms to the next state.
		/// </summary>
		public override void Transform()
		{
			try
			{
				// The boolean argument is passed unchanged from the configuration reader. A
				// failure here cancels the run, so no later state sees a missing LocalConfig.
				NetworkDataAcquisition localConfig = NetworkDataAcquisition.ReadSection(true);
				Context.LocalConfig = localConfig;
			}
			catch (Exception exception)
			{
				Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Error loading cache algorithm settings from local configuration file");
				Exception = exception;
				Context.Cancel();
			}
			// Runs on both paths, so the error message is reported before the run moves to
			// Canceled.
			base.Transform();
		}
	}
}
