using System;

namespace Mivotor.Chromeleon.Help
{
	/// <summary>
	/// This attribute is used to link to a value of HelpTopicId within source files.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
	public sealed class HelpTopicAttribute : Attribute
	{
		/// <summary>
		/// Set once in the constructor. AllowMultiple is false, so a target carries at most one
		/// topic id.
		/// </summary>
		private HelpTopicId m_AssociatedId;

		/// <summary>
		/// Constructor for the topic attribute.
		/// </summary>
		public HelpTopicAttribute(HelpTopicId associatedId)
		{
            m_AssociatedId = associatedId;
		}

		/// <summary>
		/// The assigned HelpTopicId value.
		/// </summary>
		public HelpTopicId AssociatedId
		{
			get { return m_AssociatedId; }
		}
	}
}
