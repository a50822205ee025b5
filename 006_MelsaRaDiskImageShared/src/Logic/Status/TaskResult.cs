/*
 * Carries the outcome of a disk image operation: a result code, a cancel flag, a file path or
 * label, and on failure a localized error message built from DiskImageEAL status. The constructor
 * that takes a DiskImageEAL stores the raw values and then calls CheckErrorInformation. When
 * Result is nonzero, that method reads the NT status and engine error, picks a raw error code from
 * the image, backup or storage error information, and chooses a message through the two
 * translation properties. Success depends on Result alone, and Cancelled is tracked separately, so
 * a cancelled run with Result 0 still reports Success.
 */
using MelsaRa.DiskImage.EAL.Lib;

namespace MelsaRa.DiskImage.Shared.Logic.Status
{
    /// <summary>
    /// Task result wrapper containing status information from image operations.
    /// Includes success/failure status, cancellation state, file path, and error details.
    /// </summary>
    [Serializable]
    public class TaskResult
    {
        /// <summary>
        /// Success is the only value this class compares against; every other Result, whether -1 or
        /// any other nonzero code, counts as failure.
        /// </summary>
        public enum ErrorCodes
        {
            Success = 0,
            InternalError = -1
        }

        /// <summary>
        /// Indicates whether the operation completed successfully.
        /// </summary>
        public bool Success => Result == (int)ErrorCodes.Success;

        /// <summary>
        /// Indicates whether the operation was cancelled by the user.
        /// </summary>
        public bool Cancelled { get; set; }

        /// <summary>
        /// Gets or sets the operation result code (0 for success).
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// Gets or sets the associated file path or operation label.
        /// </summary>
        public string? Filename { get; set; }

        /// <summary>
        /// Gets or sets detailed error information when the operation fails.
        /// </summary>
        public string? ErrorInformation { get; set; }

        /// <summary>
        /// Gets or sets the driver error code returned by DiskImageEAL.
        /// </summary>
        public string? ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the NT status error enum value when applicable.
        /// </summary>
        public DiskImageEAL.NtStatusErrors? NtStatusError { get; set; } = null;

        /// <summary>
        /// Gets or sets the engine error enum value when applicable.
        /// </summary>
        public DiskImageEAL.EngineErrors? EngineError { get; set; } = null;

        /// <summary>
        /// Indicates whether error information has been captured.
        /// </summary>
        public bool HasErrorInformation => !string.IsNullOrEmpty(ErrorInformation);

        /// <summary>
        /// Indicates whether a driver error code is available.
        /// </summary>
        public bool HasErrorCode => !string.IsNullOrEmpty(ErrorCode);

        /// <summary>
        /// Leaves Result at 0, so an instance built this way reports Success true and has no error
        /// details until its properties are set.
        /// </summary>
        public TaskResult()
        {
        }

        /// <summary>
        /// The fields are assigned before CheckErrorInformation because that method reads Success,
        /// which is derived from Result; calling it first would treat every result as a success.
        /// </summary>
        public TaskResult(DiskImageEAL diskImageEAL, int result, bool cancelled, string filename)
        {
            Result = result;
            Cancelled = cancelled;
            Filename = filename;
            CheckErrorInformation(diskImageEAL);
        }

        /// <summary>
        /// Does nothing when Success is true, so successful results keep NtStatusError,
        /// EngineError, ErrorCode and ErrorInformation null.
        /// </summary>
        private void CheckErrorInformation(DiskImageEAL diskImageEAL)
        {
            if (!Success)
            {
                // These are static calls, so both enums are read even when the diskImageEAL
                // argument is null.
                NtStatusError = DiskImageEAL.GetNTSTATUS();
                EngineError = DiskImageEAL.GetEngineError();
                // The ?. with == true treats a null diskImageEAL as false in every test, which
                // leaves ErrorCode null; otherwise the first source that has information wins:
                // image, then backup, then storage.
                if (diskImageEAL?.HasImageErrorInformation() == true)
                {
                    ErrorCode = diskImageEAL.GetImageErrorInformation();
                }
                else if (diskImageEAL?.HasBackupErrorInformation() == true)
                {
                    ErrorCode = diskImageEAL.GetBackupErrorInformation();
                }    
                else if (diskImageEAL?.HasStorageErrorInformation() == true)
                {
                    ErrorCode = diskImageEAL.GetStorageErrorInformation();
                }

                // Message priority: a usable NT status first, then a usable engine error, then an
                // NT status even if it is InvalidCode, and last the engine translation when only a
                // raw code exists. Example: NtStatusError InvalidCode and EngineError TargetSize
                // fail the first test and pass the second, giving the ENGINE_ERROR_TARGET_SIZE
                // text.
                if (NtStatusError != null && NtStatusError != DiskImageEAL.NtStatusErrors.InvalidCode)
                {
                    ErrorInformation = TranslateNtStatusError;
                }
                else if (EngineError != null && EngineError != DiskImageEAL.EngineErrors.InvalidCode)
                {
                    ErrorInformation = TranslateEngineError;
                }
                else if (NtStatusError != null)
                {
                    // Reached when the NT status is InvalidCode and the engine error is null or
                    // InvalidCode, so the NT invalid-code text is used.
                    ErrorInformation = TranslateNtStatusError;
                }
                else if (ErrorCode != null)
                {
                    // Reached only when NtStatusError is null, so EngineError is null or
                    // InvalidCode here, and the translation gives either null or the engine
                    // invalid-code text.
                    ErrorInformation = TranslateEngineError;
                }

                // Append raw error code when the numeric code maps to "unrecognized"
                if (HasErrorCode && IsUnrecognizedError)
                {
                    // Example: both enums are InvalidCode and ErrorCode is "E12"; the third branch
                    // set the NT invalid-code text, and " (<label> E12)" is appended to it. If
                    // ErrorInformation were still empty, the NTSTATUS_ERROR_UNKNOWN text becomes
                    // the base instead.
                    string codeSuffix = $"({MelsaRa.DiskImage.Resources.Properties.Errors.TASKRESULT_ERROR_CODE_LABEL} {ErrorCode})";
                    ErrorInformation = string.IsNullOrEmpty(ErrorInformation)
                        ? MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_UNKNOWN + " " + codeSuffix
                        : ErrorInformation + " " + codeSuffix;
                }
            }
        }

