/*
 * Talks to a serial device at 115200 baud using a request/reply byte protocol, and uses WMI to
 * watch for the device being unplugged. findSerialDevices lists candidate devices by matching the
 * OS serial port names against Plug and Play entities. A Communicator wraps one port. Open starts
 * the port and the removal watcher. CMD then writes a SendPacket and reads the reply one byte at a
 * time into a ReturnPacket until it reports completion, retrying bad or late replies up to four
 * times. Close stops the watcher and the port, and the callback given at construction is invoked
 * whenever CMD gives up.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Management;
using Norremex.Communication;

namespace Norremex.Communication
{
    //-------------------------------------------------------
    class Communicator
    {
        #region 聲明類別全域變量
        public delegate void CommunicatorDelegateDefine();
        /// <summary>
        /// Invoked directly, with no null check, when CMD aborts or runs out of retries, so it must
        /// be set before any command can fail.
        /// </summary>
        public CommunicatorDelegateDefine commDelegateObj;
        /// <summary>
        /// Header, Checksum and DeviceID are read by ReturnPacket to validate each reply byte by
        /// byte.
        /// </summary>
        public readonly static byte     Header = 0x3F;
        public readonly static byte     Checksum = 0x47;
        public readonly static byte     DeviceID = 0x99;
        #endregion

        #region 聲明變數
        /// <summary>
        /// Created in the constructor, started by Open and stopped by Close; its query is fixed to
        /// the port name known at construction.
        /// </summary>
        private ManagementEventWatcher removal;
        public bool IsOpen { get { return Comport.IsOpen; } }
        /// <summary>
        /// Changing the name here does not rebuild the removal watcher's query, which keeps the
        /// name the port had when the Communicator was built.
        /// </summary>
        public string PortName { get { return Comport.PortName; } set { Comport.PortName = value; } }
        #endregion
        #region 聲明類別

        /// <summary>
        /// Search for serial ports
        /// </summary>
        /// <returns>Serial device list</returns>
        public static SerialDevice[] findSerialDevices() { return findSerialDevices(new string[] { "" }); }
        /// <summary>
        /// Reads the OS port names, then queries Win32_PnPEntity for entities whose Name contains
        /// "(COM" and ends in ")", and whose DeviceID contains any of the given substrings (ORed
        /// together); deviceIDs needs at least one element. For example {"ABC", "DEF"} yields
        /// "DeviceID LIKE '%ABC%' OR DeviceID LIKE '%DEF%'", and the parameterless overload's
        /// single "" yields '%%', which matches every entity.
        /// </summary>
        public static SerialDevice[] findSerialDevices(string[] deviceIDs)
        {
            List<SerialDevice> serialDevices = new List<SerialDevice>();

            String[] ports = System.IO.Ports.SerialPort.GetPortNames();

            ManagementScope ms = new ManagementScope(@"\\.\ROOT\cimv2");
            string queryDeviceIDs = "DeviceID LIKE '%" + EscapeWql(deviceIDs[0]) + "%'";
            for (int i = 1; i < deviceIDs.Length; i++) { queryDeviceIDs += " OR DeviceID LIKE '%" + EscapeWql(deviceIDs[i]) + "%'"; }
            ObjectQuery oq = new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(COM%)' AND ( " + queryDeviceIDs + " )");
            ManagementObjectSearcher ObjSearch = new ManagementObjectSearcher(ms, oq);
            ManagementObjectCollection Objs = ObjSearch.Get();

            if ((ports != null) && (Objs != null))
            {
                foreach (ManagementObject MgmtObj in Objs)
                {
                    if (MgmtObj["Name"] != null)
                    {
                        foreach (string port in ports)
                        {
                            // Matching on "(" + port + ")" keeps COM1 from matching an entity
                            // named "(COM10)", because the closing parenthesis must follow
                            // directly; break records each entity under at most one port.
                            if (MgmtObj["Name"].ToString().Contains("(" + port + ")"))
                            {
                                Log.ToConsole(LogMsgType.Normal, " portName " + MgmtObj["Name"] + " " + port + " >>  " + MgmtObj["DeviceID"]);

                                serialDevices.Add(new SerialDevice(port, MgmtObj["Name"].ToString()));
                                break;
                            }
                        }
                    }
                }
            }

            Objs.Dispose();
            ObjSearch.Dispose();
            return serialDevices.ToArray();
        }

        private static string EscapeWql(string value)
        {
            // Backslash-escapes single quotes so a value cannot end the quoted WQL literal early;
            // null is returned unchanged.
            return value == null ? value : value.Replace("'", "\\'");
        }


        /// <summary>
        /// Both constructors replace this initial instance with the port they are given.
        /// </summary>
        private SerialPort Comport = new SerialPort();
        public Communicator(string PortName, CommunicatorDelegateDefine commDelegateObj, EventArrivedEventHandler DeviceRemoveEvent) : this(new SerialPort(PortName), commDelegateObj, DeviceRemoveEvent) { }
        /// <summary>
        /// Only baud rate and data bits are set here; parity, stop bits and handshake keep whatever
        /// the passed SerialPort already has. The watcher polls every 2 seconds for deletion of a
        /// PnP entity whose name ends in "(&lt;port name&gt;)", and routes it to DeviceRemoveEvent.
        /// </summary>
        public Communicator(SerialPort Comport, CommunicatorDelegateDefine commDelegateObj, EventArrivedEventHandler DeviceRemoveEvent)
        {
            this.Comport = Comport;
            this.Comport.BaudRate = 115200;
            this.Comport.DataBits = 8;

            this.commDelegateObj = commDelegateObj;

            WqlEventQuery query = new WqlEventQuery("__InstanceDeletionEvent", new TimeSpan(0, 0, 2), "TargetInstance ISA 'Win32_PnPEntity' AND TargetInstance.Name LIKE '%(" + EscapeWql(Comport.PortName) + ")'");
            removal = new ManagementEventWatcher(query);
            removal.EventArrived += DeviceRemoveEvent;
        }
        #endregion

        #region 聲明方法
        /// <summary>
        /// Returns false without changes if the port is already open. Otherwise it opens the port,
        /// starts the removal watcher and clears stale buffer contents. On any failure it logs,
        /// calls Close to stop the watcher and close the port, and returns false.
        /// </summary>
        public bool Open()
        {
            Log.ToConsole(LogMsgType.Normal, "***** 開啟comport *****");
            if (Comport.IsOpen) { Log.ToConsole(LogMsgType.Warning, "開啟comport: 早已開啟!!!!"); return false; }

            try
            {
                Comport.Open();

                Log.ToConsole(LogMsgType.Normal, "開始啟用偵測裝置移除事件");
                removal.Start();
                Log.ToConsole(LogMsgType.Normal, "啟用偵測裝置移除事件");

                DiscardBuffer();

                Log.ToConsole(LogMsgType.Normal, "***** 開啟comport完成 *****");
                return true;
            }
            catch (Exception ex)
            {
                Log.ToConsole(LogMsgType.Error, "開啟comport失敗: " + ex.Message + "\n" + ex.StackTrace);

                try
                {
                    Close();
                }
                catch (Exception)
                {
                    Log.ToConsole(LogMsgType.Normal, "Exception at Communicator.Open()");
                }

                return false;
            }
        }

        public void Close()
        {
            Log.ToConsole(LogMsgType.Normal, "***** 關閉comport *****");

            try
            {
                // The watcher is stopped before the open check, so Close also undoes a partly
                // completed Open in which the port never opened.
                removal.Stop();
                Log.ToConsole(LogMsgType.Normal, "停用偵測裝置移除事件");

                if (!Comport.IsOpen) { Log.ToConsole(LogMsgType.Warning, "關閉comport: 根本沒開啟!!!!"); return; }

                Comport.Close();

                Log.ToConsole(LogMsgType.Normal, "***** 關閉comport完成 *****");
            }
            catch (IOException ex)
            {
                Log.ToConsole(LogMsgType.Error, "關閉comport失敗: " + ex.Message);
                return;
            }
        }

        public byte[] CMD(Command command) { return CMD(command, new byte[] { }); }
        public byte[] CMD(Command command, byte[] tData) { return CMD(command, tData, 0, tData.Length); }
        /// <summary>
        /// Makes up to four attempts, rebuilding and resending the whole packet each time, and
        /// returns the reply's data bytes or null. IOException and InvalidOperationException (for
        /// example a closed or vanished port) stop at once. Format errors, timeouts and anything
        /// else move on to the next attempt.
        /// </summary>
        public byte[] CMD(Command command, byte[] tData, int offset, int count)
        {
            for (int cnt = 0; cnt < 4; cnt++)
            {
                try
                {
                    SendPacket sendPacket = new SendPacket(command, tData, offset, count);
                    Log.ToConsole(LogMsgType.Outgoing, "傳送 " + command + " >> " + sendPacket);
                    SendThroughSerialPort(sendPacket);
                    Log.ToConsole(LogMsgType.Outgoing, "完成", false);

                    ReturnPacket returnPacket = ReceiveThroughSerialPort(command);
                    Log.ToConsole(LogMsgType.Outgoing, "回應 " + command + " >> " + returnPacket);
                    Log.ToConsole(LogMsgType.Outgoing, "-------------------------------------------------------------------");

                    return returnPacket.Data;
                }
                catch (IOException ex)
                {
                    Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回IOException: " + ex.Message);

                    commDelegateObj();
                    return null;
                }
                catch (InvalidOperationException ex)
                {
                    Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回InvalidOperationException: " + ex.Message);

                    commDelegateObj();
                    return null;
                }
                catch (PacketFormatException ex)
                {
                    Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回PacketFormatException: " + ex.Message);

                    // Both buffers are cleared so leftover bytes from the rejected reply are not
                    // read as the start of the next one.
                    Comport.DiscardOutBuffer();
                    Comport.DiscardInBuffer();
                    continue;
                }
                catch (TimeoutException ex)
                {
                    Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回TimeoutException: " + ex.Message);
                    // A timeout retries without clearing buffers, so late bytes from the previous
                    // reply may still be waiting when the packet is resent.
                    continue;
                }
                catch (Exception ex)
                {
                    Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回 Exception: " + ex.Message);
                    continue;
                }
            }

            // Reached only after all four attempts failed with retryable errors.
            commDelegateObj();
            return null;
        }

        /// <summary>
        /// Best-effort clearing: errors are swallowed, because Open calls this after the port is
        /// already open and started.
        /// </summary>
        private void DiscardBuffer()
        {
            try
            {
                Comport.DiscardOutBuffer();
                Comport.DiscardInBuffer();
            }
            catch (Exception) { }
        }

        private void SendThroughSerialPort(SendPacket sendPacket)
        {
            // If the write is not done within 1 s, Write throws TimeoutException, which CMD treats
            // as retryable.
            Comport.WriteTimeout = 1000;
            byte[] packet = sendPacket.Packet;
            Comport.Write(packet, 0, packet.Length);
        }

        private ReturnPacket ReceiveThroughSerialPort(Command command)
        {
            // The 2 s limit applies to each ReadByte, not to the whole reply, so a slow but steady
            // reply can take longer in total.
            Comport.ReadTimeout = 2000;

            ReturnPacket returnPacket = new ReturnPacket(command);

            // Feeds bytes until Add returns false on a complete, valid packet; any format or
            // checksum error thrown by Add propagates to CMD.
            while (returnPacket.Add((byte)Comport.ReadByte()))
                ;

            return returnPacket;
        }
        #endregion
    }
}
