/*
 * Byte-sized enums whose values are cast to and from the bytes exchanged with the device, so
 * renumbering a member changes what is sent or read.
 */
namespace Norremex.Communication
{
    public enum BootState : byte
    {
        BootLoader,//0
        Application,//1
        /// <summary>
        /// AskBootState returns NULL for a missing or malformed reply.
        /// </summary>
        NULL//2
    }

    /// <summary>
    /// Members without a number follow the previous one, so SetPassword is 9, CheckUpdateKey is 14
    /// and UpdateParameter is 23.
    /// </summary>
    public enum Command : byte
    {
        AskBootState,//0
        AskBLVersion,
        SetBirarySize,
        AskPacketSize,
        SendBirary,
        SendReset,//5
        SetDefault,
        AskAppVersion = 8,
        SetPassword,
        CheckPassword,//10
        AskBluetoothMAC = 12,
        AskSerialNumber,
        CheckUpdateKey,
        AskRadio = 20,
        AskParameters, 
        UpdateParameters,
        UpdateParameter,
        SendFactoryReset,
        SendCalibrate = 27,
        AskCalibrateValue,
        SendMotorTest = 30,
        SendBinding = 35,
        SendCustomFailSafe = 37
    }

    public enum Response : byte
    {
        Denial,
        Accept
    }

    public enum Calibrate : byte
    {
        Start=1,
        Stop = 0,
        Cancel = 2
    }
}