        /// <summary>
        /// True when neither enum holds a usable value, meaning each one is null or InvalidCode.
        /// </summary>
        private bool IsUnrecognizedError =>
            (NtStatusError == null || NtStatusError == DiskImageEAL.NtStatusErrors.InvalidCode)
            && (EngineError == null || EngineError == DiskImageEAL.EngineErrors.InvalidCode);

        /// <summary>
        /// ErrorCode is printed only together with ErrorInformation, so a result with a code but no
        /// message shows just the number and the filename; with ErrorInformation set and ErrorCode
        /// null, the ErrorCode part is empty.
        /// </summary>
        public override string ToString()
        {
            string ret = string.Empty;
            ret = "TaskResult: " + Result.ToString();

            // A null Filename is left out, while an empty one still prints as ''.
            if (Filename != null)
            {
                ret = ret + " - Filename: " + "'" + Filename + "'";
            }

            if (HasErrorInformation)
            {
                ret = ret + " - ErrorCode: " + ErrorCode;
                ret = ret + " - ErrorInformation: " + ErrorInformation;
            }

            return ret;
        }

        /// <summary>
        /// Maps NtStatusError to its localized resource text; InvalidCode has its own text, and any
        /// value not listed here falls to the unknown text.
        /// </summary>
        private string? TranslateNtStatusError
        {
            get
            {
                // Without this check, a null value would reach the switch, match no case and land
                // in default, so null would turn into the unknown text instead of staying null.
                if (NtStatusError == null)
                {
                    return null;
                }

                // Each case returns at once, so the order of the cases does not matter and none
                // falls through.
                switch (NtStatusError)
                {
                    case DiskImageEAL.NtStatusErrors.InvalidCode:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_INVALID_ERROR_CODE;
                    case DiskImageEAL.NtStatusErrors.NeedCredentials:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_NEED_CREDENTIALS;
                    case DiskImageEAL.NtStatusErrors.AccessDenied:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_ACCESS_DENIED;
                    case DiskImageEAL.NtStatusErrors.LogonFailure:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_LOGON_FAILURE;
                    case DiskImageEAL.NtStatusErrors.AccountRestriction:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_ACCOUNT_RESTRICTION;
                    case DiskImageEAL.NtStatusErrors.InvalidLogonHours:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_INVALID_LOGON_HOURS;
                    case DiskImageEAL.NtStatusErrors.PasswordExpired:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_PASSWORD_EXPIRED;
                    case DiskImageEAL.NtStatusErrors.InvalidParameter:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_INVALID_KEYWORD_PARAMETER;
                    case DiskImageEAL.NtStatusErrors.AccountDisbaled:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_ACCOUNT_DISABLED;
                    case DiskImageEAL.NtStatusErrors.AccountLockedOut:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_ACCOUNT_LOCKED_OUT;
                    case DiskImageEAL.NtStatusErrors.ObjectName:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_OBJECT_NAME;
                    case DiskImageEAL.NtStatusErrors.ObjectPath:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_OBJECT_PATH;
                    case DiskImageEAL.NtStatusErrors.ObjectCollision:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_OBJECT_COLLISION;
                    case DiskImageEAL.NtStatusErrors.DiskFull:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_DISK_FULL;
                    case DiskImageEAL.NtStatusErrors.ServiceBusy:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_SERVICE_BUSY;
                    case DiskImageEAL.NtStatusErrors.MailNotExpectedAnswer:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_MAIL_NOT_EXPECTED_ANSWER;
                    // Covers enum values that have no case above, including values added to
                    // NtStatusErrors later.
                    default:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.NTSTATUS_ERROR_UNKNOWN;
                }
            }
        }

