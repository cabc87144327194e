using System;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the XVault exists state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class XVaultExists : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="XVaultExists"/> state.
		/// </summary>
		/// <param name="instance">The cache algorithm context.</param>
		public XVaultExists(CacheAlgorithm instance) : base(instance)
		{
		}

		public override CacheAlgorithmState Name
		{
			get
			{
				return CacheAlgorithmState.XVaultExists;
			}
		}

		/// <summary>
		/// Informs the state about the progress and transforms to the next state.
		/// </summary>
		public override void Transform()
		{
			// Reset first, so a value left from an earlier call cannot carry over when a check
			// throws.
			Context.XVaultExist = false;
			Uri dataVaultUrl = null;
			try
			{
				// url representation of an item in a XVault exists?
				dataVaultUrl = Context.CacheUri.GetDataVaultUrl();
				if (Context.ItemCacheAdapter.IsOnline(dataVaultUrl) && Context.ItemCacheAdapter.TryExists(dataVaultUrl))
				{
					Context.XVaultExist = true;
				}
			}
			catch (NullReferenceException exception)
			{
				// A null CacheUri or a null adapter result ends up here. XVaultExist stays false,
				// so the run is cancelled below.
				Context.SendStatusMessage(null, exception.Message);
			}
			catch (DataVaultNotExistException)
			{
				Context.SendStatusMessage(null, string.Format(CultureInfo.CurrentCulture, Context.XVaultExist ? Resources.XVaultFound : Resources.XVaultNotFound));
			}

			if (!Context.XVaultExist)
			{
				// The not-found-on text is used only when the vault URL was resolved; otherwise
				// there is no URL to name in it.
				Message = string.Format(CultureInfo.CurrentCulture, null != dataVaultUrl ? Resources.XVaultNotFoundOn : Resources.XVaultNotFound, dataVaultUrl);
				Context.Cancel();
			}
			else
			{
				Message = string.Format(CultureInfo.CurrentCulture, Resources.XVaultFound);
			}
			base.Transform();
		}
	}
}
