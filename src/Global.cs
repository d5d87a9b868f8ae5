/*
 * Holds the program-wide shared objects and helpers: the device information, configuration and
 * update-state objects the window binds to, the current communication process, and a file format
 * for backing up and restoring parameters. BackupDatas puts a four-byte device, version and type
 * header in front of the parameter floats, and Encode then adds a length prefix and a SHA1 digest.
 * RecoverDatas runs Decode, checks each header byte and only then writes the values back. All
 * setBinding overloads funnel into one method that builds a WPF Binding in code.
 */
using Norremex.Communication;
using Norremex.GA58.Struct;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Xml.XPath;
using System.Security.Cryptography;

namespace Norremex
{
    class Global
    {
        public static Languages.CulturesHelper CulturesHelper = null;
        public static XmlDataProvider xmlDocument = null;
        /// <summary>
        /// Null until MainWindow.comPortExist opens a port; each successful connection replaces it
        /// with a new instance.
        /// </summary>
        public static CommunicationProcess commProcess = null;

        /// <summary>
        /// Created once and never replaced, so bindings made against them stay valid for the whole
        /// run.
        /// </summary>
        public static readonly Informations Informations = new Informations();
        public static readonly Configuration Config = new Configuration();
        public static readonly UpdateInfo UpdateInfo = new UpdateInfo();

        //Encrypt
        static byte[] Encode(byte[] Data)
        {
            byte[] EncryptedData;

            // Output layout is [4-byte Data.Length in machine byte order][Data][20-byte SHA1
            // hash]; 10 data bytes give 4 + 10 + 20 = 34 bytes.
            byte[] length = BitConverter.GetBytes(Data.Length);
            byte[] input = new byte[Data.Length + 1];

            //Copy Data
            Array.Copy(Data, 0, input, 0, Data.Length);
            // The digest covers the data plus this one extra trailing byte, so Decode must append
            // the same byte before hashing.
            input[input.Length - 1] = 0x46;//F

            //SHA1
            SHA1 Sha1 = new SHA1CryptoServiceProvider();
            byte[] hash = Sha1.ComputeHash(input);

            EncryptedData = new byte[length.Length + Data.Length + hash.Length];

            //Header
            Array.Copy(length, 0, EncryptedData, 0, 4);

            //Rec Data
            Array.Copy(Data, 0, EncryptedData, 4, Data.Length);

            //Hash
            Array.Copy(hash, 0, EncryptedData, Data.Length + 4, hash.Length);

            return EncryptedData;
        }

        /// <summary>
        /// Reverses Encode: it reads the length prefix, takes that many data bytes, treats the
        /// remainder as the stored hash and recomputes the hash. A different hash or hash length
        /// returns null. An array too short for its prefix makes the copy throw instead of
        /// returning null.
        /// </summary>
        static byte[] Decode(byte[] EncryptedData)
        {
            //Decrypt
            int dataLength = BitConverter.ToInt32(EncryptedData, 0);
            byte[] rData = new byte[dataLength];
            Array.Copy(EncryptedData, 4, rData, 0, dataLength);

            byte[] hashData = new byte[EncryptedData.Length - dataLength - 4];
            Array.Copy(EncryptedData, rData.Length + 4, hashData, 0, hashData.Length);

            byte[] input = new byte[rData.Length + 1];
            Array.Copy(rData, 0, input, 0, rData.Length);
            input[input.Length - 1] = 0x46;//F

            SHA1 Sha1 = new SHA1CryptoServiceProvider();
            byte[] hash = Sha1.ComputeHash(input);

            //Compared Byte[]
            if (hashData.Length != hash.Length) return null;

            for (int i = 0; i < hashData.Length; i++)
                if (hashData[i] != hash[i]) return null;

            return rData;
        }

