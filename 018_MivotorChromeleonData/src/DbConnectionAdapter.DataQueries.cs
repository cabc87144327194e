using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// The data vault queries of ISupportDataBaseQuery: each query type is answered by the mapper of
	/// its item type (injections by the injection mapper, sequences by the sequence mapper); a type
	/// no mapper answers gives no results. Custom field definitions of injections and sequences are
	/// both kept with the sequence.
	/// </summary>
	internal partial class DbConnectionAdapter
	{
		private ISupportPropertyQuery PropertyQuery(QueryableType type)
		{
			switch (type)
			{
				case QueryableType.Injection:
					return ItemAdapter(typeof(IInjection)) as ISupportPropertyQuery;
				case QueryableType.Sequence:
					return ItemAdapter(typeof(ISequence)) as ISupportPropertyQuery;
				default:
					return null;
			}
		}

		public IEnumerable<ICustomFieldValueInfo> GetCustomFieldValueInfos(QueryableType type, string shortName, ValueTypeId dataType)
		{
			var query = PropertyQuery(type);
			return query == null ? Enumerable.Empty<ICustomFieldValueInfo>() : query.GetCustomFieldValueInfos(shortName, dataType);
		}

		public IEnumerable<ICustomFieldInfo> GetCustomFieldInfos(QueryableType type)
		{
			var query = PropertyQuery(type);
			return query == null ? Enumerable.Empty<ICustomFieldInfo>() : query.GetCustomFieldInfos();
		}

		public IEnumerable<KeyValuePair<string, ValueTypeId>> GetCustomFields(QueryableType type)
		{
			var query = PropertyQuery(type);
			return query == null ? Enumerable.Empty<KeyValuePair<string, ValueTypeId>>() : query.GetCustomFields();
		}

		public IEnumerable<object> GetPropertyValues(ISqlQueryProperty property, QueryableType type, bool distinct)
		{
			var query = PropertyQuery(type);
			return query == null ? Enumerable.Empty<object>() : query.GetPropertyValues(property, distinct);
		}

		public ICustomField GetCustomField(ICustomFieldInfo info)
		{
			return ((ISupportCustomFieldQuery)ItemAdapter(typeof(ISequence))).GetCustomField(info);
		}

		public ICustomField GetCustomField(QueryableType itemType, string shortName, ValueTypeId dataType)
		{
			string collection;
			switch (itemType)
			{
				case QueryableType.Injection:
					collection = "Samples.CustomFieldCollection";
					break;
				case QueryableType.Sequence:
					collection = "Sequence.CustomFieldCollection";
					break;
				default:
					return null;
			}
			return ((ISupportCustomFieldQuery)ItemAdapter(typeof(ISequence))).GetCustomField(collection, shortName, dataType);
		}

		public IEnumerable<ISqlQueryProperty> GetProperties(QueryableType type)
		{
			return SqlQueryUtilities.GetSqlQueryProperties(type);
		}

		public ISqlQueryProperty GetProperty(string propertyId, QueryableType type)
		{
			return SqlQueryUtilities.GetSqlQueryProperties(type).FirstOrDefault(property => property.Identifier == propertyId);
		}

		public IType GetPropertyType(string propertyId)
		{
			return SqlQueryUtilities.GetPropertyType(propertyId);
		}

		/// <summary>
		/// Runs an injection query in this vault: the mapper of the query items runs it
		/// (<see cref="IInjectionQueryRun"/>), retried like every read.
		/// </summary>
		public IEnumerable<IDataItem> ExecuteQuery(IInjectionQueryDataItem dataItem)
		{
			if (dataItem == null)
			{
				throw new ArgumentNullException(nameof(dataItem));
			}

			try
			{
				IEnumerable<IDataItem> result = null;
				RetryQuery(() => result = ExecuteQueryInternal(dataItem), false);
				return result;
			}
			catch (Exception ex1)
			{
				var errorMessage = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadData, dataItem);
				var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
				Log.ErrorFormat("[{0}] ExecuteQuery Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), dataItem);
				if (ex2 == ex1)
				{
					throw;
				}

				throw ex2;
			}
		}

		private IEnumerable<IDataItem> ExecuteQueryInternal(IInjectionQueryDataItem dataItem)
		{
			CacheItemMapper mapper;
			var queryRun = ItemAdapters.TryGetValue(typeof(IInjectionQueryDataItem), out mapper) ? mapper as IInjectionQueryRun : null;
			if (queryRun == null)
			{
				// The mapper of the query items comes with the assembly of the injection queries.
				throw new NotSupportedException(typeof(IInjectionQueryRun).Name);
			}

			// The mapper builds its SQL with the connection's metadata, so the vault is connected
			// (again after a lost connection) as for every other read.
			Connect();
			AssertSchemaReadCompatibility();
			using (new PerformanceTimer("ExecuteQuery", dataItem.ToString(), PerformanceLog))
			{
				return queryRun.Execute(dataItem).ToList();
			}
		}
	}
}
