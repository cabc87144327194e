/*
 * Defines keys for cached signals: a base key made of raw file id and data vault, and subclasses
 * that add a copied id, MS extraction parameters, or spectral field data with indices. Each
 * subclass calls the base Equals first, which demands the exact same runtime type, and then
 * compares its own values. Each GetHashCode builds on its own parts, and the MS and spectral keys
 * use the static comparer classes for their parameter hashes. ToString gives a semicolon-separated
 * text form of the key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.Common.Caching.Keys
{
    public class SignalCacheKey
    {
        public SignalCacheKey(string fileId, string dataVault)
        {
            RawFileId = fileId;
            DataVault = dataVault;
        }

        public string RawFileId { get; internal set; }
        public string DataVault { get; internal set; }

        public override bool Equals(object other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Requiring the same runtime type keeps a base key from equaling a subclass key with
            // the same file id and vault. It also lets subclasses cast other safely once
            // base.Equals has returned true.
            if (GetType() != other.GetType()) return false;

            var castOther = (SignalCacheKey)other;
            return Equals(RawFileId, castOther.RawFileId) && DataVault == castOther.DataVault;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts at 17 and folds in each part as hash * 23 + part. A null RawFileId is
                // skipped, so the result is then 17 * 23 + DataVault's hash, that is 391 plus that
                // hash.
                var hashCode = 17;
                if (RawFileId != null)
                {
                    hashCode = hashCode * 23 + RawFileId.GetHashCode();
                }
                hashCode = hashCode * 23 + DataVault.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString()
        {
            // The data vault comes first, then the file id, for example vault;file.
            return String.Format("{0};{1}", DataVault, RawFileId);
        }
    }
    public class SignalCacheKeyCopiedId : SignalCacheKey
    {
        /// <summary>
        /// Both base strings are empty, so base.Equals checks only the type, and keys of this type
        /// differ only by CopiedId.
        /// </summary>
        public SignalCacheKeyCopiedId(Guid copiedId)
            : base(string.Empty, string.Empty)
        {
            CopiedId = copiedId;
        }
        public Guid CopiedId { get; internal set; }

        public override bool Equals(object other)
        {
            bool res = base.Equals(other);
            if (res)
            {
                res = (CopiedId == ((SignalCacheKeyCopiedId)other).CopiedId);
            }
            return res;
        }

        public override int GetHashCode()
        {
            // Only CopiedId is hashed, because the base parts are the same empty strings for every
            // key of this type.
            return CopiedId.GetHashCode();
        }

        public override string ToString()
        {
            return CopiedId.ToString();
        }
    }
    public class SignalCacheKeyMS : SignalCacheKey
    {
        public SignalCacheKeyMS(string fileId, string dataVault, IMSSignalExtractionParameters parameters)
            : base(fileId, dataVault)
        {
            Parameters = parameters;
        }

        /// <summary>
        /// This overload compares Parameters with object.Equals. The Equals(object) override below
        /// uses the field-by-field AreParametersEqual instead.
        /// </summary>
        protected bool Equals(SignalCacheKeyMS other)
        {
            return base.Equals(other) && Equals(Parameters, other.Parameters);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Parameters != null ? MSParameterComparer.GetComparerHashCode(Parameters) : 0;
                // The base hash is multiplied by 397 and XOR-ed with the parameter hash. Null
                // Parameters contribute 0, which leaves the base hash * 397.
                hashCode = (base.GetHashCode() * 397) ^ hashCode;

                return hashCode;
            }
        }

        public IMSSignalExtractionParameters Parameters { get; internal set; }

        public override bool Equals(object obj)
        {
            bool res = base.Equals(obj);
            if (res)
            {
                res = AreParametersEqual(((SignalCacheKeyMS)obj).Parameters);
            }
            return res;
        }

        public override string ToString()
        {
            return string.Format("{0};{1}", base.ToString(), Parameters.ToCacheString());
        }

        /// <summary>
        /// Both null counts as equal, and one null as unequal. Otherwise every extraction value
        /// must match, and the mass ranges must match in count and in order, pair by pair on High
        /// and Low.
        /// </summary>
        private bool AreParametersEqual(IMSSignalExtractionParameters other)
        {
            if (Parameters == null && other == null)
            {
                return true;
            }
            if (Parameters == null || other == null)
            {
                return false;
            }

            // AutoFilter matches when both values are null, or when both are set and Equals
            // returns true.
            bool result =
                (Parameters.AutoFilter == null && other.AutoFilter == null) ||
                (Parameters.AutoFilter != null && other.AutoFilter != null && Parameters.AutoFilter.Equals(other.AutoFilter));

            result &=
                Parameters.EndTime.Equals(other.EndTime);

            result &=
                Parameters.FragmentMass.Equals(other.FragmentMass);

            result &=
                Parameters.IncludeReference.Equals(other.IncludeReference);

            result &=
                (Parameters.MassRanges == null && other.MassRanges == null) ||
                (Parameters.MassRanges != null && other.MassRanges != null && Parameters.MassRanges.Count() == other.MassRanges.Count());

            if (result && Parameters.MassRanges != null)
            {
                int count = Parameters.MassRanges.Count();
                // The loop stops at the first mismatching range, because result turning false ends
                // the loop condition.
                for (int idx = 0; idx < count && result != false; idx++)
                {
                    if (other.MassRanges != null)
                    {
                        result &= Parameters.MassRanges.ElementAt(idx).High.Equals(other.MassRanges.ElementAt(idx).High);
                        result &= Parameters.MassRanges.ElementAt(idx).Low.Equals(other.MassRanges.ElementAt(idx).Low);
                    }
                }
            }

            result &=
                  Parameters.StartTime.Equals(other.StartTime);

            result &=
                Parameters.TraceType.Equals(other.TraceType);

            return result;
        }
    }
    public static class MSParameterComparer
    {
        /// <summary>
        /// Hashes only values that AreParametersEqual also compares, so equal MS keys give equal
        /// hashes. A null AutoFilter and an empty one both contribute 0.
        /// </summary>
        public static int GetComparerHashCode(IMSSignalExtractionParameters parameter)
        {
            unchecked
            {
                // Shift binds tighter than XOR, so only TraceType's hash is shifted left one bit
                // before the four parts are XOR-ed.
                int hashCode = parameter.IncludeReference.GetHashCode() ^ parameter.TraceType.GetHashCode() << 1 ^
                               (!String.IsNullOrEmpty(parameter.AutoFilter) ? parameter.AutoFilter.GetHashCode() : 0) ^
                               parameter.FragmentMass.GetHashCode();

                // Null MassRanges are skipped, matching equality, which accepts null ranges.
                if (parameter.MassRanges != null)
                {
                    foreach (var massRange in parameter.MassRanges)
                    {
                        // Ranges are folded in order as hash * 23 + value. The same ranges in
                        // another order give a different hash, just as the ordered comparison in
                        // equality treats them as different.
                        hashCode = hashCode * 23 + massRange.High.GetHashCode();
                        hashCode = hashCode * 23 + massRange.Low.GetHashCode();
                    }
                }

                hashCode = hashCode * 23 + parameter.StartTime.GetHashCode();
                hashCode = hashCode * 23 + parameter.EndTime.GetHashCode();

                return hashCode;
            }
        }
    }
    public class SignalCacheKeySpectral : SignalCacheKey
    {
        public SignalCacheKeySpectral(string fileId, string dataVault, ISpectralField parameters,
                                      IEnumerable<int> indices)
            : base(fileId, dataVault)
        {
            Parameters = parameters;
            Indices = indices;
        }

        /// <summary>
        /// Compares Parameters with object.Equals. The Equals(object) override uses
        /// AreParametersEqual instead.
        /// </summary>
        protected bool Equals(SignalCacheKeySpectral other)
        {
            return base.Equals(other) && Equals(Parameters, other.Parameters);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 17;
                // Null Parameters yield 0 without hashing Indices. This matches equality, which
                // treats two keys with null Parameters as equal whatever their indices.
                var hashCodeParameter = Parameters != null ? ParameterComparerSpectral.GetComparerHashCode(Parameters, Indices) : 0;
                var hashCodeBase = base.GetHashCode();
                hashCode = hashCode * 23 + hashCodeParameter;
                hashCode = hashCode * 23 + hashCodeBase;
                return hashCode;
            }
        }

        public ISpectralField Parameters { get; internal set; }
        public IEnumerable<int> Indices { get; internal set; }

        public override bool Equals(object obj)
        {
            bool res = base.Equals(obj);
            if (res)
            {
                res = AreParametersEqual((SignalCacheKeySpectral) obj);
            }
            return res;
        }

        /// <summary>
        /// Indices are compared first, element by element in order, then retention times. If the
        /// indices differ, the retention times are not checked.
        /// </summary>
        private bool AreParametersEqual(SignalCacheKeySpectral other)
        {
            if (Parameters == null && other.Parameters == null)
            {
                return true;
            }
            if (Parameters == null || other.Parameters == null)
            {
                return false;
            }

            //first compare indices
            bool result = (Indices == null && other.Indices == null) || (Indices != null && other.Indices != null);
            if (result && Indices != null && other.Indices != null)
            {
                result &= Indices.Count() == other.Indices.Count();
                // result turning false ends the loop at the first differing index.
                for (int idx = 0; idx < Indices.Count() && result != false; idx++)
                {
                    result &= (Indices.ElementAt(idx) == other.Indices.ElementAt(idx));
                }
            }

            if (result)
            {
                // Retention times must be both null, or both set and equal in count and order.
                result &= (Parameters.RetentionTimes == null && other.Parameters.RetentionTimes == null) ||
                          (Parameters.RetentionTimes != null && other.Parameters.RetentionTimes != null);
                if (result && Parameters.RetentionTimes != null)
                {
                    int count = Parameters.RetentionTimes.Count();
                    result &= (count == other.Parameters.RetentionTimes.Count());
                    for (int idx = 0; idx < count && result != false; idx++)
                    {
                        result &= Parameters.RetentionTimes[idx].Equals(other.Parameters.RetentionTimes[idx]);
                    }
                }
            }

            return result;
        }

        public override string ToString()
        {
            int hashCodeParameter = Parameters != null ? ParameterComparerSpectral.GetComparerHashCode(Parameters, Indices) : 0;
            // The key text holds the parameter hash as an invariant-culture decimal number, not
            // the parameter values themselves.
            return string.Format("{0};{1}", base.ToString(), hashCodeParameter.ToString(CultureInfo.InvariantCulture));
        }
    }

    public static class ParameterComparerSpectral
    {
        /// <summary>
        /// Folds indices, retention times and spectral metadata into one hash, starting from 17,
        /// each step as hash * 23 + part. Null indices, parameter, retention times or metadata are
        /// skipped, and so are empty metadata strings.
        /// </summary>
        public static int GetComparerHashCode(ISpectralField parameter, IEnumerable<int> indices)
        {
            unchecked
            {
                int hashCode = 17;

                if (indices != null)
                {
                    // Aggregate seeds with the running hash. For indices 1 and 2 it gives 17 * 23
                    // + 1 = 392, then 392 * 23 + 2 = 9018.
                    hashCode = indices.Aggregate(hashCode, (current, index) => current * 23 + index.GetHashCode());
                }

                if (parameter != null)
                {
                    if (parameter.RetentionTimes != null)
                    {
                        hashCode = parameter.RetentionTimes.Aggregate(hashCode,
                                                                      (current, time) => current * 23 + time.GetHashCode
                                                                      ());
                    }

                    if (parameter.Metadata != null)
                    {
                        // Each hold period adds its start time and end time, in enumeration order.
                        foreach (var holdPeriod in parameter.Metadata.HoldPeriods)
                        {
                            hashCode = hashCode * 23 + holdPeriod.StartTime.GetHashCode();
                            hashCode = hashCode * 23 + holdPeriod.EndTime.GetHashCode();
                        }

                        if (!string.IsNullOrEmpty(parameter.Metadata.DetectorDevice))
                        {
                            hashCode = hashCode * 23 + parameter.Metadata.DetectorDevice.GetHashCode();
                        }

                        if (!string.IsNullOrEmpty(parameter.Metadata.DriverId))
                        {
                            hashCode = hashCode * 23 + parameter.Metadata.DriverId.GetHashCode();
                        }

                        if (!string.IsNullOrEmpty(parameter.Metadata.Name))
                        {
                            hashCode = hashCode * 23 + parameter.Metadata.Name.GetHashCode();
                        }

                        //Number of steps
                        hashCode = hashCode * 23 + parameter.Metadata.StepMax.GetHashCode();
                        hashCode = hashCode * 23 + parameter.Metadata.StepMin.GetHashCode();
                    }
                }

                return hashCode;
            }
        }
    }
}
