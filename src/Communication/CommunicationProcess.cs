/*
 * Wraps each device command in a method that sends it through one shared Communicator, checks the
 * reply length and turns the reply into a result. Results are a bool for accept or reject, or a
 * bool? where null means no reply or a malformed one. Readings such as versions, radio values,
 * parameters and calibration values are written into Global.Informations, and parameter writes
 * read their values from it, so that object is the state shared with callers. Parameter backups
 * are framed by Encode with a length prefix and a SHA-1 check, and Decode validates them before
 * RecoverParamData sends them back and re-reads them. SendReset closes the communicator once the
 * device accepts, and SendBinary reports a CommunicateException through the optional callback
 * instead of throwing.
 */
using System;
using System.Text;
using Norremex.GA58;
using Norremex.GA58.Struct;

namespace Norremex.Communication
{
    internal class CommunicationProcess
    {
        public delegate void DelegateDefine();
        /// <summary>
        /// Optional callback run only when SendBinary catches a CommunicateException; it may stay
        /// null because the call uses ?.Invoke.
        /// </summary>
        public DelegateDefine DelegateObj;
        /// <summary>
        /// Every command goes through this one communicator, and SendReset may close it.
        /// </summary>
        private readonly Communicator comm;
        public CommunicationProcess(Communicator comm)
        {
            this.comm = comm;
        }
        public CommunicationProcess(Communicator comm, DelegateDefine DelegateObj)
        {
            this.comm = comm;
            this.DelegateObj = DelegateObj;
        }

        /// <summary>
        /// Casts the single status byte to BootState with no range check, so 0 gives BootLoader and
        /// 1 gives Application; no reply, or a reply that is not exactly one byte, yields
        /// BootState.NULL.
        /// </summary>
        public BootState AskBootState()
        {
            byte[] norremex_data = comm.CMD(Command.AskBootState);
            if (norremex_data == null || norremex_data.Length != 1) return BootState.NULL;
            return (BootState)norremex_data[0];
        }

        public bool AskVersion()
        {
            byte[] norremex_data = comm.CMD(Command.AskAppVersion);
            if (norremex_data == null || norremex_data.Length != 4) return false;
            // The 4-byte reply is read as major from byte 3, minor from byte 2 and build from
            // bytes 0–1 as a 16-bit integer in host order; on a little-endian host
            // {0x05,0x00,0x02,0x01} becomes {1, 2, 5}. Any other length returns false and leaves
            // FwVersion untouched.
            Global.Informations.FwVersion = new int[] { norremex_data[3], norremex_data[2], BitConverter.ToInt16(norremex_data, 0) };
            return true;
        }

        /// <summary>
        /// Three-way result: null for no reply or a malformed one, true when the device accepts the
        /// requested boot state, false when it refuses.
        /// </summary>
        public bool? SendReset(BootState bootState)
        {
            byte[] norremex_buffer = new byte[] { (byte)bootState };
            byte[] norremex_result = comm.CMD(Command.SendReset, norremex_buffer);
            if (norremex_result == null || norremex_result.Length != 1) return null;
            if (norremex_result[0] == (byte)Response.Accept)
            {
                // Only an accepted reset closes the communicator; a refusal leaves it open.
                comm.Close();
                return true;
            }
            else
            {
                Log.ToConsole(LogMsgType.Error, "Failed for Reset To " + bootState + "; at Norremex.GA58.CommunicationProcess.SendReset");
                return false;
            }
        }

        public bool AskBLVersion()
        {
            byte[] norremex_data = comm.CMD(Command.AskBLVersion);
            if (norremex_data == null || norremex_data.Length != 4) return false;
            // Same byte layout as AskVersion, stored in BLVersion instead.
            Global.Informations.BLVersion = new int[] { norremex_data[3], norremex_data[2], BitConverter.ToInt16(norremex_data, 0) };
            return true;
        }

