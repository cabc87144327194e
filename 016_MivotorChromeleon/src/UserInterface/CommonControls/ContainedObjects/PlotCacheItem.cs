/*
 * Holds either a rendered plot image or an error message, and stamps LastAccessed with the current
 * local time whenever any other property is read.
 */
using System;
using Mivotor.Common.Plotting;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
	internal class PlotCacheItem
	{
		#region Private Fields

		private readonly PlotImageCacheItem m_ImageCacheItem;
		private readonly string m_ErrorMessage;

		#endregion

		#region Public Properties

		public string ErrorMessage
		{
			get
			{
				LastAccessed = DateTime.Now;
				return m_ErrorMessage;
			}
		}

		public byte[] ImageData
		{
			get
			{
				LastAccessed = DateTime.Now;
				// When built from an error message the image item is null, so the image getters
				// return null, Range.Empty or DateTime.MinValue instead.
				if( m_ImageCacheItem == null )
					return null;

				return m_ImageCacheItem.ImageData;
			}
		}

		public DateTime LastAccessed
		{
			get;
			// Only this class's getters set it, and the constructors do not, so it stays
			// DateTime.MinValue until the first property read.
			private set;
		}

		public Range ViewTimeRange
		{
			get
			{
				LastAccessed = DateTime.Now;
				if( m_ImageCacheItem == null )
					return Range.Empty;

				return m_ImageCacheItem.TimeRange;
			}
		}

		public Range ViewSignalRange
		{
			get
			{
				LastAccessed = DateTime.Now;
				if( m_ImageCacheItem == null )
					return Range.Empty;

				return m_ImageCacheItem.SignalRange;
			}
		}

		public DateTime DataLastUpdated
		{
			get
			{
				LastAccessed = DateTime.Now;
				if( m_ImageCacheItem == null )
					return DateTime.MinValue;

				return m_ImageCacheItem.DataLastUpdated;
			}
		}
		#endregion

		#region Constructor

		public PlotCacheItem( string errorMessage ) :
			this( null, errorMessage )
		{

		}

		/// <summary>
		/// Image-backed items get String.Empty as their error message, not null.
		/// </summary>
		public PlotCacheItem( PlotImageCacheItem imageCacheItem ) :
			this( imageCacheItem, String.Empty )
		{
		}

		protected PlotCacheItem( PlotImageCacheItem imageCacheItem, string errorMessage )
		{
			m_ImageCacheItem = imageCacheItem;
			m_ErrorMessage = errorMessage;
		}

		#endregion
	}
}
