using System;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	///  Describes a possible parent-child relationship
	/// </summary>
	public class ParentChildRelation
	{
		private Type m_ChildType;
		private Type m_ParentType;
		private int m_MinCount;
		private int m_MaxCount;
		private ParentChildRelationType m_RelationType;

		/// <summary>
		/// Construct with defaults (no item, unlimited amount)
		/// </summary>
		public ParentChildRelation(Type parentType, Type childType)
			: this(parentType, childType, 0, Int32.MaxValue, ParentChildRelationType.Normal) { }
		/// <summary>
		/// Construct with given parent type, child type and min and max count
		/// </summary>
		public ParentChildRelation(Type parentType, Type childType, int minCount, int maxCount) : this(parentType, childType, minCount, maxCount, ParentChildRelationType.Normal) { }

		/// <summary>
		/// Construct with given parent type, child type and max and min count
		/// </summary>
		/// <param name="parentType">Type of parent</param>
		/// <param name="childType">Type of child</param>
		/// <param name="minCount">Minimum number of allowed child elements</param>
		/// <param name="maxCount">Maximum number of allowed child elements</param>
		/// <param name="relationType">Relation type of parent and child</param>
		public ParentChildRelation(Type parentType, Type childType, int minCount, int maxCount, ParentChildRelationType relationType)
		{
			// Both types are required; a relation without a parent or child type cannot be
			// matched, so null fails fast here rather than later during lookups.
			if (parentType == null)
			{
				throw new ArgumentNullException("parentType");
			}
			if (childType == null)
			{
				throw new ArgumentNullException("childType");
			}
			// Zero is the smallest allowed minimum, and min equal to max is allowed, e.g. (1, 1)
			// demands exactly one child. The default overloads use 0 and Int32.MaxValue, which
			// means optional and unlimited.
			if (minCount < 0 || minCount > maxCount)
			{
				throw new ArgumentException();
			}
			// The fields are set only here and exposed read-only, so a relation never changes
			// after construction.
			m_ParentType = parentType;
			m_ChildType = childType;
			m_MinCount = minCount;
			m_MaxCount = maxCount;
			m_RelationType = relationType;
		}


		/// <summary>
		/// Get type of parent
		/// </summary>
		public Type ParentType
		{
			get { return m_ParentType; }
		}
		/// <summary>
		/// Get type of child
		/// </summary>
		public Type ChildType
		{
			get { return m_ChildType; }
		}
		/// <summary>
		/// Get minimum number of child elements
		/// </summary>
		public int MinCount
		{
			get { return m_MinCount; }
		}
		/// <summary>
		/// Get maximum number of child elements
		/// </summary>
		public int MaxCount
		{
			get { return m_MaxCount; }
		}

		/// <summary>
		/// Get relation type of parent and child
		/// </summary>
		public ParentChildRelationType RelationType
		{
			get { return m_RelationType; }
		}
	}
}
