/*
 * Checks how the MS detection parameter report object picks a classic-algorithm setting by
 * retention time. The test sets a process-wide item cache, which Dispose releases and clears after
 * each test. It builds a method with three minimum-area settings and asks the report for minArea
 * at one time.
 */
using System;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    /// <summary>
    /// The MS detection parameters of a processing method as the report reads them at a retention
    /// time: the setting in effect then is the latest one at or before that time.
    /// </summary>
    public class MsDetectionParameterReportObjectTests : IDisposable
    {
        private ItemCache m_Cache;

        public void Dispose()
        {
            m_Cache?.Dispose();
            ItemCache.Current = null;
        }

        [Fact]
        public void ClassicParameterAtATimeIsTheLatestSettingAtOrBeforeIt()
        {
            // The user mode is set before any data item is created.
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var method = new ProcessingMethod("Method", new Sequence("Run"));
            method.MsDetection.Algorithm = DetectionAlgorithmMode.Classic;
            // Settings at 0, 2 and 4 minutes hold areas of 1, 5 and 9.
            AddMinimumArea(method, 0.0, 1.0);
            AddMinimumArea(method, 2.0, 5.0);
            AddMinimumArea(method, 4.0, 9.0);

            var report = new MsDetectionParameterReportObject(method, null, null, null, string.Empty, 0, "MS", SampleType.Unknown);
            // At 3.0 the settings at 0 and 2 are at or before the time and the one at 4 is after
            // it; the latest of the two is at 2.0, so the value is 5.0.
            ReportValue value = report.GetValue("minArea", ReportVariableArguments.CreateFromObjects(3.0));

            Assert.False(value.IsError);
            Assert.Equal(5.0, value.NumericValue);
        }

        /// <summary>
        /// Each setting covers all channels and the Unknown sample type, the same sample type the
        /// report object is built for.
        /// </summary>
        private static void AddMinimumArea(ProcessingMethod method, double time, double area)
        {
            var setting = new DetectionSetting { ParameterName = DetectionParameterName.MinimumArea };
            setting.RetentionTime.Value = time;
            setting.Channel.Value = "All_Channels";
            setting.SampleType.Value = (int)SampleType.Unknown;
            setting.ParameterValue.Value = area;
            method.MsDetection.ChromeleonClassic.Add(setting);
        }
    }
}
