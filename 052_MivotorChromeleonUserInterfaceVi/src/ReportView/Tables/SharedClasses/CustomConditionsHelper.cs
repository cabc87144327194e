/*
 * Converts query condition models to and from CmData XML, clones a model by a
 * serialize-then-deserialize round trip, writes a readable summary into formatted output, and
 * checks models for formula values.
 */
using System;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal static class CustomConditionsHelper
    {
        private const string CustomConditionsId = "CustomConditions";

        /// <summary>
        /// A null model gives null. The element is written under CustomConditionsId, the same ID
        /// that Deserialize reads back.
        /// </summary>
        public static string Serialize(IQueryDataModel model)
        {
            if (model == null)
                return null;

            var writer = new CmDataWriter();
            writer.Target.WriteObject(CustomConditionsId, model);

            return writer.XmlDocument.OuterXml;
        }

        public static IInjectionQueryDataModel Deserialize(ISupportDataBaseQuery supportDataBaseQuery, string xml)
        {
            // Null or empty XML gives null. Malformed XML is reported and also gives null instead
            // of throwing.
            if (String.IsNullOrEmpty(xml))
                return null;

            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException e)
            {
                ChromeleonExceptionHandler.ReportError(e);
                return null;
            }

            var reader = new CmDataReader(doc, null);
            // The data source and the formula flag are set after reading, so the caller's source
            // is attached to every result.
            IInjectionQueryDataModel customConditions = reader.Source.ReadKnownObject<InjectionQueryDataModel>(CustomConditionsId, true);
            customConditions.QueryDataSource = supportDataBaseQuery;
            customConditions.AllowFormulaValues = true;    // keep default value in sync with InjectionQueryDataModel constructor.

            return customConditions;
        }

        public static IQueryDataModel Clone(ISupportDataBaseQuery supportDataBaseQuery, IQueryDataModel model)
        {
            // Because Clone is a round trip, a null model gives null, and a model with rules gives
            // a new InjectionQueryDataModel bound to the given source.
            return Deserialize(supportDataBaseQuery, Serialize(model));
        }

        public static void WriteCustomConditions(this ICmFormattedSerializationTarget target, bool useCustomConditions, IQueryDataModel customConditions)
        {
            if (target == null)
                throw new System.ArgumentNullException("target");

            target.WriteYesNo(Resources.FORMATTED_USE_CUSTOM_CONDITIONS, useCustomConditions);
            // An empty rule collection is written as "no", the same as a null model.
            if (customConditions != null && customConditions.QueryRuleCollection.Count > 0)
            {
                var s = customConditions.ToString();
                // For example, "Result.Area > 5" is written as "Area > 5".
                if (s.StartsWith("Result."))
                    s = s.Substring("Result.".Length);
                target.WriteProperty(Resources.FORMATTED_CUSTOM_CONDITIONS, s);
            }
            else
                target.WriteYesNo(Resources.FORMATTED_CUSTOM_CONDITIONS, false);
        }

        public static bool DependsOnCurrentDataItems(IQueryDataModel customConditions)
        {
            if (customConditions == null)
                return false;

            // The method returns true at the first rule value with a non-empty invariant formula,
            // and false if there is none.
            foreach (IQueryRule rule in customConditions.QueryRuleCollection)
            {
                foreach (QueryValue value in rule.Values)
                {
                    var formula = value.InvariantFormulaValue;
                    if (!String.IsNullOrEmpty(formula))
                        return true;
                }
            }

            return false;
        }

        public static void EnsureAllowFormulaValues(IInjectionQueryDataModel customConditions)
        {
            if (customConditions != null && !customConditions.AllowFormulaValues)
                customConditions.AllowFormulaValues = true;
        }
    }
}
