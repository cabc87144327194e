using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Mapper for the ISequenceLayout interface with isolated knowledge of the implementation fields involved in the mapping.
    /// </summary>
    class SequenceLayoutMapper : CacheItemMapper
    {
        /// <summary>
        /// Constructs a new mapper with a specified connection adapter but no encapsulated mapping implementation fields.
        /// </summary>
        /// <param name="connectionAdapter">Specifies the low level connection adapter used by this mapper.</param>
        public SequenceLayoutMapper(DbConnectionAdapter connectionAdapter) : base(connectionAdapter, typeof(ISequenceLayout))
        {
            // The base constructor runs before this check, so a null adapter has already reached
            // the base before this exception is thrown.
            if (connectionAdapter == null) throw new System.ArgumentNullException("connectionAdapter");

            //bind the mapper to the class data properties
            base.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceLayoutUseBracketAfterSequenceHeaderColumn, nameof(SequenceLayoutData.UseBracketAfterSequenceHeader)));
            // Each binding pairs a database column with a SequenceLayoutData property named
            // through nameof, so renaming a property keeps the binding in step while renaming a
            // column constant does not.
            base.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceLayoutMaxBracketsColumn, nameof(SequenceLayoutData.MaxBrackets)));
            base.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceLayoutMaxSamplesPerBracketColumn, nameof(SequenceLayoutData.MaxSamplesPerBracket)));
            base.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceLayoutNumberOfAlternatingBrackets, nameof(SequenceLayoutData.NumberOfAlternatingBrackets)));
        }

        /// <seealso cref="FieldDataMapper.HasFields"/>
        protected override bool HasFields
        {
            get
            {
                // Always true, so the field mapping path runs for every sequence layout, even one
                // whose collections are empty.
                return true;
            }
        }


        /// <seealso cref="FieldDataMapper.GetDefaultFieldCollections"/>
        protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, IFieldCollection>> GetDefaultFieldCollections()
        {
            // The key here has to match the first key yielded by GetFieldCollections, or the
            // stored defaults and the instance fields end up under different names.
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("SequenceLayout.Fields", SequenceLayout.OriginalDefaultFieldCollection);
        }


        /// <seealso cref="FieldDataMapper.GetFieldCollections"/>
        protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, IFieldCollection>> GetFieldCollections(object data)
        {
            if (data == null)
                throw new System.ArgumentNullException(nameof(data));

            // Only SequenceLayoutData is accepted; any other type fails with ArgumentException
            // instead of yielding empty collections.
            SequenceLayoutData dataItem = data as SequenceLayoutData;
            if (dataItem == null)
                throw new System.ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Common.ErrorMessages.UnexpectedParameterType, typeof(SequenceLayoutData)));

            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("SequenceLayout.Fields", dataItem.Fields);
            // Custom fields are stored under the samples collection name, not a sequence layout
            // name.
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("Samples.CustomFieldCollection", dataItem.CustomFields);
        }


        /// <seealso cref="FieldDataMapper.CreateFieldDataMapper"/>
        protected override FieldDataMapper CreateFieldDataMapper()
        {
            // Date-time values are mapped through the "InjectTime" field of the samples field
            // collection.
            return new CompatibleDateTimeFieldDataMapper("Samples.FieldCollection", "InjectTime", this);
        }
    }
}
