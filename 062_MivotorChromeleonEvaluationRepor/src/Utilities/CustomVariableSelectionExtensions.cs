/*
 * Gathers the user-defined custom variables for a target type: sequence, injection, component or
 * unidentified peak group. For a report object it asks the context itself when the context
 * implements IProvideCustomVariables; otherwise it reads the fields of the sequence, injection or
 * processing method reachable from the context. For a data item it reads a sequence definition's
 * field collections directly, or else queries the database-backed item and adds the matching
 * global fields of a data source. Results merged from several sources go into a HashSet keyed on
 * short name ignoring case, so each name appears only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
	public static class CustomVariableSelectionExtensions
	{
		/// <summary>
		/// Returns the custom variables for the given report object context
		/// </summary>
		/// <param name="context">report object context</param>
		/// <param name="fieldTargetType">type the custom fields belong to</param>
		public static List<CustomVariable> GetCustomVariables(this IReportObject context, Type fieldTargetType)
		{
			var provider = context as IProvideCustomVariables;
			if ( provider != null )
			{
				// ToList copies the provider's sequence into a new list for the caller.
				return provider.GetCustomVariables( fieldTargetType ).ToList();
			}

			// Otherwise the fields are read from the data reachable through the context, which
			// throws NotSupportedException for any other target type.
			return GetCustomVariablesFromReportContext( context, fieldTargetType );
		}

		public static List<CustomVariable> GetCustomVariablesFromReportContext( IReportObject context, Type fieldTargetType )
		{
		    if ( fieldTargetType == typeof( ISequence ) ) return GetSequenceCustomVariables( context );
		    if ( fieldTargetType == typeof( IInjection ) ) return GetInjectionCustomVariables( context );
		    if ( fieldTargetType == typeof( IComponent ) ) return GetComponentCustomVariables( context );
		    if ( fieldTargetType == typeof( IUnidentifiedPeakGroup ) ) return GetPeakGroupVariables( context );

		    throw new NotSupportedException( $"Custom variables are not supported for {fieldTargetType.Name}" );
		}

		private static List<CustomVariable> GetSequenceCustomVariables( this IReportObject context )
		{
			var sequence = context.TryGetSequence();
			// A context without a sequence, or a sequence without fields, gives an empty list
			// rather than null.
			return ToCustomVariables( sequence?.CustomFields ).ToList();
		}

		private static List<CustomVariable> GetInjectionCustomVariables( this IReportObject context )
		{
			var injection = context.TryGetInjection();
		    // Injection custom fields live on the injection's containing list; if that list is not
		    // an IInjectionList, the result is empty.
		    var fields = (injection?.ContainingList as IInjectionList)?.CustomFields;

			return ToCustomVariables( fields ).ToList();
		}

		private static List<CustomVariable> GetComponentCustomVariables( this IReportObject context )
		{
			var processingMethod = context.TryGetProcessingMethod();
			var fields = processingMethod?.Components.CustomFieldCollection;
			return ToCustomVariables( fields ).ToList();
		}

		private static List<CustomVariable> GetPeakGroupVariables( this IReportObject context )
		{
			var processingMethod = context.TryGetProcessingMethod();
			// Peak group fields come from the processing method's unidentified peak groups
			// collection, not from its components.
			var fields = processingMethod?.UnidentifiedPeakGroups.CustomFieldCollection;
			return ToCustomVariables( fields ).ToList();
		}

		/// <summary>
		/// Returns the custom variables for the given data object
		/// </summary>
		public static IEnumerable<CustomVariable> GetCustomVariables( IDataItem item, Type fieldTargetType )
		{
			if ( item == null )
			{
				return Enumerable.Empty<CustomVariable>();
			}

		    // A sequence definition is read from its own field collections. Any other item is cast
		    // to ISupportDataBaseQuery; an item that is not one arrives as null and yields an
		    // empty set.
		    if ( item is ISequenceDefinition def )
		    {
		        return GetCustomVariables( def, fieldTargetType );
		    }

		    return GetCustomVariables( item as ISupportDataBaseQuery, fieldTargetType );
		}

	    public static IEnumerable<CustomVariable> GetCustomVariables( ISequenceDefinition sequenceDefinition, Type fieldTargetType )
	    {
	        if ( sequenceDefinition != null )
	        {
	            if ( fieldTargetType == typeof( ISequence ) )
	            {
	                return ToCustomVariables( sequenceDefinition.CustomFields );
	            }

	            if ( fieldTargetType == typeof( IInjection ) )
	            {
	                // Injection fields are taken from the definition's layout, not from the
	                // definition itself.
	                return ToCustomVariables( sequenceDefinition.Layout.CustomFields );
	            }

	            if ( ( fieldTargetType == typeof( IComponent ) ) || ( fieldTargetType == typeof( IUnidentifiedPeakGroup ) ) )
	            {
	                // Fields from every associated processing method are merged; when two methods
	                // define the same short name, even differing in case, the set holds only one.
	                var result = new HashSet<CustomVariable>( new ShortNameComparer() );
	                foreach ( var assocMethod in sequenceDefinition.AssociatedProcessingMethods )
	                {
	                    var pm = assocMethod.Method;
	                    if ( fieldTargetType == typeof( IComponent ) )
	                        result.AddMany( ToCustomVariables( pm.Components.CustomFieldCollection ) );

	                    if ( fieldTargetType == typeof( IUnidentifiedPeakGroup ) )
	                    {
	                        result.AddMany( ToCustomVariables( pm.UnidentifiedPeakGroups.CustomFieldCollection ) );
	                    }
	                }

	                return result;
	            }
	        }
	        // A null definition, or any other target type, gives an empty result.
	        return Enumerable.Empty<CustomVariable>();
	    }

	    public static IEnumerable<CustomVariable> GetCustomVariables( ISupportDataBaseQuery supportDataBaseQuery, Type fieldTargetType )
	    {
	        var result = new HashSet<CustomVariable>( new ShortNameComparer() );

	        if ( supportDataBaseQuery != null )
	        {
	            result.AddMany( GetCustomVariablesFromSupportDatabaseQuery( supportDataBaseQuery, fieldTargetType ) );
	        }

	        // Only a data source contributes global fields, and only those whose ValueItemType
	        // equals the requested type.
	        if ( supportDataBaseQuery is IDataSource dataSource )
	        {
	            result.AddMany( FilterCustomFieldsForType( dataSource.GlobalCustomFields, fieldTargetType ) );
	        }

	        return result;
	    }

	    private static IEnumerable<CustomVariable> ToCustomVariables( ICustomFieldCollection fields )
		{
			if ( fields != null )
			{
				// OfType skips entries that are not ICustomField, and the selection is lazy, so
				// the collection is read when the caller enumerates it.
				return fields.OfType<ICustomField>().Select( cf => new CustomVariable( cf ) );
			}
			return Enumerable.Empty<CustomVariable>();
		}

		private static IEnumerable<CustomVariable> FilterCustomFieldsForType( ICustomFieldCollection fields, Type type )
		{
			if ( fields != null )
			{
				return fields.OfType<ICustomField>()
					.Where( cf => cf.ValueItemType == type )
					.Select( cf => new CustomVariable( cf ) );
			}
			return Enumerable.Empty<CustomVariable>();
		}

		private static IEnumerable<CustomVariable> GetCustomVariablesFromSupportDatabaseQuery( ISupportDataBaseQuery supportDataBaseQuery, Type fieldTargetType )
		{
			// An ArgumentException from the query becomes an empty result; other exceptions still
			// propagate.
			try
			{
				if ( fieldTargetType == typeof( ISequence ) )
				{
					return ToCustomVariables( supportDataBaseQuery, QueryableType.Sequence );
				}

				if ( fieldTargetType == typeof( IInjection ) )
				{
					return ToCustomVariables( supportDataBaseQuery, QueryableType.Injection );
				}

				if ( ( fieldTargetType == typeof( IComponent ) ) || ( fieldTargetType == typeof( IUnidentifiedPeakGroup ) ) )
				{
					// For a DataSource, component and peak group lookups return nothing here; any
					// other query source answers both target types with its Component fields.
					var ds = supportDataBaseQuery as DataSource;
				    return ds == null ? ToCustomVariables( supportDataBaseQuery, QueryableType.Component ) : Enumerable.Empty<CustomVariable>();
				}
			}
			catch ( ArgumentException )
			{
				// ignore exceptions from the server relating to custom fields
				// example: Sequence definition is not stored on the server yet
			}
			return Enumerable.Empty<CustomVariable>();
		}

		private static IEnumerable<CustomVariable> ToCustomVariables( ISupportDataBaseQuery supportDataBaseQuery, QueryableType queryableType )
		{
		    if ( supportDataBaseQuery == null ) return Enumerable.Empty<CustomVariable>();
		    return supportDataBaseQuery.GetCustomFieldInfos( queryableType ).Select( s => new CustomVariable( s ) );
		}

		private class ShortNameComparer : IEqualityComparer<CustomVariable>
		{
			public bool Equals(CustomVariable x, CustomVariable y)
			{
				// Example: the short names "Conc" and "CONC" compare equal and hash alike, so a
				// set keeps only one of them.
				return String.Equals( x.ShortName, y.ShortName, StringComparison.OrdinalIgnoreCase );
			}

			public int GetHashCode(CustomVariable obj)
			{
				// Hashing must ignore case in the same way as Equals does, or equal names could
				// fall into different buckets.
				return StringComparer.OrdinalIgnoreCase.GetHashCode( obj.ShortName );
			}
		}
	}
}
