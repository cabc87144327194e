using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator {
    /// <summary>
    /// Class to hold injection data and also evaluation results used in navigation tree view
    /// </summary>
    public class InjectionData {

        /// If empty injection data, use the following constructor, otherwise if need to set properties at the same time as created, use the more-complex InjectionData constructor
        public InjectionData() {
        }

        /// <summary>
        /// If have injection, you can use following constructor, otherwise use the above constructor
        /// </summary>
        /// <param name="injection">injection object</param>
        public InjectionData(IInjection injection) {
            Injection = injection;
        }

        /// <summary>
        /// Return injection name
        /// </summary>
        public string Name {
            get {
                if (null == Injection)
                    return string.Empty;
                return Injection.Name;
            }
        }

        /// <summary>
        /// Return injection status image: Complete, Running, Time Out, Error, Pending, In Queue, Canceled...
        /// </summary>
        public System.Drawing.Image Image {
            get {
                if (null == Injection)
                    return null;
                return NavigationImages.GetInjectionImage(Injection);
            }
        }

        /// <summary>
        /// Return true if the injection is the currently running one
        /// </summary>
        public bool IsRunning {
            get {
                if (null == Injection)
                    return false;
                ISequence parentSequence = ParentSequence;
                if (null == parentSequence) {
                    return false;
                }

                // Reference comparison: true only when the running injection reported for the
                // parent sequence is this same object.
                return Injection == RunningInjectionReloader.GetRunningInjection(parentSequence);
            }
        }

        public IInjection Injection {
            get;
            set;
        }

        public ISequence ParentSequence {
            get {
                if (null == Injection) {
                    return null;
                }
                // Null when the parent is not a sequence, which makes IsRunning false.
                return Injection.Parent as ISequence;
            }
        }

        /// <summary>
        /// -1 when there is no injection or no containing list; otherwise whatever IndexOf returns,
        /// which the sorting comparer uses as its last tiebreak.
        /// </summary>
        public int InjectionIndex {
            get {
                if (null == Injection) {
                    return -1;
                }
                IItemList containingList = Injection.ContainingList;
                if (containingList == null) {
                    return -1;
                }
                // Two injections with no list both give -1, so the comparer falls through to
                // comparing parent URLs.
                return containingList.IndexOf(Injection);
            }
        }

        /// list of group-value evaluation results, i.e. list of evaluation results for the group-value columns (if-any), e.g. group-value evaluation results will be displayed left of the injection name in navigation tree, use this for grouping, e.g. sorting is secondary/then-by sorting after grouping
        public IList<object> GroupValueResults {
            // Compared column by column by the sorting comparer before SortValueResults; items may
            // be null.
            get;
            set;
        }

        /// list of sort-value evaluation results, i.e. list of evaluation results for the sort-value columns (if-any), e.g. sort-value evaluation results will be displayed right of the injection name in navigation tree, use this for sorting
        public IList<object> SortValueResults {
            get;
            set;
        }

        /// true if no valid group value results
        public bool AreGroupValueResultsEmpty {
            // Null and an empty list count the same, so callers need not allocate an empty list.
            get {
                if (null == GroupValueResults) {
                    return true;
                }
                return GroupValueResults.Count == 0;
            }
        }

        /// true if no valid sort value results
        public bool AreSortValueResultsEmpty {
            // Null and empty are treated alike, as for the group values.
            get {
                if (null == SortValueResults) {
                    return true;
                }
                return SortValueResults.Count == 0;
            }
        }
    }
}
