using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Instruments.Server
   {
/// <summary>
/// SharedDataContainerItem contains a single item being held in the SharedDataContainer.
/// SharedDataContainerItem is a very small class used to facilitate the Data member of the
/// SharedDataContainer not being public.
/// </summary>
   internal class SharedDataContainerItem
      {
      #region Construction
      public SharedDataContainerItem(Object data)
         {
         // Environment.TickCount wraps around after about 24.9 days, so ages must be computed by
         // subtraction rather than by comparing values.
         m_CreationTimeTickCount = Environment.TickCount;
         // The data is stored as given; null is accepted.
         m_Data = data;
         }
      #endregion

      #region Properties
      public Int32 CreationTimeTickCount
         {
         get
            {
            return m_CreationTimeTickCount;
            }
         }

      public Object Data
         {
         get
            {
            return m_Data;
            }
         }
      #endregion

      #region Member Data

      /// <summary>
      /// The m_ creation time tick count.
      /// </summary>
      private readonly Int32 m_CreationTimeTickCount;

      /// <summary>
      /// The m_ data.
      /// </summary>
      private readonly Object m_Data;

      #endregion
      }
   }