        /// <summary>
        /// Maps EngineError to its localized resource text in the same way: null gives null,
        /// InvalidCode has its own text, and unlisted values give the engine unknown text.
        /// </summary>
        private string? TranslateEngineError
        {
            get
            {
                // As in the NT translation, this keeps a null EngineError from reaching default
                // and becoming the unknown text.
                if (EngineError == null)
                {
                    return null;
                }

                // The two translators map the InvalidParameter, ServiceBusy, MailNotExpectedAnswer
                // and NeedCredentials members to separate ENGINE_ resources, so the same member
                // name in each enum can produce different wording.
                switch (EngineError)
                {
                    case DiskImageEAL.EngineErrors.InvalidCode:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_INVALID_ERROR_CODE;
                    case DiskImageEAL.EngineErrors.Internal:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_INTERNAL;
                    case DiskImageEAL.EngineErrors.NeedData:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_NEED_DATA;
                    case DiskImageEAL.EngineErrors.NotEnoughMemory:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_NOT_ENOUGH_MEMORY;
                    case DiskImageEAL.EngineErrors.DeviceOpen:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_DEVICE_OPEN;
                    case DiskImageEAL.EngineErrors.VolumeLock:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_VOLUME_LOCK;
                    case DiskImageEAL.EngineErrors.DriveLayoutInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_DRIVELAYOUT_INVALID;
                    case DiskImageEAL.EngineErrors.DiskTypeInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_DISKTYPE_INVALID;
                    case DiskImageEAL.EngineErrors.OSInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_OS_INVALID;
                    case DiskImageEAL.EngineErrors.ImageFileInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_IMAGEFILE_INVALID;
                    case DiskImageEAL.EngineErrors.InvalidParameter:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_INVALID_KEYWORD_PARAMETER;
                    case DiskImageEAL.EngineErrors.PasswordInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_PASSWORD_INVALID;
                    case DiskImageEAL.EngineErrors.ImageFileSource:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_IMAGEFILE_SOURCE;
                    case DiskImageEAL.EngineErrors.ImageFileTarget:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_IMAGEFILE_TARGET;
                    case DiskImageEAL.EngineErrors.ImageFileMount:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_IMAGEFILE_MOUNT;
                    case DiskImageEAL.EngineErrors.InvalidBackupChain:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_INVALID_BACKUP_CHAIN;
                    case DiskImageEAL.EngineErrors.TargetPrepare:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_TARGET_PREPARE;
                    case DiskImageEAL.EngineErrors.TargetSize:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_TARGET_SIZE;
                    case DiskImageEAL.EngineErrors.SplitFileInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_SPLITFILE_INVALID;
                    case DiskImageEAL.EngineErrors.NestedMount:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_NESTED_MOUNT;
                    case DiskImageEAL.EngineErrors.ScriptFileInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_SCRIPTFILE_INVALID;
                    case DiskImageEAL.EngineErrors.Conversion:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_CONVERSION;
                    case DiskImageEAL.EngineErrors.EncryptionInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_INVALID_ENCRYPTION;
                    case DiskImageEAL.EngineErrors.CompressionInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_INVALID_COMPRESSION;
                    case DiskImageEAL.EngineErrors.CheckSumInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_INVALID_CHECKSUM;
                    case DiskImageEAL.EngineErrors.DeviceInvalid:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_INVALID_DEVICE;
                    case DiskImageEAL.EngineErrors.AppEdition:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_APP_EDITION;
                    case DiskImageEAL.EngineErrors.ServiceBusy:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_SERVICE_BUSY;
                    case DiskImageEAL.EngineErrors.MailNotExpectedAnswer:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_MAIL_NOT_EXPECTED_ANSWER;
                    case DiskImageEAL.EngineErrors.VersionRestoreRestrictionConflict:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_VERSION_RESTORE_RESTRICTIONS_CONFLICT;
                    case DiskImageEAL.EngineErrors.PreProcessing:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_JOB_PRE_PROCESSING;
                    case DiskImageEAL.EngineErrors.PostProcessing:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_JOB_POST_PROCESSING;
                    case DiskImageEAL.EngineErrors.NeedCredentials:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_NEED_CREDENTIALS;
                    case DiskImageEAL.EngineErrors.InvalidImagePath:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_INVALID_IMAGE_PATH;
                    // Covers any EngineErrors value without a case above, so the property never
                    // returns null for a non-null EngineError.
                    default:
                        return MelsaRa.DiskImage.Resources.Properties.Errors.ENGINE_ERROR_UNKNOWN;
                }
            }
        }
    }
}
