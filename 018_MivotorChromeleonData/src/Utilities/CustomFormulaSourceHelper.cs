using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Utilities
{
    /// <summary>
    /// Custom formula helper methods.
    /// </summary>
    public static class CustomFormulaSourceHelper
    {
        /// <summary>
        /// Gets the key identifying this source - composed of the source name and the source extension.
        /// <para>This method is precisely equivalent to <c>source.SourceName + "." + source.SourceExtension</c>.</para>
        /// </summary>
        /// <param name="source">The custom formula source object.</param>
        /// <returns>The key.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source"/> is <c>null</c>.</exception>
        public static string GetSourceKey(this ICustomFormulaSource source)
        {
            // The null check runs before the concatenation because a null source would otherwise
            // throw a less specific exception when its members are read.
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }
            // The result is a plain string, so a name or extension that itself holds a dot can
            // produce the same key as a different name and extension pair, for example "a.b" + "c"
            // and "a" + "b.c" both give "a.b.c".
            return source.SourceName + "." + source.SourceExtension;
        }

        /// <summary>
        /// Creates the key identifying the source with the given source name and source extension. This key can then
        /// be compared to strings returned by the <see cref="GetSourceKey(ICustomFormulaSource)"/> method.
        /// </summary>
        /// <param name="sourceName">The name of the source.</param>
        /// <param name="sourceExtension">The extension of the source.</param>
        /// <returns>The key.</returns>
        public static string CreateSourceKey(string sourceName, string sourceExtension)
        {
            // This must stay in step with GetSourceKey, because callers compare keys built here
            // against keys from that method.
            return sourceName + "." + sourceExtension;
        }


        /// <summary>
        /// Returns the first <see cref="ICustomFormula"/> object stored in one of the given sources that has the
        /// given formula name.
        /// </summary>
        /// <param name="formulaName">The formula name.</param>
        /// <param name="sources">The sequence of sources.</param>
        /// <returns>A <see cref="ICustomFormula"/> object, or <c>null</c> if no such object is found.</returns>
        public static ICustomFormula FindFirstFormulaVersion(string formulaName,
                                                             IEnumerable<ICustomFormulaSource> sources)
        {
            // Sources are searched in the order given, so the caller's ordering decides which
            // version of a formula wins when several sources hold the same name.
            foreach (ICustomFormulaSource formulaSource in sources)
            {
                // The first non-null match ends the search, and later sources are never queried.
                ICustomFormula formula = formulaSource.GetCustomFormula(formulaName);
                if (formula != null)
                {
                    return formula;
                }
            }
            // An empty sequence of sources also ends here and gives null.
            return null;
        }

        /// <summary>
        /// Gets the parent item of the specified custom formula source. Some sources (e.g. <see cref="ISequence"/> objects)
        /// do not have parent items, in which case the source itself is returned.
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <returns>The <see cref="IParentItem"/> that is the parent item for the given source, or the source itself if
        /// it has no parent item.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source"/> is <c>null</c>.</exception>
        /// <exception cref="System.ArgumentException">Unknown custom formula source type encountered.</exception>
        public static IParentItem GetContainingItem(ICustomFormulaSource source)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }
            // Each branch tests a known source type, and the order matters only if one object
            // implements more than one of these interfaces, in which case the first match decides.
            if (source is ISequence)
            {
                return source as ISequence;
            }
            if (source is IReportDefinition)
            {
                IReportDefinition reportDefinition = source as IReportDefinition;
                // A report definition, layout or processing method resolves to its sequence; if
                // that sequence is null, null is returned rather than the source.
                return reportDefinition.Sequence;
            }
            if (source is IDataPresentationLayout)
            {
                IDataPresentationLayout layout = source as IDataPresentationLayout;
                return layout.Sequence;
            }
            if (source is IProcessingMethod)
            {
                IProcessingMethod method = source as IProcessingMethod;
                return method.Sequence;
            }
            // An injection query item is returned as its own containing item, like a sequence.
            if (source is IInjectionQueryDataItem)
            {
				//As the IInjectionQueryDataItem can only be searched in the context of a sequence, it is arguable that
				//we should thrown an exception here, currently we return the IInjectionQueryDataItem object
	            return source as IInjectionQueryDataItem;
            }
            // Any other source type is rejected, so a new source type needs its own branch here.
            throw new System.ArgumentException(Resources.ErrorUnknownCustomFormulaSourceType, "source");
        }


        /// <summary>
        /// Writes all custom formulas stored in the given custom formula source to the target as a block of
        /// sub-objects. If the source has no custom formulas, this method does nothing.
        /// </summary>
        /// <param name="target">The serialization target.</param>
        /// <param name="source">The source.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="source"/> is <c>null</c>.</exception>
        /// <exception cref="CmFormattedSerializationException">Serializing the custom formulas failed.</exception>
        public static void WriteCustomFormulas(this ICmFormattedSerializationTarget target,
                                               ICustomFormulaSource source)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }

            // The formulas are copied into a list once so that the emptiness test, the first
            // element and the loop all read the same snapshot.
            var customFormulas = source.GetCustomFormulas().ToList();
            if (!customFormulas.Any())
            {
                // With no formulas, no sub-object block is added, so the output has no empty
                // block.
                return;
            }

            ICmFormattedSerializationTarget objectBlockTarget =
                target.AddSubObject(Resources.CustomFormulas_Formatted, customFormulas[0].GetType().ToString());
            foreach (ICustomFormula customFormula in customFormulas)
            {
                // Every formula must also implement ICmFormattedSerializable, or this cast throws
                // InvalidCastException.
                objectBlockTarget.WriteObject(Resources.CustomFormula_Formatted, customFormula);
            }
        }
    }
}