        //Recovery
        public static byte[] BackupDatas(DataType dataType)
        {
            byte[] data, ReturnData;

            switch (dataType)
            {
                case DataType.ParamData:
                    data = Converter.FloatArrayToByteArray(Informations.GetAllParamDataValue());
                    break;

                default:
                    // Only ParamData is backed up; any other type returns null without encoding.
                    return null;
            }

            //該設備的類型
            ReturnData = new byte[data.Length + 4];
            ReturnData[0] = Informations.DeviceID;
            ReturnData[1] = (byte)Informations.SwVersion[0];
            ReturnData[2] = (byte)Informations.SwVersion[1];
            ReturnData[3] = (byte)dataType;

            Array.Copy(data, 0, ReturnData, 4, data.Length);

            return Encode(ReturnData);
        }

        /// <summary>
        /// Returns FileFormatFailed on a hash mismatch. Otherwise it returns UnSupportedDevice,
        /// UnSupportedVersion or DataTypeFailed for the first header byte that disagrees. Only the
        /// first two version parts are compared, so files that differ only in the third part still
        /// restore. Values are written only after every check passes.
        /// </summary>
        public static FileRecoveryState RecoverDatas(DataType dataType, byte[] EncryptedData)
        {
            byte[] decodedData = Decode(EncryptedData);

            if (decodedData == null)//檔案解密失敗
                return FileRecoveryState.FileFormatFailed;

            if (decodedData[0] != Informations.DeviceID)
                return FileRecoveryState.UnSupportedDevice;

            if (decodedData[1] != (byte)Informations.SwVersion[0] || decodedData[2] != (byte)Informations.SwVersion[1])
                return FileRecoveryState.UnSupportedVersion;

            if (decodedData[3] != (byte)dataType)
                return FileRecoveryState.DataTypeFailed;

            // Strips the four header bytes; the rest is converted back into the parameter floats.
            byte[] rData = new byte[decodedData.Length - 4];
            Array.Copy(decodedData, 4, rData, 0, decodedData.Length - 4);

            switch (dataType)
            {
                case DataType.ParamData:
                    Informations.SetAllParamDataValue(Converter.ByteArrayToFloatArray(rData));
                    break;

                default:
                    return FileRecoveryState.DataTypeFailed;
            }

            return FileRecoveryState.RecoverySuccess;
        }

        public static void setBinding(FrameworkElement element, DependencyProperty dp, object source, string path)
        {
            setBinding(element, dp, source, path, BindingMode.Default, null);
        }

        public static void setBinding(FrameworkElement element, DependencyProperty dp, object source, string path, IValueConverter converter)
        {
            setBinding(element, dp, source, path, BindingMode.Default, converter);
        }

        public static void setBinding(FrameworkElement element, DependencyProperty dp, object source, string path, BindingMode mode)
        {
            setBinding(element, dp, source, path, mode, null);
        }

        /// <summary>
        /// Every other overload ends here, with BindingMode.Default or a null converter filled in.
        /// </summary>
        public static void setBinding(FrameworkElement element, DependencyProperty dp, object source, string path, BindingMode mode, IValueConverter converter)
        {
            element.SetBinding(dp, new Binding(path) { Source = source, Mode = mode, Converter = converter });
        }

        /// <summary>
        /// Child bindings are added in array order, which is the order in which the converter
        /// receives their values.
        /// </summary>
        public static void setMultiBinding(FrameworkElement element, DependencyProperty dp, Binding[] binding, BindingMode mode, IMultiValueConverter converter)
        {
            MultiBinding mBinding = new MultiBinding() { Mode = mode, Converter = converter};

            for(var i = 0; i < binding.Length; i++)
                mBinding.Bindings.Add(binding[i]);

            element.SetBinding(dp, mBinding);
        }

        public static void setParamListBox(ListBox listBox)
        {
            // The control's Name must be a Param member name, or Enum.Parse throws. SelectedValue
            // is bound two ways by default to the property's UIValue.
            Property binding = Informations.GetParamDataProperty((Param)Enum.Parse(typeof(Param), listBox.Name));

            setBinding(listBox, Selector.SelectedValueProperty, binding, "UIValue");
        }

        public static void setParamComboBox(ComboBox comboBox)
        {
            // Does the same lookup as setParamListBox, applied to a ComboBox.
            Property binding = Informations.GetParamDataProperty((Param)Enum.Parse(typeof(Param), comboBox.Name));

            setBinding(comboBox, Selector.SelectedValueProperty, binding, "UIValue");
        }
    }
}