        public bool CheckUpdateKey(byte version, byte[] key)
        {
            // The request is the version byte followed by the key, so version 2 with key
            // {0xA1,0xB2} gives {2,0xA1,0xB2}; a null key throws at key.Length.
            byte[] norremex_buffer = new byte[key.Length + 1];
            norremex_buffer[0] = version;
            Array.Copy(key, 0, norremex_buffer, 1, key.Length);
            byte[] norremex_data = comm.CMD(Command.CheckUpdateKey, norremex_buffer);
            if (norremex_data == null) return false;
            if (norremex_data.Length != 1)
            {
                Log.ToConsole(LogMsgType.Error, "Return Data Length Failed : " + norremex_data.Length + " ; at Norremex.Jupiter.JM1.CommunicationProcess.CheckUpdateKey");
                return false;
            }
            // This command counts a reply byte of 0 as success, unlike the checks against
            // Response.Accept elsewhere.
            if (norremex_data[0] == 0)
            {
                return true;
            }
            Log.ToConsole(LogMsgType.Error, "Failed to set Binary Size; at Norremex.Jupiter.JM1.CommunicationProcess.CheckUpdateKey");
            return false;
        }

        public bool SetBinarySize(int size)
        {
            // The size is sent as the four bytes from BitConverter.GetBytes in host order; 4096
            // becomes {0x00,0x10,0x00,0x00} on a little-endian host.
            byte[] norremex_data = comm.CMD(Command.SetBirarySize, BitConverter.GetBytes(size));
            if (norremex_data == null) return false;
            if (norremex_data.Length != 1)
            {
                Log.ToConsole(LogMsgType.Error, "Return Data Length Failed : " + norremex_data.Length + " ; at Norremex.GA58.CommunicationProcess.AskPacketSize");
                return false;
            }
            if (norremex_data[0] == (byte)Response.Accept)
            {
                return true;
            }
            Log.ToConsole(LogMsgType.Error, "Failed to set Binary Size; at Norremex.GA58.CommunicationProcess.SetBinarySize");
            return false;
        }

        /// <summary>
        /// Returns 0 for no reply or for a reply that is not exactly two bytes, so callers must
        /// treat 0 as a failure rather than as a size.
        /// </summary>
        public short AskPacketSize()
        {
            byte[] norremex_data= comm.CMD(Command.AskPacketSize);
            if (norremex_data == null) return 0;
            if (norremex_data.Length != 2)
            {
                Log.ToConsole(LogMsgType.Error, "Return Data Length Failed : " + norremex_data.Length + " ; at Norremex.GA58.CommunicationProcess.AskPacketSize");
                return 0;
            }
            return BitConverter.ToInt16(norremex_data, 0);
        }


        /// <summary>
        /// Sends count bytes of tdata starting at offset, with at most three attempts. A reply of
        /// the wrong length or a non-Accept byte leads to another attempt, while a null reply ends
        /// at once with false.
        /// </summary>
        public bool SendBinary(byte[] tdata, int offset, int count)
        {
            try{
            for (int i = 0; i < 3; i++)
            {
                byte[] norremex_data = comm.CMD(Command.SendBirary, tdata, offset, count);
                if (norremex_data == null) return false;
                if (norremex_data.Length != 1)
                {
                    Log.ToConsole(LogMsgType.Error, "Return Data Length Failed : " + norremex_data.Length + " ; at Norremex.GA58.CommunicationProcess.SendBinary");
                    continue;
                }
                if (norremex_data[0] == (byte)Response.Accept)
                {
                    return true;
                }
            }
            Log.ToConsole(LogMsgType.Error, "Failed to send firmware birary data; at Norremex.GA58.CommunicationProcess.SendBinary");
            return false;
            }
            catch(CommunicateException)
            {
                // A CommunicateException from any attempt stops the retries and is reported
                // through the callback instead of propagating; other exceptions still escape.
                this.DelegateObj?.Invoke();
            }
            return false;
        }

        /// <summary>
        /// The int password is sent as its four BitConverter bytes, and null, true and false mean
        /// the same as in SendReset.
        /// </summary>
        public bool? SetPassword(int password)
        {
            byte[] norremex_buffer = BitConverter.GetBytes(password);
            byte[] norremex_data = comm.CMD(Command.SetPassword,norremex_buffer);
            if (norremex_data == null || norremex_data.Length != 1) return null;
            if (norremex_data[0] == (byte)Response.Accept)
            {
                return true;
            }
            else
            {
                Log.ToConsole(LogMsgType.Error, "Failed To SetPassword; at Norremex.CommunicationProcess.SetPassword");
                return false;
            }
        }

