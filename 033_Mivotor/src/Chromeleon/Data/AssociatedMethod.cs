namespace Mivotor.Chromeleon.Data {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;

	using Mivotor.Common.Serialization;

	/// <exclude />
	/// <summary>
	/// Represents an item that is associated with another item, e. g. a shortcut to or a copy of a method.
	/// </summary>
	/// <typeparam name="T">The type of the item to be associated with, e. g. instrument method, processing method, or report definition.</typeparam>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class AssociatedMethod<T> : IAssociatedMethod<T>, ICmSerializable, ICmExtensibleDataObject
		where T : class, IDataItem {

		/// <summary>
		/// Holds the stored item for a copy; for a shortcut built from a URL it stays null and the
		/// item is looked up in the item cache on every access.
		/// </summary>
		private T m_Method;
		[CmDataMember(MemberName = "Shortcut")]
		private bool m_Shortcut;
		/// <summary>
		/// Kept for both storage types so a copy can still report an address when its item is
		/// missing.
		/// </summary>
		private Uri m_MethodUrl;
		private static List<Type> m_KnownTypeList;

		private AssociatedMethod() {
		}

		/// <summary>
		/// Internal constructor to create a new associated shortcut item for the specified method.
		/// </summary>
		/// <param name="method">The method that is to be associated with.</param>
		/// <param name="shortcut">Specifies the storage type of the associated method.</param>
		/// <param name="cloneMethod">Specifies whether the method should be created as clone or as a copy of the instance. 
		/// If this value is <see langword="true"/> the clone of the instance will be stored, otherwise not.</param>
		internal AssociatedMethod(T method, bool shortcut, bool cloneMethod) {
			// Only a non-shortcut with cloning gets a detached copy; a shortcut keeps the passed
			// instance, which is used here just to read its URL.
			if ((shortcut == false) && (cloneMethod == true)) {
				this.m_Method = method.CopyTo(null) as T;
			} else {
				this.m_Method = method;
			}
			this.m_Shortcut = shortcut;
			// Reads the URL through the stored instance, so a null method throws here, as does a
			// clone whose CopyTo result is not of type T.
			this.m_MethodUrl = this.m_Method.Url;
		}

		/// <summary>
		/// Internal constructor to create a new associated shortcut item for the specified method address.
		/// </summary>
		/// <param name="methodUrl">The URL of the method that is to be associated with.</param>
		/// <param name="shortcut">Specifies the storage type of the associated method.</param>
		/// <param name="cloneMethod">Specifies whether the method should be created as clone or as a copy of the instance. 
		/// If this value is <see langword="true"/> the clone of the instance will be stored, otherwise not.</param>
		internal AssociatedMethod(Uri methodUrl, bool shortcut, bool cloneMethod) {
			if (shortcut == false) {
				// A copy needs the item now, so an unknown address fails at construction; a
				// shortcut accepts any URL and may point at nothing.
				if (ItemCache.TryExists(methodUrl) == false) {
					throw new ArgumentException("methodUrl");
				}

				// The cast yields null when the cached item is not a T, and the Url read below
				// then throws.
				T associatedItem = ItemCache.GetItem(methodUrl) as T;

				if (cloneMethod) {
					this.m_Method = associatedItem.CopyTo(null) as T;
				} else {
					this.m_Method = associatedItem;
				}
				this.m_MethodUrl = this.m_Method.Url;
			} else {
				this.m_MethodUrl = methodUrl;
			}
			this.m_Shortcut = shortcut;
		}

		/// <summary>
		/// Initializes a new associated item for the specified method.
		/// </summary>
		/// <param name="method">The method that is to be associated with.</param>
		/// <param name="shortcut">Specifies the storage type of the associated method.</param>
		public AssociatedMethod(T method, bool shortcut)
			: this(method, shortcut, true) {
		}

		/// <summary>
		/// Initializes a new associated item for the specified method address.
		/// </summary>
		/// <param name="methodUrl">The URL of the method that is to be associated with.</param>
		/// <param name="shortcut">Specifies the storage type of the associated method.</param>
		public AssociatedMethod(Uri methodUrl, bool shortcut)
			: this(methodUrl, shortcut, true) {
		}


		/// <summary>
		/// Gets the associated method.
		/// </summary>
		/// <value>The associated method for the shortcut.</value>
		/// <value>The associated method or <see langword="null"/> if it does not exist.</value>
		public T Method {
			get {
				T method = default(T);
				// For a shortcut the item is resolved from the cache on every call, so it can
				// vanish later and this then returns null.
				if (this.Shortcut) {
					if (ItemCache.TryExists(this.m_MethodUrl)) {
						method = ItemCache.GetItem(this.m_MethodUrl) as T;
					}
				} else {
					method = this.m_Method;
				}
				return method;
			}
		}

		/// <summary>
		/// Gets the associated method URL.
		/// </summary>
		/// <value>The associated method URL; or <see langword="null"/> if the method does not exist.</value>
		public Uri MethodUrl {
			get {
				Uri methodUrl = null;
				if (this.Shortcut) {
					methodUrl = this.m_MethodUrl;
				} else {
					// A copy reports its item's current URL, which follows a later change to that
					// item, and falls back to the stored one when no item was read.
					methodUrl = (this.m_Method == null) ? this.m_MethodUrl : this.m_Method.Url;
				}
				return methodUrl;
			}
		}

		/// <summary>
		/// Determines whether the associated method exists.
		/// </summary>
		/// <value><see langword="true"/> if the associated method exists, otherwise <see langword="false"/>.</value>
		public bool Exists {
			get {
				bool exists = false;
				// A copy with no item falls through to the cache check on the stored URL, which
				// may be null after reading.
				if (!this.Shortcut && this.m_Method != null) {
					exists = true;
				} else {
					exists = ItemCache.TryExists(this.m_MethodUrl);
				}
				return exists;
			}
		}

		/// <summary>
		/// Gets the name of the associated method.
		/// </summary>
		/// <value>The name of the associated method.</value>
		/// <value><see langword="null"/> if the method does not exist.</value>
		public string Name {
			get {
				// A shortcut's name comes from the last URL segment without its extension, with no
				// cache access, so it is given even when the target is gone; for example
				// ".../My%20Method.instmeth" gives "My Method".
				if (this.Shortcut && MethodUrl != null) {
					return Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(MethodUrl.Segments.Last()));
				} else if (Method != null) {
					return Method.Name;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the related data item is a storage shortcut.
		/// </summary>
		/// <value><see langword="true"/> if the related data item is a storage shortcut; otherwise, <see langword="false"/>.</value>
		public bool Shortcut {
			get {
				return m_Shortcut;
			}
		}

		/// <summary>
		/// Gets the shortcut type of the associated item.
		/// </summary>
		/// <value>The shortcut type of the associated item.</value>
		public ShortcutType Type {
			get {
				// Matches by interface name only, so any same-named interface in another namespace
				// also matches; the checks run in this order and the first match wins.
				if (typeof(T) == typeof(IInstrumentMethod)
					|| (typeof(T).GetInterface(typeof(IInstrumentMethod).Name) != null)) {
					return ShortcutType.InstrumentMethod;
				}
				if (typeof(T) == typeof(IProcessingMethod)
					|| (typeof(T).GetInterface(typeof(IProcessingMethod).Name) != null)) {
					return ShortcutType.ProcessingMethod;
				}
				if (typeof(T) == typeof(IReportDefinition)
					|| (typeof(T).GetInterface(typeof(IReportDefinition).Name) != null)) {
					return ShortcutType.ReportDefinition;
				}
				if (typeof(T) == typeof(IDataPresentationLayout)
					|| (typeof(T).GetInterface(typeof(IDataPresentationLayout).Name) != null)) {
					return ShortcutType.DataPresentationLayout;
				}
				if (typeof(T) == typeof(ISpectraLibrary)
					|| (typeof(T).GetInterface(typeof(ISpectraLibrary).Name) != null)) {
					return ShortcutType.SpectralLibrary;
				}
				// Any other T fails only when Type is read, not at construction.
				throw new NotSupportedException();
			}
		}

		private static IEnumerable<Type> GetKnownTypes() {
			// Built lazily and not locked; each closed generic type has its own list.
			if (AssociatedMethod<T>.m_KnownTypeList == null) {
				AssociatedMethod<T>.m_KnownTypeList = new List<Type>();
				AssociatedMethod<T>.m_KnownTypeList.Add(typeof(ProcessingMethod));
				AssociatedMethod<T>.m_KnownTypeList.Add(typeof(InstrumentMethod));
				AssociatedMethod<T>.m_KnownTypeList.Add(typeof(DataPresentationLayout));
				AssociatedMethod<T>.m_KnownTypeList.Add(typeof(ReportDefinition));
				AssociatedMethod<T>.m_KnownTypeList.Add(typeof(SpectraLibrary));
			}
			return AssociatedMethod<T>.m_KnownTypeList;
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
		/// Reads data from the serialization source.
		/// </summary>
		/// <param name="source">The serialization source.</param>
		public void ReadFrom(ICmSerializationSource source) {
			// Relies on the Shortcut member having been read before this call, since it selects
			// which field is present.
			if (this.m_Shortcut == false) {
				this.m_Method = source.ReadKnownObject<T>("Method", true); //legacy
			} else {
				string methodUrl;
				source.ReadString("MethodUrl", out methodUrl, true);
				// A missing or empty MethodUrl value makes the Uri constructor throw.
				this.m_MethodUrl = new Uri(methodUrl);
			}

			Action fireCallback = source.Conditions.GetDefinedValue("FireCallback") as Action;
			if (fireCallback != null) {
				fireCallback();
			}
		}

		/// <summary>
		/// Writes the associated method to the serialization target.
		/// </summary>
		/// <param name="target">The serialization target.</param>
		public void WriteTo(ICmSerializationTarget target) {
			// Written for both storage types; a copy whose item and stored URL are both null
			// throws here.
			target.WriteString("MethodUrl", this.MethodUrl.AbsoluteUri);
			if (this.m_Shortcut == false) {
				// Writes the item through Method, so a copy writes its full item data next to the
				// URL.
				target.WriteObject("Method", this.Method); //legacy
			}

			// An optional Action passed in the serialization conditions runs once after each item
			// is written.
			Action fireCallback = target.Conditions.GetDefinedValue("FireCallback") as Action;
			if (fireCallback != null) {
				fireCallback();
			}
		}
	}
}
