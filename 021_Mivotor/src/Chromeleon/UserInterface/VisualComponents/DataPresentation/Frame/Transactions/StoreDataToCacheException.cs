using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// Exception that is thrown from store data to cache if there is a failure to store
    /// the data of one or more data items in the data cache. The exception contains the data items
    /// as a dictionary (object as key and the exception as value) in the property
    /// <see cref="InnerErrors"/>.
    /// At the time this exception is thrown, the transaction to store the data is aborted.
    /// </summary>
    /// <remarks><para>
    /// At store time Chromeleon stores the additional data of one or more data items of an
    /// instrument (e.g. the original curves, hardware protocols, etc.) from the temporary
    /// cache into the persistent object store. One or more of these steps can fail due to a
    /// number of different reasons. In this case the store data process (transaction) is
    /// aborted and attempted to be rolled back.
    /// In this case a <see cref="StoreDataToCacheException"/> is thrown from store data to
    /// cache. This is a user-visible exception, which requires the user interface to do one
    /// of 2 things:
    /// </para><list type="bullet">
    /// <item><description>show 'Save...' dialog and force user to handle the situation via
    ///   'Close Instruments', so that the instrument data is throw away</description>
    /// </item>
    /// <item><description>shut down the session and close all instruments without data saving
    ///   or special user dialog (used if the data can be thrown away)</description>
    /// </item>
    /// </list>
    /// </remarks>
    internal class StoreDataToCacheException : Exception
    {
        /// <summary>
        /// Keys are the objects that failed to store and values their exceptions; one entry per
        /// object, because a dictionary key can appear only once.
        /// </summary>
        public IDictionary<object, Exception> InnerErrors
        {
            get { return m_InnerErrors; }
        }
        readonly Dictionary<object, Exception> m_InnerErrors = new Dictionary<object, Exception>();

        public StoreDataToCacheException()
        {
        }

        string ObjectName(object obj)
        {
            // A null key gives an empty name instead of throwing while the message is being built.
            if (obj == null)
                return String.Empty;

            var pobj = obj as IDataPresentationObject;
            if( pobj != null ) {
                return DataPresentationObjectFactory.DisplayName(pobj.ObjectTypeID);
            }

            var pcategory = obj as IDataPresentationCategory;
            if( pcategory != null ) {
                return pcategory.ObjectTypeID;
            }

            return obj.ToString();
        }

        string ErrorMessage(Exception ex)
        {
            string msg = ex.Message;
            // The whole InnerException chain is flattened, one indented line per nested message,
            // so the user sees the root cause.
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                msg = msg + "\n  " + ex.Message;
            }
            return msg;
        }

        public override string Message
        {
            get
            {
                // The message is rebuilt on every read, so errors added to InnerErrors after
                // construction are still included.
                var sb = new StringBuilder();
                sb.Append(Properties.Resources.ERR_STORE_DATA_TO_CACHE);

                foreach (var item in InnerErrors)
                {
                    sb.Append('\n');
                    var name = ObjectName(item.Key);
                    var msg = ErrorMessage(item.Value);
                    sb.Append(String.Format(Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_STORE_DATA_TO_CACHE_ITEM_2, name, msg));
                }

                return sb.ToString();
            }
        }
    }
}
