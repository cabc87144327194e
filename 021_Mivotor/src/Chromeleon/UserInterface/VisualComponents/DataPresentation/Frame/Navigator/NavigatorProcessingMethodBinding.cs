/*
 * Keeps a component navigator caption item in step with a processing method. The constructor
 * attaches handlers to the method itself, its component list, its composite scoring and its mass
 * tolerance, and registers with the event broker for bulk component-list events. Scoring,
 * tolerance and list changes call the caption item's Update. While a bulk change of the component
 * list is running, scoring and list changes are held back and one Update follows the bulk-changed
 * event. Property changes of the method itself clear composite scoring cache entries for its
 * sequence. Dispose unregisters from the broker and detaches every handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.EventBroker;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    internal class NavigatorProcessingMethodBinding : IDisposable
    {
        #region Fields

        private IProcessingMethod m_ProcessingMethod;
        private ComponentNavigatorCaptionItem m_NavigatorCaptionItem;
        private ICompositeScoring m_CompositeScoring;
        private IComponentList m_Components;
        private IMassTolerance m_MassTolerance;

        #endregion

        #region Constructor

        public NavigatorProcessingMethodBinding(IProcessingMethod processingMethod, ComponentNavigatorCaptionItem navigatorCaptionItem)
        {
            // If processingMethod is null nothing is attached and ProcessingMethod stays null, so
            // bulk events never match this binding and Dispose detaches nothing.
            AddEventHandlersTo(processingMethod);
            EventInspector.Register(this);
            m_NavigatorCaptionItem = navigatorCaptionItem;
        }

        #endregion

        #region Properties

        public IProcessingMethod ProcessingMethod
        {
            get { return m_ProcessingMethod; }
        }

        public ComponentNavigatorCaptionItem NavigatorCaptionItem
        {
            get { return m_NavigatorCaptionItem; }
        }

        private bool IsBulkChangingComponentList
        {
            get;
            set;
        }

        /// <summary>
        /// Read by the scoring and list handlers; mass tolerance changes do not consult it.
        /// </summary>
        private bool IsBulkChanging
        {
            get
            {
                return IsBulkChangingComponentList;
            }
        }
        #endregion

        #region Event Handlers

        private void AddEventHandlersTo(IProcessingMethod method)
        {
            if (method != null)
            {
                // Resetting the flag means a newly bound method does not start in a pending bulk
                // state.
                IsBulkChangingComponentList = false;

                m_ProcessingMethod = method;
                m_ProcessingMethod.PropertyChanged += OnProcessingMethodChanged;

                // Each handler is removed from the previously held object before the reference is
                // replaced, so rebinding leaves no handlers on the old list, scoring or tolerance.
                if (m_Components != null)
                {
                    m_Components.ListChanged -= Component_ListChanged;
                }

                m_Components = m_ProcessingMethod.Components;

                if (m_Components != null)
                {
                    m_Components.ListChanged += Component_ListChanged;
                }

                if (m_CompositeScoring != null)
                {
                    m_CompositeScoring.PropertyChanged -= OnCompositeScoringPropertyChanged;
                }

                m_CompositeScoring = m_ProcessingMethod.CompositeScoring;

                if (m_CompositeScoring != null)
                {
                    m_CompositeScoring.PropertyChanged += OnCompositeScoringPropertyChanged;
                }

                if (m_MassTolerance != null)
                {
                    m_MassTolerance.PropertyChanged -= OnMassTolerancePropertyChanged;
                }

                // MsSettings is dereferenced without a null check, so any method passed in must
                // supply it.
                m_MassTolerance = m_ProcessingMethod.MsSettings.MassTolerance;

                if (m_MassTolerance != null)
                {
                    m_MassTolerance.PropertyChanged += OnMassTolerancePropertyChanged;
                }
            }
        }

        private void RemoveEventHandlersFromProcessingMethod()
        {
            if (m_ProcessingMethod != null)
            {
                m_ProcessingMethod.PropertyChanged -= OnProcessingMethodChanged;

                if (m_Components != null)
                {
                    m_Components.ListChanged -= Component_ListChanged;
                }

                if (m_CompositeScoring != null)
                {
                    m_CompositeScoring.PropertyChanged -= OnCompositeScoringPropertyChanged;
                }

                if (m_MassTolerance != null)
                {
                    m_MassTolerance.PropertyChanged -= OnMassTolerancePropertyChanged;
                }

                // With the reference cleared, a second call skips all handler removal.
                m_ProcessingMethod = null;
            }
        }

        /// <summary>
        /// Does nothing unless the method belongs to a sequence. Only an ItemChanged on the
        /// Components list with nested arguments narrows the clearing to specific components; every
        /// other change clears the whole sequence's cache.
        /// </summary>
        private void OnProcessingMethodChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_ProcessingMethod.Sequence != null)
            {
                if (e.PropertyName == "Components")
                {
                    var nPCEvArgs = e as NestedPropertyChangedEventArgs;

                    if (nPCEvArgs != null)
                    {
                        var iLChEvArgs = nPCEvArgs.InnerArgs as ListChangedEventArgs;

                        if (iLChEvArgs != null && iLChEvArgs.ListChangedType ==
                            ListChangedType.ItemChanged)
                        {
                            var compList = nPCEvArgs.InnerObject as IComponentList;

                            if (compList != null)
                            {
                                var changedComponentIds = new List<Guid>();

                                // For ItemChanged, NewIndex is the position of the changed item,
                                // so its Id is always among those cleared.
                                var changedComponent = compList[iLChEvArgs.NewIndex];
                                changedComponentIds.Add(changedComponent.Id);
                                var nPLChEvArgs = nPCEvArgs.InnerArgs as NestedPropertyListChangedEventArgs;

                                // A retention change on a reference component also affects the
                                // components whose retention points at it. Example: changing the
                                // retention of reference component A, which B and C use, clears
                                // the cache for A, B and C.
                                if (nPLChEvArgs != null && nPLChEvArgs.PropertyChangedEventArgs != null &&
                                    nPLChEvArgs.PropertyChangedEventArgs.PropertyName == "Retention" &&
                                    changedComponent.Retention != null && changedComponent.Retention.IsReferenceComponent)
                                {
                                    foreach (Mivotor.Chromeleon.Data.IComponent comp in compList)
                                    {
                                        if (comp.Retention != null && comp.Retention.ReferenceComponent == changedComponent)
                                        {
                                            changedComponentIds.Add(comp.Id);
                                        }
                                    }
                                }

                                var sequenceId = m_ProcessingMethod.Sequence.Id;
                                // Returning here skips the sequence-wide clear below.
                                CompositeScoringResultCache.ClearCacheForComponents(sequenceId.ToString(), changedComponentIds);                                
                                return;
                            }
                        }
                    }
                }

                // Reached for any other property name, for arguments without nested list data, and
                // for list changes other than ItemChanged.
                CompositeScoringResultCache.ClearCache(m_ProcessingMethod.Sequence.Id.ToString());
            }
        }

        private void OnCompositeScoringPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsBulkChanging)
            {
                UpdateContext();
            }
        }

        private void OnMassTolerancePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unlike the scoring handler, this updates even during a bulk component-list change.
            UpdateContext();
        }

        private void Component_ListChanged(object sender, ListChangedEventArgs e)
        {
            // List changes are suppressed during a bulk change; OnComponentListBulkChanged issues
            // a single update afterwards.
            UpdateContext(e, sender);
        }

        [EventSubscription("ComponentListBulkChanging", Thread = ThreadOption.Publisher)]
        public void OnComponentListBulkChanging(object sender,
            DataEventArgs<IProcessingMethod> eventArgs)
        {
            // The event is matched by reference to the bound method, so bulk changes on other
            // methods leave this binding untouched.
            if (eventArgs.Data == m_ProcessingMethod)
            {
                IsBulkChangingComponentList = true;
            }
        }

        [EventSubscription("ComponentListBulkChanged", Thread = ThreadOption.Publisher)]
        public void OnComponentListBulkChanged(object sender,
            DataEventArgs<IProcessingMethod> eventArgs)
        {
            // Requiring the flag means a bulk-changed event with no matching bulk-changing event
            // for this method triggers no update.
            if (eventArgs.Data == m_ProcessingMethod &&
                IsBulkChangingComponentList)
            {
                IsBulkChangingComponentList = false;
                UpdateContext();
            }
        }

        private void UpdateContext(ListChangedEventArgs e, object sender)
        {
            if (!IsBulkChanging)
            {
                UpdateContext();
            }
        }

        private void UpdateContext()
        {
            NavigatorCaptionItem.Update();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            CleanUp();
        }

        private void CleanUp()
        {
            // Unregistering first stops bulk events from reaching the binding before its handlers
            // are detached.
            EventInspector.Unregister(this);
            RemoveEventHandlersFromProcessingMethod();
        }

        #endregion
    }
}
