using System;
using System.Collections.Generic;
using ProtoBuf;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
	/// <summary>
	/// Contains the filter for reading the history.
	/// </summary>
	[CmDataContract]
	[ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
	public class HistoryFilter
	{
		/// <summary>Contains the time when the filter starts</summary>
		/// <remarks>If the time is <c>DateTime.MinValue</c>, no filtering regarding the time is used.</remarks>
		[CmDataMember(MemberName = "TimeFrom")]
		[ProtoMember(1)]
		private DateTime m_TimeFrom = DateTime.MinValue;
		/// <summary>Contains the time where the filter ends</summary>
		/// <remarks>If the time is <c>DateTime.MinValue</c>, no filtering regarding the time is used.</remarks>
		[CmDataMember(MemberName = "TimeTo")]
		[ProtoMember(2)]
		private DateTime m_TimeTo = DateTime.MinValue;

		/// <summary>Contains the id of the user to filter for</summary>
		/// <remarks>If the user is <c>Guid.Empty</c>, no filtering regarding the user is used.</remarks>
		[CmDataMember(MemberName = "UserId")]
		[ProtoMember(3)]
		private Guid m_UserId = Guid.Empty;
		/// <summary>
		/// Contains the user name to filter for.
		/// If the user is <c>null</c>, no filtering regarding the user is used
		/// (that means all filters match).
		/// </summary>
		[ProtoMember(4)]
		[CmDataMember(MemberName = "UserName")]
		private string m_UserName;

		/// <summary>Contains all allowed categories.
		/// If the list is empty, no filtering regarding the categories is used
		/// (that means all entries are valid).
		/// </summary>
		[ProtoMember(5)]
		[CmDataMember(MemberName = "Categories")]
		private List<string> m_Categories;
		/// <summary>
		/// A cache of the actions allowed by m_Categories; the value is unused. It is not
		/// serialized and is rebuilt lazily in Matches.
		/// </summary>
		private Dictionary<string, int> m_AllowedActionDict;

		/// <summary>
		/// Initializes a new instance of the <see cref="HistoryFilter"/> class.
		/// </summary>
		public HistoryFilter()
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HistoryFilter"/> class
		/// using an <see cref="AdminAuditTrailFilter"/> as input
		/// </summary>
		/// <param name="filter"></param>
		public HistoryFilter(AdminAuditTrailFilter filter)
		{
			if (filter == null)
				return;

			// Only the time range is carried over; user and category criteria are not read from
			// the filter.
			if (filter.FilterByTimeFrom)
				TimeFrom = filter.TimeFrom.DateTime;
			if (filter.FilterByTimeTo)
				TimeTo = filter.TimeTo.DateTime;
		}

		#region public properties
		/// <summary>
		/// Gets whether the <see cref="TimeFrom"/> has been set.
		/// </summary>
		public bool HasTimeFrom
		{
			get
			{
				// DateTime.MinValue is the marker for unset, so a TimeFrom that really is MinValue
				// cannot act as a bound.
				return TimeFrom != DateTime.MinValue;
			}
		}

		/// <summary>
		/// Gets or sets the time when the filter starts
		/// </summary>
		/// <remarks>If the time is <c>DateTime.MinValue</c>, no filtering regarding the time is used.</remarks>
		public DateTime TimeFrom
		{
			get
			{
				return m_TimeFrom;
			}
			set
			{
				m_TimeFrom = value;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="TimeTo"/> has been set.
		/// </summary>
		public bool HasTimeTo
		{
			get
			{
				return TimeTo != DateTime.MinValue;
			}
		}

		/// <summary>
		/// Gets or sets the time where the filter ends
		/// </summary>
		/// <remarks>If the time is <c>DateTime.MinValue</c>, no filtering regarding the time is used.</remarks>
		public DateTime TimeTo
		{
			get
			{
				return m_TimeTo;
			}
			set
			{
				m_TimeTo = value;
			}
		}

		/// <summary>
		/// Gets or sets the id of the user to filter for
		/// </summary>
		/// <remarks>If the user is <c>Guid.Empty</c>, no filtering regarding the user is used.</remarks>
		public Guid UserId
		{
			get
			{
				return m_UserId;
			}
			set
			{
				m_UserId = value;
			}
		}

		/// <summary>
		/// Gets or sets the user name to filter for.
		/// </summary>
		/// <remarks>If the user is <c>null</c>, no filtering regarding the user is used
		/// (that means all filters match).</remarks>
		public string UserName
		{
			get
			{
				return m_UserName;
			}
			set
			{
				m_UserName = value;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Categories"/> has been set
		/// </summary>
		public bool HasCategories
		{
			get
			{
				return m_Categories != null && m_Categories.Count > 0;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="UserName"/> has been set.
		/// </summary>
		/// <value><c>true</c> if [has user name]; otherwise, <c>false</c>.</value>
		public bool HasUserName
		{
			get { return m_UserName != null; }
		}

		/// <summary>
		/// Gets whether the <see cref="UserId"/> has been set..
		/// </summary>
		/// <value><c>true</c> if [has user id]; otherwise, <c>false</c>.</value>
		public bool HasUserId
		{
			get { return m_UserId != Guid.Empty; }
		}

		/// <summary>
		/// Gets or sets all allowed categories.
		/// 
		/// If the list is <c>null</c> or empty, no filtering regarding the categories is used
		/// (that means all entries are valid).
		/// </summary>
		public IEnumerable<string> Categories
		{
			get
			{
				// Reading this property creates an empty list, which does not switch on category
				// filtering because HasCategories also needs Count > 0.
				if (m_Categories == null)
					m_Categories = new List<string>();

				return m_Categories;
			}
			set
			{
				// The cache is cleared on every assignment so that the next Matches rebuilds it
				// from the new categories.
				m_AllowedActionDict = null;

				if (value == null)
				{
					m_Categories = null;
					return;
				}

				m_Categories = new List<string>(value);
			}
		}
		#endregion

		#region public methods

		/// <summary>
		/// Returns <c>true</c> if the given history entry machtes all properties of this filter
		/// </summary>
		/// <param name="entry"></param>
		public bool Matches(HistoryEntry entry)
		{
			if (entry == null)
				return false;

			// Both bounds are inclusive: an entry stamped exactly at TimeFrom or TimeTo matches.
			if (HasTimeFrom && entry.TimeStamp < m_TimeFrom)
				return false;

			if (HasTimeTo && entry.TimeStamp > m_TimeTo)
				return false;

			if (HasUserId && entry.UserId != m_UserId)
				return false;

			if (HasUserName)
			{
				// Any non-null UserName, even an empty one, requires the entry to have a name, so
				// an empty filter name excludes entries that have no user.
				if (string.IsNullOrEmpty(entry.UserName))
					return false;

				// A culture-sensitive, case-insensitive substring match, so "ann" matches
				// "Joanna".
				if (entry.UserName.IndexOf(m_UserName, StringComparison.CurrentCultureIgnoreCase) < 0)
					return false;
			}

			if (HasCategories)
			{
				if (m_AllowedActionDict == null)
				{
					m_AllowedActionDict = new Dictionary<string, int>();
					foreach (string c in m_Categories)
					{
						// An unknown category adds no actions; if every listed category is
						// unknown, nothing matches.
						foreach (string a in HistoryAction.GetAllCategoryActions(c))
						{
							// The indexer overwrites a duplicate key, so a category listed twice
							// adds its actions only once.
							m_AllowedActionDict[a] = 0;
						}
					}

				}

				// An entry whose action is not attributed in HistoryAction never passes a category
				// filter.
				if (!m_AllowedActionDict.ContainsKey(entry.Action))
					return false;
			}

			return true;
		}

		public AdminAuditTrailFilter ToAdminAuditTrailFilter()
		{
			AdminAuditTrailFilter e = new AdminAuditTrailFilter();
			// User and category criteria are not carried over, so the resulting filter may match
			// more than this one does.
			if (HasTimeFrom)
			{
				e.FilterByTimeFrom = true;
				e.TimeFrom = TimeFrom;
			}
			if (HasTimeTo)
			{
				e.FilterByTimeTo = true;
				e.TimeTo = TimeTo;
			}
			return e;
		}

		#endregion
	}
}
