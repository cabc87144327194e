namespace Mivotor.Chromeleon.Data {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	using Mivotor.Common.Serialization;

	/// <exclude />
	/// <summary>
	/// This class implements a list of associated methods.
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class AssociatedMethodList<T> : ExtendedBindingList<IAssociatedMethod<T>>, ICmSerializable, ICmExtensibleDataObject
			where T : class, IDataItem {
		static List<Type> m_KnownTypeList;

		#region instance methods

		/// <summary>
		/// Inserts an element into the list at the specified index.
		/// </summary>
		/// <param name="index">The index of the element to be inserted.</param>
		/// <param name="item">The object to insert.</param>
		/// <exception cref="ArgumentOutOfRangeException">The <paramref name="index">index</paramref> value is less than zero or greater than the list's count.</exception>
		protected override void InsertItem(int index, IAssociatedMethod<T> item) {
			// Names are compared with case, so names differing only in case are allowed; a
			// shortcut's name is taken from its URL.
			if (!AssureNameIsUnique(item.Name)) {
				// We already have an associated method with your provided name...
				throw new InvalidOperationException();
			}

			base.InsertItem(index, item);
		}

		/// <summary>
		/// Assures that an associated method with the specified name isn't already in place.
		/// </summary>
		/// <param name="itemName">The name of the item.</param>
		/// <returns><see langword="true"/> if an associated method name is unique, otherwise <see langword="false"/>.</returns>
		bool AssureNameIsUnique(string itemName) {

			// An entry with a null Name throws here, and an item with a null name passes this
			// check.
			foreach (IAssociatedShortcutItem associatedMethod in this) {
				if (associatedMethod.Name.Equals(itemName)) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Gets a enumerable of concrete types that are known to the data contract.
		/// </summary>
		/// <returns>An enumerable of types that are known to the data contract.</returns>
		static IEnumerable<Type> GetKnownTypes() {
			if (AssociatedMethodList<T>.m_KnownTypeList == null) {
				AssociatedMethodList<T>.m_KnownTypeList = new List<Type>();
				AssociatedMethodList<T>.m_KnownTypeList.Add(typeof(AssociatedMethod<T>));
			}
			return AssociatedMethodList<T>.m_KnownTypeList;
		}

		/// <summary>
		/// Reads and copies data from the serialization source.
		/// </summary>
		/// <param name="source">The serialization source.</param>
		/// <exception cref="ArgumentNullException">The source is null.</exception>
		public void ReadFrom(ICmSerializationSource source) {
			foreach (ICmSerializationSource subSource in source.SubSources) {
				// This literal must match the sub-target name used in WriteTo.
				if (subSource.Name == "AssociatedMethod") {
					IAssociatedMethod<T> associatedMethod = subSource.ReadKnownObject<IAssociatedMethod<T>>(String.Empty, true);
					// Goes through InsertItem, so a duplicate name in stored data throws while
					// reading.
					this.Add(associatedMethod);
				}
			}
		}

		/// <summary>
		/// Serializes and writes data to the serialization target.
		/// </summary>
		/// <param name="target">The serialization target.</param>
		/// <exception cref="ArgumentNullException">The target is null.</exception>
		public void WriteTo(ICmSerializationTarget target) {
			foreach (IAssociatedMethod<T> associatedMethod in base.Items) {
				target.AddSubTarget("AssociatedMethod").WriteObject(String.Empty, associatedMethod);
			}
		}

        /// <summary>
        /// Gets or sets the extended data object.
        /// </summary>
        /// <value>The extended data object.</value>
		public CmExtensionDataObject ExtensionData
		{
			get;
			set;
		}

		#endregion
	}
}
