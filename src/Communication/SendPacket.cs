/*
 * Builds a framed command packet for the device. The frame is a six-byte header followed by the
 * payload: a header byte, a checksum byte, the device ID, the command code and a two-byte
 * little-endian payload length. The checksum is folded in after the payload is copied. The header
 * byte, checksum seed and device ID are read from Communicator at construction, and ToString
 * renders the bytes in hex for debug output. The single-array constructor keeps the given bytes as
 * they are, with no header or checksum added.
 */
using System;

namespace Norremex.Communication
{
    internal class SendPacket
    {
        private readonly byte Header;
        private readonly byte Checksum;
        private readonly byte DeviceID;

        private byte[] packet;
        public byte[] Packet { get { return this.packet; } }

        public SendPacket(byte[] packet)
        {
            this.packet = packet;
        }

        /// <summary>
        /// data must be non-null, because its Length is read before the main constructor runs.
        /// </summary>
        public SendPacket(Command command, byte[] data)
            : this(command, data, 0, data.Length)
        { }

        public SendPacket(Command command, byte[] data, int offset, int count)
        {
            this.Header = Communication.Communicator.Header;
            this.Checksum = Communication.Communicator.Checksum;
            this.DeviceID = Communication.Communicator.DeviceID;

            this.packet = new byte[count + 6];//data(x byte)+Header(1)+Checksum(1)+DeviceID(1)+Command(1)+Size(1 short)

            this.packet[0] = this.Header;
            this.packet[1] = this.Checksum;
            this.packet[2] = this.DeviceID;
            this.packet[3] = (byte)command;
            // Example: count 300 gives a 306-byte packet whose length bytes at indexes 4 and 5 are
            // 44 (300 % 256) and 1 (300 / 256).
            this.packet[4] = (byte)((count) % 256);
            this.packet[5] = (byte)((count) / 256);

            Array.Copy(data, offset, this.packet, 6, count);
            // This must run after the payload copy. The XOR starts from the Communicator.Checksum
            // seed already in byte 1 and covers every byte from index 2 to the end.
            calChkSum(this.packet);
        }

        /// <summary>
        /// Calculate XOR Checksum, except the first byte, 
        /// the result will be inserted to the second byte.
        /// </summary>
        /// <param name="packet">byte[] packet waiting to be calculated.</param>
        private static void calChkSum(byte[] packet)
        {
            for (int i = 2; i < packet.Length; i++)
                packet[1] = (byte)(packet[1] ^ packet[i]);
        }

        /// <summary>
        /// Called by Debug.WriteLine()
        /// </summary>
        public override string ToString()
        {
            string str = "";

            foreach (byte tmp in this.packet)
            {
                str += string.Format("0x{0:X}", tmp) + " ";
            }

            return str;
        }
    }
}
