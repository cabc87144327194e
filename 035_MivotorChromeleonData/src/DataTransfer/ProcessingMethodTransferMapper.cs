/*
 * Builds the transfer record for a processing method item, turning its in-memory settings into a
 * flat ProcessingMethodTransferData. The constructor registers child mappers for components,
 * detection settings, smart detection settings, unidentified peak groups and system suitability
 * tests. CreateVersionTransferData lets the base build the record, then with fullData copies the
 * method settings. It also first prunes the item's calibration conditions through
 * CleanUpCalibration and its three helpers, so that it changes the item itself. It then writes one
 * CalibrationSettingTransferData row per injection, component and disabled channel. GetLinks and
 * the two field collection iterators add spectra library links, the fixed calibration sequence
 * link and named field collections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
	internal class ProcessingMethodTransferMapper : ItemTransferMapper
	{
		#region Constants and Fields

		// All components have the same Guid ID
		public static readonly Guid AllComponentsCopiedId=Guid.Empty;
		/// <summary>
		/// Relative component id written in the same every-component case.
		/// </summary>
		public const int AllComponents=0;

		#endregion Constants and Fields

		#region Constructors and Destructors

		/// <summary>
		/// Registers the child mappers in the base's SimpleItemMappers collection, with the item
		/// type passed to the base constructor.
		/// </summary>
		public ProcessingMethodTransferMapper() : base(ItemTypeId.ProcessingMethod)
		{
			SimpleItemMappers.Add(new ComponentTransferMapper());
			SimpleItemMappers.Add(new DetectionSettingTransferMapper());
			SimpleItemMappers.Add(new SmartDetectionSettingTransferMapper());
			SimpleItemMappers.Add(new UnidentifiedPeakGroupTransferMapper());
			SimpleItemMappers.Add(new SystemSuitabilityTestTransferMapper());
		}

		#endregion Constructors and Destructors

		#region Public Methods and Operators

		public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
		{
			if (item == null) throw new ArgumentNullException(nameof(item));

			var dataItem=item as DataItem;
			// The as cast relies on the base returning a ProcessingMethodTransferData;
			// CreateEmptyVersionTransferData below supplies that type. When fullData is false,
			// only the base fields are filled.
			var data=base.CreateVersionTransferData(item, versionInfo, fullData) as ProcessingMethodTransferData;
			if (fullData)
			{
				var procmethod=dataItem.BaseData as ProcessingMethodData;

				data.BlankRunSubtractionMode=procmethod.BlankRunSubtraction.SubtractionMode;
				data.MatrixBlankRunSubtractionEnabled=procmethod.MatrixBlankSubtractionEnabled;
				data.RetentionTimeDetermination=procmethod.RetentionTimeDetermination;
				// A missing Appearance is stored as an empty string rather than null, so the
				// record always carries a string.
				if (procmethod.Appearance != null)
					data.Appearance=procmethod.Appearance.OuterXml;
				else
					data.Appearance=string.Empty;

				data.DetectionAlgorithmMode=procmethod.AlgorithmMode;

				data.InjectVolume=procmethod.AmountInterpretation.InjectVolume;
				data.ReferenceInjectVolumeType=procmethod.AmountInterpretation.ReferenceInjectVolumeType;

				data.CalibrationMode=procmethod.GlobalCalibrationSettings.CalibrationMode;
				data.CurveFitting=procmethod.GlobalCalibrationSettings.CurveFitting;
				data.SeparateCalibration=procmethod.GlobalCalibrationSettings.SeparateCalibration;

				data.DeadTime=procmethod.DelayTimeSettings.DeadTime.UncheckedValue;
				data.SecondDetector=procmethod.DelayTimeSettings.SecondDetector.UncheckedValue;
				data.ThirdDetector=procmethod.DelayTimeSettings.ThirdDetector.UncheckedValue;
				// Here .Value needs the delay times to hold a value, since there is no fallback;
				// the UV and smart detection values below fall back to 0 instead.
				data.SecondDetectorDelayTime=procmethod.DelayTimeSettings.SecondDetectorDelayTime.UncheckedValue.Value;
				data.ThirdDetectorDelayTime=procmethod.DelayTimeSettings.ThirdDetectorDelayTime.UncheckedValue.Value;

				data.ScreeningThreshold=procmethod.SpectraLibraryScreening.SpectraMatchConditions.Threshold.UncheckedValue.Value;
				data.ScreeningMatchCriterion=procmethod.SpectraLibraryScreening.SpectraMatchConditions.MatchCriterion;
				data.ScreeningRestrictWavelengthRange=procmethod.SpectraLibraryScreening.SpectraMatchConditions.RestrictWavelengthRange;
				data.ScreeningSpectrumDerivative=procmethod.SpectraLibraryScreening.SpectraMatchConditions.SpectrumDerivative;
				// Both screening wavelength bounds are read with .Value and so must be set.
				data.ScreeningWavelengthRange=new ValuePair<double>(procmethod.SpectraLibraryScreening.SpectraMatchConditions.WavelengthRange.MinimumValue.Value,
					procmethod.SpectraLibraryScreening.SpectraMatchConditions.WavelengthRange.MaximumValue.Value);

				data.UVBackgroundSubtractionMode=procmethod.UVSettings.BackgroundSubtractionMode;
				// Each bunch setting is cast with as to NumericValue before its unchecked value is
				// read.
				var peakSpectrumBunch=procmethod.UVSettings.PeakSpectrumBunch as NumericValue;
				data.UVPeakSpectrumBunch=peakSpectrumBunch.UncheckedValue.Value;
				var leftRegionBunch=procmethod.UVSettings.LeftRegionBunch as NumericValue;
				data.UVLeftRegionBunch=leftRegionBunch.UncheckedValue.Value;
				var rightRegionBunch=procmethod.UVSettings.RightRegionBunch as NumericValue;
				data.UVRightRegionBunch=rightRegionBunch.UncheckedValue.Value;
				// These two ranges stay nullable, unlike UVWavelengthRange below, where a missing
				// bound becomes 0.
				data.UVFirstRange=new ValuePair<Double?>(procmethod.UVSettings.FirstRange.MinimumValue, procmethod.UVSettings.FirstRange.MaximumValue);
				data.UVSecondRange=new ValuePair<Double?>(procmethod.UVSettings.SecondRange.MinimumValue, procmethod.UVSettings.SecondRange.MaximumValue);

				var peakPurityLimit=procmethod.UVSettings.UVSpectraCompareDefaults.PeakPurityLimit as NumericValue;
				// A missing purity limit becomes default(double), that is 0.
				data.UVPeakPurityLimit=(peakPurityLimit).UncheckedValue??default(double);
				data.UVMatchCriterion=procmethod.UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.MatchCriterion;
				data.UVRestrictWavelengthRange=procmethod.UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.RestrictWavelengthRange;
				data.UVSpectrumDerivative=procmethod.UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.SpectrumDerivative;
				data.UVWavelengthRange=new ValuePair<double>(procmethod.UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.WavelengthRange.
						MinimumValue??default(double),
					procmethod.UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.WavelengthRange.
						MaximumValue??default(double));

				var cobraSmoothingWidth=procmethod.SmartDetection.CobraSmoothingWidth as NumericValue;
				data.SmartDetectionMinimumPeakWidth=cobraSmoothingWidth.UncheckedValue??default(double);
				var considerVoidPeak=procmethod.SmartDetection.ConsiderVoidPeak as NumericValue;
				data.SmartDetectionConsiderVoidPeak=considerVoidPeak.UncheckedValue??default(double);

				var startTime=procmethod.SmartDetection.BaselineNoiseRange.StartTime as NumericValue;
				data.SmartDetectionBaselineNoiseStartTime=startTime.UncheckedValue??default(double);
				var endTime=procmethod.SmartDetection.BaselineNoiseRange.EndTime as NumericValue;
				data.SmartDetectionBaselineNoiseEndTime=endTime.UncheckedValue??default(double);
				data.SmartDetectionBaselineNoiseAutoRange=procmethod.SmartDetection.BaselineNoiseRange.AutoRange;

				// Only items at or above TypeVersionWithAdditionalData carry the extra blob; a
				// dirty AdditionalData is first serialized into AdditionalDataBlob, so the record
				// gets the current edits rather than the last stored blob.
				if (item.CurrentTypeVersion >= ProcessingMethod.TypeVersionWithAdditionalData)
				{
					if (procmethod.AdditionalData.IsDirty)
					{
						procmethod.UpdateAdditionalDataBlob();
					}
					data.AdditionalData=procmethod.AdditionalDataBlob;
				}

				// Pruning runs before reading the conditions so that restrictions on removed
				// injections, components or channels are not exported; it changes the item's own
				// Calibration.
				CleanUpCalibration(item);
				var calib=procmethod.Calibration;
				foreach (var conObj in calib.Conditions)
				{
					foreach (var comp in conObj.Value.DisabledChannelsPerComponent)
					{
						// For an every-component restriction, the AllComponents constants replace
						// the component's ids.
						var componentRelativeId=comp.Key.AllComponents ? AllComponents : comp.Key.Component.RelativeId;
						var copiedId=comp.Key.AllComponents ? AllComponentsCopiedId : comp.Key.Component.CopiedId;
						var lstChannel=new List<string>();
						// A restriction covering all channels becomes one row with "?" as its
						// channel. Example: an injection that disables component A on channels X
						// and Y gives two rows, while one with AllChannels set gives a single "?"
						// row.
						if (comp.Value.AllChannels)
						{
							lstChannel.Add("?");
						}
						else
						{
							lstChannel.AddRange(comp.Value.ChannelList);
						}
						foreach (var chnl in lstChannel)
						{
							var calibrationSetting=new CalibrationSettingTransferData();
							calibrationSetting.RelativeDisabledComponentId=componentRelativeId;
							calibrationSetting.CopiedDisabledComponentId=copiedId;
							calibrationSetting.RelativeInjectionId=conObj.Key.RelativeId;
							calibrationSetting.CopiedInjectionId=conObj.Key.CopiedId;
							calibrationSetting.DisabledChannel=chnl;
							data.CalibrationSettings.Add(calibrationSetting);
						}
					}
				}
			}
			return data;
		}

		#endregion Public Methods and Operators

		#region Methods

		/// <summary>
		/// Supplies the concrete record type for this mapper.
		/// </summary>
		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new ProcessingMethodTransferData();
		}

		/// <summary>
		/// The type version is read through GetTypeVersionWhenDataNotLoaded for this item type.
		/// </summary>
		protected override Version SafeGetTypeVersion(DataItem item)
		{
			return GetTypeVersionWhenDataNotLoaded(item);
		}

		/// <summary>
		/// Uses the method's title, read without validation, as the item comment; the item is cast
		/// with as to ProcessingMethod.
		/// </summary>
		protected override string GetItemComment(IDataItem item)
		{
			ProcessingMethod procMethod=item as ProcessingMethod;
			return procMethod.Data.Title.UncheckedValue;
		}

		protected override bool IsLinkSource => true;

		protected override IDictionary<LinkUsage, IList<ItemLinkTransferData>> GetLinks(ItemData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			// Starts from the base links and adds to that dictionary.
			var result=base.GetLinks(data);

			var procMethodData=data as ProcessingMethodData;
			// Only active library references with relative URLs become links, so absolute URLs are
			// skipped.
			var libList=new List<Uri>(
				procMethodData.SpectraLibraryScreening.LibraryReferences.
					Where((item) => item.IsActive && !item.Url.IsAbsoluteUri).
					Select((item) => item.Url));
			foreach (var url in libList)
			{
				ItemLinkHelper.AddLink(result, LinkUsage.SpectraLibrary, url.ToString());
			}

			// The fixed injection sequence is linked only when it is set.
			var calibFileUri=procMethodData.GlobalCalibrationSettings.FixedInjectionSequence;
			if (null != calibFileUri)
			{
				ItemLinkHelper.AddLink(result, LinkUsage.LinkToFixedCalibrationSequence, calibFileUri.ToString());
			}
			return result;
		}

		protected override bool HasFields => true;

		/// <summary>
		/// Returns the IEnumerable which iterates through the default field collections
		/// </summary>
		protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetDefaultFieldCollections()
		{
			// The keys match the first keys of GetFieldCollections, whose custom field and
			// concentration level collections have no default here.
			yield return
				new KeyValuePair<string, IFieldCollection>("Components.FieldCollection", ComponentList.OriginalDefaultFieldCollection);
			yield return
				new KeyValuePair<string, IFieldCollection>("UnidentifiedPeakGroups.FieldCollection", UnidentifiedPeakGroupList.OriginalDefaultFieldCollection);
			yield return
				new KeyValuePair<string, IFieldCollection>("DetectionSettings.FieldCollection", DetectionSettingList.OriginalDefaultFieldCollection);
			yield return
				new KeyValuePair<string, IFieldCollection>("SmartDetectionSettings.FieldCollection", SmartDetectionSettingList.OriginalDefaultFieldCollection);
			yield return
				new KeyValuePair<string, IFieldCollection>("Samples.FieldCollection", SampleDefaults.OriginalPropertyFields);
		}

		/// <summary>
		/// Returns the IEnumerable which iterates through the available field collections
		/// </summary>
		protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetFieldCollections(object data)
		{
			// Because this is an iterator, these argument checks run on the first MoveNext and not
			// when the method is called.
			if (null == data)
			{
				throw new ArgumentNullException(nameof(data));
			}

			var itemData=data as ProcessingMethodData;
			if (null == itemData)
			{
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(ProcessingMethodData)));
			}

			// Components use GetFieldCollectionToSave, and smart detection uses its legacy
			// settings' collection, rather than a plain FieldCollection property.
			yield return
				new KeyValuePair<string, IFieldCollection>("Components.FieldCollection",
					((ComponentList)itemData.Components).GetFieldCollectionToSave());
			yield return
				new KeyValuePair<string, IFieldCollection>("UnidentifiedPeakGroups.FieldCollection", itemData.UnidentifiedPeakGroups.FieldCollection);
			yield return
				new KeyValuePair<string, IFieldCollection>("DetectionSettings.FieldCollection", itemData.DetectionSettings.FieldCollection);
			yield return
				new KeyValuePair<string, IFieldCollection>("SmartDetectionSettings.FieldCollection", ((SmartDetection)itemData.SmartDetection).LegacySmartDetectionSettings.FieldCollection);

			yield return
				new KeyValuePair<string, IFieldCollection>("Components.CustomFieldCollection", itemData.Components.CustomFieldCollection);
			yield return
				new KeyValuePair<string, IFieldCollection>("UnidentifiedPeakGroups.CustomFieldCollection", itemData.UnidentifiedPeakGroups.CustomFieldCollection);
			yield return
				new KeyValuePair<string, IFieldCollection>("Components.ConcentrationLevelCollection", itemData.Components.ConcentrationLevelCollection);
			yield return
				new KeyValuePair<string, IFieldCollection>("Samples.FieldCollection", itemData.InjectionFields);
			yield return
				new KeyValuePair<string, IFieldCollection>("Samples.CustomFieldCollection", itemData.InjectionCustomFields);
		}

		/// <summary>
		/// Does nothing unless the item is an IProcessingMethod. Change events on the conditions
		/// dictionary are switched off while the three passes remove entries, and the finally block
		/// restores them even if a pass throws. The order matters: injection pruning runs first,
		/// then component pruning, and channel pruning last drops any condition left without
		/// restrictions.
		/// </summary>
		private static void CleanUpCalibration(IDataItem dataItem)
		{
			var procMethod=dataItem as IProcessingMethod;
			if (procMethod != null)
			{
				//Delete the calib entries for non-existing components
				var conditions=procMethod.Calibration.Conditions as INotifyingDictionary<IInjection, ICalibrationCondition>;
				conditions.RaiseEvents=false;
				try
				{
					CleanUpInjectionRestrictions(procMethod);

					CleanUpComponentRestrictions(procMethod);

					CleanUpChannelRestrictions(procMethod);
				}
				finally
				{
					conditions.RaiseEvents=true;
				}
			}
		}

		/// <summary>
		/// Cleans Injection restictions that point to non-Existing Injections.
		/// </summary>
		/// <param name="method">The method. </param>
		/// <exception cref="ArgumentNullException">If method is null.</exception>
		private static void CleanUpInjectionRestrictions(IProcessingMethod method)
		{
			if (method == null)
			{
				throw new ArgumentNullException(nameof(method));
			}

			IInjectionList injectionList=null;
			// With item-specific settings the valid injections are the method's own child
			// injections at the same location; otherwise they are the injections of the parent
			// sequence, if the parent is one.
			if (method.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.ItemSpecificSettings)
			{
				injectionList=(method.Children as ChildCollection).GetList(typeof(IInjection),
					ParentChildRelationType.SameLocation)as IInjectionList;
			}
			else
			{
				var seq=method.Parent as ISequence;
				if (seq != null)
				{
					injectionList=seq.Injections;
				}
			}

			// Without an injection list, every condition is removed. With no list and no
			// conditions, the Where below runs over an empty dictionary, so its lambda never
			// touches the null list.
			if (injectionList == null && method.Calibration.Conditions.Count > 0)
			{
				method.Calibration.Conditions.Clear();
				return;
			}

			// The keys are copied with ToList first so that Remove does not change the dictionary
			// while it is being enumerated.
			var conditions=method.Calibration.Conditions.Where(pair => !injectionList.Contains(pair.Key)).Select(pair => pair.Key).ToList();
			foreach (var cond in conditions)
			{
				method.Calibration.Conditions.Remove(cond);
			}
		}

		/// <summary>
		/// Cleans component restictions that point to non-existring components
		/// </summary>
		/// <param name="method">The method. </param>
		/// <exception cref="ArgumentNullException">If method is null.</exception>
		private static void CleanUpComponentRestrictions(IProcessingMethod method)
		{
			if (method == null)
			{
				throw new ArgumentNullException(nameof(method));
			}

			// Removals are collected and applied after each loop, since the dictionaries cannot
			// change while being enumerated.
			var conditionsToRemove=new List<IInjection>();
			foreach (var conditionKVP in method.Calibration.Conditions)
			{
				var componentsToRemove=new List<IComponent>();
				foreach (var restrictionKVP in conditionKVP.Value.DisabledChannelsPerComponent)
				{
					// Restrictions with a null component are kept, since only a component that
					// exists and is missing from the method is removed.
					if ((restrictionKVP.Key.Component != null) && !method.Components.Contains(restrictionKVP.Key.Component))
					{
						componentsToRemove.Add(restrictionKVP.Key.Component);
					}
				}

				foreach (var toRemove in componentsToRemove)
				{
					conditionKVP.Value.DisabledChannelsPerComponent.Remove(toRemove);
				}

				// An injection whose restrictions are all gone loses its whole condition.
				if (conditionKVP.Value.DisabledChannelsPerComponent.Count == 0)
				{
					conditionsToRemove.Add(conditionKVP.Key);
				}
			}

			foreach (var injection in conditionsToRemove)
			{
				method.Calibration.Conditions.Remove(injection);
			}
		}

		/// <summary>
		/// Cleans channel restrictions.
		/// Removes invalid channels from ChannelRestrictions lists and removes ComponentRestrictions that are empty afterwards.
		/// and if all ComponentRestritions for one sample are gone removes Samples from the Conditions
		/// </summary>
		/// <param name="method">The method. </param>
		/// <exception cref="ArgumentNullException">If method is null.</exception>
		private static void CleanUpChannelRestrictions(IProcessingMethod method)
		{
			if (method == null)
			{
				throw new ArgumentNullException(nameof(method));
			}

			// These lists are reused for each condition and cleared at the start of each pass.
			var armedChannelsList=new List<string>();
			var restrictionsToRemove=new List<IComponentRestriction>();
			var injectionsToRemove=new List<IInjection>();
			foreach (var conditionKVP in method.Calibration.Conditions)
			{
				armedChannelsList.Clear();
				restrictionsToRemove.Clear();
				// The channels that count as valid are the signal names of the condition's
				// injection.
				foreach (var signal in conditionKVP.Key.Signals)
				{
					// the signal names should be unique inside of an injection
					armedChannelsList.Add(signal.Name);
				}

				foreach (var restrictionKVP in conditionKVP.Value.DisabledChannelsPerComponent)
				{
					var processedChannelList=new List<string>();
					// Walking backwards keeps RemoveAt from shifting entries not yet visited. It
					// removes channels the injection lacks and repeats, keeping the last copy.
					// Example: [X, Y, X, Z] with signals X and Y loses Z at index 3, keeps X at 2
					// and Y at 1, and loses the repeated X at 0, giving [Y, X].
					for (var index=restrictionKVP.Value.ChannelList.Count-1; index >= 0; index--)
					{
						var channelName=restrictionKVP.Value.ChannelList[index];
						if (processedChannelList.Contains(channelName)||!armedChannelsList.Contains(channelName))
						{
							restrictionKVP.Value.ChannelList.RemoveAt(index);
						}

						if (!processedChannelList.Contains(channelName))
						{
							processedChannelList.Add(channelName);
						}
					}

					// An empty channel list with AllChannels set still means every channel, so
					// that restriction is kept.
					if (restrictionKVP.Value.ChannelList.Count == 0 && !restrictionKVP.Value.AllChannels)
					{
						restrictionsToRemove.Add(restrictionKVP.Key);
					}
				}

				foreach (var toRemove in restrictionsToRemove)
				{
					conditionKVP.Value.DisabledChannelsPerComponent.Remove(toRemove);
				}

				if (conditionKVP.Value.DisabledChannelsPerComponent.Count == 0)
				{
					injectionsToRemove.Add(conditionKVP.Key);
				}
			}

			// Injections left without restrictions are removed after the loop for the same
			// enumeration reason.
			foreach (var injection in injectionsToRemove)
			{
				method.Calibration.Conditions.Remove(injection);
			}
		}

		#endregion Methods
	}
}
