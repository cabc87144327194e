/*
 * Holds a task instance error code and its message, and serializes both as named strings:
 * "ErrorCode" with the enum name, and "Message". On reading, a missing or unknown code becomes
 * ErrorUnknownException, the value a new instance starts with alongside an empty message. IsFatal
 * classifies the current code, and Clone copies both fields.
 */
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter
{
    [CmDataContract(ContractName = "ErrorCode")]
    public class ErrorCode : ICmSerializable, ICloneable
    {
        public ErrorCode()
        {
            Value = TaskInstanceErrorCode.ErrorUnknownException;
            Message = string.Empty;
        }

        private ErrorCode(ErrorCode other)
        {
            Value = other.Value;
            Message = other.Message;
        }

        public TaskInstanceErrorCode Value { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// True only for the Fatal-prefixed codes listed below; every other code, including the
        /// default ErrorUnknownException, counts as not fatal, so a new ErrorCode gives false.
        /// </summary>
        public bool IsFatal
        {
            get
            {
                // A fatal code added to TaskInstanceErrorCode is reported as non-fatal until it is
                // also added to this case list.
                switch (Value)
                {
                    case TaskInstanceErrorCode.FatalTargetParentIsNotLocked:
                    case TaskInstanceErrorCode.FatalSourceItemNotFound:
                    case TaskInstanceErrorCode.FatalIsPermanentLocked:
                    case TaskInstanceErrorCode.FatalPermanentLockForInvalidRedirectionUrl:
                    case TaskInstanceErrorCode.FatalUnsupportedObjectHandle:
                    case TaskInstanceErrorCode.FatalNotSupportedSourceDataVault:
                    case TaskInstanceErrorCode.FatalMissingUserPrevileges:
                    case TaskInstanceErrorCode.FatalLostPermanentLockException:
                    case TaskInstanceErrorCode.FatalModifiedBeforeDownloadCompleted:
                    case TaskInstanceErrorCode.FatalCheckBeforeDownloadCompletedFailed:
                    case TaskInstanceErrorCode.FatalControllerVaultItemNotFoundException:
                    case TaskInstanceErrorCode.FatalModifiedPermanentLock:
                    case TaskInstanceErrorCode.FatalParentItemOfControllerVaultItemIsNotSubFolder:
                    case TaskInstanceErrorCode.FatalMaxPathLengthLimitExceededException:
                    case TaskInstanceErrorCode.FatalRemovingExistingTargetItemFailed:
                    case TaskInstanceErrorCode.FatalUnsupportedFeatureException:
                    case TaskInstanceErrorCode.FatalNoSmartXStartupBaseMethodFound:
                    case TaskInstanceErrorCode.FatalErrorException:
                    case TaskInstanceErrorCode.FatalErrorVersioningDisabled:
                    case TaskInstanceErrorCode.FatalErrorCopyItem:
                        return true;                        
                    default:
                        return false;
                }
            }            
        }

        #region ICmSerializable Members

        public void WriteTo(ICmSerializationTarget target)
        {
            // The code is stored by enum name, not number, so ReadFrom can restore it only while
            // that name still exists in TaskInstanceErrorCode.
            target.WriteString("ErrorCode", Value.ToString());
            target.WriteString("Message", Message);
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            string stringValue;

            source.ReadString("ErrorCode", out stringValue, false);
            try
            {
                // Enum.Parse throws ArgumentNullException for null and ArgumentException for an
                // empty or unknown name; both map to ErrorUnknownException, so a bad code does not
                // stop the read.
                Value = (TaskInstanceErrorCode)Enum.Parse(typeof(TaskInstanceErrorCode), stringValue);
            }
            catch (ArgumentNullException)
            {
                Value = TaskInstanceErrorCode.ErrorUnknownException;
            }
            catch (ArgumentException)
            {
                Value = TaskInstanceErrorCode.ErrorUnknownException;
            }

            // The same local is reused for the message, which is taken as read with no fallback,
            // unlike the code above.
            source.ReadString("Message", out stringValue, false);
            Message = stringValue;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Both fields are an enum and a string, so copying them gives a clone that changes
            // independently of this instance.
            return new ErrorCode(this);
        }

        #endregion
    }
}
