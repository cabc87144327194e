/*
 * Holds a serializable list of chromatogram overlays that can be applied to another context; each
 * entry stores an injection by its CopiedId and a channel by name. GetRelativeOverlaysFromContext
 * captures the permanent overlays of the current context. SetRelativeOverlaysToContext maps stored
 * entries back to injections in the current sample list and adds them as permanent overlays. Which
 * fields an entry holds decides its overlay type when it is restored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator {
	[CmDataContract]
	public class RelativeOverlayData {
		/// <summary>
		/// One stored overlay. Either field may be null: a null injection id restores as an overlay
		/// on the current injection, and a null or empty channel as an overlay on the current
		/// channel.
		/// </summary>
		[CmDataContract]
		public class RelativeOverlayInjection {
			[DefaultValue((string)null)]
			[CmDataMember(MemberName = "InjectionId")]
			private Guid? m_InjectionId;
			[DefaultValue((string)null)]
			[CmDataMember(MemberName = "ChannelName")]
			private String m_ChannelName;

			public RelativeOverlayInjection() {
			}

			/// <summary>
			/// A null injection leaves the id null; the channel name is stored as given, including
			/// null or empty.
			/// </summary>
			public RelativeOverlayInjection(IInjection injection, String channelName) {
				if (injection != null) {
					m_InjectionId = injection.CopiedId;
				}
				m_ChannelName = channelName;
			}

			public Guid? InjectionId {
				get {
					return m_InjectionId;
				}
			}

			public String ChannelName {
				get {
					return m_ChannelName;
				}
			}
		}

		public IList<RelativeOverlayInjection> ChromatogramOverlays {
			get {
				return m_ChromatogramOverlays;
			}
			// The setter copies the given sequence, so later changes to the caller's list do not
			// affect this object.
			set {
				m_ChromatogramOverlays = new List<RelativeOverlayInjection>(value);
			}
		}
		[CmDataMember(KnownType = typeof(RelativeOverlayInjection))]
		private List<RelativeOverlayInjection> m_ChromatogramOverlays = new List<RelativeOverlayInjection>();

		/// <summary>
		/// Resolves every stored entry against the current sample list and skips entries that
		/// resolve to nothing. Found items are added as permanent overlays unless already present,
		/// and the context is written only if at least one item was found.
		/// </summary>
		public static void SetRelativeOverlaysToContext(RelativeOverlayData relativeOverlayData, DataPresentationContextHelper context) {
			var injections = context.CurrentSampleList;
			var chromatogramOverlays = context.CurrentChromatogramOverlays;
			var newChromatogramOverlays = new List<ChromatogramOverlayItem>();
			foreach (var relativeChromatogramOverlay in relativeOverlayData.ChromatogramOverlays) {
				var newOverlayItem = TryFindChromatogramOverlayItem(injections, relativeChromatogramOverlay);
				if (newOverlayItem != null) {
					newChromatogramOverlays.Add(newOverlayItem);
				}
			}
			if (newChromatogramOverlays.Any()) {
				if (chromatogramOverlays == null) {
					chromatogramOverlays = new ChromatogramOverlayData(newChromatogramOverlays);
				} else {
					foreach (var newOverlayItem in newChromatogramOverlays) {
						if (!chromatogramOverlays.ContainsOverlay(newOverlayItem, permanent: true)) {
							// AddOverlay returns the updated data, so the result is reassigned.
							chromatogramOverlays = chromatogramOverlays.AddOverlay(newOverlayItem, permanent: true);
						}
					}
				}
				context.CurrentChromatogramOverlays = chromatogramOverlays;
			}
		}

		/// <summary>
		/// Chooses the overlay type from what was found: injection only gives a fixed injection on
		/// the current channel, channel only gives a fixed channel on the current injection, both
		/// give a fixed chromatogram, and neither gives null. A stored id whose injection is not in
		/// the list counts as not found, so with a channel name it becomes a fixed-channel overlay.
		/// </summary>
		private static ContextData.ChromatogramOverlayItem TryFindChromatogramOverlayItem(IList<IInjection> injections, RelativeOverlayInjection relativeChromatogramOverlay) {
			if (injections == null || relativeChromatogramOverlay == null) {
				return null;
			}
			IInjection foundInjection = null;
			if (relativeChromatogramOverlay.InjectionId != null) {
				foundInjection = injections.FirstOrDefault(inj => Object.Equals(inj.CopiedId, relativeChromatogramOverlay.InjectionId.Value));
			}
			Channel foundChannel = null;
			if (!String.IsNullOrEmpty(relativeChromatogramOverlay.ChannelName)) {
				// The channel is built from its name alone; no lookup checks that it exists.
				foundChannel = new Channel(relativeChromatogramOverlay.ChannelName);
			}
			ChromatogramOverlayItem newOverlayItem = null;
			if (foundInjection != null && foundChannel == null) {
				// overlay with fixed injection and relative channel
				newOverlayItem = new ContextData.ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, foundInjection, null);
			} else if (foundInjection == null && foundChannel != null) {
				// overlay with relative injection and fixed channel
				newOverlayItem = new ContextData.ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChannelCurrentInjection, null, foundChannel);
			} else if (foundInjection != null && foundChannel != null) {
				// overlay with fixed injection and fixed channel
				newOverlayItem = new ContextData.ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChromatogram, foundInjection, foundChannel);
			}
			return newOverlayItem;
		}

		/// <summary>
		/// Returns null when there is no context or no overlay besides the current chromatogram.
		/// Only permanent overlays are kept: one with an injection only if that injection belongs
		/// to the current sequence, and one without an injection only if it has a channel name. The
		/// result can therefore hold an empty list.
		/// </summary>
		public static RelativeOverlayData GetRelativeOverlaysFromContext(DataPresentationContextHelper context) {
			if (context == null) {
				return null;
			}
			var sequence = context.CurrentSequence;
			var chromatogramOverlays = context.CurrentChromatogramOverlays;
			if (chromatogramOverlays == null || !chromatogramOverlays.ContainsOverlaysExceptCurrentChromatogram) {
				return null;
			}
			var relativeOverlays = new List<RelativeOverlayInjection>();
			foreach (var aOverlay in chromatogramOverlays.Items) {
				if (aOverlay.IsPermanent) {
					IInjection theInjection = aOverlay.OverlayItem.Injection;
					String theChannelName = aOverlay.OverlayItem.ChannelName;
					if (theInjection != null && sequence != null && theInjection.Parent == sequence) {
						relativeOverlays.Add(new RelativeOverlayInjection(theInjection, theChannelName));
					} else if (theInjection == null && !String.IsNullOrEmpty(theChannelName)) {
						relativeOverlays.Add(new RelativeOverlayInjection(null, theChannelName));
					}
				}
			}
			return new RelativeOverlayData() { ChromatogramOverlays = relativeOverlays };
		}
	}
}
