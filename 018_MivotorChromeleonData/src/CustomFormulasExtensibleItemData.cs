/*
 * Holds a list of custom formulas as extensible item data and carries it through cloning and
 * serialization. The list property creates an empty list on first read, so IsDefault and callers
 * never see null. Copies build new CustomFormula instances through CopyCustomFormulas, and WriteTo
 * skips the list when it is empty, so an empty item writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Extensible item data holding custom formulas.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class CustomFormulasExtensibleItemData : ExtensibleItemData, ICmSerializable
    {
        private List<CustomFormula> m_CustomFormulas;

        private static List<Type> s_KnownTypeList;

        public CustomFormulasExtensibleItemData()
        {
        }

        public CustomFormulasExtensibleItemData(CustomFormulasExtensibleItemData other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // Each formula is rebuilt with its copy constructor, so the new list and its elements
            // are separate objects from those of other.
            CustomFormulas = CopyCustomFormulas(other.CustomFormulas);
        }

        public List<CustomFormula> CustomFormulas
        {
            get { return m_CustomFormulas ?? (m_CustomFormulas = new List<CustomFormula>()); }
            set { m_CustomFormulas = value; }
        }

        internal List<CustomFormula> CopyCustomFormulas(IEnumerable<CustomFormula> other)
        {
            var copies = new List<CustomFormula>();
            if (other == null)
            {
                // A null source gives an empty list rather than null.
                return copies;
            }

            foreach (var formula in other)
            {
                var copy = new CustomFormula(formula);
                copies.Add(copy);
            }

            return copies;
        }

        public override bool IsDefault
        {
            get { return !CustomFormulas.Any(); }
        }

        public override object Clone()
        {
            return new CustomFormulasExtensibleItemData(this);
        }

        public virtual void ReadFrom(ICmSerializationSource source)
        {
            // If the read yields null, the CustomFormulas getter later replaces it with an empty
            // list.
            CustomFormulas = source.ReadKnownObject<List<CustomFormula>>("CustomFormulas", false);
        }

        public virtual void WriteTo(ICmSerializationTarget target)
        {
            if (CustomFormulas.Any())
            {
                target.WriteObject("CustomFormulas", CustomFormulas);
            }
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            // The list is built once and cached in the static field; the attribute on the class
            // names this method.
            return s_KnownTypeList ?? (s_KnownTypeList = new List<Type> { typeof(CustomFormula) });
        }
    }
}
