/*
 * Tests packet framing by building SendPackets and feeding their bytes one at a time into a
 * ReturnPacket for the same command. A packet is four framing bytes, then a two-byte little-endian
 * payload length, then the payload. Corrupting the framing makes parsing throw.
 */
using Norremex.Communication;
using Xunit;

namespace Norremex.Tests
{
    public class PacketTests
    {
        static ReturnPacket Parse(Command command, byte[] packet)
        {
            ReturnPacket reply = new ReturnPacket(command);
            for (int i = 0; i < packet.Length; i++)
                Assert.Equal(i < packet.Length - 1, reply.Add(packet[i]));
            return reply;
        }

        [Fact]
        public void SentPacketIsFramedAndParsesBack()
        {
            SendPacket sent = new SendPacket(Command.AskAppVersion, new byte[] { 0x01, 0x02 });

            Assert.Equal(new byte[] { 0x3F, 0xD7, 0x99, 0x08, 0x02, 0x00, 0x01, 0x02 }, sent.Packet);
            Assert.Equal(new byte[] { 0x01, 0x02 }, Parse(Command.AskAppVersion, sent.Packet).Data);
        }

        [Fact]
        public void LongPayloadTakesTwoLengthBytes()
        {
            byte[] data = new byte[300];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)i;

            SendPacket sent = new SendPacket(Command.SendBirary, data);

            // 300 = 0x012C, so the low byte 0x2C sits at index 4 and the high byte 0x01 at 5;
            // adding the six header bytes gives 306.
            Assert.Equal(306, sent.Packet.Length);
            Assert.Equal(0x2C, sent.Packet[4]);
            Assert.Equal(0x01, sent.Packet[5]);
            Assert.Equal(data, Parse(Command.SendBirary, sent.Packet).Data);
        }

        [Fact]
        public void ZeroLengthReplyEndsAfterItsFraming()
        {
            SendPacket sent = new SendPacket(Command.AskBootState, new byte[0]);

            Assert.Equal(6, sent.Packet.Length);
            Assert.Empty(Parse(Command.AskBootState, sent.Packet).Data);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void CorruptFramingIsRefused(int index)
        {
            byte[] packet = new SendPacket(Command.AskPacketSize, new byte[] { 0x40, 0x00 }).Packet;
            // Flipping every bit of any one of the first four bytes is enough to make Add throw.
            packet[index] ^= 0xFF;

            ReturnPacket reply = new ReturnPacket(Command.AskPacketSize);
            Assert.Throws<PacketFormatException>(() => { foreach (byte b in packet) reply.Add(b); });
        }
    }
}
