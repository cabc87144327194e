/*
 * Models one group of privileged actions as a bindable row whose two group-level flags mirror its
 * detail rows. Setting a group flag pushes the value into every detail. UpdateAggregatedProperties
 * recomputes each flag as true only when all details have it set. Change notifications go through
 * a PropertyChangeManager that also backs the PropertyChanged event, and PropertyName maps these
 * property names to localized captions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using static Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.PrivilegedActions
{
	internal class PrivilegedActionGroup : INotifyPropertyChanged
	{
		public static class PropertyName
		{
			public static readonly string GroupName = "GroupName";
			public static readonly string GroupAuthorizationRequired = "GroupAuthorizationRequired";
			public static readonly string GroupCommentRequired = "GroupCommentRequired";
			public static readonly string GroupDefaultComment = "GroupDefaultComment";

			/// <summary>
			/// Any name other than the four group properties is returned unchanged.
			/// </summary>
			public static string GetLocalized(string propertyName)
			{
				if (propertyName == GroupName)
					return PrivilegedActionsResources.GroupName;
				if (propertyName == GroupAuthorizationRequired)
					return PrivilegedActionsResources.GroupAuthorizationRequired;
				if (propertyName == GroupCommentRequired)
					return PrivilegedActionsResources.GroupCommentRequired;
				if (propertyName == GroupDefaultComment)
					return PrivilegedActionsResources.GroupDefaultComment;

				return propertyName;
			}
		}

		private readonly string m_GroupName;
		private bool m_GroupAuthorizationRequired;
		private bool m_GroupCommentRequired;
		private readonly SafeBindingList<PrivilegedActionGroupDetail> m_Details = new SafeBindingList<PrivilegedActionGroupDetail>();
		private readonly PropertyChangeManager m_PropertyChangeManager = new PropertyChangeManager();

		public PrivilegedActionGroup(string group)
		{
			m_GroupName = group;
			m_Details.RaiseListChangedForNewSubscribers = false;
		}

		public string GroupName
		{
			[DebuggerStepThrough]
			get { return m_GroupName; }
		}

		public bool GroupAuthorizationRequired
		{
			[DebuggerStepThrough]
			get { return m_GroupAuthorizationRequired; }
			// The event fires only on a real change, but the value is copied into every detail
			// regardless, so re-setting the same value still overwrites details that differ.
			set
			{
				if (m_GroupAuthorizationRequired != value)
				{
					m_GroupAuthorizationRequired = value;
					m_PropertyChangeManager.RaiseEvent(PropertyName.GroupAuthorizationRequired, this);
				}

				foreach (var subAction in m_Details)
				{
					subAction.AuthorizationRequired = value;
				}
			}
		}

		public bool GroupCommentRequired
		{
			[DebuggerStepThrough]
			get { return m_GroupCommentRequired; }
			set
			{
				if (m_GroupCommentRequired != value)
				{
					m_GroupCommentRequired = value;
					m_PropertyChangeManager.RaiseEvent(PropertyName.GroupCommentRequired, this);
				}

				foreach (var subAction in m_Details)
				{
					subAction.CommentRequired = value;
				}
			}
		}

		public string GroupDefaultComment
		{
			// Always returns null; default comments are read from each detail instead.
			[DebuggerStepThrough]
			get { return null; }
		}

		public IList<PrivilegedActionGroupDetail> Details
		{
			[DebuggerStepThrough]
			get { return m_Details; }
		}

		/// <summary>
		/// With a null privilegedAction the detail represents a catalogue action that has no stored
		/// setting.
		/// </summary>
		public void Add(ActionInfo action, PrivilegedAction privilegedAction = null)
		{
			var detail = new PrivilegedActionGroupDetail(this, action, privilegedAction);
			m_Details.Add(detail);
		}

		public void UpdateAggregatedProperties()
		{
			// With no details, both flags are cleared through the setters, which raise events only
			// if a flag was true.
			if (m_Details.Count == 0)
			{
				GroupAuthorizationRequired	= false;
				GroupCommentRequired		= false;
				return;
			}

			bool allAuthorizationRequired = true;
			bool allCommentRequired = true;

			foreach (var actionDetail in m_Details)
			{
				if (actionDetail.AuthorizationRequired == false)
					allAuthorizationRequired = false;
				if (actionDetail.CommentRequired == false)
					allCommentRequired = false;

				// Once both flags are false, no later detail can change the result. For example,
				// details (true, false) then (false, true) end the scan after the second one.
				if (allAuthorizationRequired == false && allCommentRequired == false)
					break;
			}

			// The fields are set directly rather than through the setters, so recomputing the
			// group does not push values back into its details.
			if (m_GroupAuthorizationRequired != allAuthorizationRequired)
			{
				m_GroupAuthorizationRequired = allAuthorizationRequired;
				m_PropertyChangeManager.RaiseEvent(PropertyName.GroupAuthorizationRequired, this);
			}

			if (m_GroupCommentRequired != allCommentRequired)
			{
				m_GroupCommentRequired = allCommentRequired;
				m_PropertyChangeManager.RaiseEvent(PropertyName.GroupCommentRequired, this);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { m_PropertyChangeManager.Add(value); }
			remove { m_PropertyChangeManager.Remove(value); }
		}
	}
}
