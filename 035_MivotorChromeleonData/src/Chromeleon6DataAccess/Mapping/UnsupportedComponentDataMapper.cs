/*
 * Records Chromeleon 6 component values that have no native target as custom field values.
 * CreateCustomFieldBuilders registers one builder for each value flagged in an
 * UnsupportedComponentDataUsage, using a fixed key, in a dictionary shared with the caller. Each
 * Map method looks up its key and passes the component and the value to that builder, and does
 * nothing when no builder is registered. CreateCustomFieldBuilders must therefore run before
 * mapping, or no values are recorded.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using CM6SDKLib;

    using static ComponentTableMapper;

    internal class UnsupportedComponentDataMapper
    {
        public const string KovatsIndexCustomFieldId = "cm6 kovats index";
        public const string MassPeak1CustomFieldId = "cm6 mass peak 1";
        public const string MassPeak2CustomFieldId = "cm6 mass peak 2";
        public const string MassPeak3CustomFieldId = "cm6 mass peak 3";
        public const string MSThresholdCustomFieldId = "cm6 ms threshold";
        public const string MSFilterConditionsCustomFieldId = "cm6 custom conditions";
        public const string CheckMsRetentionTimesCustomFieldId = "cm6 check ms ret-times";

        /// <summary>
        /// Held by reference, so builders added here are visible to the caller that passed the
        /// dictionary in.
        /// </summary>
        readonly Dictionary<string, ICustomFieldBuilder> m_CustomFieldNameToBuilder;
        public UnsupportedComponentDataMapper(Dictionary<string, ICustomFieldBuilder> customFieldNameToBuilder)
        {
            m_CustomFieldNameToBuilder = customFieldNameToBuilder;
        }

        public void MapKovatsIndex(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            if (m_CustomFieldNameToBuilder.TryGetValue(KovatsIndexCustomFieldId, out var builder))
            {
                object kovatsIndex = null;
                // The value is returned through a ref object argument, so it is passed to the
                // builder as an untyped object.
                cm6Component.GetKovatsIndex(ref kovatsIndex, channel[CmPeakTabColType.CONSTVAL]);
                builder.Add(component, kovatsIndex);
            }
        }

        public void MapMsTrackingParameters(ICmPeakTabRow cm6Component, IComponent component)
        {
            // Each step checks its own builder, so a value whose usage flag was off is skipped
            // without affecting the others.
            MapMassPeak1(cm6Component, component);
            MapMassPeak2(cm6Component, component);
            MapMassPeak3(cm6Component, component);
            MapMSThreshold(cm6Component, component);
            MapCheckMsRetentionTimes(cm6Component, component);
            MapMSFilterConditions(cm6Component, component);
        }
        private void MapCheckMsRetentionTimes(ICmPeakTabRow cm6Component, IComponent component)
        {
            if (m_CustomFieldNameToBuilder.TryGetValue(CheckMsRetentionTimesCustomFieldId, out var builder))
            {
                builder.Add(component, MappingHelper.ToBool(cm6Component.CheckMSRetTimes));
            }
        }

        private void MapMSThreshold(ICmPeakTabRow cm6Component, IComponent component)
        {
            if (m_CustomFieldNameToBuilder.TryGetValue(MSThresholdCustomFieldId, out var builder))
            {
                builder.Add(component, cm6Component.MSThreshold);
            }
        }

        private void MapMassPeak1(ICmPeakTabRow cm6Component, IComponent component)
        {
            if (m_CustomFieldNameToBuilder.TryGetValue(MassPeak1CustomFieldId, out var builder))
            {
                builder.Add(component, FixLocalization(cm6Component.GetFormattedMSData(CmFormattedMSData.CmFMS_1_MASSPEAKS)));
            }
        }

        private void MapMassPeak2(ICmPeakTabRow cm6Component, IComponent component)
        {
            if (m_CustomFieldNameToBuilder.TryGetValue(MassPeak2CustomFieldId, out var builder))
            {
                builder.Add(component, FixLocalization(cm6Component.GetFormattedMSData(CmFormattedMSData.CmFMS_2_MASSPEAKS)));
            }
        }

        private void MapMassPeak3(ICmPeakTabRow cm6Component, IComponent component)
        {
            if (m_CustomFieldNameToBuilder.TryGetValue(MassPeak3CustomFieldId, out var builder))
            {
                builder.Add(component, FixLocalization(cm6Component.GetFormattedMSData(CmFormattedMSData.CmFMS_3_MASSPEAKS)));
            }
        }

        private void MapMSFilterConditions(ICmPeakTabRow cm6Component, IComponent component)
        {
            if (m_CustomFieldNameToBuilder.TryGetValue(MSFilterConditionsCustomFieldId, out var builder))
            {
                var csvText = cm6Component.GetFormattedMSData(CmFormattedMSData.CmFMS_FILTER);
                // Filter text starting with "Exact:", in any letter case, is stored unchanged; all
                // other filter text is localized.
                if (!csvText.StartsWith("Exact:", StringComparison.OrdinalIgnoreCase))
                {
                    csvText = FixLocalization(csvText);
                }
                builder.Add(component, csvText);
            }
        }

        private static string FixLocalization(string invariantText)
        {
            // Replaces every period, not only those in numbers, with the current culture's decimal
            // separator. Example: under a culture whose separator is a comma, "12.5; 30.1" becomes
            // "12,5; 30,1".
            return invariantText.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so calling this twice with overlapping flags,
        /// or with keys already present, fails.
        /// </summary>
        internal void CreateCustomFieldBuilders(UnsupportedComponentDataUsage unsupportedComponentDataUsage)
        {
            if (unsupportedComponentDataUsage.IsKovatsIndexUsed)
            {
                // The Kovats index is registered with 0 digits; the MS threshold below uses 1.
                AddNumeric(KovatsIndexCustomFieldId, Chromeleon6MappingResources.KovatsIndexCustomVariableName, 0);
            }

            if (unsupportedComponentDataUsage.IsMassPeak1Used)
            {
                AddString(MassPeak1CustomFieldId, Chromeleon6MappingResources.MassPeak1CustomVariableName);
            }

            if (unsupportedComponentDataUsage.IsMassPeak2Used)
            {
                AddString(MassPeak2CustomFieldId, Chromeleon6MappingResources.MassPeak2CustomVariableName);
            }

            if (unsupportedComponentDataUsage.IsMassPeak3Used)
            {
                AddString(MassPeak3CustomFieldId, Chromeleon6MappingResources.MassPeak3CustomVariableName);
            }

            if (unsupportedComponentDataUsage.IsMsThresholdUsed)
            {
                AddNumeric(MSThresholdCustomFieldId, Chromeleon6MappingResources.MSThresholdCustomVariableName, 1);
            }

            if (unsupportedComponentDataUsage.IsMsFilterConditionsUsed)
            {
                AddString(MSFilterConditionsCustomFieldId, Chromeleon6MappingResources.MSFilterConditionsCustomVariableName);
            }

            if (unsupportedComponentDataUsage.IsMsCheckTracesUsed)
            {
                AddBoolean(CheckMsRetentionTimesCustomFieldId, Chromeleon6MappingResources.CheckMsRetentionTimesCustomVariableName);
            }
        }

        private void AddNumeric(string mappingName, string displayName, int numDigits)
        {
            this.m_CustomFieldNameToBuilder.Add(mappingName, new VirtualNumericCustomFieldBuilder() { MappingName = mappingName, DisplayName = displayName, NumDigits = numDigits });
        }
        private void AddString(string mappingName, string displayName)
        {
            this.m_CustomFieldNameToBuilder.Add(mappingName, new VirtualStringCustomFieldBuilder { MappingName = mappingName, DisplayName = displayName });
        }
        private void AddBoolean(string mappingName, string displayName)
        {
            this.m_CustomFieldNameToBuilder.Add(mappingName, new VirtualBoolCustomFieldBuilder { MappingName = mappingName, DisplayName = displayName });
        }
    }
}
