using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using log4net;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Brings the fixed injections of a processing method in line with its fixed injection
    /// sequence: the standards of the sequence become the fixed injection list, its blanks the
    /// fixed blank run list. The components of the method are looked up by name in the processing
    /// methods those standards use; names found in none are missing, names found twice in one are
    /// ambiguous, and either makes the synchronization fail.
    /// </summary>
    internal sealed class FixedInjectionsSynchronization
    {
        private readonly IProcessingMethod m_Method;
        private readonly ILog m_Log;

        public FixedInjectionsSynchronization(IProcessingMethod method, ILog log)
        {
            if (method == null)
                throw new ArgumentNullException(nameof(method));
            m_Method = method;
            m_Log = log;
        }

        public ISynchronizeResult SynchronizeFixedInjections()
        {
            var result = new SynchronizeResult();
            Uri url = m_Method.GlobalCalibrationSettings?.FixedInjectionSequence;
            if (url == null)
            {
                result.SetError(ProcessingMethodResources.FixedInjectionSequenceNotSet);
                return result;
            }

            try
            {
                IDataItem item;
                var sequence = ItemCache.TryGetItem(url, out item) ? item as ISequence : null;
                if (sequence == null)
                {
                    result.SetError(string.Format(CultureInfo.CurrentCulture, ProcessingMethodResources.FixedInjectionSequenceNotFound, url));
                    return result;
                }

                var standards = sequence.Injections.Cast<IInjection>().Where(injection => IsOfType(injection, InjectionType.Standard)).ToList();
                var blanks = sequence.Injections.Cast<IInjection>().Where(injection => IsOfType(injection, InjectionType.Blank)).ToList();
                CheckComponents(standards, result);
                if (result.MissingComponentNames.Count > 0 || result.AmbiguousComponentNames.Count > 0)
                {
                    result.SetError(string.Format(CultureInfo.CurrentCulture, ProcessingMethodResources.FixedInjectionComponentsDoNotMatch,
                        string.Join(", ", result.MissingComponentNames.Concat(result.AmbiguousComponentNames))));
                    return result;
                }

                Replace(m_Method.Calibration.FixedInjectionList, standards);
                Replace(m_Method.Calibration.FixedInjectionBlankRunList, blanks);
            }
            catch (Exception exception)
            {
                m_Log?.Error("Synchronizing the fixed injections failed.", exception);
                result.SetError(exception.Message);
            }
            return result;
        }

        private static bool IsOfType(IInjection injection, double type)
        {
            double? value = injection.Type?.Value;
            return value.HasValue && value.Value == type;
        }

        /// <summary>Every component of the method must occur once, by name, in each processing method the standards use.</summary>
        private void CheckComponents(IEnumerable<IInjection> standards, SynchronizeResult result)
        {
            var methods = standards.Select(standard => standard.ProcessingMethod).Where(method => method != null).Distinct().ToList();
            foreach (IComponent component in m_Method.Components)
            {
                string name = component.Name?.Value;
                if (string.IsNullOrEmpty(name))
                    continue;
                foreach (var method in methods)
                {
                    int count = method.Components.Cast<IComponent>().Count(other => string.Equals(other.Name?.Value, name, StringComparison.OrdinalIgnoreCase));
                    if (count == 0)
                        result.MissingComponentNames.Add(name);
                    else if (count > 1)
                        result.AmbiguousComponentNames.Add(name);
                }
            }
        }

        private static void Replace(IInjectionList list, IList<IInjection> injections)
        {
            if (list == null)
                return;
            list.Clear();
            foreach (var injection in injections)
                list.Add(injection);
        }
    }
}
