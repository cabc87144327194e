using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AccessControl
{
	/// <summary>
	/// List box row for a user or access group; the icon follows the type and the text is the
	/// identity name.
	/// </summary>
	class IdentityItem : OutlookStyleRichListBoxItem
	{
		#region Public Properties
		public IIdentity	Identity	{ get; set; }
		public IdentityType IdentityType { get; set; }
		#endregion Properties

		#region Construction

		// Constructor 
		//
		public IdentityItem(IIdentity identity, IdentityType identityType)
		{
			Identity = identity;
			IdentityType =identityType;
			switch (IdentityType)
			{
				case IdentityType.User:
					Image = UserManagementImages.UserImage_16x16;
					break;
				case IdentityType.Group:
					Image = UserManagementImages.AccessGroupImage_16x16;
					break;
				// Unknown or any other type gets no icon rather than a default image.
				default:
					Image = null;
					break;
			}
			// Throws if identity is null, since Name is read directly.
			Text = identity.Name;
		}

		#endregion Construction


		#region Public Methods
		/// <summary>
		///		Initializes a new instance of the IdentityComparer class.
		/// </summary>
		/// <param name="ascending">true to sort in the ascending order (use false for descending order)</param>
		/// <param name="byType">true to group users and groups together (groups first, users second)</param>
		/// <returns>a comparer that can be used to sort a list of IdentityItem objects</returns>
		public static IComparer<IdentityItem> CreateComparer(bool ascending, bool byType)
		{
			return new IdentityComparer(ascending, byType); 
		}

		#endregion Public Methods


		#region Private Classes

		// Comparer of the identity items in a listbox
		//
		private class IdentityComparer : IComparer<IdentityItem>
		{
			private const int	x_smaller_y	= -1;
			private const int	x_equals_y	= 0;
			private const int	x_greater_y	= 1;

			private bool	m_Ascending, m_ByType;

			/// <summary>
			///		Initializes a new instance of the IdentityComparer class.
			/// </summary>
			/// <param name="ascending">true to sort in the ascending order (use false for descending order)</param>
			/// <param name="byType">true to group users and groups together (groups first, users second)</param>
			public IdentityComparer(bool ascending, bool byType)
			{
				m_Ascending	= ascending;
				m_ByType	= byType;
			}

			/// <summary>
			/// Ranks groups before users and anything else last, whatever the sort direction.
			/// </summary>
			private int TypeIndex(IdentityType type)
			{
				switch (type)
				{
					case IdentityType.Group:
						return 0;
					case IdentityType.User:
						return 1;
					case IdentityType.Unknown:
						return 2;
				}
				return 2;
			}

			public int Compare(IdentityItem x, IdentityItem y)
			{
				// Null items sort before any real item in both directions.
				if ((x == null) && (y == null))
				{
					return x_equals_y;
				}
				if (x == null)
				{
					return x_smaller_y;
				}
				if (y == null)
				{
					return x_greater_y;
				}
				// The type order is applied before the ascending flag, so descending still lists
				// groups first.
				if (m_ByType)
				{
					int thisIndex	= TypeIndex(x.IdentityType);
					int otherIndex	= TypeIndex(y.IdentityType);
					if (thisIndex < otherIndex)
					{
						return x_smaller_y;
					}
					if (thisIndex > otherIndex)
					{
						return x_greater_y;
					}
				}
				// Case-insensitive in the current culture, so "admin" and "Admin" compare equal.
				int result = String.Compare(x.Identity.Name, y.Identity.Name, true, CultureInfo.CurrentCulture);
				// Negating flips the name order only; for example, a result of 1 becomes -1 for
				// descending.
				return m_Ascending ? result : -result;
			}
		}
		#endregion Private Classes
	}
}
