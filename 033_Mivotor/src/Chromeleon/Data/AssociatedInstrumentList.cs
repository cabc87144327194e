namespace Mivotor.Chromeleon.Data {
	using System;
	using System.Collections.Generic;

	using Mivotor.Common.Serialization;

	/// <exclude />
	/// <summary>
	/// This class implements an associated instrument list.
	/// </summary>
	/// <remarks>
	/// This class provides a list interface for a set of associated instruments.
	/// </remarks>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class AssociatedInstrumentList : SimpleItemList<IAssociatedInstrument>, IAssociatedInstrumentList, ICloneable, ICmSerializable, ICmExtensibleDataObject {
		static List<Type> m_KnownTypeList;

		/// <summary>
		/// Initializes a new instance of the AssociatedInstrumentList class.
		/// </summary>
		public AssociatedInstrumentList() : base() {

		}
		
		/// <summary>
		/// Initializes a new instance of the AssociatedInstrumentList class.
		/// </summary>
		/// <param name="other"> The other associated instrument list.</param>
		/// <returns>A new instance of the AssociatedInstrumentList class.</returns>
		internal AssociatedInstrumentList(AssociatedInstrumentList other) {
			// Enumerates as the concrete type, so an item of another IAssociatedInstrument
			// implementation throws an InvalidCastException.
			foreach (AssociatedInstrument associatedInstrument in other) {
				// Each entry is cloned so the new list shares no items with the source.
				AssociatedInstrument associatedInstrumentClone = associatedInstrument.Clone() as AssociatedInstrument;
				this.Add(associatedInstrumentClone);
			}
		}

		/// <exclude />
		/// <summary>
		/// Inserts an element into the list at the specified index.
		/// </summary>
		/// <param name="index">The index of the element to be inserted.</param>
		/// <param name="item">The object to insert.</param>
		/// <exception cref="ArgumentOutOfRangeException">The <paramref name="index">index</paramref> value is less than zero or greater than the list's count.</exception>
		protected override void InsertItem(int index, IAssociatedInstrument item) {
			// Every add path, including Add, ReadFrom and the copy constructor, goes through here,
			// so a duplicate always throws.
			if (!AssureItemIsUnique(item)) {
				// We already have an associated instrument with your provided name...
				throw new InvalidOperationException();
			}

			base.InsertItem(index, item);
		}

		/// <summary>
		/// Assures that an associated instrument of the specified instrument and server name isn't already in place.
		/// </summary>
		/// <param name="item">The associated instrument.</param>
		/// <returns><see langword="true"/> if an associated instrument is unique, otherwise <see langword="false"/>.</returns>
		protected bool AssureItemIsUnique(IAssociatedInstrument item) {
			foreach (IAssociatedInstrument associatedInstrument in this) {
				// Two entries clash only when both instrument name and server name match, ignoring
				// case; the same instrument on another server is allowed.
				if (String.Equals(associatedInstrument.InstrumentName, item.InstrumentName, StringComparison.OrdinalIgnoreCase)
					&& String.Equals(associatedInstrument.InstrumentServerName, item.InstrumentServerName, StringComparison.OrdinalIgnoreCase)) {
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
			if (m_KnownTypeList == null) {
				m_KnownTypeList = new List<Type>();
				m_KnownTypeList.Add(typeof(AssociatedInstrument));
			}
			return m_KnownTypeList;
		}

		/// <summary>
		/// Reads and copies data from the serialization source.
		/// </summary>
		/// <param name="source">The serialization source.</param>
		/// <exception cref="ArgumentNullException">The source is null.</exception>
		public void ReadFrom(ICmSerializationSource source) {
			foreach (ICmSerializationSource subSource in source.SubSources) {
				// Sub-sources with other names are skipped without error.
				if (subSource.Name == typeof(AssociatedInstrument).Name) {
					AssociatedInstrument associatedInstrument = subSource.ReadKnownObject<AssociatedInstrument>(String.Empty, true);
					// A stored duplicate makes reading throw part way, leaving the entries read so
					// far in the list.
					this.Add(associatedInstrument);
				}
			}
		}

		/// <summary>
		/// Serializes and writes data to the serialization target.
		/// </summary>
		/// <param name="target">The serialization target.</param>
		/// <exception cref="ArgumentNullException">The target is null.</exception>
		public void WriteTo(ICmSerializationTarget target) {
			foreach (IAssociatedInstrument associatedInstrument in base.Items) {
				// The element name written here must match the name ReadFrom looks for.
				target.AddSubTarget(typeof(AssociatedInstrument).Name).WriteObject(String.Empty, associatedInstrument);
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

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>A clone of this instance.</returns>
		public object Clone() {
			return new AssociatedInstrumentList(this);
		}

	}
}
