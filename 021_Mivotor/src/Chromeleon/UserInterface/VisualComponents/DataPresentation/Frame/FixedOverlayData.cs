/*
 * Holds the serializable list of fixed overlay injections that a chromatogram frame keeps across
 * sessions, plus the nested entry type that names one injection by Uri and optional channel. Each
 * entry resolves its display name, icon, tool tip and existence by looking its Uri up in
 * ItemCache, with failures swallowed. Cloning the container deep-copies every entry through the
 * entry copy constructor. The formatted writer emits one sub-object per entry, and entries whose
 * Uri has no recognized host type can be stripped first.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using Mivotor.Common.Serialization;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
	using System.ComponentModel;
	using System.Drawing;

	[CmDataContract]
	public class FixedOverlayData : ICmSerializable, ICmFormattedSerializable, ICloneable
	{
		/// <summary>
		/// Serialized backing list; the collection property hands out this same instance, so
		/// callers adding to it change this object.
		/// </summary>
		[CmDataMember( KnownType = typeof( FixedOverlayInjection ) )]
		private List<FixedOverlayInjection> m_OverlayInjections = new List<FixedOverlayInjection>();
		public IList<FixedOverlayInjection> OverlayInjections
		{
			get { return m_OverlayInjections; }
			// Copies the supplied sequence into a fresh list so the caller's collection is not
			// shared; a null value throws from the List constructor.
			set { m_OverlayInjections = new List<FixedOverlayInjection>( value ); }
		}

		public bool AnyOverlaySpecified
		{
			get
			{
				// True only when some entry has a Uri and is marked overlaid; an empty list gives
				// false.
				foreach (FixedOverlayInjection injection in OverlayInjections)
					if (injection.Injection != null && injection.IsOverlaid)
						return true;

				return false;
			}
		}

		public FixedOverlayData() { }

		public FixedOverlayData( FixedOverlayData other )
		{
			foreach (FixedOverlayInjection item in other.OverlayInjections)
			{
				if (m_OverlayInjections == null)
					m_OverlayInjections = new List<FixedOverlayInjection>();
				// Entry Clone always returns a new FixedOverlayInjection, so the cast yields a
				// deep copy rather than null.
				m_OverlayInjections.Add( item.Clone() as FixedOverlayInjection );
			}
		}

        /// <summary>
        /// This method removed any overlay injection with uri that has a RelativeURL token
        /// because we cannot cache them
        /// </summary>
        public void RemoveOverlaysWithRelativeUrl()
        {
            if (m_OverlayInjections == null)
                return;

            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for (int ix = m_OverlayInjections.Count-1; ix >= 0; ix--)
            {
                Uri injection = m_OverlayInjections[ix].Injection;
                // Entries without a Uri are kept; only those whose host name type is Unknown are
                // dropped.
                if (injection != null && injection.HostNameType == UriHostNameType.Unknown)
                    m_OverlayInjections.RemoveAt(ix);
            }
        }

		#region Implementation of ICmSerializable

		public void ReadFrom( ICmSerializationSource source )
		{
		}

		public void WriteTo( ICmSerializationTarget target )
		{
		}

		public void WriteTo( ICmFormattedSerializationTarget target )
		{
			if (m_OverlayInjections == null)
				return;

			foreach (FixedOverlayInjection injection in m_OverlayInjections)
			{
				// Each entry becomes its own sub-object keyed by its upper-cased Uri text, so
				// every written entry needs a non-null Uri.
				ICmFormattedSerializationTarget t = target.AddSubObject( Resources.FORMATTED_OVERLAY_INJECTION,
					typeof( FixedOverlayInjection ).Name, injection.Injection.ToString().ToUpperInvariant() );
				t.WriteProperty( Resources.FORMATTED_INJECTION, injection.Injection.ToString() );
				t.WriteYesNo( Resources.FORMATTED_VISIBLE, injection.IsOverlaid );

				// Channel is written only when present; visibility is always written as yes/no.
				if (!String.IsNullOrEmpty( injection.Channel ))
					t.WriteProperty( Resources.FORMATTED_CHANNEL, injection.Channel );
			}
		}

		#endregion

        #region ICloneable Members

        public object Clone()
        {
            // Deep copy through the copy constructor, so the clone's list and entries are
            // independent of this one.
            return new FixedOverlayData( this );
        }

        #endregion

        [CmDataContract]
		public class FixedOverlayInjection: ICloneable
		{
			public FixedOverlayInjection() { }
			public FixedOverlayInjection( Uri injection, bool isOverlaid ) : this( injection, null, isOverlaid, null ) { }
			public FixedOverlayInjection( Uri injection, bool isOverlaid, string name ) : this( injection, null, isOverlaid, name ) { }
			public FixedOverlayInjection( Uri injection, string channel, bool isOverlaid ) : this( injection, channel, isOverlaid, null ) { }
            /// <summary>
            /// Target of the shorter constructors; a name passed here seeds the name cache so Name
            /// skips the ItemCache lookup.
            /// </summary>
            public FixedOverlayInjection(Uri injection, string channel, bool isOverlaid, string name)
            {
                Injection = injection;
                IsOverlaid = isOverlaid;
                Channel = channel;
                m_CachedName = name;
            }
		
			public FixedOverlayInjection( IInjection injection, bool isOverlaid ) : this(injection, null, isOverlaid) {}
			/// <summary>
			/// Takes the Uri and name from the live injection, so the name is cached without any
			/// lookup.
			/// </summary>
			public FixedOverlayInjection( IInjection injection, string channel, bool isOverlaid )
			{
				Injection = injection.Url;
				IsOverlaid = isOverlaid;
				Channel = channel;
				m_CachedName = injection.Name;
			}

			public FixedOverlayInjection( FixedOverlayInjection other )
			{
				// Rebuilds the Uri from its text so the copy does not share the Uri instance.
				Injection = other.Injection == null ? null : new Uri( other.Injection.ToString() );
				IsOverlaid = other.IsOverlaid;
				Channel = other.Channel;

				// With a Uri, reading other.Name may resolve the name through ItemCache and store
				// it in the source as well; without one the cached value is copied as is.
				m_CachedName = other.Injection == null ? other.m_CachedName : other.Name;
			}

			[CmDataMember]
			public Uri Injection { get; set; }

			[CmDataMember]
			public bool IsOverlaid { get; set; }

			[CmDataMember]
			public string Channel { get; set; }

			/// <summary>
			/// Persisted under the member name "Name", so saved data carries the resolved name.
			/// </summary>
			[CmDataMember( MemberName = "Name" )]
			[DefaultValue( null )]
			private string m_CachedName;
			public string Name
			{				
				// Resolution order is cached name, then the cache item's name, then the Uri text;
				// if the item name is empty nothing is cached and the lookup repeats on the next
				// read.
				get
				{
					// if set, use cached name to save overhead
					if (!String.IsNullOrEmpty(m_CachedName))
						return m_CachedName;
					
					try
					{
                        if (ItemCache.Exists(Injection))
                        {
                            IDataItem item = ItemCache.GetItem(Injection);
                            if (item != null)
                            {
                                m_CachedName = item.Name;
                                return m_CachedName;
                            }
                        }
					}
					catch
					{
					}

					return Injection.ToString();
				}
				set { m_CachedName = value; }
			}

			/// <summary>
			/// Falls back to the not-available image when the lookup throws or returns no
			/// injection; with a channel, the injection image is used only if that signal exists.
			/// </summary>
			public System.Drawing.Image NavigationImage
			{
				get
				{
					Image image = NavigationImages.NotAvailable;
					IInjection referenceInjection = null;
					try
					{
						referenceInjection = ItemCache.GetItem( Injection ) as IInjection;
					}
					catch (Exception)
					{
					}

					if (referenceInjection != null)
					{
						if (!String.IsNullOrEmpty( Channel ))
						{
							if (referenceInjection.Signals.ContainsKey( Channel ))
							{
								ISignal referenceSignal = referenceInjection.Signals[Channel];
								image = NavigationImages.GetInjectionImage( referenceInjection ); ;
							}
						}
						else
						{
							image = NavigationImages.GetInjectionImage( referenceInjection );
						}
					}
					return image;
				}
			}

			/// <summary>
			/// Returns the exception message when the lookup throws, a formatted error when the
			/// channel is missing, otherwise the signal or injection text; an unresolved item
			/// without an exception gives an empty string.
			/// </summary>
			public string ToolTipText
			{
				get
				{
					string str = String.Empty;

					IInjection referenceInjection = null;
					try
					{
						referenceInjection = ItemCache.GetItem( Injection ) as IInjection;
					}
					catch (Exception ex)
					{
						str = ex.Message;
					}

					if (referenceInjection != null)
					{
						if (!String.IsNullOrEmpty( Channel ))
						{
							// Attempt to find the proper signal from the channel name
							ISignal signal = null;
							if (referenceInjection.Signals.ContainsKey( Channel ))
								signal = referenceInjection.Signals[Channel];
							else
								str = string.Format(Resources.ERROR_CHANNEL_NOT_AVAILABLE, Channel, referenceInjection );
							
							if (signal != null)
								str = signal.ToString();
						}
						else
							str = referenceInjection.ToString();
					}
					return str;
				}
			}

			/// <summary>
			/// False only when the lookup throws or a named channel is absent; a lookup that
			/// returns null or a non-injection still counts as existing.
			/// </summary>
			public bool DoesItemExist
			{
				get
				{
					IInjection referenceInjection = null;
					try
					{
						referenceInjection = ItemCache.GetItem( Injection ) as IInjection;
					}
					catch (Exception)
					{
						return false;
					}

					if (referenceInjection != null)
					{
						if (!String.IsNullOrEmpty( Channel ) && (!referenceInjection.Signals.ContainsKey( Channel )))
						{
							return false;
						}
					}

					return true;
				}
			}

			public override string ToString()
			{
				// Four texts result from channel present or not crossed with overlaid or hidden.
				if (String.IsNullOrEmpty( Channel))
				{
					return IsOverlaid ?
						"Overlay injection " + Injection.ToString() :
						"Hidden overlay injection " + Injection.ToString();
				}
				else
				{
					return IsOverlaid ?
						"Overlay channel " + Channel + " of injection " + Injection.ToString() :
						"Hidden overlay channel " + Channel + " of injection " + Injection.ToString();
				}
			}

			/// <summary>
			/// Examples: unnamed third injection of sequence "S" gives "S #3"; named "A" under
			/// parent "P" that is not the current sequence gives "P/A"; any result gets " (ch)"
			/// appended when a channel is given.
			/// </summary>
			public static string GetDisplayName(IInjection injection, string channel, ISequence currentSequence)
			{
				if (injection == null)
					return string.Empty;

				string displayString = string.Empty;

				// Items which have an empty name are shown as their index in the sequence
				string name = injection.Name;

				if (string.IsNullOrEmpty(injection.Name))
				{
					// unnamed injections
					IParentItem parent = injection.Parent;
					if (parent is ISequence)
					{
						// parent is a sequence
						ISequence sequence = parent as ISequence;
						// IndexOf is zero-based, hence +1; an injection missing from the list
						// would show as #0.
						int index = sequence.Injections.IndexOf(injection)+1;
						displayString = string.Format("{0} #{1}", sequence.Name, index);
					}
				}
				else if (injection.Parent != currentSequence)
				{
					displayString = string.Format( "{0}/{1}", injection.Parent.Name, injection.Name );
				}
				else
				{
					displayString = injection.Name;
				}

				// Append the channel name, if there is one
				if (!string.IsNullOrEmpty(channel))
				{
					displayString += string.Format( " ({0})", channel );
				}

				return displayString;
			}

			#region ICloneable Members

			/// <summary>
			/// Same copy path as the container clone, giving an independent Uri instance.
			/// </summary>
			public object Clone()
			{
				return new FixedOverlayInjection( this );
			}

			#endregion
		}

	}
}
