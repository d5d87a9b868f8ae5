/*
 * Drives the firmware updater window: it finds the device on a serial port, verifies it, and on
 * request sends it an embedded firmware image. On load a one-second timer starts comPortExist on
 * new threads until one sets ConnState, then verifies the device and stops. The update button runs
 * UpdatingThread, which resets the device into its boot loader, reconnects, sends the image in
 * device-sized chunks, and resets back to the application. Progress goes through
 * Global.UpdateInfo, which the constructor binds to the controls. Losing the port restarts the
 * search unless an update is running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls;

using Norremex.GA58.Updater.Properties;
using Norremex.GA58.Struct;
using Norremex.Communication;
using Norremex.Converters;

namespace Norremex.GA58.Updater
{
	// 延伸資料:http://msdn.microsoft.com/zh-tw/library/ms754130.aspx
	public partial class MainWindow : Window
	{
        /// <summary>
        /// Replaced by each successful search; the previous instance is closed before the new one
        /// is created.
        /// </summary>
        Communicator comm = null;
        /// <summary>
        /// Set by comPortExist on the search or update thread and read by the timer tick and the
        /// update loops. It becomes true only after a port has opened and Global.commProcess has
        /// been replaced.
        /// </summary>
        bool ConnState;

        DispatcherTimer SearchDeviceTimer;
        /// <summary>
        /// A started Thread cannot be restarted, so the tick builds a new Thread from this
        /// ThreadStart for every search.
        /// </summary>
        ThreadStart SearchDeviceThreadStart;
        Thread SearchDeviceThread;

        delegate void MyDelegate();

		public MainWindow()
		{
			this.InitializeComponent();

            Log.LogState = false;

            //***** databinding ******
            Global.setBinding(txtSwVersion, TextBlock.TextProperty, Global.Informations, "SwVersion", BindingMode.OneWay, new ToVersionConverter("V", 3)); 
            // All these bindings are OneWay, so the controls follow UpdateInfo, Config and
            // Informations as the update thread changes them. The watermark, progress bar, update
            // button and result buttons all depend on UpdateState.
            Global.setBinding(imgWatermark, UIElement.OpacityProperty, Global.UpdateInfo, "UpdateState", BindingMode.OneWay, new TransformConverter(UpdateState.Updating, 0.4, 1.0));
            Global.setBinding(barUpdating, UIElement.VisibilityProperty, Global.UpdateInfo, "UpdateState", BindingMode.OneWay, new TransformConverter(UpdateState.Updating, Visibility.Visible, Visibility.Collapsed));
            Global.setBinding(barUpdating,RangeBase.ValueProperty, Global.UpdateInfo, "StatePercent", BindingMode.OneWay);
            Global.setBinding(FwVersionPanel, UIElement.VisibilityProperty, Global.Config, "OnConnected", BindingMode.OneWay, new VisibilityConverter(true));
            Global.setBinding(txtFwVersion, TextBlock.TextProperty, Global.Informations, "FwVersion", BindingMode.OneWay, new ToVersionConverter("V", 3));

            Global.setBinding(btnUpdate, UIElement.IsEnabledProperty, Global.UpdateInfo, "UpdateState", BindingMode.OneWay, new TransformConverter(UpdateState.Ready, true, false));
            Global.setBinding(btnUpdateSuccess, UIElement.VisibilityProperty, Global.UpdateInfo, "UpdateState", BindingMode.OneWay, new TransformConverter(UpdateState.Success, Visibility.Visible, Visibility.Collapsed));
            Global.setBinding(btnUpdateFailed, UIElement.VisibilityProperty, Global.UpdateInfo, "UpdateState", BindingMode.OneWay, new TransformConverter(UpdateState.Failed, Visibility.Visible, Visibility.Collapsed));
            Global.setBinding(state, ContentControl.ContentProperty, Global.UpdateInfo, "StateText", BindingMode.OneWay);

            Global.CulturesHelper = new Languages.CulturesHelper();

            //***********************

            SearchDeviceTimer = new DispatcherTimer();
            SearchDeviceTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            SearchDeviceTimer.Tick += new EventHandler(SearchDeviceTimer_Tick);

            SearchDeviceThreadStart = new ThreadStart(comPortExist);
            // This thread is never started here. Because it is not alive, the first tick replaces
            // it and starts the search.
            SearchDeviceThread = new Thread(SearchDeviceThreadStart);

        }

        private void grdWindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void btnMaximize_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
		}

		private void btnMinimize_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;
		}

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal,"************* 開始運行 ************* at Window_ContentRendered");
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "************* 開始運行 ************* at Window_Loaded");

            SearchProcess();
        }

        
        #region //********************* Timer ************************

        public void SearchDeviceTimer_Tick(object sender, EventArgs e)
        {
            // Once the search thread reports a port, verification runs on the UI thread. On
            // failure the port is closed and ConnState is cleared, so the next tick searches
            // again.
            if (ConnState)
            {
                Log.ToConsole(LogMsgType.Incoming, "搜尋到裝置並連接成功");

                if (InformationVerify())
                {
                    // Stopping the timer ends the search; it starts again only through
                    // loseConnected and SearchProcess.
                    SearchDeviceTimer.Stop();
                    Global.Config.OnConnected = true;
                    Global.UpdateInfo.UpdateState = UpdateState.Ready;
                }
                else
                {
                    ConnState = false;

                    if (comm != null) comm.Close();
                }
            }
            else
            {
                // Skipping the tick while the previous search thread runs keeps two searches from
                // replacing comm at once.
                if (SearchDeviceThread.IsAlive || SearchDeviceThread.ThreadState.Equals(System.Threading.ThreadState.Running))
                {
                    Log.ToConsole(LogMsgType.Incoming, "上一個時間點的搜尋持續中");
                    return;
                }

                SearchDeviceThread = new Thread(SearchDeviceThreadStart);
                SearchDeviceThread.Start();
            }
        }

        /// <summary>
        /// Depends on Global.commProcess, which stays null until a search succeeds.
        /// </summary>
        public void CommunicatorTimer_Tick(object sender, EventArgs e)
        {
            Global.commProcess.AskRadios();
        }

        private void SearchStart()
        {
            // Ignored while the timer runs, so repeated calls do not restart an active search.
            // ConnState is cleared so the first tick searches rather than verifies.
            if (SearchDeviceTimer.IsEnabled) return;

            ConnState = false;
            Log.ToConsole(LogMsgType.Normal, "搜尋裝置時序啟動");
            SearchDeviceTimer.Start();
        }

        #endregion
        
        #region //********************* funtion ************************

        /// <summary>
        /// Called through the Communicator callback and from DeviceRemove. It closes the port,
        /// clears the update state and searches again, whether or not a connection was marked.
        /// </summary>
        public void loseConnected()
        {
            Log.ToConsole(LogMsgType.Normal, "loseConnected");

            if (Global.Config.OnConnected)
            {
                Global.Config.OnConnected = false;
            }
            else
            {
                Log.ToConsole(LogMsgType.Error, "明明就沒有連線，多餘的執行loseConnected ? ");
            }

            if (comm != null) comm.Close();

            SearchProcess();
        }

        public void SearchProcess()
        {
            Global.UpdateInfo.Clear();
            SearchStart();
        }

        /// <summary>
        /// In BootLoader mode the device is reset toward Application. Only a false reset result
        /// accepts it, and FwVersion then becomes 0.0.0. Null and true both reject it.
        /// </summary>
        public bool InformationVerify()
        {
            //Check Firmware started and read flag byte
            BootState mode = Global.commProcess.AskBootState();

            // Any BootState other than BootLoader or Application fails verification.
            if (mode == BootState.BootLoader)
            {
                bool? resetResult = Global.commProcess.SendReset(BootState.Application);

                if (resetResult == null) return false;

                if (resetResult == true) return false;

                Global.Informations.FwVersion = new int[3];
                return true;
            }
            else if (mode == BootState.Application)
            {
                // The result of the version query is not checked; being in Application mode is
                // enough to pass.
                Global.commProcess.AskVersion();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Runs on the search thread from each tick, and synchronously inside UpdatingThread's
        /// reconnect loops. Only the first device found is used.
        /// </summary>
        public void comPortExist()
        {
            Log.ToConsole(LogMsgType.Normal, "搜尋執行緒啟動");
            //********* find Serial Device ***********

            Stopwatch sW = new Stopwatch();
            sW.Reset();
            sW.Start();
            // Devices are filtered by Informations.UsbID, and the elapsed search time is logged.
            SerialDevice[] sDevice = Communicator.findSerialDevices(Global.Informations.UsbID);
            sW.Stop();
            
            Log.ToConsole(LogMsgType.Warning,"搜尋時間 : " + sW.Elapsed.TotalMilliseconds.ToString());

            if (sDevice.Length == 0)
            {
                ConnState = false;
                Log.ToConsole(LogMsgType.Warning, "沒有搜尋到裝置");
                return;
            }

            if (comm != null) comm.Close();
            // Registers loseConnected for connection loss and DeviceRemove for removal events on
            // the new port.
            comm = new Communicator(sDevice[0].PortName, new Communicator.CommunicatorDelegateDefine(loseConnected), new System.Management.EventArrivedEventHandler(DeviceRemove));

            if (!comm.Open())
            {
                Log.ToConsole(LogMsgType.Error, "有裝置卻無法開啟 COM Port");
                ConnState = false;
                return;
            }

            // commProcess is replaced before ConnState turns true, so a loop that sees the flag
            // uses the new connection.
            Global.commProcess = new CommunicationProcess(comm);
            ConnState = true;

            //********************************************/

        }

        /// <summary>
        /// Started on its own thread by btnUpdate_Click. Each failure sets UpdateState to Failed
        /// with a message and returns, leaving the device in whatever mode it had reached.
        /// </summary>
        public void UpdatingThread()
        {
            Global.UpdateInfo.UpdateState = UpdateState.Updating;

            //***** init *****
            Uri UpdateProgramUri = new Uri("/GA58 App V1.0.19 FW V1.2.2 Release_160526.bin", UriKind.Relative);
            Stream sourceStream = Application.GetResourceStream(UpdateProgramUri).Stream;

            // Total number of bytes to send, and the divisor for the progress figure.
            int length = (int)sourceStream.Length;
            //*****************

            //***** init to BootLoader *****
            Global.UpdateInfo.StateText = "Iniital Device";

            // Only an explicit true continues; null and false both fail. In InformationVerify, by
            // contrast, false is the accepted result.
            if (Global.commProcess.SendReset(BootState.BootLoader) != true)
            {
                Global.UpdateInfo.UpdateState = UpdateState.Failed;
                Global.UpdateInfo.StateText = "Initial Device Failed";
                return;
            }

            Global.UpdateInfo.StatePercent = 1;
            // Six 250 ms pauses move the progress from 2 to 7 while the device restarts.
            for (int i = 1; i < 7; i++)
            {
                Global.UpdateInfo.StateText += ".";
                Thread.Sleep(250);
                Global.UpdateInfo.StatePercent = i + 1;
            }

            // A do-while makes comPortExist run at least once, because ConnState is still true
            // from the connection before the reset. It repeats every 250 ms until the device
            // reappears and its port opens.
            do
            {
                Global.UpdateInfo.StateText += ".";
                Thread.Sleep(250);

                Global.UpdateInfo.StatePercent = 8;
                comPortExist();
                Global.UpdateInfo.StatePercent = 9;
            } while (!ConnState);

            Global.UpdateInfo.StateText = "Updating...";
            //*******************************


            //***** Update Procedure *****
            Global.commProcess.CheckUpdateKey(1, new byte[32]);

            // The device receives the total size before any chunk.
            if (!Global.commProcess.SetBinarySize(length))
            {
                Global.UpdateInfo.UpdateState = UpdateState.Failed;
                Global.UpdateInfo.StateText = "Update Failed";
                return;
            }
            Global.UpdateInfo.StatePercent = 10;

            // The device chooses the chunk size; zero or a negative value stops the update before
            // anything is sent.
            Int16 sendLen = Global.commProcess.AskPacketSize();
            if (sendLen <= 0)
            {
                Global.UpdateInfo.UpdateState = UpdateState.Failed;
                Global.UpdateInfo.StateText = "Update Failed";
                return;
            }

            Log.LogState = false;
            byte[] bin = new byte[sendLen];
            for (int i = 0; i < length; )
            {
                // Read may return fewer bytes than sendLen, and only the bytes read are sent.
                // Example: 1000 bytes with sendLen 256 go out as 256, 256, 256 and 232.
                int read = sourceStream.Read(bin, 0, sendLen);

                if (!Global.commProcess.SendBinary(bin, 0, read))
                {
                    Log.LogState = true;
                    Global.UpdateInfo.UpdateState = UpdateState.Failed;
                    Global.UpdateInfo.StateText = "Update Failed";

                    Thread.Sleep(1000);
                    return;
                }

                i += read;
                // Maps the bytes sent onto 10 to 98 percent: 500 of 1000 gives 88 * 500 / 1000 +
                // 10 = 54, and the last chunk gives 98.
                Global.UpdateInfo.StatePercent = (88 * i / length) + 10;
            }
            Log.LogState = true;
            //*******************************


            //***** init to Application *****
            if (Global.commProcess.SendReset(BootState.Application) != true)
            {
                Global.UpdateInfo.UpdateState = UpdateState.Failed;
                Global.UpdateInfo.StateText = "Update Failed - Incorrect Verification";
                return;
            }

            for(int i = 1; i < 5; i++)
            {
                Global.UpdateInfo.StateText += ".";
                Thread.Sleep(300);
            }

            // The same reconnect wait as after the boot loader reset, polling every 200 ms.
            do
            {
                Global.UpdateInfo.StateText += ".";
                Thread.Sleep(200);

                comPortExist();
            } while (!ConnState);

            // Queries the version again on the new connection before reporting success.
            Global.commProcess.AskVersion();

            //*******************************

            Global.UpdateInfo.StatePercent = 100;
            Thread.Sleep(1000);
            Global.UpdateInfo.UpdateState = UpdateState.Success;
            Global.UpdateInfo.StateText = "Update Completed";
        }

        /// <summary>
        /// Registered with each Communicator as its removal handler; outside an update it calls
        /// loseConnected, which restarts the search.
        /// </summary>
        public void DeviceRemove(object sender, System.Management.EventArrivedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Warning, "偵測到拔除裝置...");
            // The update resets the device itself and reconnects on its own thread.
            if (Global.UpdateInfo.UpdateState == UpdateState.Updating) return;
            loseConnected();
        }

        #endregion
        /// <summary>
        /// VersionCompare returns -1 when the device firmware is higher than SwVersion. That adds
        /// an OK/Cancel warning before the usual Yes/No confirmation.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            string Caption = "Attention";
            string Text = "" ;
            MessageBoxResult result;

            if (VersionCompare() == -1)
            {
                Text = "Original Gryo Verion is newer than Update Version. You need to download corresponding GH-57 Assistant. \r\n\r\n Click 「OK」 for update the firmware of Gyro, or click 「Cancel」 to abort.";
                result = MessageBox.Show(Text, Caption, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);

                if (result == MessageBoxResult.Cancel) return;
            }

            Text = "Do not disconnect or close interface when updating, continue?";
            result = MessageBox.Show(Text, Caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            if (result == MessageBoxResult.No) return;

            ThreadStart UpdateThreadStart = new ThreadStart(UpdatingThread);
            // A new Thread is a foreground thread by default, so the process keeps running until
            // UpdatingThread returns.
            Thread UpdateThread = new Thread(UpdateThreadStart);
            UpdateThread.Start();

        }

        /// <returns> 
        /// < 0 : Old
        /// = 0 : Same
        /// > 0 : New
        /// </returns>
        private int VersionCompare()
        {
            // Compares part by part and stops at the first difference: SwVersion 2.1.0 against
            // FwVersion 2.3.0 ties on part 0 and returns -1 at part 1. After a boot loader
            // connection FwVersion is 0.0.0, so any nonzero SwVersion compares as newer.
            if (Global.Informations.SwVersion[0] > Global.Informations.FwVersion[0]) return 1;
            else if (Global.Informations.SwVersion[0] < Global.Informations.FwVersion[0]) return -1;
            else if (Global.Informations.SwVersion[1] > Global.Informations.FwVersion[1]) return 1;
            else if (Global.Informations.SwVersion[1] < Global.Informations.FwVersion[1]) return -1;
            else if (Global.Informations.SwVersion[2] > Global.Informations.FwVersion[2]) return 1;
            else if (Global.Informations.SwVersion[2] < Global.Informations.FwVersion[2]) return -1;
            else return 0;
        }
    }
}
