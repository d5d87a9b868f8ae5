/*
 * Enums for log message kinds, data categories and file recovery results; FileRecoveryState skips
 * 3, so FileFormatFailed is 5.
 */
namespace Norremex
{

    public enum LogMsgType
    {
        Incoming,
        Outgoing,
        Normal,
        Warning,
        Error
    }

    public enum DataType
    {
        ParamData,
        SetupData
    }

    public enum FileRecoveryState
    {
        RecoverySuccess,
        UnSupportedDevice,
        UnSupportedVersion,
        DataTypeFailed = 4,
        FileFormatFailed,
    }

}
