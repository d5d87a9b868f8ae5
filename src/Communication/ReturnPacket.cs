/*
 * Parses one reply from the serial device, fed one byte at a time until Add returns false. The
 * bytes are, in order: the header, one unchecked byte, the device ID, the echoed command, a
 * two-byte little-endian data length, and then the data. Each position is checked as it arrives,
 * and a mismatch throws PacketFormatException.
 */
using System.Windows;
using System.Windows.Controls;

namespace Norremex.Communication
{
    class ReturnPacket
    {
        /// <summary>
        /// Copies of Communicator's constants, taken once in the constructor.
        /// </summary>
        private readonly byte Header;
        private readonly byte Checksum;
        private readonly byte DeviceID;

        private readonly Command command;
        /// <summary>
        /// Running XOR over every received byte, seeded with the header byte so that the header
        /// cancels out. A complete packet is valid only if it ends equal to Communicator.Checksum.
        /// </summary>
        private byte checksum = Communicator.Header;

        private int dataLength;
        private byte[] data;

        /// <summary>
        /// Six leading bytes plus the data. Length bytes 0x02, 0x01 give dataLength = 2 + 1*256 =
        /// 258, so 264 bytes in all. Before both length bytes arrive the value is at least 6, so
        /// the end check cannot fire early.
        /// </summary>
        private int packageLength { get { return dataLength + 6; } }

        /// <summary>
        /// Index of the next byte to arrive; it equals the number of bytes received so far.
        /// </summary>
        int idx;

        public Command Command { get { return command; } }
        public byte[] Data { get { return data; } }


        public ReturnPacket(Command command)
        {
            this.command = command;

            this.Header   = Communicator.Header;
            this.Checksum = Communicator.Checksum;
            this.DeviceID = Communicator.DeviceID;
        }

        /// <summary>
        /// 傳入接收到的 byte
        /// </summary>
        /// <returns>
        /// true 表示 還沒接收完畢
        /// false 表示 已完成發送
        /// </returns>
        public bool Add(byte buff)
        {
            // Every byte, including the data bytes, is folded in before its position is checked.
            checksum ^= buff;

            switch (idx)
            {
                case 0:
                    if (buff != Header) { throw new PacketFormatException("Header 錯誤"); }
                    break;
                case 1:
                    break;
                case 2:
                    if (buff != DeviceID) { throw new PacketFormatException("DeviceID 錯誤"); }
                    break;
                case 3:
                    if (buff != (byte)command) { throw new PacketFormatException("Command 錯誤"); }
                    break;
                case 4:
                    dataLength += buff;
                    break;
                case 5:
                    dataLength += buff * 256;
                    // A zero length gives an empty array, and the packet ends right after this
                    // byte.
                    data = new byte[dataLength];
                    break;
                default:
                    data[idx - 6] = buff;
                    break;
            }
            // The checksum is judged only once the last byte has arrived; a mismatch throws
            // instead of returning.
            if (++idx == packageLength)
            {
                if (checksum == Checksum)   { return false; }
                else                        { throw new PacketFormatException("Checksum 錯誤"); }
            }

            return true;
        }

        public override string ToString()
        {
            string res = "";
            // Shows only the data bytes, without zero padding; 0x0A prints as "0xA ".
            foreach (byte buff in data) { res += string.Format("0x{0:X}", buff) + " "; }
            return res;
        }
    }
}
