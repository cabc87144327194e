using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    /// <summary>
    /// Reads the parts of version 6 report definitions (their XML) that several settings share: whether a
    /// setup is active, its condition on injection types (the flag attributes BlankRunFlag, UnknownFlag, ...)
    /// and its query conditions (the formulas under Conditions/Condition).
    /// </summary>
    public static class Cm6Helper
    {
        private static readonly KeyValuePair<string, InjectionTypes>[] s_TypeFlags =
        {
            new KeyValuePair<string, InjectionTypes>("BlankRunFlag", InjectionTypes.BlankInjection),
            new KeyValuePair<string, InjectionTypes>("UnknownFlag", InjectionTypes.UnknownInjection),
            new KeyValuePair<string, InjectionTypes>("StandardFlag", InjectionTypes.StandardInjection),
            new KeyValuePair<string, InjectionTypes>("ValidateFlag", InjectionTypes.ValidateInjection),
            new KeyValuePair<string, InjectionTypes>("MatrixFlag", InjectionTypes.MatrixInjection),
            new KeyValuePair<string, InjectionTypes>("SpikedFlag", InjectionTypes.SpikedInjection),
            new KeyValuePair<string, InjectionTypes>("UnspikedFlag", InjectionTypes.UnspikedInjection),
        };

        /// <summary>Whether the setup is active (attribute ActiveFlag; active when it is missing).</summary>
        public static bool ReadXmlSetupIsActive(XmlNode node)
        {
            bool? flag = ReadFlag(node, "ActiveFlag");
            return flag ?? true;
        }

        /// <summary>The setup's condition: the injection types its flags select, else each injection.</summary>
        public static SetupCondition ReadXmlSetupCondition(XmlNode node)
        {
            InjectionTypes injectionTypes = InjectionTypes.None;
            foreach (KeyValuePair<string, InjectionTypes> typeFlag in s_TypeFlags)
            {
                if (ReadFlag(node, typeFlag.Key) == true)
                {
                    injectionTypes |= typeFlag.Value;
                }
            }
            return new SetupCondition(injectionTypes == InjectionTypes.None, injectionTypes, ExtendedCondition.None);
        }

        /// <summary>The query the condition formulas make, joined by the operator; null without conditions.</summary>
        public static IInjectionQueryDataModel ReadInjectionQueryConditions(XmlNode node, LogicalOperator logicalOperator)
        {
            List<string> conditions = node.SelectNodes("Conditions/Condition").Cast<XmlNode>()
                .Select(condition => condition.InnerText.Trim())
                .Where(condition => condition.Length > 0)
                .ToList();
            if (conditions.Count == 0)
            {
                return null;
            }
            string joint = logicalOperator == LogicalOperator.Or ? " or " : " and ";
            string formula = string.Join(joint, conditions.Select(condition => "(" + condition + ")"));
            return new Mivotor.Common.ReportFormula.ReportFormula(formula).ToQueryRules();
        }

        private static bool? ReadFlag(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            int value;
            if (attribute == null || !int.TryParse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return null;
            }
            return value != 0;
        }
    }
}