        /// <summary>
        /// Sends the given bytes unchanged as the payload.
        /// </summary>
        public bool? SetPassword(byte[] password)
        {
            byte[] norremex_data = comm.CMD(Command.SetPassword, password);
            if (norremex_data == null || norremex_data.Length != 1) return null;
            if (norremex_data[0] == (byte)Response.Accept)
            {
                return true;
            }
            else
            {
                Log.ToConsole(LogMsgType.Error, "Failed To SetPassword : " + password + "; at Norremex.CommunicationProcess.SetPassword");
                return false;
            }
        }

        /// <summary>
        /// Uses the same four-byte encoding and three-way result as SetPassword(int).
        /// </summary>
        public bool? CheckPassword(int password)
        {
            byte[] norremex_buffer = BitConverter.GetBytes(password);
            byte[] norremex_data = comm.CMD(Command.CheckPassword, norremex_buffer);
            if (norremex_data == null || norremex_data.Length != 1) return null;
            if (norremex_data[0] == (byte)Response.Accept)
            {
                return true;
            }
            else
            {
                Log.ToConsole(LogMsgType.Error, "Failed To CheckPassword; at Norremex.CommunicationProcess.CheckPassword");
                return false;
            }
        }

        public bool AskRadios()
        {
            // The request selects the source and page from Global.Informations, so both must be
            // set before calling.
            byte[] norremex_buffer = new byte[2] { Global.Informations.SourceID, Global.Informations.Page };
            byte[] norremex_data = comm.CMD(Command.AskRadio, norremex_buffer);
            if (norremex_data == null) return false;
            float[] norremex_values = Converter.ByteArrayToFloatArray(norremex_data);
            // The reply is checked by float count, not byte count: with RadioLength 8 it must
            // convert to exactly 8 floats. The logged length is the raw byte count.
            if (norremex_values.Length != Global.Informations.RadioLength)
            {
                Log.ToConsole(LogMsgType.Error, "Return Data Length Failed : " + norremex_data.Length + " ; at Norremex.GA58.CommunicationProcess.AskRadios");
                return false;
            }
            return Global.Informations.SetAllRadioValue(norremex_values);
        }

        /// <summary>
        /// Frames data as [4-byte length][data][SHA-1 hash], where the hash covers the data plus
        /// one appended byte 70; 8 bytes of data give 4 + 8 + 20 = 32 bytes.
        /// </summary>
        private byte[] Encode(byte[] SourceDate)
        {
            byte[] norremex_SourceDateLength = BitConverter.GetBytes(SourceDate.Length);

            byte[] norremex_HashSourceDate = new byte[SourceDate.Length + 1];
            Array.Copy(SourceDate, norremex_HashSourceDate, SourceDate.Length);
            norremex_HashSourceDate[norremex_HashSourceDate.Length - 1] = 70;

            System.Security.Cryptography.SHA1 norremex_sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            byte[] norremex_HashValue = norremex_sha1.ComputeHash(norremex_HashSourceDate);

            byte[] norremex_EncryptedData = new byte[norremex_SourceDateLength.Length + SourceDate.Length + norremex_HashValue.Length];

            Array.Copy(norremex_SourceDateLength, 0, norremex_EncryptedData, 0, 4);
            Array.Copy(SourceDate, 0, norremex_EncryptedData, 4, SourceDate.Length);
            Array.Copy(norremex_HashValue, 0, norremex_EncryptedData, SourceDate.Length + 4, norremex_HashValue.Length);
            return norremex_EncryptedData;
        }

