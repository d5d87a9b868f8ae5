using System;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Norremex.Communication;
using Xunit;

namespace Norremex.Tests
{
    public class CommunicationProcessTests
    {
        int lost;

        // Mono has no WMI, so the communicator is made without its removal watcher. Its port is
        // never opened, so every command fails as it does when the device doesn't answer.
        CommunicationProcess Unanswered()
        {
            Communicator comm = (Communicator)FormatterServices.GetUninitializedObject(typeof(Communicator));
            typeof(Communicator).GetField("Comport", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(comm, new SerialPort("COM250"));
            comm.commDelegateObj = () => lost++;
            return new CommunicationProcess(comm);
        }

        [Fact]
        public void NoReplyFailsTheUpdateStepsInsteadOfThrowing()
        {
            CommunicationProcess process = Unanswered();

            Assert.False(process.SetBinarySize(4096));
            Assert.Equal(0, process.AskPacketSize());
            Assert.False(process.SendBinary(new byte[64], 0, 64));
            Assert.Equal(3, lost);
        }

        [Fact]
        public void RecoverSendsOnlyAnUnalteredBackup()
        {
            CommunicationProcess process = Unanswered();
            byte[] data = Converter.FloatArrayToByteArray(new float[] { 1.5f, 2f });
            byte[] backup = new byte[4 + data.Length + 20];
            BitConverter.GetBytes(data.Length).CopyTo(backup, 0);
            data.CopyTo(backup, 4);
            byte[] hashed = new byte[data.Length + 1];
            data.CopyTo(hashed, 0);
            hashed[data.Length] = (byte)'F';
            new SHA1Managed().ComputeHash(hashed).CopyTo(backup, 4 + data.Length);

            // The intact backup is sent, and the missing reply fails it; the altered one is
            // refused before anything is sent.

            Assert.False(process.RecoverParamData(backup));
            Assert.Equal(1, lost);

            backup[5] ^= 0xFF;
            Assert.False(process.RecoverParamData(backup));
            Assert.Equal(1, lost);
        }
    }
}
