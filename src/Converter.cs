/*
 * Static helpers that turn byte arrays into hex text, and convert float and ushort arrays to and
 * from bytes using BitConverter, which uses the machine's byte order.
 */
using System;
using System.Text;

namespace Norremex
{
    class Converter
    {
        public static string ByteArrayToHexString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
            {
                // Each byte becomes two digits plus a space, so {0x0A, 0xFF} gives "0A FF " with a
                // trailing space; the capacity of 3 per byte fits this exactly.
                sb.Append(Convert.ToString(b, 16).PadLeft(2, '0').PadRight(3, ' '));
            }
            return sb.ToString().ToUpper();
        }

        public static byte[] FloatArrayToByteArray(float[] fData)
        {
            byte[] bData = new byte[fData.Length * 4];
            for (int i = 0; i < fData.Length; i++)
            {
                BitConverter.GetBytes(fData[i]).CopyTo(bData, i * 4);
            }
            return bData;
        }

        public static float[] ByteArrayToFloatArray(byte[] bData)
        {
            // Integer division drops leftover bytes: 10 bytes give 2 floats, and the last 2 bytes
            // are ignored.
            float[] fData = new float[bData.Length / 4];
            for (int i = 0; i < fData.Length; i++)
            {
                fData[i] = BitConverter.ToSingle(bData, i * 4);
            }
            return fData;
        }

        public static ushort[] ByteArrayToUshortArray(byte[] bData)
        {
            // 5 bytes give 2 values; the odd last byte is ignored.
            ushort[] uData = new ushort[bData.Length / 2];
            for (int i = 0; i < uData.Length; i++)
            {
                uData[i] = BitConverter.ToUInt16(bData, i * 2);
            }
            return uData;
        }
    }
}
