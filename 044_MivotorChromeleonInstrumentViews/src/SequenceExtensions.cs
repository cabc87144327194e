using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.InstrumentViews
{
    internal static class SequenceExtensions
    {
        public static void GetSequenceAsync( this Uri sequenceUri, Action< Uri, ISequence > action )
        {
            BackgroundWorker bgw = new BackgroundWorker();
            // DoWork runs on a worker thread, so the action is called off the UI thread. It
            // receives a null sequence when the lookup fails. The cache is disposed as soon as the
            // action returns, so the action should finish its work with the sequence before
            // returning.
            bgw.DoWork += ( sender , e ) =>
            {
                using( var cache = new ItemCache() )
                {
                    ItemCache.Current = cache;
                    ISequence sequence;
                    TryGetSequence( sequenceUri, out sequence );
                    action.Invoke( sequenceUri , sequence );
                }
            };
            bgw.RunWorkerAsync();
        }

        public static bool TryGetSequence( this Uri sequenceUri, out ISequence sequence )
        {
            if( null == sequenceUri )
            {
                throw new ArgumentNullException( "sequenceUri" );
            }

            sequence = null;

            IDataItem dataItem;

            //Is the sequence in a dataVault, if so, check dataVault is actually accessible
            var vaultUri = ContainedObjectsHelper.GetDataVaultUri( sequenceUri );
            IDataVaultStatusManager statusMgr = DataVaultStatusManagerHelper.GetDataVaultStatusManager( vaultUri );
            // With no status manager for the vault, the sequence is not in a vault, so the vault
            // checks are skipped and the cache is consulted directly.
            if( null != statusMgr )
            {
                // CheckStatus is called only while the vault has not yet been accessed. The
                // accessibility test below then decides the result.
                if( false == statusMgr.IsVaultAccessed )
                {
                    statusMgr.CheckStatus();
                }
                //If unaccessible , return false
                if( false == DataVaultStatusManagerHelper.IsDataVaultAccessible( sequenceUri ) )
                {
                    return false;
                }
            }

            //Loading the injections of the sequence can fail if the sequence is cached
            //but its parents are not. So do a forced update of the cache if it fails.
            if( false == ItemCache.TryGetItem( sequenceUri, out dataItem ) )
            {
                // The cache lookup is retried only once, after the refresh. A second failure
                // leaves the sequence null, so false is returned.
                RefreshCache( sequenceUri );
                ItemCache.TryGetItem( sequenceUri, out dataItem );
            }

            sequence = dataItem as ISequence;

            return ( null != sequence );
        }

        /// <summary>
        /// Forces a refresh of the cached items containing the specified sequence
        /// </summary>
        public static void RefreshCache( this Uri sequenceUri )
        {
            if( null == sequenceUri )
            {
                throw new ArgumentNullException( "sequenceUri" );
            }

            Uri parentUri;
            for( Uri itemUri = sequenceUri; null != itemUri && itemUri.Segments.Length > 1; itemUri = parentUri )
            {
                parentUri = itemUri.ParentUri();
                if( null != parentUri )
                {
                    IDataItem parentItem;
                    if( ItemCache.TryGetItem( parentUri, out parentItem ) )
                    {
                        parentItem.Reload( ItemReloadOptions.ForceReload );
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Opens the sequence
        /// </summary>
        public static void OpenSequence( this Uri sequenceUri, IWin32Window owner )
        {
            if( null == sequenceUri )
            {
                throw new ArgumentNullException( "sequenceUri" );
            }

            try
            {
                //The sequence might have been deleted in which case we don't want to see the
                //exception to do with failing to load its injections (for example). So
                //refresh the cache which gets rid of all items for the sequence.
                RefreshCache( sequenceUri );

                //The sequence may have been deleted but we don't want to see this exception 
                var sequence = ItemCache.GetItem( sequenceUri ) as ISequence;
                if( null != sequence )
                {
                    OpenStudio( sequence );
                }
            }
            catch( Exception e )
            {
                ChromeleonExceptionHandler.ReportError( e );
            }
        }


        public static void OpenStudio( this ISequence sequence )
        {
            if( null != sequence )
            {
                // A sequence with no injections opens with a null first injection.
                var firstInjection = sequence.Injections.Count > 0 ? sequence.Injections[ 0 ] : null;

                var dataView = FrameManager.OpenSequenceFrame( sequence,
                                                                         firstInjection,
                                                                         sequence.GetResolvedPreferredChannel(),
                                                                         null );
                dataView.ActivateFrame();
            }
        }
    }
}
