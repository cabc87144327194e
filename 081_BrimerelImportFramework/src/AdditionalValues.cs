/*
 * Keeps imported values in one list keyed by category and formula id, and their descriptions in
 * another list. Add removes every entry with the same category and an ordinal-equal formula id
 * before appending. The list therefore holds at most one entry per key, and a replaced value moves
 * to the end. GetValues and ImportedProperties return new lists, so later adds do not change what
 * a caller already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Brimerel.ImportFramework.BaseImportFramework
{
    /// <summary>Imported values by category and formula id; a value added again under the same key replaces the earlier one.</summary>
    public class AdditionalValueCollection : IAdditionalValueCollection
    {
        private readonly List<AdditionalValue> m_Values = new List<AdditionalValue>();

        public void Add(ImportCategory category, string formulaId, object value)
        {
            // The comparison is ordinal: "Abc" and "abc" are different keys, and a null formula id
            // matches only another null.
            m_Values.RemoveAll(v => v.Category == category && string.Equals(v.FormulaId, formulaId, StringComparison.Ordinal));
            m_Values.Add(new AdditionalValue(category, formulaId, value));
        }

        public object GetValue(ImportCategory category, string formulaId)
        {
            var value = m_Values.FirstOrDefault(v => v.Category == category && string.Equals(v.FormulaId, formulaId, StringComparison.Ordinal));
            // Returns null both when the key is absent and when null was stored, so callers cannot
            // tell these cases apart.
            return value == null ? null : value.Value;
        }

        public IEnumerable<IAdditionalValue> GetValues(ImportCategory category)
        {
            // ImportCategory.Any returns every value, whatever its category.
            return m_Values.Where(v => category == ImportCategory.Any || v.Category == category).ToList();
        }

        public IEnumerable<IAdditionalValue> ImportedProperties
        {
            get { return m_Values.ToList(); }
        }

        private sealed class AdditionalValue : IAdditionalValue
        {
            public AdditionalValue(ImportCategory category, string formulaId, object value)
            {
                Category = category;
                FormulaId = formulaId;
                Value = value;
            }

            public ImportCategory Category { get; private set; }

            public string FormulaId { get; private set; }

            public object Value { get; private set; }
        }
    }

    /// <summary>The descriptions of imported values.</summary>
    public class AdditionalValueMetaDataCollection : IAdditionalValueMetaDataCollection
    {
        /// <summary>
        /// Kept in the order added. The same metadata may be added more than once.
        /// </summary>
        private readonly List<IAdditionalValueMetaData> m_MetaData = new List<IAdditionalValueMetaData>();

        public void Add(IAdditionalValueMetaData metaData)
        {
            if (metaData == null)
            {
                throw new ArgumentNullException("metaData");
            }
            m_MetaData.Add(metaData);
        }

        public IEnumerable<IAdditionalValueMetaData> MetaData
        {
            // Returns the live list, not a copy, so a caller holding it sees later additions.
            get { return m_MetaData; }
        }
    }
}
