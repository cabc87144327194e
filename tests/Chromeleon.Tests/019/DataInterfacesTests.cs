/*
 * Tests helpers of the data interfaces: the localized texts of SignatureStatus, the type converter
 * of ProcedureType, and value comparison of IBaselineNoiseRange through IsEqual and
 * GetComparerHashCode. It also checks the RawDataStatistic totals, both when filtered by interface
 * type and when two statistics are added with the + operator.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;
using Xunit;

namespace Mivotor.Chromeleon.Data.Tests
{
    public class DataInterfacesTests
    {
        /// <summary>
        /// A minimal IBaselineNoiseRange, so the comparison helpers run on plain values;
        /// PropertyChanged is never raised.
        /// </summary>
        private class NoiseRange : IBaselineNoiseRange
        {
            public INumericValue StartTime { get; set; }
            public INumericValue EndTime { get; set; }
            public bool AutoRange { get; set; }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        private static NoiseRange Range(double start, double? end)
        {
            // A null end gives a NumericValue whose Value is null, not a null EndTime.
            return new NoiseRange { StartTime = new NumericValue { Value = start }, EndTime = new NumericValue { Value = end } };
        }

        private static RawDataStatisticFileInfo File(System.Type type, RawFileStatisticErrorCode code, long size)
        {
            return new RawDataStatisticFileInfo { InterfaceType = type, ErrorCode = code, Size = size };
        }

        [Fact]
        public void SignatureStatesShowTheirResourceTexts()
        {
            Assert.Equal("Submitted Reviewed", SignatureStatus.SubmittedReviewed.ToLocalizedString());
            Assert.Equal("Submit Review", SignatureStatus.SubmittedReviewed.ToLocalizedDesignatedString());
            // A value with no resource text falls back to its enum name.
            Assert.Equal("UnknownEnumValue", SignatureStatus.UnknownEnumValue.ToLocalizedDesignatedString());
            Assert.Equal(ProcedureType.GC, TypeDescriptor.GetConverter(typeof(ProcedureType)).ConvertFromString("GC"));
        }

        [Fact]
        public void NoiseRangesCompareByValue()
        {
            Assert.True(Range(1, 2).IsEqual(Range(1, 2)));
            Assert.Equal(Range(1, 2).GetComparerHashCode(), Range(1, 2).GetComparerHashCode());
            Assert.False(Range(1, 2).IsEqual(Range(1, null)));
            Assert.False(Range(1, 2).IsEqual(null));
            // Even a range of zero to zero gets a non-zero hash.
            Assert.NotEqual(0, Range(0, 0).GetComparerHashCode());
        }

        [Fact]
        public void PartialStatisticCountsSizesAndErrorsOfOneType()
        {
            var statistic = new RawDataStatistic(100, 0, new List<RawDataStatisticFileInfo>
            {
                File(typeof(IChromatogram), RawFileStatisticErrorCode.None, 10),
                File(typeof(IChromatogram), RawFileStatisticErrorCode.NoMmappedCsmFileFound, 5),
                File(typeof(IChromatogram), RawFileStatisticErrorCode.FileNotExist, 99),
                File(typeof(ISpectralField), RawFileStatisticErrorCode.None, 70),
            });

            // Of the three IChromatogram files, sizes 10 and 5 add to 15 while the 99 of the
            // FileNotExist file is left out. Only one of the two flagged files counts as an error,
            // yet all three stay listed. The ISpectralField file is excluded.
            var partial = statistic.GetPartialStatisticOfType(typeof(IChromatogram));
            Assert.Equal(15, partial.TotalBytes);
            Assert.Equal(1, partial.ErrorCount);
            Assert.Equal(3, partial.StatisticFileInfoList.Count);

            var none = statistic.GetPartialStatisticOfType(typeof(ISignal));
            // With no ISignal file, both totals are -1, marking them unknown rather than zero.
            Assert.Equal(-1, none.TotalBytes);
            Assert.Equal(-1, none.ErrorCount);
        }

        [Fact]
        public void AddingStatisticsTreatsUnknownTotalsAsZero()
        {
            // The default statistic's unknown byte total counts as zero, so the sum is 0 + 20. The
            // ErrorCount result shows that a total unknown on both sides stays -1.
            var sum = new RawDataStatistic() + new RawDataStatistic(20, -1, new List<RawDataStatisticFileInfo>());
            Assert.Equal(20, sum.TotalBytes);
            Assert.Equal(-1, sum.ErrorCount);
        }
    }
}
