/*
 * Holds one privileged action's settings inside a PrivilegedActionGroup while it is edited. The id
 * and name come from the action description and are fixed. Authorization-required,
 * comment-required and the default comment can be edited, and they start from a stored
 * PrivilegedAction when one is given. Each setter raises PropertyChanged through
 * m_PropertyChangeManager, but only when the value really changes. HasData tells whether any
 * setting differs from the empty defaults, and the nested PropertyName class maps property names
 * to localized captions.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.PrivilegedActions
{
	/// <summary>
	/// One privileged action in a <see cref="PrivilegedActionGroup"/>.
	/// </summary>
	internal class PrivilegedActionGroupDetail : IPrivilegedAction, INotifyPropertyChanged
	{
		/// <summary>
		/// The owning group, required non-null and fixed for the object's lifetime.
		/// </summary>
		private readonly PrivilegedActionGroup m_Group;
		private readonly string m_Id;
		private readonly string m_Name;

		/// <summary>
		/// Handlers that subscribe through PropertyChanged are kept here and called by RaiseEvent
		/// in the setters.
		/// </summary>
		private readonly PropertyChangeManager m_PropertyChangeManager = new PropertyChangeManager();

		// editable properties
		private bool m_AuthorizationRequired;
		private bool m_CommentRequired;
		private string m_DefaultComment;

		public PrivilegedActionGroupDetail(PrivilegedActionGroup group, Chromeleon.Common.UserManagement.Core.PrivilegedActions.ActionInfo action, PrivilegedAction privilegedAction = null)
		{
			if (group == null) { throw new ArgumentNullException("group"); }
			if (action == null) { throw new ArgumentNullException("action"); }

			m_Group = group;
			m_Id = action.Id;
			m_Name = action.Name;

			// With no stored action the editable fields keep false, false and null, which HasData
			// reports as no data.
			if (privilegedAction != null)
			{
				m_AuthorizationRequired = privilegedAction.AuthorizationRequired;
				m_CommentRequired = privilegedAction.CommentRequired;
				m_DefaultComment = privilegedAction.DefaultComment;
			}
		}

		/// <summary>
		/// Hidden from property grids, along with Id, so only Name and the editable settings are
		/// shown.
		/// </summary>
		[Browsable(false)]
		public PrivilegedActionGroup Group
		{
			[DebuggerStepThrough]
			get { return m_Group; }
		}

		[Browsable(false)]
		public string Id
		{
			[DebuggerStepThrough]
			get { return m_Id; }
		}

		public string Name
		{
			[DebuggerStepThrough]
			get { return m_Name; }
		}

		public bool AuthorizationRequired
		{
			[DebuggerStepThrough]
			get { return m_AuthorizationRequired; }
			set
			{
				// Assigning the current value again raises no event.
				if (m_AuthorizationRequired != value)
				{
					m_AuthorizationRequired = value;
					m_PropertyChangeManager.RaiseEvent(PropertyName.AuthorizationRequired, this);
				}
			}
		}

		public bool CommentRequired
		{
			[DebuggerStepThrough]
			get { return m_CommentRequired; }
			set
			{
				if (m_CommentRequired != value)
				{
					m_CommentRequired = value;
					m_PropertyChangeManager.RaiseEvent(PropertyName.CommentRequired, this);
				}
			}
		}

		public string DefaultComment
		{
			[DebuggerStepThrough]
			get { return m_DefaultComment; }
			set
			{
				// The value is normalized by StandardComment.TrimComment before the comparison, so
				// input that differs only in what TrimComment removes raises no event.
				var newValue = StandardComment.TrimComment(value);

				if (m_DefaultComment != newValue)
				{
					m_DefaultComment = newValue;
					m_PropertyChangeManager.RaiseEvent(PropertyName.DefaultComment, this);
				}
			}
		}

		/// ---------------------------------------------------------
		/// <summary>Is some privileged action overridden?</summary>
		/// ---------------------------------------------------------
		/// <returns>
		/// True, if some privileged action overridden,
		/// false otherwise</returns>
		/// ---------------------------------------------------------
		public bool HasData()
		{
			return HasData(this);
		}

		/// ---------------------------------------------------------
		/// <summary>Is some privileged action overridden?</summary>
		/// ---------------------------------------------------------
		/// <param name="action">The privileged action</param>
		/// <returns>
		/// True, if some privileged action overridden,
		/// false otherwise</returns>
		/// ---------------------------------------------------------
		public static bool HasData(IPrivilegedAction action)
		{
			// True if either flag is set or the comment holds any non-whitespace character; for
			// example, false, false and a comment of a single space gives false.
			var result =
					action.AuthorizationRequired
					|| action.CommentRequired
					|| !String.IsNullOrWhiteSpace(action.DefaultComment);
			return result;
		}

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Subscriptions are stored in m_PropertyChangeManager, the same object the setters use to
		/// raise events.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { m_PropertyChangeManager.Add(value); }
			remove { m_PropertyChangeManager.Remove(value); }
		}

		#endregion

		#region Nested type: PropertyName

		public static class PropertyName
		{
			public static readonly string Name = "Name";
			public static readonly string AuthorizationRequired = "AuthorizationRequired";
			public static readonly string CommentRequired = "CommentRequired";
			public static readonly string DefaultComment = "DefaultComment";

			/// <summary>
			/// Matches by string value. Any name not handled here is passed on to
			/// PrivilegedActionGroup.PropertyName.GetLocalized.
			/// </summary>
			public static string GetLocalized(string propertyName)
			{
				string localized;
				if (propertyName == Name)
				{
					localized = PrivilegedActionsResources.Name;
				}
				else if (propertyName == AuthorizationRequired)
				{
					localized = PrivilegedActionsResources.AuthorizationRequired;
				}
				else if (propertyName == CommentRequired)
				{
					localized = PrivilegedActionsResources.CommentRequired;
				}
				else if (propertyName == DefaultComment)
				{
					localized = PrivilegedActionsResources.DefaultComment;
				}
				else if (propertyName == PrivilegedActionGroup.PropertyName.GroupName)
				{
					localized = PrivilegedActionsResources.GroupName;
				}
				else
				{
					localized = PrivilegedActionGroup.PropertyName.GetLocalized(propertyName);
				}
				return localized;
			}
		}

		#endregion
	}
}