        /// <summary>
        /// Reverses Encode. It reads the length prefix and treats everything after the data as the
        /// stored hash. It then recomputes SHA-1 over the data plus byte 70 and returns the data
        /// only on an exact match, otherwise null.
        /// </summary>
        private byte[] Decode(byte[] EncryptedData)
        {
            if (EncryptedData == null || EncryptedData.Length < 4) return null;
            int norremex_DataLength = BitConverter.ToInt32(EncryptedData, 0);
            // For a 32-byte input, a length field of 8 passes (8 ≤ 28) and leaves 20 hash bytes; a
            // field of 40 or a negative one is rejected here.
            if (norremex_DataLength < 0 || norremex_DataLength > EncryptedData.Length - 4) return null;
            byte[] norremex_Data = new byte[norremex_DataLength];
            Array.Copy(EncryptedData, 4, norremex_Data, 0, norremex_DataLength);
            
            byte[] norremex_HashValue = new byte[EncryptedData.Length - norremex_DataLength - 4];
            Array.Copy(EncryptedData, norremex_Data.Length + 4, norremex_HashValue, 0, norremex_HashValue.Length);
            
            byte[] norremex_HashData = new byte[norremex_Data.Length + 1];
            Array.Copy(norremex_Data, norremex_HashData, norremex_Data.Length);
            norremex_HashData[norremex_HashData.Length - 1] = 70;
            
            System.Security.Cryptography.SHA1 norremex_sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            byte[] norremex_HashValue2 = norremex_sha1.ComputeHash(norremex_HashData);
            
            // A stored hash that is not exactly 20 bytes, caused by a wrong length field or extra
            // trailing bytes, fails before any byte is compared.
            if (norremex_HashValue.Length != norremex_HashValue2.Length) return null;
            for (int i = 0; i < norremex_HashValue.Length; i++)
            {
                if (norremex_HashValue[i] != norremex_HashValue2[i])
                {
                    return null;
                }
            }
            return norremex_Data;
        }

        /// <summary>
        /// Same float-count check as AskRadios, against ParamLength; a matching reply replaces all
        /// parameter values in Global.Informations.
        /// </summary>
        public bool AskAllParamData()
        {
            byte[] norremex_data = comm.CMD(Command.AskParameters);
            if (norremex_data == null) return false;
            float[] norremex_values = Converter.ByteArrayToFloatArray(norremex_data);
            if (norremex_values.Length != Global.Informations.ParamLength)
            {
                Log.ToConsole(LogMsgType.Error, "Return Data Length Failed : " + norremex_data.Length + " ; at Norremex.GA58.CommunicationProcess.AskParameters");
                return false;
            }
            return Global.Informations.SetAllParamDataValue(norremex_values);
        }

        public bool UpdateAllParamData()
        {
            // Takes every parameter value from Global.Informations, so edits must be stored there
            // first; a non-Accept reply is logged with its code.
            float[] norremex_buffer = Global.Informations.GetAllParamDataValue();
            byte[] norremex_argv = Converter.FloatArrayToByteArray(norremex_buffer);
            byte[] norremex_data = comm.CMD(Command.UpdateParameters, norremex_argv);
            if (norremex_data == null) return false;
            if (norremex_data.Length != 1)
            {
                Log.ToConsole(LogMsgType.Error, "Return Data Length Failed : " + norremex_data.Length + " ; at Norremex.GA58.CommunicationProcess.UpdateParameters");
                return false;
            }
            if (norremex_data[0] == (byte)Response.Accept)
            {
                return true;
            }
            Log.ToConsole(LogMsgType.Error, "Error code = " + norremex_data[0] + ". at Norremex.GA58.CommunicationProcess.UpdateParameters");
            return false;
        }

        public bool UpdateParamData(Norremex.GA58.Struct.Param param)
        {
            // The payload is two floats: the parameter's enum number converted to float, then its
            // current value. A parameter numbered 3 with value 1.5 sends {3.0f, 1.5f}.
            float[] norremex_buffer = new float[2] { (int)param, Global.Informations.GetParamDataValue(param) };
            byte[] norremex_data = comm.CMD(Command.UpdateParameter, Converter.FloatArrayToByteArray(norremex_buffer));
            if (norremex_data == null) return false;
            if (norremex_data.Length != 1)
            {
                Log.ToConsole(LogMsgType.Error, "Return Data Length Failed : " + norremex_data.Length + " ; at Norremex.GA58.CommunicationProcess.UpdateParameter");
                return false;
            }
            if (norremex_data[0] == (byte)Response.Accept)
            {
                return true;
            }
            Log.ToConsole(LogMsgType.Error, "Error code = " + norremex_data[0] + "; at Norremex.GA58.CommunicationProcess.UpdateParameter");
            return false;
        }

