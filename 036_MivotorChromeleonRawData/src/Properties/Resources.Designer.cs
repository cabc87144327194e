namespace Mivotor.Chromeleon.RawData.Properties
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Resources;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode"), DebuggerNonUserCode]
        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            [DebuggerNonUserCode]
            get
            {
                return resourceCulture;
            }
            [DebuggerNonUserCode]
            set
            {
                resourceCulture = value;
            }
        }

        public static string ERR_CANNOT_OPEN_MS_FILE
        {
            get
            {
                return ResourceManager.GetString("ERR_CANNOT_OPEN_MS_FILE", resourceCulture);
            }
        }

        public static string ERR_CANNOT_OPEN_MS_FILE_FUTURE
        {
            get
            {
                return ResourceManager.GetString("ERR_CANNOT_OPEN_MS_FILE_FUTURE", resourceCulture);
            }
        }

        public static string Error3DFieldMetadataNotComplete
        {
            get
            {
                return ResourceManager.GetString("Error3DFieldMetadataNotComplete", resourceCulture);
            }
        }

        public static string Error3DFieldNameEmpty
        {
            get
            {
                return ResourceManager.GetString("Error3DFieldNameEmpty", resourceCulture);
            }
        }

        public static string Error7BitEncodedNumberTooLarge
        {
            get
            {
                return ResourceManager.GetString("Error7BitEncodedNumberTooLarge", resourceCulture);
            }
        }

        public static string ErrorArgumentOutOfRangeFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorArgumentOutOfRangeFormat", resourceCulture);
            }
        }

        public static string ErrorBinaryReaderNull
        {
            get
            {
                return ResourceManager.GetString("ErrorBinaryReaderNull", resourceCulture);
            }
        }

        public static string ErrorBinaryWriterNull
        {
            get
            {
                return ResourceManager.GetString("ErrorBinaryWriterNull", resourceCulture);
            }
        }

        public static string ErrorBlockHeaderNotRead
        {
            get
            {
                return ResourceManager.GetString("ErrorBlockHeaderNotRead", resourceCulture);
            }
        }

        public static string ErrorBlockStartTimeTooSmallFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorBlockStartTimeTooSmallFormat", resourceCulture);
            }
        }

        public static string ErrorChannelNameEmpty
        {
            get
            {
                return ResourceManager.GetString("ErrorChannelNameEmpty", resourceCulture);
            }
        }

        public static string ErrorCompressedBlockInvalid
        {
            get
            {
                return ResourceManager.GetString("ErrorCompressedBlockInvalid", resourceCulture);
            }
        }

        public static string ErrorCompressedBlockTruncated
        {
            get
            {
                return ResourceManager.GetString("ErrorCompressedBlockTruncated", resourceCulture);
            }
        }

        public static string ErrorDataPointDivisorZero
        {
            get
            {
                return ResourceManager.GetString("ErrorDataPointDivisorZero", resourceCulture);
            }
        }

        public static string ErrorDataPointEncodingUnknown
        {
            get
            {
                return ResourceManager.GetString("ErrorDataPointEncodingUnknown", resourceCulture);
            }
        }

        public static string ErrorDataPointFactorZero
        {
            get
            {
                return ResourceManager.GetString("ErrorDataPointFactorZero", resourceCulture);
            }
        }

        public static string ErrorDataPointFractionChangedDuringBlock
        {
            get
            {
                return ResourceManager.GetString("ErrorDataPointFractionChangedDuringBlock", resourceCulture);
            }
        }

        public static string ErrorDataPointsNotSorted
        {
            get
            {
                return ResourceManager.GetString("ErrorDataPointsNotSorted", resourceCulture);
            }
        }

        public static string ErrorDecodeSignalFailedFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorDecodeSignalFailedFormat", resourceCulture);
            }
        }

        public static string ErrorDuplicateDataPoints
        {
            get
            {
                return ResourceManager.GetString("ErrorDuplicateDataPoints", resourceCulture);
            }
        }

        public static string ErrorEmptyStringArgument
        {
            get
            {
                return ResourceManager.GetString("ErrorEmptyStringArgument", resourceCulture);
            }
        }

        public static string ErrorIndexOutOfRangeFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorIndexOutOfRangeFormat", resourceCulture);
            }
        }

        public static string ErrorInjectionIDEmpty
        {
            get
            {
                return ResourceManager.GetString("ErrorInjectionIDEmpty", resourceCulture);
            }
        }

        public static string ErrorInvalidBlockLengthFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorInvalidBlockLengthFormat", resourceCulture);
            }
        }

        public static string ErrorInvalidDataPointBlockHeader
        {
            get
            {
                return ResourceManager.GetString("ErrorInvalidDataPointBlockHeader", resourceCulture);
            }
        }

        public static string ErrorInvalidHoldPeriod
        {
            get
            {
                return ResourceManager.GetString("ErrorInvalidHoldPeriod", resourceCulture);
            }
        }

        public static string ErrorInvalidOperationWithOpenBlock
        {
            get
            {
                return ResourceManager.GetString("ErrorInvalidOperationWithOpenBlock", resourceCulture);
            }
        }

        public static string ErrorInvalidSignalHeader
        {
            get
            {
                return ResourceManager.GetString("ErrorInvalidSignalHeader", resourceCulture);
            }
        }

        public static string ErrorInvalidSignalHeaderVersion
        {
            get
            {
                return ResourceManager.GetString("ErrorInvalidSignalHeaderVersion", resourceCulture);
            }
        }

        public static string ErrorInvalidSpectrumHeader
        {
            get
            {
                return ResourceManager.GetString("ErrorInvalidSpectrumHeader", resourceCulture);
            }
        }

        public static string ErrorInvalidSpectrumHeaderVersion
        {
            get
            {
                return ResourceManager.GetString("ErrorInvalidSpectrumHeaderVersion", resourceCulture);
            }
        }

        public static string ErrorMSMetadataValueNotInitializedFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorMSMetadataValueNotInitializedFormat", resourceCulture);
            }
        }

        public static string ErrorNoDataPoints
        {
            get
            {
                return ResourceManager.GetString("ErrorNoDataPoints", resourceCulture);
            }
        }

        public static string ErrorNoOpenTaggedBlock
        {
            get
            {
                return ResourceManager.GetString("ErrorNoOpenTaggedBlock", resourceCulture);
            }
        }

        public static string ErrorNoSpectra
        {
            get
            {
                return ResourceManager.GetString("ErrorNoSpectra", resourceCulture);
            }
        }

        public static string ErrorNoStream
        {
            get
            {
                return ResourceManager.GetString("ErrorNoStream", resourceCulture);
            }
        }

        public static string ErrorNoTimeContinuousSpectra
        {
            get
            {
                return ResourceManager.GetString("ErrorNoTimeContinuousSpectra", resourceCulture);
            }
        }

        public static string ErrorOperationOnlyAtBlockStart
        {
            get
            {
                return ResourceManager.GetString("ErrorOperationOnlyAtBlockStart", resourceCulture);
            }
        }

        public static string ErrorOperationOnlyForDecoding
        {
            get
            {
                return ResourceManager.GetString("ErrorOperationOnlyForDecoding", resourceCulture);
            }
        }

        public static string ErrorOperationOnlyForEncoding
        {
            get
            {
                return ResourceManager.GetString("ErrorOperationOnlyForEncoding", resourceCulture);
            }
        }

        public static string ErrorOverlappingHoldPeriodFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorOverlappingHoldPeriodFormat", resourceCulture);
            }
        }

        public static string ErrorPointCountExceedsMaxFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorPointCountExceedsMaxFormat", resourceCulture);
            }
        }

        public static string ErrorPointTimeBeforeLastPointFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorPointTimeBeforeLastPointFormat", resourceCulture);
            }
        }

        public static string ErrorRetentionTimeNotSet
        {
            get
            {
                return ResourceManager.GetString("ErrorRetentionTimeNotSet", resourceCulture);
            }
        }

        public static string ErrorScanInfoIncomplete
        {
            get
            {
                return ResourceManager.GetString("ErrorScanInfoIncomplete", resourceCulture);
            }
        }

        public static string ErrorSignalCannotBeCompletedFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorSignalCannotBeCompletedFormat", resourceCulture);
            }
        }

        public static string ErrorSignalInfoIncomplete
        {
            get
            {
                return ResourceManager.GetString("ErrorSignalInfoIncomplete", resourceCulture);
            }
        }

        public static string ErrorSignalMetadataNotComplete
        {
            get
            {
                return ResourceManager.GetString("ErrorSignalMetadataNotComplete", resourceCulture);
            }
        }

        public static string ErrorSignalMetadataValueNotInitializedFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorSignalMetadataValueNotInitializedFormat", resourceCulture);
            }
        }

        public static string ErrorSpectraNotSorted
        {
            get
            {
                return ResourceManager.GetString("ErrorSpectraNotSorted", resourceCulture);
            }
        }

        public static string ErrorSpectrumCountExceedsMaxFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorSpectrumCountExceedsMaxFormat", resourceCulture);
            }
        }

        public static string ErrorSpectrumTimeBeforeLastSpectrumFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorSpectrumTimeBeforeLastSpectrumFormat", resourceCulture);
            }
        }

        public static string ErrorStartXValueChangedDuringBlock
        {
            get
            {
                return ResourceManager.GetString("ErrorStartXValueChangedDuringBlock", resourceCulture);
            }
        }

        public static string ErrorTaggedBlockAlreadyOpen
        {
            get
            {
                return ResourceManager.GetString("ErrorTaggedBlockAlreadyOpen", resourceCulture);
            }
        }

        public static string ErrorTimeAfterLastPointFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorTimeAfterLastPointFormat", resourceCulture);
            }
        }

        public static string ErrorTimeAfterLastSpectrumFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorTimeAfterLastSpectrumFormat", resourceCulture);
            }
        }

        public static string ErrorTimeBeforeFirstPointFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorTimeBeforeFirstPointFormat", resourceCulture);
            }
        }

        public static string ErrorTimeBeforeFirstSpectrumFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorTimeBeforeFirstSpectrumFormat", resourceCulture);
            }
        }

        public static string ErrorTimeInfoIncomplete
        {
            get
            {
                return ResourceManager.GetString("ErrorTimeInfoIncomplete", resourceCulture);
            }
        }

        public static string ErrorTooFewInterpolationPoints
        {
            get
            {
                return ResourceManager.GetString("ErrorTooFewInterpolationPoints", resourceCulture);
            }
        }

        public static string ErrorUnknownDataPointEncodingFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorUnknownDataPointEncodingFormat", resourceCulture);
            }
        }

        public static string ErrorUnknownPointCompressionAlgorithmFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorUnknownPointCompressionAlgorithmFormat", resourceCulture);
            }
        }

        public static string ErrorWavelengthAndSignalLengthMismatch
        {
            get
            {
                return ResourceManager.GetString("ErrorWavelengthAndSignalLengthMismatch", resourceCulture);
            }
        }

        public static string ErrorWrongBlockTagFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorWrongBlockTagFormat", resourceCulture);
            }
        }

        public static string ErrorXValueAfterEndFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorXValueAfterEndFormat", resourceCulture);
            }
        }

        public static string ErrorXValueBeforeStartFormat
        {
            get
            {
                return ResourceManager.GetString("ErrorXValueBeforeStartFormat", resourceCulture);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("Mivotor.Chromeleon.RawData.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        public static string MSScanAxisQuantity
        {
            get
            {
                return ResourceManager.GetString("MSScanAxisQuantity", resourceCulture);
            }
        }

        public static string MSSignalAxisQuantity
        {
            get
            {
                return ResourceManager.GetString("MSSignalAxisQuantity", resourceCulture);
            }
        }

        public static string TimeAxisQuantity
        {
            get
            {
                return ResourceManager.GetString("TimeAxisQuantity", resourceCulture);
            }
        }
    }
}
