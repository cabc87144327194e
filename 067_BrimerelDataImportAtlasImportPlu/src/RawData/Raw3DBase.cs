/*
 * Abstract base for three-dimensional raw data enumerated as a sequence of two-dimensional items.
 * Subclasses supply the enumerator, the spectral field metadata built from ChannelData, and
 * disposal.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

using Mivotor.Chromeleon.RawData;

using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;

#endregion Using Directives

namespace Brimerel.DataImport.AtlasImportPlugin.RawData
{
    internal abstract class Raw3DBase : IEnumerable<Raw2DBase>, IDisposable
    {
        #region Methods (5)

        // Public Methods (4) 

        public abstract void Dispose();

        /// <summary>
        /// Both interface GetEnumerator methods below forward to this typed enumerator, and foreach
        /// on a Raw3DBase variable binds to it directly.
        /// </summary>
        public abstract Raw3DEnumeratorBase GetEnumerator();

        public abstract SpectralFieldMetadata GetMetadata(ChannelData channelData);

        IEnumerator<Raw2DBase> IEnumerable<Raw2DBase>.GetEnumerator()
        {
            return (GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (GetEnumerator());
        }

        // End of Public Methods 

        #endregion Methods (5)

        internal abstract class Raw3DEnumeratorBase : IEnumerator<Raw2DBase>
        {
            #region Methods (5)

            // Public Methods (5) 

            public abstract Raw2DBase Current { get; }

            public abstract void Dispose();

            /// <summary>
            /// The non-generic Current returns the typed Current.
            /// </summary>
            object IEnumerator.Current
            {
                get { return (Current); }
            }

            public abstract bool MoveNext();

            public abstract void Reset();

            // End of Public Methods 

            #endregion Methods (5)
        }
    }
}
