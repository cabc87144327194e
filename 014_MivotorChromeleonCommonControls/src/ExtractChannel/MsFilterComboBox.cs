/*
 * Offers the MS scan filters of an injection's first raw MS item as combo box entries, keeping
 * only those that match the given mass ranges and product mass ranges. The setters of OfferNone,
 * MassRanges, ProductMassRanges and Injection rebuild the list through UpdateOptions only when
 * their value changes. Range collections that are IBindingList also trigger a rebuild on every
 * list change. After each rebuild, the current text is looked up again, so the selection follows
 * the same entry or moves off a filter that is gone.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Evaluation.Spectrum;

namespace Mivotor.Chromeleon.CommonControls.ExtractChannel
{
    public class MsFilterComboBox : ComboBoxAdv
    {
        private IInjection m_Injection;
        private IEnumerable<IMsMassRange> m_MassRanges;
        private IEnumerable<IMsMassRange> m_ProductMassRanges;
        /// <summary>
        /// Decides whether UpdateOptions puts the resource None text at the top of the list.
        /// </summary>
        private bool m_OfferNone;

        public MsFilterComboBox() : base()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether an entry for the 
        /// none filter is compiled.
        /// </summary>        
        public bool OfferNone
        {
            get
            {
                return m_OfferNone;
            }
            set
            {
                // Setting the same value again does not rebuild the list.
                if (value != m_OfferNone)
                {
                    m_OfferNone = value;
                    UpdateOptions();
                }
            }
        }

        /// <summary>
        /// Gets or sets the mass ranges used for refinement.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IEnumerable<IMsMassRange> MassRanges
        {
            get { return m_MassRanges; }
            set
            {
                // The comparison is by reference, so assigning the same edited collection again
                // does nothing; edits reach the list only through ListChanged, and only when the
                // collection is an IBindingList.
                if (!ReferenceEquals(value, m_MassRanges))
                {
                    // The handler is detached from the old collection first, so a collection that
                    // is no longer in use stops triggering rebuilds.
                    var ibindingList = m_MassRanges as IBindingList;
                    if (ibindingList != null)
                    {
                        ibindingList.ListChanged -= OnMassRangesChanged;
                    }
                    m_MassRanges = value;
                    // The list is rebuilt before the handler is attached to the new collection.
                    UpdateOptions();
                    ibindingList = m_MassRanges as IBindingList;
                    if (ibindingList != null)
                    {
                        ibindingList.ListChanged += OnMassRangesChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Both range properties share this handler, and any change to either collection rebuilds
        /// the whole list.
        /// </summary>
        private void OnMassRangesChanged(object sender, ListChangedEventArgs e)
        {
            UpdateOptions();
        }

        /// <summary>
        /// Gets or sets the product mass ranges used for refinement.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IEnumerable<IMsMassRange> ProductMassRanges
        {
            get { return m_ProductMassRanges; }
            set
            {
                if (!ReferenceEquals(value, m_ProductMassRanges))
                {
                    // The same detach, rebuild and attach sequence as MassRanges, on the product
                    // ranges.
                    var ibindingList = m_ProductMassRanges as IBindingList;
                    if (ibindingList != null)
                    {
                        ibindingList.ListChanged -= OnMassRangesChanged;
                    }
                    m_ProductMassRanges = value;
                    UpdateOptions();
                    ibindingList = m_ProductMassRanges as IBindingList;
                    if (ibindingList != null)
                    {
                        ibindingList.ListChanged += OnMassRangesChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the injection for which the filters are offered.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInjection Injection
        {
            get { return m_Injection; }
            set
            {
                // The comparison is by reference, so changes inside the same injection object do
                // not rebuild the list.
                if (!ReferenceEquals(value, m_Injection))
                {
                    m_Injection = value;
                    UpdateOptions();
                }
            }
        }

        public void UpdateOptions()
        {
            // Clearing first means every call builds the list from scratch, so entries never pile
            // up.
            Items.Clear();

            if (OfferNone)
            {
                Items.Add(Properties.Resources.None);
            }

            if (Injection != null && Injection.MSRawItems != null)
            {
                // Only the first raw MS item's file header supplies filters; any further raw items
                // are ignored.
                var item = Injection.MSRawItems.FirstOrDefault();

                try
                {
                    if (item != null && item.FileHeader != null && item.FileHeader.AutoFilters != null)
                    {
                        // Without a processing method, a null tolerance is passed on to the filter
                        // match.
                        var tolerance = (Injection.ProcessingMethod != null ? Injection.ProcessingMethod.MsSettings.MassTolerance : null);
                        Items.AddRange(item.FileHeader.AutoFilters.Where(filter =>
                          filter.FilterContainsMassRanges(MassRanges, ProductMassRanges, tolerance, true)).ToArray());
                    }
                }
                catch (DataException) // Mask data exceptions out, filter does not contain type string
                {
                }
            }

            // there must be at least one entry, or data binding will fail
            if (Items.Count == 0)
            {
                // A blank entry plus blank Text lets the exact search below match that entry
                // instead of leaving a stale selection.
                Items.Add(string.Empty);
                Text = string.Empty;
            }

            // select the entry to make sure no wrong entry remains selected
            // if a required filter is not found
            SelectedIndex = FindStringExact(Text);
        }
    }
}
