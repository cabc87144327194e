/*
 * Resolves report-formula variables for one data item. GetValue needs a data item, maps the
 * identifier to its case-correct id through Description, then tries the shared data-item
 * variables, then the subclass's specialized ones, and finally gives an unknown-variable error.
 * Subclasses supply DataItem and may override Comment, and GetDefaultValue reads the "name"
 * variable. Errors come back inside a ReportValue rather than being thrown from these methods.
 */
#region Using Directives

using System;
using System.IO;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem
{
	/// <summary>
	/// Base class for report objects describing data items.
	/// </summary>
	public abstract class DataItemReportObject : ReportObjectBase
	{
		#region IReportVariableCategory Members

		/// <inheritdoc />
		public override ReportValue GetDefaultValue() => GetValue("name", ReportVariableArguments.Empty);

		#endregion

		#region Member Functions

		/// <inheritdoc />
		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			// Every variable reads DataItem, so a missing item is reported once here before any
			// lookup.
			if (DataItem == null)
			{
				return new ReportValue(new FormulaEvaluationException(DataItemVariableResources.ERR_NO_DATA_ITEM));
			}

			// When Description has no case-insensitive match, the caller's spelling is used as is,
			// and the case-sensitive switch below then decides whether it is known.
			string varId = Description.TryGetIdCaseInsensitively(identifier);
			if (varId == null)
			{
				varId = identifier;
			}

			// Shared ids are tried first, so a subclass cannot replace "name", "url" and the
			// others through GetSpecializedCategoryValue; it is only asked when this returns null.
			var dataItemValue = GetDataItemValue(varId, arguments);
			if (dataItemValue == null)
			{
				dataItemValue = GetSpecializedCategoryValue(varId, arguments);
			}
			if (dataItemValue == null)
			{
				// The error names the identifier as the caller wrote it, not the resolved id.
				dataItemValue = UnknownVariableError(Description.ObjectName, identifier);
			}

			return dataItemValue;
		}

		private ReportValue GetDataItemValue(string identifier, IReportVariableArguments arguments)
		{
			// Pairs of ids such as "dsn" and "dataVault", or "comment" and "title", are aliases
			// for the same value; null means the id is not a shared variable.
			switch (identifier)
			{
				case "creation_time":
					return ComputeCreationDateTime();
				case "creation_operator":
					return ComputeCreationOperator();
				case "name":
					return new ReportValue(DataItem.Name);
				case "dsn":
				case "dataVault":
					return ComputeDataVault();
				case "path":
				case "directory":
					return ComputeDirectory();
				case "update_time":
					return ComputeUpdateDateTime();
				case "update_operator":
					return ComputeUpdateOperator();
				case "comment":
				case "title":
					return new ReportValue(Comment);
				case "url":
					return ComputeUrl(arguments);
				default:
					return null;
			}
		}

		/// <summary>
		/// Time and operator both come from the same creation log entry, so both fail with the same
		/// error when it is absent.
		/// </summary>
		private ReportValue ComputeCreationDateTime()
		{
			var creationInfo = DataItem.CreationLogEntry;
			if (creationInfo == null)
			{
				return ReportUtilities.Error(DataItemVariableResources.NoDataItemCreationInformationAvailable);
			}
			return new ReportValue(new TimeReportObject(creationInfo));
		}

		private ReportValue ComputeCreationOperator()
		{
			var creationInfo = DataItem.CreationLogEntry;
			if (creationInfo == null)
			{
				return ReportUtilities.Error(DataItemVariableResources.NoDataItemCreationInformationAvailable);
			}
			return new ReportValue(new UserDataReportObject(creationInfo.User));
		}

		private ReportValue ComputeDataVault()
		{
			// For a redirected item, the vault name is the second segment of the original URL:
			// segments "/", "vault/", "a/", "item" give "vault". Otherwise the name comes from
			// DataSource.
			if (DataItem.RedirectInfo != null && DataItem.RedirectInfo.OriginalUrl != null)
			{
				if (DataItem.RedirectInfo.OriginalUrl.Segments.Length < 2)
				{
					return ReportUtilities.Error(DataItemVariableResources.ERR_NO_DATASOURCE);
				}
				string dsn = DataItem.RedirectInfo.OriginalUrl.Segments[1].Trim('/');
				return new ReportValue(dsn);
			}
			var dataSrc = DataItem.DataSource;
			if (dataSrc == null)
			{
				return new ReportValue(new FormulaEvaluationException(DataItemVariableResources.ERR_NO_DATASOURCE));
			}
			return new ReportValue(dataSrc.Name);
		}

		private ReportValue ComputeDirectory()
		{
			string[] uriSegments;
			// The original URL of a redirected item is preferred over its current Url.
			if (DataItem.RedirectInfo != null && DataItem.RedirectInfo.OriginalUrl != null)
			{
				uriSegments = DataItem.RedirectInfo.OriginalUrl.Segments;
			}
			else
			{
				uriSegments = DataItem.Url.Segments;
			}

			// A single segment is only the root "/", so there is no directory to report.
			if (uriSegments.Length <= 1)
			{
				return new ReportValue(new FormulaEvaluationException(DataItemVariableResources.ERR_NO_DIRECTORY));
			}

			// The buffer is sized for all segments, but only the first segmentCount entries are
			// joined.
			var trimmedSegments = new string[uriSegments.Length];
			int segmentCount = 0;
			// Skips the root, the vault segment and the final item segment. Segments "/",
			// "vault/", "a/", "b%20c/", "item" give "a" and "b c", joined with the platform
			// separator. Two or three segments give an empty string, not an error.
			for (int i = 2; i < uriSegments.Length - 1; ++i)
			{
				trimmedSegments[segmentCount++] = Uri.UnescapeDataString(uriSegments[i].Replace("/", string.Empty));
			}
			string fullDirectory = string.Join(Path.DirectorySeparatorChar.ToString(), trimmedSegments, 0, segmentCount);
			return new ReportValue(fullDirectory);
		}

		/// <summary>
		/// Mirrors the creation pair but reads the last-update log entry.
		/// </summary>
		private ReportValue ComputeUpdateDateTime()
		{
			var lastUpdateInfo = DataItem.LastUpdateLogEntry;
			if (lastUpdateInfo == null)
			{
				return ReportUtilities.Error(DataItemVariableResources.NoDataItemUpdateInformationAvailable);
			}
			return new ReportValue(new TimeReportObject(lastUpdateInfo));
		}

		private ReportValue ComputeUpdateOperator()
		{
			var lastUpdateInfo = DataItem.LastUpdateLogEntry;
			if (lastUpdateInfo == null)
			{
				return ReportUtilities.Error(DataItemVariableResources.NoDataItemUpdateInformationAvailable);
			}
			return new ReportValue(new UserDataReportObject(lastUpdateInfo.User));
		}

		private ReportValue ComputeUrl(IReportVariableArguments arguments)
		{
			// "url" takes no arguments, so any argument gives a parameter-count error.
			if (arguments.Count != 0)
			{
				return new ReportValue(ReportUtilities.InvalidParameterCountException(0));
			}

			return new ReportValue(DataItem.Url.ToString());
		}
		#endregion

		#region Protected Properties

		/// <summary>
		/// Gets the comment for the current <see cref="DataItem"/>.
		/// </summary>
		/// <value>The <see cref="IDataItem"/>'s comment.</value> 
		protected virtual string Comment => string.Empty;

		/// <summary>
		/// Gets the <see cref="IDataItem"/> for this report object.
		/// </summary>
		/// <value>The <see cref="IDataItem"/> instance.</value> 
		protected abstract IDataItem DataItem { get; }

		#endregion

		#region Protected Methods

		/// <summary>
		/// Gets specialized <see cref="DataItem"/> category values.
		/// </summary>
		/// <param name="identifier">The identifier of the requested value.</param>
		/// <param name="arguments">The arguments to pass to the evaluator.</param>
		/// <returns>The evaluated value or null if the identifier is not handled.</returns> 
		protected abstract ReportValue GetSpecializedCategoryValue(string identifier, IReportVariableArguments arguments);
		#endregion
	}
}
