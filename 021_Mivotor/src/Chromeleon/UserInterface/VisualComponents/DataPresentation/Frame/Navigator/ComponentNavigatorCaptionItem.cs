using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	public class ComponentNavigatorCaptionItem : NavigatorCaptionItem
	{
		#region private member

        /// <summary>
        /// Indicates whether the Hover buttons "Select Peak" and "Peak Integration Report" are enabled or - if disabled - hidden.
        /// </summary>
		private bool m_OverlayButtonsEnabled;

        /// <summary>
        /// Indicates that all components should be displayed. 
        /// If False only the components related to the chromatogram channel name are displayed.
        /// </summary>
		private bool m_ShowAllComponents;

        /// <summary>
        /// Flag for activating the detection and update of the identification status of the components.
        /// </summary>
		private bool m_EvaluateIdentificationStatus;

        /// <summary>
        /// The context menu including the associated menu items.
        /// </summary>
		private ContextMenuStrip m_ContextMenu;
		private ToolStripMenuItem m_MenuItemShowAllComponents;
		private ToolStripMenuItem m_MenuItemEvaluateIdentificationStatus;


        /// <summary>
        /// Filter Textbox in the header row of the navigator
        /// </summary>
        private RichListBoxItemFilterTextBox m_FilterBox;

        /// <summary>
        /// Editor control to set a filter String
        /// </summary>
        private FilterTextBoxInplaceEditor m_FilterTextBoxInplaceEditor;

        /// <summary>
        /// current text of the component filter
        /// </summary>
        private string m_FilterString;

        ///<summary>
        /// This is the current chromatogram object
        ///</summary>
		private IChromatogram m_Chromatogram;

        ///<summary>
        /// The IInjection, Chromatogram and Component mass trace data.
        ///</summary>
	    private Chromeleon.Data.IInjection m_Injection;
	    private List<IChromatogram> m_ComponentTraces;

        ///<summary>
        /// The processing method binding.
        ///</summary>
        private NavigatorProcessingMethodBinding m_ProcessingMethodBinding;

        /// <summary>
        /// A Lookup for display items. Objects of this type shouldnt be rebuild on each changed.
        /// </summary>
		private Dictionary<Guid, ComponentNavigatorItem> m_ComponentItemLookupCache = null;
		private Lazy<LazyCompositeScorer> m_CompositeScorer = new Lazy<LazyCompositeScorer>(() => new LazyCompositeScorer());

		#endregion

        #region public Properties
        /// <summary>
        /// FilterString - the text of the component filter
        /// </summary>
        public string FilterString
        {
            get { return m_FilterString; }
            set
            {
                // The comparison ignores case, so typing a filter that differs only in letter case
                // neither reloads the items nor updates the filter box text.
                if (!string.Equals(m_FilterString, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    m_FilterString = value;
                    if (m_FilterBox != null)
                    {
                        m_FilterBox.Text = value;
                    }
                    ReloadAllComponentItems();
                }
            }
        }

        /// <summary>
        /// Indicates whether the Hover buttons "Select Peak" and "Peak Integration Report" are enabled or - if disabled - hidden.
        /// </summary>
        protected bool OverlayButtonsEnabled
        {
            get { return m_OverlayButtonsEnabled; }
        }

        /// <summary>
        /// Display of all components or only the components related to the current chromatogram channel.
        /// </summary>
		public bool ShowAllComponents
		{
			get { return m_ShowAllComponents; }
			set
			{
				if (m_ShowAllComponents != value)
				{
					m_ShowAllComponents = value;
					ReloadAllComponentItems();
				}
			}
		}

        /// <summary>
        /// Activation of the identification status feature.
        /// </summary>
		public bool EvaluateIdentificationStatus
		{
			get { return m_EvaluateIdentificationStatus; }
			set
			{
				if (m_EvaluateIdentificationStatus != value)
				{
					m_EvaluateIdentificationStatus = value;
					ReloadAllComponentItems();
				}
			}
		}

        /// <summary>
        /// The current injection information.
        /// </summary>
	    protected Chromeleon.Data.IInjection CurrentInjection
	    {
		    get { return m_Injection; }
		    set
		    {
			    // The handler moves from the old injection to the new one, so only the current
			    // injection can trigger a reload when its processing method changes.
			    if ( m_Injection == value) return;
			    if (m_Injection != null)
				    m_Injection.PropertyChanged -= CurrentInjection_PropertyChanged;
			    m_Injection = value;
			    if (m_Injection != null)
				    m_Injection.PropertyChanged += CurrentInjection_PropertyChanged;
		    }
	    }

        /// <summary>
        /// The current chromatogram information.
        /// </summary>
        public IChromatogram CurrentChromatogram
		{
			get {return m_Chromatogram;}
			set
			{
				// Same pattern as the injection: only the current chromatogram's component
				// assignment changes reach this navigator.
				if(m_Chromatogram == value) return;
				if(m_Chromatogram != null)
					m_Chromatogram.ComponentAssignmentsChanged -= CurrentChromatogram_ComponentAssignmentsChanged;
				m_Chromatogram = value;
				if(m_Chromatogram != null)
					m_Chromatogram.ComponentAssignmentsChanged += CurrentChromatogram_ComponentAssignmentsChanged;
			}
		}

        /// <summary>
        /// The current mass trace information.
        /// </summary>
	    public List<IChromatogram> CurrentComponentTraces
	    {
		    get { return m_ComponentTraces; }
		    set
		    {
			    // There is no equality check here. Assigning the same list unsubscribes and then
			    // resubscribes every trace, so each trace ends up with exactly one handler.
			    if (m_ComponentTraces != null)
			    {
				    foreach (var chrom in m_ComponentTraces)
					    chrom.ComponentAssignmentsChanged -= CurrentChromatogram_ComponentAssignmentsChanged;
			    }

			    m_ComponentTraces = value;

			    if (m_ComponentTraces != null)
			    {
				    foreach (var chrom in m_ComponentTraces)
					    chrom.ComponentAssignmentsChanged += CurrentChromatogram_ComponentAssignmentsChanged;
			    }
		    }
	    }

        /// <summary>
        /// The current processing method.
        /// </summary>
		public IProcessingMethod CurrentProcessingMethod
		{
			get { return m_ProcessingMethodBinding == null ? null : m_ProcessingMethodBinding.ProcessingMethod; }
			set
			{
				// Assigning the method that is already bound is a no-op, so the binding is not
				// disposed and recreated on every reload.
				if (m_ProcessingMethodBinding != null && m_ProcessingMethodBinding.ProcessingMethod == value)
					return;

				if (m_ProcessingMethodBinding != null)
					m_ProcessingMethodBinding.Dispose();

				m_ProcessingMethodBinding = value != null ? new NavigatorProcessingMethodBinding(value, this) : null;
			}
		}

	    public override ContextMenuStrip ContextMenu
		{
			get
			{
				if (m_ContextMenu == null)
				{
					m_ContextMenu = new ContextMenuStrip();

					m_MenuItemShowAllComponents = new ToolStripMenuItem(Resources.MENU_ITEM_SHOW_ALL_COMPONENTS);
					m_MenuItemShowAllComponents.Click += MenuItemShowAllComponents_Click;
					m_ContextMenu.Items.Add(m_MenuItemShowAllComponents);

					m_MenuItemEvaluateIdentificationStatus = new ToolStripMenuItem(Resources.MENU_ITEM_EVALUATE_IDENTIFICATION_STATUS);
					m_MenuItemEvaluateIdentificationStatus.Click += MenuItemEvaluateIdentificationStatus_Click;
					m_ContextMenu.Items.Add(m_MenuItemEvaluateIdentificationStatus);
				}

				// The checked states are refreshed every time the menu is requested, so they match
				// the properties even when these were changed in code.
				UpdateContextMenuState();
				return m_ContextMenu;
			}
		}

	    #endregion

        #region Public Methods

        public ComponentNavigatorCaptionItem(IDataPresentationEnvironment environment, bool overlayButtonsEnabled, bool filterTextBoxEnabled) : base (environment)
        {
            // Dependency Properties
            Environment.Context.OnPeakChanged += Context_OnPeakChanged;
            Environment.Context.OnSampleChanged += Context_OnSampleChanged;
            Environment.Context.OnChannelChanged += Context_OnChannelChanged;
            Environment.Context.OnOtherDataObjectChanged += Context_OnOtherDataObjectChanged;

            Text = Resources.NAME_CAPTION_COMPONENT_NAVIGATOR;

            m_OverlayButtonsEnabled = overlayButtonsEnabled;

            if (filterTextBoxEnabled)
            {
                m_FilterBox = new RichListBoxItemFilterTextBox();
                m_FilterBox.Text = FilterString;
                m_FilterBox.Font = ItemFont;
                TailControls.Add(m_FilterBox);
            }
            // The items are loaded once during construction, using whatever context is current at
            // that moment.
            LoadComponentItems();
        }

        /// <summary>
        /// Update the component items.
        /// </summary>
		public void Update()
		{
			ReloadAllComponentItems();
		}

	    #endregion

        #region Protected Members

        /// <summary>
        /// Rebuild the component items when the selection has changed.
        /// </summary>
		protected void ReloadAllComponentItems()
		{
			// The scroll position is captured before the rebuild and restored in the finally
			// block, so that reloading after a filter, channel or sample change does not jump the
			// list back to the top.
			int topIndex = Owner != null ? Owner.TopIndex : 0;

			try
			{
				if (Owner != null)
					Owner.BeginUpdate();

				// The group is closed before the sub-items are replaced and reopened afterwards,
				// so the list box shows the new items instead of stale rows from the old set.
				bool isGroupOpen = IsGroupOpen;

				if (isGroupOpen)
					CloseGroup();

				LoadComponentItems();

				if (isGroupOpen)
					OpenGroup();
			}
			finally
			{
				if (Owner != null)
				{
					Owner.EndUpdate();
					// TopIndex is set after EndUpdate so the restored scroll position applies to
					// the rebuilt rows.
					Owner.TopIndex = topIndex;
				}
			}
		}


        /// <summary>
        /// (Re)load the component items.
        /// </summary>
		protected virtual void LoadComponentItems()
		{
			ClearAndDisposeSubItems();

			// A null result means there is no current injection or no processing method. In that
			// case the list stays empty after the clear above.
			IList<ComponentData> componentList = GetComponentList(ShowAllComponents);

			if (componentList == null)
				return;

			IList<ComponentData> filteredComponentList = GetFilteredComponentList(componentList);

			if (EvaluateIdentificationStatus)
				EvaluateIdentificationStatusForAllComponents(filteredComponentList);

			// Items are shown in retention order. Components with equal retention keep their order
			// from the list, with current-channel components first, because OrderBy is stable.
			var sortedComponentList = filteredComponentList.OrderBy(componentData => componentData.Component.Retention);

			foreach (var componentData in sortedComponentList)
			{
				var componentNavigatorItem = new ComponentNavigatorItem(Environment, componentData, m_OverlayButtonsEnabled, this) { Font = ItemFont };
				SubItems.Add(componentNavigatorItem);
			}

			// Selection state is applied only after all new items exist, because it is pushed onto
			// the sub-items.
			SyncWithContext();
		}


        /// <summary>
        /// Retrieve the components of the current processing method which are relevant to the current chromatogram channel as well as the other components.
        /// </summary>
		protected IList<ComponentData> GetComponentList(bool includeComponentsNotAssignedToCurrentChannel)
		{
            // Fetch the current injection info.
			CurrentInjection = ContextHelper.CurrentSample;

			if (CurrentInjection == null)
				return null;

            // Fetch the processing method.
			CurrentProcessingMethod = CurrentInjection.TryGetProcessingMethodOrParent();

			if (CurrentProcessingMethod == null)
				return null;

            // Fetch the component if it exists and has any valid mass traces.
			var component = ContextHelper.CurrentComponent;

			if (component != null && ComponentTraces.HasAnyComponentMassTracesSpecified(component))
			{
				SetComponentTracesForComponent(component);
			}

            // Fetch the current chromatogram.
              if (ContextHelper.CurrentChannelName == "MS_Quantitation")
            {
                CurrentChromatogram = null;
            }
            else
            {
                CurrentChromatogram = ContextHelper.CurrentChromatogram;
            }

			var allComponentsOfProcessingMethod = new List<ComponentData>();

			var channelName = ContextHelper.CurrentChannelName;

			// Get the subset of isCurrentChannelComponents that are associated to the current chromatogram.
			IList<IComponent> componentsOfCurrentChannel = CurrentProcessingMethod.Components.GetComponentsOfChannel(channelName);
			foreach (IComponent currentChannelComponent in componentsOfCurrentChannel)
			{
				allComponentsOfProcessingMethod.Add(new ComponentData(currentChannelComponent));
			}

			if (includeComponentsNotAssignedToCurrentChannel)
			{

				var allOtherComponents = CurrentProcessingMethod.Components;
				foreach (IComponent otherComponents in allOtherComponents)
				{
					// Components that are not on the current channel are added as NotExpected.
					// Evaluation skips that status, so these components are never scored.
					if (!componentsOfCurrentChannel.Contains(otherComponents))
					{
						allComponentsOfProcessingMethod.Add(new ComponentData(otherComponents, IdentificationStatus.NotExpected));
					}
				}
			}
			return allComponentsOfProcessingMethod;
		}
        
        /// <summary>
        /// Get the component mass traces and setup the related chromatogram set.
        /// </summary>
        /// <param name="currentComponent"></param>
	    private void SetComponentTracesForComponent(IComponent currentComponent)
	    {

            ComponentTraces componentTraces = currentComponent.GetMSComponentTraces();
            var componentTraceChromatograms = new List<IChromatogram>();
            foreach (var channel in componentTraces.Channels)
            {
                //use current injection to get chromatogram for the former declared channel
                IChromatogram chromatogram = CurrentInjection.TryGetChromatogram(channel);
                if (chromatogram != null)
                {
                    componentTraceChromatograms.Add(chromatogram);
                }
                CurrentComponentTraces = componentTraceChromatograms;
            }
	    }

        /// <summary>
        /// Apply any set filter
        /// </summary>
        /// <param name="componentList">unfiltered List of components</param>
        /// <returns>filtered list of components</returns>
	    protected IList<ComponentData> GetFilteredComponentList(IList<ComponentData> componentList)
	    {
            if (String.IsNullOrEmpty(FilterString))
            {
                Text = Resources.NAME_CAPTION_COMPONENT_NAVIGATOR;
                SetInvalidFilterText(false);
                return componentList;
            }

	        int filteringCount = componentList.Count;

            // Select matching components
            var filteredComponentList = componentList.Where(
                componentData => string.IsNullOrEmpty(componentData.Component.Name.Value) ||
                StringExtensions.Contains(componentData.Component.Name.Value, FilterString, StringComparison.CurrentCultureIgnoreCase)).ToList();
            // CurrentCultureIgnoreCase gives a culture-aware, case-insensitive match of the filter text

            int filteredCount = filteredComponentList.Count;

            if ( filteredCount < filteringCount)
            {
				// The caption shows shown and total counts, for example 3 of 12, only when the
				// filter actually hides something.
				Text = string.Format(Resources.FORMATTER_FILTERED_ITEMS, Resources.NAME_CAPTION_COMPONENT_NAVIGATOR, filteredCount, filteringCount);
            } else {
                Text = Resources.NAME_CAPTION_COMPONENT_NAVIGATOR;
            }
            // The filter is marked invalid only when it hides every item of a non-empty list. An
            // empty method is not flagged.
            SetInvalidFilterText(filteredCount == 0 && filteringCount > 0);

            return filteredComponentList;
        }


        /// <summary>
        /// Start the identification status evaluation for all components.
        /// </summary>
		protected void EvaluateIdentificationStatusForAllComponents(IList<ComponentData> componentList)
		{
			var chromatogram = ContextHelper.CurrentChromatogram;

			if (chromatogram == null)
				return;

			// The composite scorer needs to be reset for each new given chromatogram
			m_CompositeScorer.Value.Reset();
			// clear items cache before we start async updates
			m_ComponentItemLookupCache = null;

			foreach (var component in componentList)
			{
				// Evaluation of the identification status for each component using composite scoring.
				EvaluateIdentificationStatusForComponent(component, chromatogram, useLazyEvaluation: true);
			}

			// Override status of the first member of each group
			var groups = componentList.Where(item => !String.IsNullOrEmpty(item.Component.Group.Value)).GroupBy(item => item.Component.Group.Value);
			foreach (var grp in groups)
			{
				if (grp.Count() > 1)
					grp.ElementAt(0).IdentificationStatus = grp.Skip(1).Min(item => item.IdentificationStatus);

				// Clear the status description of the first group member
				grp.ElementAt(0).StatusDescription = String.Empty;
			}
		}


        /// <summary>
        /// Start the identification status evaluation for the given component.
        /// </summary>
		protected void EvaluateIdentificationStatusForComponent(ComponentData component, IChromatogram chromatogram, bool useLazyEvaluation = false)
		{
			// If the identification status is already set to NotExpected its not necessary to continue calculating the new status.
			if (component.IdentificationStatus == IdentificationStatus.NotExpected || (Environment != null && Environment.State != null && Environment.State.EnvironmentState == EnvironmentState.StudioClosing))
				return;

            // Composite Scoring
			if (CurrentProcessingMethod != null && CurrentProcessingMethod.CompositeScoring != null)
			{
				// Scoring runs in the background only when lazy evaluation is requested and at
				// least one required method can score this component. Otherwise it is scored
				// synchronously on the calling thread.
				if (useLazyEvaluation && CurrentProcessingMethod.CompositeScoring.RequiredMethods.Any(item => item.CanScore(chromatogram, component.Component)))
				{
					component.IdentificationStatus = IdentificationStatus.ScorePending;
					component.StatusDescription = Resources.COMPONENT_SCORING_STATUS;
					// This annotation is added to the display name while scoring is pending.
					// UpdateComponentIdentificationStatus resets the name from the component when
					// the result arrives.
					component.Name += " " + Resources.COMPONENT_SCORING_ANNOTATION;
					// The callback identifies the item by the component Id, not by this
					// ComponentData instance, because the items may be rebuilt before the result
					// comes back.
					m_CompositeScorer.Value.Score(chromatogram, component.Component, UpdateComponentIdentificationStatus);
				}
				else
				{
					var result = CurrentProcessingMethod.CompositeScoring.Score(chromatogram, component.Component);

					component.IdentificationStatus = ConvertToIdentificationStatus(result.Status);
					component.StatusDescription = result.ReportText;
				}
			}
            // Non composite scoring (simple detection)
            else if (!ComponentDetectedInChromatogram(component.Component, chromatogram))
			{
				component.IdentificationStatus = IdentificationStatus.NotDetected;
				component.StatusDescription = Resources.COMPONENT_NOT_DETECTED_STATUS;
			}
		}

	    private void UpdateComponentIdentificationStatus(KeyValuePair<Guid, CompositeScoringResult> result)
	    {
            // Results can arrive after the navigator has been disposed or detached from its list
            // box. In that case they are discarded.
            if (IsDisposed || Owner == null)
		        return; // The item may not exist anymore, so abort updating it

		    if (m_ComponentItemLookupCache == null)
			    m_ComponentItemLookupCache = GetAllComponentItems(SubItems).ToDictionary(item => item.ComponentData.Component.Id);

		    ComponentNavigatorItem componentItem;
		    if (m_ComponentItemLookupCache.TryGetValue(result.Key, out componentItem))
		    {
			    componentItem.ComponentData.IdentificationStatus = ConvertToIdentificationStatus(result.Value.Status);
			    componentItem.ComponentData.StatusDescription = result.Value.ReportText;
			    // Refresh component.Name data
			    componentItem.ComponentData.Name = (string)componentItem.ComponentData.Component.Name;

			    componentItem.UpdateIdentificationStatus();
			    // Group header recalculation is left to subclasses. By default only the item
			    // itself is updated.
			    RegroupComponentIdentificationStatus(componentItem);
		    }
	    }

        /// <summary>
        /// Regroup Status for a single component group
        /// </summary>
        /// <param name="componentItem">The item with updated status informations</param>
		protected virtual void RegroupComponentIdentificationStatus(ComponentNavigatorItem componentItem)
		{
			return;
		}

		protected IEnumerable<ComponentNavigatorItem> GetCachedComponentItems()
		{
			if (m_ComponentItemLookupCache == null)
				return Enumerable.Empty<ComponentNavigatorItem>();

			return m_ComponentItemLookupCache.Values;
		}

        #endregion

        #region private methods

        internal static IEnumerable<ComponentNavigatorItem> GetAllComponentItems(IEnumerable<IRichListBoxItem> rootItems)
		{
			var q = new Queue<IRichListBoxItem>(rootItems);

			while (q.Count > 0)
			{
				var item = q.Dequeue();

				// Sub items of component items are not searched
				var componentItemNavigationItem = item as ComponentNavigatorItem;
				if (componentItemNavigationItem != null)
				{
					yield return componentItemNavigationItem;
					continue;
				}

				int count = item.SubItems.Count;
				for (int i = 0; i < count; i++)
				{
					q.Enqueue(item.SubItems[i]);
				}
			}
		}


        /// <summary>
        /// Convert from the status value used by the composite scoring class to the values supported visualize the status here.
        /// </summary>
        /// <param name="scoringStatus"></param>
        /// <returns></returns>
		private IdentificationStatus ConvertToIdentificationStatus(CompositeScoringResult.ScoringStatus scoringStatus)
		{
			switch (scoringStatus)
			{
				case CompositeScoringResult.ScoringStatus.ComponentNotFound:
					return IdentificationStatus.NotDetected;

				case CompositeScoringResult.ScoringStatus.ComponentFound:
					return IdentificationStatus.Detected;

				case CompositeScoringResult.ScoringStatus.ScoringFailed:
					return IdentificationStatus.ScoringFailed;

				case CompositeScoringResult.ScoringStatus.ScoringIndeterminate:
					return IdentificationStatus.NotConfirmed;

				case CompositeScoringResult.ScoringStatus.ScoringPassed:
					return IdentificationStatus.Confirmed;

				default:
					// Should never happen, anyway...
					Debug.Fail("Unexpected CompositeScoringResult.ScoringStatus");
					// An unknown scoring status maps to NotExpected, so the component is then
					// excluded from further evaluation.
					return IdentificationStatus.NotExpected;
			}
		}

        /// <summary>
        /// Check whether a component has been detected in any peak of a chromatogram.
        /// </summary>
		private static bool ComponentDetectedInChromatogram(Chromeleon.Data.IComponent component, IChromatogram chromatogram)
		{
            if (component == null || chromatogram == null)
				return false;

			foreach (var peak in chromatogram.Peaks)
				 if (peak.AssignedComponent == component)
						return true;

			return false;
		}

        /// <summary>
        /// Changes the color of the filter TextBox to red if the filter attribute matches nothing (e.g. a control sequence)
        /// </summary>
        /// <param name="invalidFilterText">Filter matches nothing</param>
        private void SetInvalidFilterText(bool invalidFilterText)
        {
            if (m_FilterTextBoxInplaceEditor != null)
            {
                m_FilterTextBoxInplaceEditor.InvalidFilterText = invalidFilterText;
            }
            if (m_FilterBox != null)
            {
                m_FilterBox.InvalidFilterText = invalidFilterText;
            }
        }

        /// <summary>
        /// Syncronises the navigator with the current context.
        /// </summary>
		protected virtual void SyncWithContext()
		{
			var multiPeakSelection = ContextHelper.CurrentMultiPeakSelection;

			// The cast in this loop requires that every sub-item is a ComponentNavigatorItem.
			// LoadComponentItems adds only that type.
			foreach (ComponentNavigatorItem navigatorItem in SubItems)
			{
				navigatorItem.UpdateState(multiPeakSelection);
			}
		}

		protected virtual void SyncIdentificationStatus()
		{
			var chromatogram = ContextHelper.CurrentChromatogram;

			if (chromatogram == null)
				return;

			foreach (ComponentNavigatorItem navigatorItem in SubItems)
			{
				// This re-evaluates synchronously without lazy scoring. Items that were set to
				// NotExpected keep that status.
				EvaluateIdentificationStatusForComponent(navigatorItem.ComponentData, chromatogram);
				navigatorItem.UpdateIdentificationStatus();
			}
		}

		protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            if (m_FilterBox != null)
            {
                m_FilterBox.Font = ItemFont;
            }

            SyncWithContext();
        }

        /// <summary>
        /// React on mouse clicks inside the RichListBox
        /// </summary>
        /// <param name="e"></param>
        protected override void OnItemClicked(RichListBoxItemEventArgs e)
        {
            base.OnItemClicked(e);

            // click on the filter textbox?
            if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick && m_FilterBox != null && e.Control == m_FilterBox)
            {
                // reset filter if filter symbol in filter textbox was clicked
                if (m_FilterBox.PositionInsideFilterIcon(e.Mouse.Location) && !string.IsNullOrEmpty(FilterString))
                {
                    ResetFilter();
                }
                else
                {
                    // open FilterTextBoxInplaceEditor to change FilterString
                    CreateFilterTextBoxInplaceEditor(m_FilterBox);
                }
            }
        }

        /// <summary>
        /// Resets the filter of the navigator
        /// </summary>
        private void ResetFilter()
        {
            FilterString = string.Empty;
        }

        /// <summary>
        /// Shows the FilterTextBoxInplaceEditor
        /// </summary>
        /// <param name="filterBox">FilterTextBoxParameter Control</param>
        private void CreateFilterTextBoxInplaceEditor(RichListBoxItemFilterTextBox filterBox)
        {
            if (m_FilterTextBoxInplaceEditor == null)
            {
                // The editor is created once and reused, so its FilterChanged handler is attached
                // only one time.
                m_FilterTextBoxInplaceEditor = new FilterTextBoxInplaceEditor(filterBox, this);
                m_FilterTextBoxInplaceEditor.FilterChanged += m_FilterTextBoxInplaceEditor_FilterChanged;
            }
            m_FilterTextBoxInplaceEditor.ShowParameterValueEditControl(Owner);
        }

        /// <summary>
        /// Update the checked state of the context menu items.
        /// </summary>
		private void UpdateContextMenuState()
		{
			m_MenuItemEvaluateIdentificationStatus.Checked = EvaluateIdentificationStatus;
			m_MenuItemShowAllComponents.Checked = ShowAllComponents;
		}

        /// <summary>
        /// Re-sync on context related event.
        /// </summary>
		private void Context_OnPeakChanged(object sender, PeakContextData.EventArgs e)
		{
			if (EvaluateIdentificationStatus)
			{
				var component = ContextHelper.CurrentComponent;
				// The component traces are refreshed only while status evaluation is on, because
				// only then do trace assignment changes matter to the shown status.
				if (component != null && ComponentTraces.HasAnyComponentMassTracesSpecified(component))
				{
					SetComponentTracesForComponent(component);
				}
			}
			SyncWithContext();
		}

		private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
		{
			// A null sample during a sequence reload is skipped. This avoids clearing the list
			// just before the reloaded sample arrives.
			if (e.SampleContextData.Sample == null && ContextHelper.IsSequenceReloading)
				return;

			ReloadAllComponentItems();
			SyncWithContext();
		}

		private void Context_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
		{
			ReloadAllComponentItems();
			SyncWithContext();
		}

		private void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
		{
			if (e.Id == "MultiPeakSelectionData")
			{
				SyncWithContext();
			}
		}

		private void CurrentChromatogram_ComponentAssignmentsChanged(object sender, EventArgs e)
		{
			// clean just enough
			if (ContextHelper.CurrentSequence != null && m_Chromatogram != null)
			{
				CompositeScoringResultCache.ClearCacheForChromatogram(ContextHelper.CurrentSequence.Id.ToString(), m_Chromatogram.Id);
			}

			if (EvaluateIdentificationStatus)
				SyncIdentificationStatus();
			SyncWithContext();
		}

		private void CurrentInjection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "ProcessingMethod":
					// Only a change of the processing method triggers a rebuild. Other injection
					// property changes are ignored.
					ReloadAllComponentItems();
					SyncWithContext();
					break;
			}
		}

        /// <summary>
        /// Set filter of component navigator 
        /// </summary>
        void m_FilterTextBoxInplaceEditor_FilterChanged(object sender, EventArgs e)
        {
            FilterString = m_FilterTextBoxInplaceEditor.FilterTextBoxControl.Text;
        }

        #region ContextNenu event handler
		private void MenuItemShowAllComponents_Click(object sender, EventArgs e)
		{
			ShowAllComponents = !ShowAllComponents;
		}

		private void MenuItemEvaluateIdentificationStatus_Click(object sender, EventArgs e)
		{
			EvaluateIdentificationStatus = !EvaluateIdentificationStatus;
		}

        #endregion

	    #endregion

		#region IDisposable Members

		/// <summary>
		/// Releases ressources
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The IsDisposed check makes repeated Dispose calls do nothing.
			if (!IsDisposed)
			{
				if (disposing)
				{
					Environment.Context.OnPeakChanged -= Context_OnPeakChanged;
					Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
					Environment.Context.OnChannelChanged -= Context_OnChannelChanged;
					Environment.Context.OnOtherDataObjectChanged -= Context_OnOtherDataObjectChanged;

					if (m_Injection != null)
					{
						m_Injection.PropertyChanged -= CurrentInjection_PropertyChanged;
						m_Injection = null;
					}
					if (m_Chromatogram != null)
					{
						m_Chromatogram.ComponentAssignmentsChanged -= CurrentChromatogram_ComponentAssignmentsChanged;
						m_Chromatogram = null;
					}
					if (m_ComponentTraces != null)
					{
						foreach (var chrom in m_ComponentTraces)
							chrom.ComponentAssignmentsChanged -= CurrentChromatogram_ComponentAssignmentsChanged;
						m_ComponentTraces.Clear();
						m_ComponentTraces = null;
					}
					if (m_ProcessingMethodBinding != null)
					{
						m_ProcessingMethodBinding.Dispose();
						m_ProcessingMethodBinding = null;
					}
					if (m_ContextMenu != null)
					{
						m_ContextMenu.Dispose();
						m_ContextMenu = null;
					}
					// The scorer is disposed only if it was ever created. Touching Value here
					// would otherwise create a scorer just to dispose it.
					if (m_CompositeScorer.IsValueCreated)
						m_CompositeScorer.Value.Dispose();
				}
				base.Dispose(disposing);
			}
		}
		#endregion
	}
}
