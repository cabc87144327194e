/*
 * Holds one spectral filter formula, the query model it belongs to and a flag saying whether the
 * filter is active. The three fields are serialized under their member names. Changes go through
 * the IsActive setter or Update, and these raise PropertyChanged only when a value actually
 * differs. Hashing and the formatted output both cover the formula and the active flag, but not
 * the query model.
 */
using System;
using System.Xml.Schema;
using Mivotor.Chromeleon.Common;
using System.ComponentModel;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// This class represents a particular custom filter formula.
    /// </summary>
    [CmDataContract]
    public class CustomSpectraFilter : ICustomSpectraFilter, INotifyPropertyChanged, ICmExtensibleDataObject, IHashable, ICmFormattedSerializable
    {
        public const string QueryModelId = "SpectraMatchQueryDataModel";
        /// <summary>
        /// These names are raised in PropertyChanged notifications and equal the member names on
        /// the serialized fields below, so renaming one without the other splits what listeners see
        /// from what is stored.
        /// </summary>
        public const string PropertyChromeleonFormula = "ChromeleonFormula";
        public const string PropertyQueryModel = "QueryModel";
        public const string PropertyIsActive = "IsActive";

        [CmDataMember(MemberName = "ChromeleonFormula")]
        private string m_Formula = string.Empty;
        [CmDataMember(MemberName = "QueryModel")]
        private string m_QueryModel = string.Empty;
        [CmDataMember(MemberName = "IsActive")]
        private bool m_IsActive = false;

        /// <summary>
        /// Leaves the defaults: an empty formula, an empty query model and an inactive filter.
        /// </summary>
        public CustomSpectraFilter()
        {
        }

        /// <summary>
        /// The active flag stays false here.
        /// </summary>
        public CustomSpectraFilter(string formula, string queryModel)
        {
            m_Formula = formula;
            m_QueryModel = queryModel;
        }

        public CustomSpectraFilter(string formula, string queryModel, bool isActive)
        {
            m_Formula = formula;
            m_QueryModel = queryModel;
            m_IsActive = isActive;
        }

        /// <summary>
        /// Copies the three values through the interface, so other must not be null. ExtensionData
        /// is not copied and starts unset.
        /// </summary>
        internal CustomSpectraFilter (ICustomSpectraFilter other)
        {
            m_Formula = other.ChromeleonFormula;
            m_QueryModel = other.QueryModel;
            m_IsActive = other.IsActive;
        }

        [GlobalizedProperty(DisplayNameId = "CustomSpectraFilter_IsActive_DisplayName", DescriptionId = "CustomSpectraFilter_IsActive_Description", ShortNameId = "CustomSpectraFilter_IsActive_ShortName")]
        public bool IsActive
        {
            get
            {
                return m_IsActive;
            }
            set
            {
                // Assigning the current value raises no event.
                if (m_IsActive != value)
                {
                    m_IsActive = value;
                    NotifyPropertyChanged(PropertyIsActive);
                }
            }
        }
        /// <summary>
        /// If both arguments match the stored values, nothing happens. Otherwise both fields are
        /// replaced and both notifications fire, formula first. For example, Update(sameFormula,
        /// "B") still raises ChromeleonFormula and then QueryModel.
        /// </summary>
        public void Update(string formula, string queryModel)
        {
            if (string.Equals(formula, m_Formula) && string.Equals(queryModel, m_QueryModel))
                return;

            m_Formula = formula;
            m_QueryModel = queryModel;
            NotifyPropertyChanged(PropertyChromeleonFormula);
            NotifyPropertyChanged(PropertyQueryModel);
        }

        [GlobalizedProperty(DisplayNameId = "CustomSpectraFilter_ChromeleonFormula_DisplayName", DescriptionId = "CustomSpectraFilter_ChromeleonFormula_Description", ShortNameId = "CustomSpectraFilter_ChromeleonFormula_ShortName")]
        public string ChromeleonFormula
        {
            // Read-only; callers change the formula through Update.
            get { return m_Formula; }
        }

        public string QueryModel
        {
            get { return m_QueryModel; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            // Make a copy to protect against case where event handler removes itself at unexpected time.
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
                changed(this, args);
        }

        /// <summary>
        /// Wraps the name in event args and forwards it to the overridable overload above.
        /// </summary>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region IHashable Members

        /// <summary>
        /// Writes the formula, then the active flag. The query model is left out, so two filters
        /// that differ only in query model hash the same.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteString(m_Formula);
            writer.WriteBool(m_IsActive);
        }

        #endregion

        #region ICmFormattedSerializable Members

        /// <summary>
        /// Write the info in a formatted readable form, used in Method Info
        /// </summary>
        /// <param name="target">the target</param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Formatted output shows only the formula and a yes/no for the active state.
            target.WriteProperty(ProcessingMethodResources.CustomSpectraFilter_ChromeleonFormula_DisplayName, this.ChromeleonFormula);
            target.WriteYesNo(ProcessingMethodResources.CustomSpectraFilter_IsActive_DisplayName, IsActive);
        }

        #endregion
    }
}