        /// <summary>
        /// Wraps the raw parameter reply with Encode without checking its float count; returns null
        /// if the device does not answer.
        /// </summary>
        public byte[] BackupParamData()
        {
            byte[] norremex_data = comm.CMD(Command.AskParameters);
            if (norremex_data == null) return null;
            return Encode(norremex_data);
        }

        /// <summary>
        /// Only a blob that passes Decode is sent. After the device accepts it, the parameters are
        /// read back so Global.Informations matches the device, and that read decides the result.
        /// </summary>
        public bool RecoverParamData(byte[] EncryptedData)
        {
            byte[] norremex_data = Decode(EncryptedData);
            if (norremex_data == null) return false;
            byte[] norremex_result = comm.CMD(Command.UpdateParameters, norremex_data);
            if (norremex_result == null || norremex_result.Length != 1 || norremex_result[0] != (byte)Response.Accept) return false;
            return AskAllParamData();
        }

        /// <summary>
        /// Sends the Calibrate value as one byte; unlike the bool? commands, a missing or malformed
        /// reply gives false, with nothing logged.
        /// </summary>
        public bool SendCalibrate(Calibrate CalibrateState)
        {
            byte[] norremex_buffer = new byte[] { (byte)CalibrateState };
            byte[] norremex_result = comm.CMD(Command.SendCalibrate, norremex_buffer);
            if (norremex_result == null) return false;
            if (norremex_result.Length != 1) return false;
            if (norremex_result[0] == (byte)Response.Accept)
            {
                return true;
            }
            else
            {
                Log.ToConsole(LogMsgType.Error, "Failed to " + CalibrateState + " Calibrate; at Norremex.GA58.CommunicationProcess.SendCalibrate");
                return false;
            }
        }

        public bool AskCalibrateValue()
        {
            // Same float-count check as AskRadios, against RadioCalibrateLength; the values are
            // stored through SetAllCalibrateValue.
            byte[] norremex_data = comm.CMD(Command.AskCalibrateValue);
            if (norremex_data == null) return false;
            float[] norremex_values = Converter.ByteArrayToFloatArray(norremex_data);
            if (norremex_values.Length != Global.Informations.RadioCalibrateLength)
            {
                Log.ToConsole(LogMsgType.Error, "Return Data Length Failed : " + norremex_data.Length + " ; at Norremex.GA58.CommunicationProcess.AskCalibrateValue");
                return false;
            }
            Log.ToConsole(LogMsgType.Error, norremex_values[0] + "  " + norremex_values[1]);
            return Global.Informations.SetAllCalibrateValue(norremex_values);
        }

        /// <summary>
        /// Sends no payload; null, true and false mean no or malformed reply, accepted and refused.
        /// </summary>
        public bool? sendBinding()
        {
            byte[] norremex_data = comm.CMD(Command.SendBinding);
            if (norremex_data == null || norremex_data.Length != 1) return null;
            if (norremex_data[0] == (byte)Response.Accept)
            {
                return true;
            }
            else
            {
                Log.ToConsole(LogMsgType.Error, "Failed To sendBinding ; at Norremex.CommunicationProcess.sendBinding");
                return false;
            }
        }

        /// <summary>
        /// Same request and result pattern as sendBinding, with its own command.
        /// </summary>
        public bool? sendCustomFailSafe()
        {
            byte[] norremex_data = comm.CMD(Command.SendCustomFailSafe);
            if (norremex_data == null || norremex_data.Length != 1) return null;
            if (norremex_data[0] == (byte)Response.Accept)
            {
                return true;
            }
            else
            {
                Log.ToConsole(LogMsgType.Error, "Failed To sendCustomFailSafe ; at Norremex.CommunicationProcess.sendCustomFailSafe");
                return false;
            }
        }
    }
}
