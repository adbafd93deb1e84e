/*
 * Drives a USB HID amplifier from a WPF window. The window's message hook passes device arrival
 * and removal to the HID port, and every exchange is a feature report that SendData frames as a
 * command, data or update package. ConnectionInit must run before DeviceLoadInit or
 * DeviceStoreInit, because only it sets DeviceInitProcess, resets DeviceInitState to NO and starts
 * the 5-second error timer. After that, usb_OnDataRecieved handles each reply: a data report
 * during a load, or an accept during a store, moves DeviceInitState one step and sends the request
 * for the next step until SYNCHRONIZED. Once the device is connected, a 100 ms timer sends any
 * changed data, and a firmware update sends one 60-byte chunk per accept under its own 5-second
 * watchdog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UsbLibrary;
using System.Windows.Interop;
using System.Windows.Threading;
using SollaRa.Audio.Components;

namespace SelbeRia
{
    /// <summary>
    /// Each value is written as the first byte of every outgoing report; USB_NULL has no explicit
    /// value and is only the starting value in usb_OnDataRecieved.
    /// </summary>
    public enum PackageType { USB_CMD = 0x11, USB_DATA = 0x12, USB_UDATE = 0x13, USB_NULL };
    /// <summary>
    /// A command's code is the first payload byte it sends, and replies carry the code at byte 3 of
    /// the received report.
    /// </summary>
    public enum CommandType { CMD_MUTE = 0x09, CMD_UNMUTE = 0x17, CMD_GET_DATA = 0x12, CMD_STORE_DATA = 0x16, CMD_GET_VERSION = 0x26, CMD_ACCEPT = 0x05, CMD_NOT_ACCEPT = 0x06, CMD_UPDATE_MODE = 0xF0, CMD_UPDATE_DONE = 0xF1 };

    public class Connection
    {
        /// <summary>
        /// The port is configured, wired and opened only in Init, which only the handle constructor
        /// calls.
        /// </summary>
        public UsbHidPort usb = new UsbHidPort();
        public IAmplifier ActiveDevice;
        /// <summary>
        /// Polls every 100 ms for changed settings while the device counts as connected.
        /// </summary>
        private DispatcherTimer dispatcherTimer = null;
        private DispatcherTimer dispatcherUpdateTimer = null;
        /// <summary>
        /// Sets a 5-second limit on a whole load or store handshake; it is started once in
        /// ConnectionInit and stopped only when the handshake finishes, not at each step.
        /// </summary>
        private DispatcherTimer errorTimer = null;
        /// <summary>
        /// Holds the payloads gathered during a load; they are applied to the device only after the
        /// last step, each routed by its own first byte.
        /// </summary>
        private List<byte[]> usbReceiveAllData = new List<byte[]>();


        private const byte USB_ReportLength = 63;
        private byte[] usb_TxBuffer = new byte[USB_ReportLength];
        private byte[] usb_RxBuffer = new byte[USB_ReportLength];
        /// <summary>
        /// Holds the device strings read from the HID port; DevName is compared with the model name
        /// in CheckConnection and cleared on each arrival so it is read again.
        /// </summary>
        string Manufacturer;
        string DevName;

        /// <summary>
        /// Holds the current step of a load or store handshake; it starts at NO and each handled
        /// reply increments it in enum order.
        /// </summary>
        private AmplifierParamType DeviceInitState;
        /// <summary>
        /// DeviceInitProcess marks a running handshake, and DeviceLoadProcess or DeviceStoreProcess
        /// says which kind; replies are acted on only when DeviceInitProcess and one of the other
        /// two are both set.
        /// </summary>
        private Boolean DeviceInitProcess = false;
        private Boolean DeviceStoreProcess = false;
        private Boolean DeviceLoadProcess = false;

        /// <summary>
        /// Holds the firmware image handed over by the update window; it is null when the dialog
        /// was cancelled or had nothing to offer.
        /// </summary>
        private byte[] UpdateBuff;
        private const int UpdatePacketSize = 60;
        /// <summary>
        /// Counts the bytes of UpdateBuff already sent; the next chunk starts at this offset.
        /// </summary>
        private int UpdateBuffCount;
        private int UpdateBuffSize;
        private int USBPacketNum;
        /// <summary>
        /// Accepts count as update acknowledgements only when no load or store handshake is
        /// running, because those branches are checked first.
        /// </summary>
        private Boolean DeviceUpdatingProcess = false;

        /// <summary>
        /// Init is not called here, so the port is not opened and the three timers stay null.
        /// </summary>
        public Connection()
        {

        }

        /// <summary>
        /// The window handle lets the HID port register for device notifications, and the hook
        /// sends the window's messages to WndProc before Init opens the port.
        /// </summary>
        public Connection(IntPtr handle)
        {

            usb.RegisterHandle(handle);
            HwndSource source = HwndSource.FromHwnd(handle);
            source.AddHook(new HwndSourceHook(WndProc));
            Init();
        }

        #region OnEvents
        /// <summary>
        /// Each raise passes false as the old value, so only the new value carries meaning:
        /// IsActiveDataTransfer is true when a load, store or update starts, and false when it ends
        /// or fails.
        /// </summary>
        public event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> ConnectionChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> ConnectionClosed;
        public event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> IsActiveDataTransfer;
        protected virtual void OnConnectionChanged(bool oldValue, bool newValue)
        {
            if (ConnectionChanged != null)
                ConnectionChanged(this, new RoutedPropertyChangedEventArgs<Boolean>(oldValue, newValue));
        }
        protected virtual void OnConnectionClosed(bool oldValue, bool newValue)
        {
            if (ConnectionClosed != null)
                ConnectionClosed(this, new RoutedPropertyChangedEventArgs<Boolean>(oldValue, newValue));
        }
        protected virtual void OnIsActiveDataTransfer(bool oldValue, bool newValue)
        {
            if (IsActiveDataTransfer != null)
                IsActiveDataTransfer(this, new RoutedPropertyChangedEventArgs<Boolean>(oldValue, newValue));
        }
        #endregion

        void Init()
        {
            // These vendor and product IDs select the device that the specified-device arrival and
            // removal events refer to.
            usb.ProductId = 0x5750;
            usb.VendorId = 0x0483;
            //Connect usb event handlers
            usb.OnSpecifiedDeviceArrived += new EventHandler(usb_OnSpecifiedDeviceArrived);
            usb.OnSpecifiedDeviceRemoved += new EventHandler(usb_OnSpecifiedDeviceRemoved);
            usb.OnDataRecieved += new DataRecievedEventHandler(usb_OnDataRecieved);

            usb.Open(true);

            // The timers are created here but are only started by StartTimer, StartErrorTimer and
            // DeviceUpdateInit.
            dispatcherTimer = new DispatcherTimer();
            errorTimer = new DispatcherTimer();
            dispatcherUpdateTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            errorTimer.Tick += new EventHandler(ErrorTimer_Tick);
            dispatcherUpdateTimer.Tick += new EventHandler(DispatcherUpdateTimer_Tick);
        }

        /// <summary>
        /// Reports ConnectionChanged as true only when the port is ready and the device's product
        /// string equals ActiveDevice.Amp_Model as text, and as false when there is no active
        /// device. The polling timer follows ActiveDevice.IsConnected, not that string match.
        /// </summary>
        public void CheckConnection()
        {
            Boolean isConnected = false;
            if (ActiveDevice != null)
            {
                if (usb.Ready())
                {
                    // The name is read once and then cached until the next arrival clears it.
                    if (DevName == null)
                    {
                        usb.GetInfoStrings(ref Manufacturer, ref DevName);
                    }
                    if (ActiveDevice.Amp_Model.ToString() == DevName)
                    {
                        isConnected = true;
                    }
                }
                if (ActiveDevice.IsConnected)
                {
                    StartTimer();
                }
                else
                {
                    StopTimer();
                }
            }
            OnConnectionChanged(false, isConnected);

        }

        #region Devices Init
        /// <summary>
        /// Only the two view models are accepted; any other object leaves ActiveDevice as it was,
        /// and the connection is checked again in either case.
        /// </summary>
        public void SetActiveDevice(object obj)
        {
            if (obj is Modules.TA604DViewModel)
            {
                ActiveDevice = obj as Modules.TA604DViewModel;
            }

            if (obj is Modules.TA804DViewModel)
            {
                ActiveDevice = obj as Modules.TA804DViewModel;
            }

            CheckConnection();
        }

        /// <summary>
        /// Stops polling so that no changed-data package mixes with the handshake, then arms the
        /// handshake. If the port is not ready or there is no device, nothing is armed and later
        /// load or store replies are ignored.
        /// </summary>
        public void ConnectionInit()
        {
            StopTimer();
            if (usb.Ready() && ActiveDevice!= null)
            {
                DeviceInitProcess = true;
                DeviceInitState = AmplifierParamType.NO;
                // A fresh list drops the payloads left by an earlier or failed load.
                usbReceiveAllData = new List<byte[]>();
                StartErrorTimer();
            }
        }

        /// <summary>
        /// Called once to start a load and again by the receive handler after each step; the flag
        /// keeps IsActiveDataTransfer from being raised at every step. Each call asks for the
        /// section named by DeviceInitState, starting with NO, and nothing is sent once the device
        /// counts as connected.
        /// </summary>
        public void DeviceLoadInit()
        {
            if (!DeviceLoadProcess)
            {
                DeviceLoadProcess = true;
                OnIsActiveDataTransfer(false, true);
            }
            if (usb.Ready() && ActiveDevice != null)
            {
                if (!ActiveDevice.IsConnected)
                {
                    SendCommand(CommandType.CMD_GET_DATA, DeviceInitState);
                }
            }
        }

        /// <summary>
        /// Walks the same steps as a load but pushes data: NO sends mute, each section step sends
        /// that section from ActiveDevice.GetDataChanged as a data package, and SYNCHRONIZED sends
        /// unmute. The receive handler triggers the next step when the amplifier accepts the
        /// current one, and nothing is sent while the device already counts as connected.
        /// </summary>
        public void DeviceStoreInit()
        {
            if (!DeviceStoreProcess)
            {
                DeviceStoreProcess = true;
                OnIsActiveDataTransfer(false, true);
            }
            if (usb.Ready() && ActiveDevice != null)
            {
                byte[] dataPackage = new byte[1];
                if (!ActiveDevice.IsConnected)
                {
                    switch (DeviceInitState)
                    {
                        case AmplifierParamType.NO:
                            SendCommand(CommandType.CMD_MUTE, AmplifierParamType.NO);
                            break;
                        case AmplifierParamType.INFO:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.STRINGINFO:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.IN1:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState, ActiveDevice.In1);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.IN2:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState, ActiveDevice.In2);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.MATRIX:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState, ActiveDevice.SysMatrix);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.OUT1:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState, ActiveDevice.Out1);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.OUT2:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState, ActiveDevice.Out2);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.OUT3:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState, ActiveDevice.Out3);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.OUT4:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState, ActiveDevice.Out4);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.INPUTPRIORITY:
                            dataPackage = ActiveDevice.GetDataChanged(DeviceInitState, ActiveDevice.InPriority);
                            SendData(PackageType.USB_DATA, dataPackage);
                            break;
                        case AmplifierParamType.SYNCHRONIZED:
                            SendCommand(CommandType.CMD_UNMUTE, AmplifierParamType.NO);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Opens the update dialog modally; UpdateBuff is filled only through its UpdateData event,
        /// so a null buffer after ShowDialog returns means no update was chosen. With a buffer, the
        /// amplifier is switched to update mode, and its first accept starts the chunk sequence in
        /// usb_OnDataRecieved.
        /// </summary>
        public void DeviceUpdateInit()
        {
            if (ActiveDevice != null)
            {
                // Cleared first so that a buffer from an earlier update is not sent again.
                UpdateBuff = null;
                UpdatingWindow UpdateWindow = new UpdatingWindow(ActiveDevice.Amp_Model, Convert.ToInt32(ActiveDevice.Amp_Version));
                UpdateWindow.UpdateData += UpdateWindow_UpdateData;
                UpdateWindow.ShowDialog();
                if (UpdateBuff != null)
                {
                    UpdateBuffCount = 0;
                    UpdateBuffSize = UpdateBuff.Length;
                    USBPacketNum = UpdateBuffSize / UpdatePacketSize;
                    // Progress is the percentage of UpdateBuff already sent; it is reset here and
                    // again when the update ends.
                    ActiveDevice.ProgressValue = 0;
                    OnIsActiveDataTransfer(false, true);
                    dispatcherUpdateTimer.Interval = new TimeSpan(0, 0, 5);
                    DeviceUpdatingProcess = true;
                    // Stopped and started again by each accept, so an amplifier that never answers
                    // ends the update with an error.
                    dispatcherUpdateTimer.Start();
                    if (usb.Ready() && ActiveDevice != null)
                    {
                        if (usb.Ready())
                        {
                            SendCommand(CommandType.CMD_UPDATE_MODE, AmplifierParamType.NO);                           
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// A command is a two-byte payload, the code followed by the parameter, so CMD_MUTE with NO
        /// gives 0x09 followed by the byte of NO.
        /// </summary>
        public void SendCommand(CommandType cmd, AmplifierParamType param)
        {
            byte[] dataPackage = new byte[2];
            dataPackage[0] = (byte)cmd;                                     // cmd
            dataPackage[1] = (byte)param;      
            

            SendData(PackageType.USB_CMD, dataPackage);
        }

        private void SendData(PackageType packageType, byte[] data)
        {
            SendData(packageType, data, 0); 
        }
        
        /// <summary>
        /// Builds the report from the package type, then either the two bytes of packageCount
        /// (update packages only) or a single zero, then the payload, and writes it as feature
        /// report 0x03. A 60-byte update chunk gives 0x13 0x00 0x3C followed by 60 data bytes, and
        /// a command gives 0x11 0x00 cmd param. Nothing is sent and no error is raised when the
        /// port is not ready.
        /// </summary>
        private void SendData(PackageType packageType, byte[] data, int packageCount)
        {
            if (usb.Ready())
            {
                byte[] sendData = new byte[64];

                List<byte> dataPackage = new List<byte>();
                dataPackage.Add((byte)packageType);                                        // 0x11 - cmd, 0x12 - data, 0x13 - update
                if (packageType == PackageType.USB_UDATE)
                {
                    // Only the low 16 bits of packageCount are sent, high byte first, so 300
                    // becomes 0x01 0x2C.
                    dataPackage.Add((byte)((packageCount & 0xff00) >> 8));
                    dataPackage.Add((byte)(packageCount & 0x00ff));
                }
                else
                {
                    dataPackage.Add(0);
                }

                dataPackage.AddRange(data);
                
                usb.WriteFeatureReport(0x03, dataPackage.ToArray(), ref sendData);
            }
        }

        #region Receive Data
        /// <summary>
        /// Only reports whose first byte is 0x04 are read. Byte 1 is the package type, a command
        /// reply carries its code in byte 3, and a data reply carries a 60-byte payload starting at
        /// byte 4.
        /// </summary>
        private void usb_OnDataRecieved(object sender, DataRecievedEventArgs args)
        {
            PackageType packageType = PackageType.USB_NULL;
            if (args.data[0] == 0x04)
            {
                packageType = (PackageType)args.data[1];
                if (packageType == PackageType.USB_DATA)
                {
                    byte[] dataReceive = new byte[UpdatePacketSize];
                    // The payload's first byte names its section and is used later to route the
                    // data.
                    Array.Copy(args.data, 4, dataReceive, 0, dataReceive.Length);
                    usbReceiveAllData.Add(dataReceive);
                    if (DeviceInitProcess && DeviceLoadProcess)
                    {
                        // During a load, each data reply advances one step and asks for the next
                        // section; the reply that arrives while the state is already SYNCHRONIZED
                        // is the last one.
                        if(DeviceInitState < AmplifierParamType.SYNCHRONIZED)
                        {
                            DeviceInitState++;
                            DeviceLoadInit();
                        }
                        else
                        {
                            // Sections are applied only after all of them have arrived, in arrival
                            // order, each under the type given by its first byte.
                            foreach (byte[] data in usbReceiveAllData)
                            {               
                                ActiveDevice.SetDataChanged((AmplifierParamType)data[0], data);
                            }
                            
                            DeviceInitProcess = false;
                            DeviceLoadProcess = false;
                            // The device is marked connected before the timer starts, so the first
                            // poll tick already sends changes.
                            ActiveDevice.IsConnected = true;
                            OnConnectionChanged(false, true);
                            StopErrorTimer();
                            StartTimer();
                            OnIsActiveDataTransfer(false, false);
                        }
                    }
                }
                else if (packageType == PackageType.USB_CMD)
                {
                    CommandType cmdType = (CommandType)args.data[3];
                    // The version reply marks the device connected and asks it to store data; the
                    // accept for that request then finds IsConnected true and ends the store
                    // handshake below.
                    if (cmdType == CommandType.CMD_GET_VERSION)
                    {
                        ActiveDevice.Amp_Version = args.data[4];
                        ActiveDevice.IsConnected = true;
                        OnConnectionChanged(false, true);
                        SendCommand(CommandType.CMD_STORE_DATA, AmplifierParamType.NO);
                    }
                    if (cmdType == CommandType.CMD_ACCEPT)
                    {
                        // During a store, each accept moves one step until SYNCHRONIZED. At the
                        // last step a device that is not yet connected is asked for its version
                        // first, so the handshake ends on the accept that follows the version
                        // exchange.
                        if (DeviceInitProcess && DeviceStoreProcess)
                        {
                            if (DeviceInitState < AmplifierParamType.SYNCHRONIZED)
                            {
                                DeviceInitState++;
                                DeviceStoreInit();
                            }
                            else
                            {
                                if (ActiveDevice.IsConnected)
                                {
                                    DeviceInitProcess = false;
                                    DeviceStoreProcess = false;
                                    StopErrorTimer();
                                    StartTimer();
                                    OnIsActiveDataTransfer(false, false);
                                }
                                else
                                {
                                    SendCommand(CommandType.CMD_GET_VERSION, AmplifierParamType.NO);
                                } 
                            }
                        }
                        else if (DeviceInitProcess && DeviceLoadProcess)
                        {
                            // A load begins with a GET_DATA for NO; if that request is accepted
                            // rather than answered with data, this moves to the first section.
                            // Later accepts during a load change nothing.
                            if(DeviceInitState == AmplifierParamType.NO)
                            {
                                DeviceInitState++;
                                DeviceLoadInit();
                            }
                        }
                        else if (DeviceUpdatingProcess)
                        {
                            // Each accept sends the next chunk of at most 60 bytes and restarts
                            // the watchdog. A 130-byte image goes out as 60, 60 and 10 bytes; the
                            // last chunk is padded with zeros to 60 and its header gives 10, and
                            // the accept after it sends CMD_UPDATE_DONE.
                            if (UpdateBuffCount < UpdateBuff.Length)
                            {
                                byte[] dataPackage = new byte[UpdatePacketSize];
                                dispatcherUpdateTimer.Stop();
                                int copyBuffSize = UpdateBuff.Length - UpdateBuffCount;
                                if (copyBuffSize > UpdatePacketSize)
                                    copyBuffSize = UpdatePacketSize;
                                Array.Copy(UpdateBuff, UpdateBuffCount, dataPackage, 0, copyBuffSize);
                                SendData(PackageType.USB_UDATE, dataPackage, copyBuffSize);
                                UpdateBuffCount += copyBuffSize;
                                // An integer percentage: 120 bytes sent out of 600 gives 20.
                                ActiveDevice.ProgressValue = UpdateBuffCount * 100 / UpdateBuff.Length;
                                dispatcherUpdateTimer.Start();
                            }
                            else
                            {
                                dispatcherUpdateTimer.Stop();
                                SendCommand(CommandType.CMD_UPDATE_DONE, AmplifierParamType.NO);
                                DeviceUpdatingProcess = false;
                                OnIsActiveDataTransfer(false, false);
                                ActiveDevice.ProgressValue = 0;
                            }
                        }
                    }
                }                       
            }
        }
        #endregion

        #region Connection

        /// <summary>
        /// Clears the cached strings so the new device's names are read, reopens the port and
        /// checks the connection again.
        /// </summary>
        private void usb_OnSpecifiedDeviceArrived(object sender, EventArgs e)
        {
            Manufacturer = null;
            DevName = null;
            usb.GetInfoStrings(ref Manufacturer, ref DevName);
            usb.Open(true);
            CheckConnection();
        }

        /// <summary>
        /// Closes the port and stops polling before the connection state is reported again.
        /// </summary>
        private void usb_OnSpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            usb.Close();
            StopTimer();
            // The amplifier is gone, so a later Load or Store runs the whole handshake again.
            if (ActiveDevice != null) { ActiveDevice.IsConnected = false; }
            CheckConnection();
        }

        protected void StartTimer()
        {
            // Polls for changed data every 100 ms.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.Start();
        }

        protected void StartErrorTimer()
        {
            // Allows 5 seconds for the whole load or store handshake, since no step restarts this
            // timer.
            errorTimer.Interval = new TimeSpan(0, 0, 0, 5);
            errorTimer.Start();
        }

        protected void StopTimer()
        {
            dispatcherTimer.Stop();
        }

        protected void StopErrorTimer()
        {
            errorTimer.Stop();
        }

        /// <summary>
        /// Sends at most one changed-data package per tick, and nothing when ScanDataChanged
        /// returns null.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (ActiveDevice != null)
            {
                if (ActiveDevice.IsConnected)
                {
                    byte[] dataPackage = ActiveDevice.ScanDataChanged();
                    if (dataPackage != null)
                    {
                        SendData(PackageType.USB_DATA, dataPackage);
                    }
                }
            }
        }

        /// <summary>
        /// Fires once: it stops itself and clears the handshake flags, so later replies are ignored
        /// until ConnectionInit arms a new handshake. DeviceInitState keeps the step it had reached
        /// until ConnectionInit resets it.
        /// </summary>
        private void ErrorTimer_Tick(object sender, EventArgs e)
        {
            StopErrorTimer();
            DeviceInitProcess = false;
            DeviceLoadProcess = false;
            DeviceStoreProcess = false;
            OnIsActiveDataTransfer(false, false);
            System.Windows.MessageBox.Show("Connection error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion

        #region WNDProc
        /// <summary>
        /// Wraps each window message in a WinForms Message so the HID port can look for device
        /// changes; returning zero and leaving handled false lets WPF process the message as usual.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            System.Windows.Forms.Message m = new System.Windows.Forms.Message();
            m.HWnd = hwnd;
            m.Msg = msg;
            m.WParam = wParam;
            m.LParam = lParam;

            usb.ParseMessages(ref m);

            return IntPtr.Zero;
        }
        #endregion

        #region UpdateWindow
        /// <summary>
        /// Subscribed in DeviceUpdateInit; the dialog raises this event only from its Update
        /// button.
        /// </summary>
        private void UpdateWindow_UpdateData(byte[] data)
        {
            this.UpdateBuff = data;
        }

        /// <summary>
        /// Clears the update state so that later accepts send no more chunks, then tells the user.
        /// </summary>
        private void ErrorUpdate()
        {
            DeviceUpdatingProcess = false;
            UpdateBuff = null;
            ActiveDevice.ProgressValue = 0;
            OnIsActiveDataTransfer(false, false);
            System.Windows.MessageBox.Show("Error while update!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Fires only when 5 seconds pass without an accept, because each accept stops and restarts
        /// this timer.
        /// </summary>
        private void DispatcherUpdateTimer_Tick(object sender, EventArgs e)
        {
            dispatcherUpdateTimer.Stop();
            ErrorUpdate();
        }
        #endregion
    }
}
