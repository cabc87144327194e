/*
 * Wraps a PoliciesSet and exposes a few header values from it as typed properties, each stored
 * under a slash-separated key. The set is created on first access, so readers never see null. The
 * getters supply defaults (0, DateTimeOffset.MinValue, empty string) when a key was never written.
 */
using Mivotor.Common.Serialization;
using System.Diagnostics.CodeAnalysis;
using System;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
	public class PoliciesBase
	{
		#region Constants

		/// <summary>
		/// Keys into the PoliciesSet; changing one makes values saved under the old key unreadable
		/// through these properties.
		/// </summary>
		public const string TRANSACTION_COUNTER = "Header/TransactionCounter";
		public const string LAST_SAVE_TIME = "Header/LastChange/Time";
		public const string LAST_SAVE_COMPUTER = "Header/LastChange/Computer";
		public const string LAST_SAVE_OPERATOR = "Header/LastChange/Operator";

		#endregion Constants

		#region Fields

		private PoliciesSet m_PoliciesSet;

		#endregion Fields

		#region Properties

		public PoliciesSet PoliciesSet
		{
			get
			{
				if (m_PoliciesSet == null)
				{
					m_PoliciesSet = new PoliciesSet();
				}
				return m_PoliciesSet;
			}
			protected set
			{
				// Stores a new PoliciesSet built from the value; null clears the field, and the
				// next read of the getter creates an empty set.
				m_PoliciesSet = value == null ? null : new PoliciesSet(value);
			}
		}

		/// <summary>
		/// TransactionCounter is used to detect modifications to roles, groups, policies, and workspaces.
		/// </summary>
		public int TransactionCounter
		{
			get { return this.PoliciesSet.GetIntValue(TRANSACTION_COUNTER, 0); }
			set { this.PoliciesSet.AddIntValue(TRANSACTION_COUNTER,value); }
		}

		/// <summary>
		/// Gets the last save timestamp. If there was no previous save, this value will be DateTimeOffset.MinValue.
		/// </summary>
		public DateTimeOffset LastSaveTime
		{
			get 
			{
				return this.PoliciesSet.GetDateTimeValue(LAST_SAVE_TIME, DateTimeOffset.MinValue);
			}
			set
			{
				this.PoliciesSet.AddDateTimeValue(LAST_SAVE_TIME, value);
			}
		}

		/// <summary>
		/// Gets the last save operator. If there was no previous save, this value will be an empty string.
		/// </summary>
		public string LastSaveOperator
		{
			get
			{
				return this.PoliciesSet.GetStringValue(LAST_SAVE_OPERATOR, string.Empty);
			}
			set
			{
				this.PoliciesSet.AddStringValue(LAST_SAVE_OPERATOR, value);
			}
		}

		/// <summary>
		/// Gets the last save computer. If there was no previous save, this value will be an empty string.
		/// </summary>
		public string LastSaveComputer
		{
			get
			{
				return this.PoliciesSet.GetStringValue(LAST_SAVE_COMPUTER, string.Empty);
			}
			set
			{
				this.PoliciesSet.AddStringValue(LAST_SAVE_COMPUTER, value);
			}
		}

		#endregion Properties

		#region Constructors

		public PoliciesBase()
		{
		}

		/// <summary>
		/// Unlike the setter and the copy constructor, this keeps the given instance itself, so
		/// changes made through this object show in the caller's set; a null here is replaced
		/// lazily by the getter.
		/// </summary>
		public PoliciesBase(PoliciesSet policiesSet)
		{
			m_PoliciesSet = policiesSet;
		}

		public PoliciesBase(PoliciesBase other)
		{
			if (other == null)
			{
				m_PoliciesSet = new PoliciesSet();
			}
			else
			{
				// Reads other.PoliciesSet through its getter, which creates an empty set on other
				// if it had none.
				m_PoliciesSet = new PoliciesSet(other.PoliciesSet);
			}
		}

		#endregion Constructors
	}
}
