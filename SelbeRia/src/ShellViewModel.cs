/*
 * Hosts a set of amplifier view models in a Caliburn.Micro conductor that keeps one of them
 * active, and binds WPF routed commands for opening and saving projects, adding, removing and
 * saving single amplifiers, and loading, storing and updating the device. The USB connection is
 * built in OnViewLoaded from the window handle, so every handler that touches usb depends on the
 * view having loaded first. Each activation moves the AmplifierChanged subscription to the new
 * item and points the connection at it. Connection events feed IsCanConnect, IsConnected and
 * IsActiveDataTransfer, while IsChanged tracks unsaved edits that are offered for saving on close,
 * open and load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using SollaRa.Audio.Components;
using SelbeRia.Modules;

namespace SelbeRia
{
    /// <summary>
    /// Items holds the amplifier view models and ActiveItem the one shown; ActivateItemAsync adds
    /// an item to Items if it is not there yet, then activates it.
    /// </summary>
    public class ShellViewModel : Conductor<object>.Collection.OneActive
    {
        /// <summary>
        /// ProgramName and ProgramVersion are joined into the window title in OnViewLoaded, giving
        /// "CA-control V2.5".
        /// </summary>
        public const string ProgramName = "CA-control";
        public const string ProgramVersion = "2.5";

        /// <summary>
        /// Stays null until OnViewLoaded runs; its ActiveDevice is set on each activation.
        /// </summary>
        private Connection usb;
        /// <summary>
        /// The only item whose AmplifierChanged is subscribed, so edits made in an inactive item do
        /// not set IsChanged.
        /// </summary>
        private IAmplifier ActiveDevice;
        private FileManager fm = new FileManager();
        #region Properties
        /// <summary>
        /// Set true only through the active device's AmplifierChanged event, and cleared after a
        /// project save, an open, the load prompt or removal of the last item.
        /// </summary>
        private bool _isChanged;
        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                // The equality guard keeps repeated sets from raising PropertyChanged.
                if (_isChanged == value) return;
                _isChanged = value;
                NotifyOfPropertyChange(() => IsChanged);
            }
        }

        /// <summary>
        /// Mirrors the active device's can-connect flag, copied in Connection_ConnectionChanged.
        /// </summary>
        private bool _isCanConnect;
        public bool IsCanConnect
        {
            get { return _isCanConnect; }
            set
            {
                if (_isCanConnect == value) return;
                _isCanConnect = value;
                NotifyOfPropertyChange(() => IsCanConnect);
            }
        }

        /// <summary>
        /// This setter has no equality guard, so it notifies on every set, even when the value is
        /// unchanged.
        /// </summary>
        private bool _isConnected;
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                NotifyOfPropertyChange(() => IsConnected);
            }
        }

        /// <summary>
        /// Follows the connection's IsActiveDataTransfer event.
        /// </summary>
        private bool _isActiveDataTransfer;
        public bool IsActiveDataTransfer
        {
            get { return _isActiveDataTransfer; }
            set
            {
                _isActiveDataTransfer = value;
                NotifyOfPropertyChange(() => IsActiveDataTransfer);
            }
        }

        #endregion

        #region Command
        /// <summary>
        /// The commands are created in InitializeCommands and bound at class level to Button or
        /// ContextMenu, and views reach them through these static references.
        /// </summary>
        public static RoutedCommand OpenCommand { get; set; }
        public static RoutedCommand SaveCommand { get; set; }
        public static RoutedCommand LoadCommand { get; set; }
        public static RoutedCommand StoreCommand { get; set; }
        public static RoutedCommand AddTA604DCommand { get; set; }
        public static RoutedCommand AddTA804DCommand { get; set; }
        public static RoutedCommand AddFileCommand { get; set; }
        public static RoutedCommand RemoveAmplifierCommand { get; set; }
        public static RoutedCommand SaveAmplifierCommand { get; set; }
        public static RoutedCommand UpdateCommand { get; set; }

        #endregion
       
        /// <summary>
        /// Commands are bound before any view exists, and the activation hook makes every later
        /// activation update the device and connection.
        /// </summary>
        public ShellViewModel()
        {
            InitializeCommands();

            ActivationProcessed += ShellViewModel_ActivationProcessed;
        }
        /// <summary>
        /// The previous device is unsubscribed first, so at most one device feeds IsChanged at a
        /// time. This handler calls usb, which exists only after OnViewLoaded.
        /// </summary>
        private void ShellViewModel_ActivationProcessed(object sender, ActivationProcessedEventArgs e)
        {
            if (ActiveDevice != null)
            {
                ActiveDevice.AmplifierChanged -= ActiveDevice_AmplifierChanged;
            }
            // An item of neither view model type leaves ActiveDevice as it was.
            if (e.Item is TA604DViewModel)
            {
                ActiveDevice = e.Item as TA604DViewModel;
            }
            if (e.Item is TA804DViewModel)
            {
                ActiveDevice = e.Item as TA804DViewModel;
            }

            ActiveDevice.AmplifierChanged += ActiveDevice_AmplifierChanged;
            usb.SetActiveDevice(e.Item);
        }

        /// <summary>
        /// Only a true value is copied, so a false from the device never clears IsChanged.
        /// </summary>
        private void ActiveDevice_AmplifierChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            if (e.NewValue)
            {
                IsChanged = e.NewValue;
            }
        }

        #region Class Function

        /// <summary>
        /// Finds the hosting Window, either the view itself or the parent of a FrameworkElement
        /// view, and throws if neither applies.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            Window window = view as Window;

            if (window == null)
            {
                FrameworkElement frameworkElement = view as FrameworkElement;

                if (view is FrameworkElement == false)
                {
                    throw new Exception("View was not present");
                }

                window = frameworkElement.Parent as Window;

                if (window == null)
                {
                    throw new Exception("Window could not be found");
                }
            }
            // WindowInteropHelper gives the native handle of the loaded window, and Connection is
            // built from it.
            IntPtr wih = new System.Windows.Interop.WindowInteropHelper(window).Handle;

            usb = new Connection(wih);

            window.Closing += Window_Closing;
            window.Title = ProgramName + " V" + ProgramVersion;
            // Handlers are attached only after usb exists, because the events belong to this
            // Connection instance.
            usb.IsActiveDataTransfer += Connection_IsActiveDataTransfer;
            usb.ConnectionChanged += Connection_ConnectionChanged;
        }
        /// <summary>
        /// No prompt appears without an active item or without changes. Yes saves every item and
        /// closes, No closes without saving, and Cancel keeps the window open through e.Cancel.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ActiveItem == null) { return; }
            if (IsChanged)
            {
                MessageBoxResult dlgresult = MessageBox.Show("Do you want to save this preset?", "Confirmation" , MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (dlgresult == MessageBoxResult.Yes)
                {
                    // One TA is built per item in Items order, cast to the view model type that
                    // matches its model. Items of any other model are left out of the file.
                    List<object> Presets = new List<object>();

                    foreach (IAmplifier item in Items)
                    {
                        if (item.Amp_Model == ModelType.CA4_600D)
                        {
                            Presets.Add(new TA((TA604DViewModel)item));
                        }
                        if (item.Amp_Model == ModelType.CA4_800D)
                        {
                            Presets.Add(new TA((TA804DViewModel)item));
                        }
                    }

                    fm.SerializeProject(Presets);
                    IsChanged = false;
                }
                else if (dlgresult == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region Command Function

        //Open : Open File
        private void OnOpenCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The save prompt only appears when an item is active and changed. Cancel stops the
            // open, and No goes on and drops the edits.
            List<object> Presets = new List<object>();

            if (ActiveItem != null)
            {
                if (IsChanged)
                {
                    MessageBoxResult dlgresult = MessageBox.Show("Do you want to save this preset?", "Confirmation", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (dlgresult == MessageBoxResult.Yes)
                    {
                        foreach (IAmplifier item in Items)
                        {
                            if (item.Amp_Model == ModelType.CA4_600D)
                            {
                                Presets.Add(new TA((TA604DViewModel)item));
                            }
                            if (item.Amp_Model == ModelType.CA4_800D)
                            {
                                Presets.Add(new TA((TA804DViewModel)item));
                            }
                        }

                        fm.SerializeProject(Presets);
                        IsChanged = false;
                    }
                    else if (dlgresult == MessageBoxResult.Cancel) { return; }
                }
            }

            // The list built for saving is replaced by the presets read back.
            Presets = fm.DeserializeProject();

            // An empty result leaves the current items and IsChanged as they were.
            if (Presets.Count > 0)
            {
                try
                {
                    // The first preset's InPriority decides the path for the whole file. When it
                    // is null, every preset is rebuilt with the default priority; otherwise each
                    // preset is used as read.
                    TA ta = (TA)Presets[0];
                    // Items is cleared before rebuilding, and only then are its changes gone. If a
                    // cast or constructor throws, Items holds only the presets added so far, nothing
                    // is activated, and the file is reported as unsupported.
                    Items.Clear();
                    IsChanged = false;

                    if (ta.InPriority == null)
                    {
                        foreach (TA item in Presets)
                        {
                            // Only the fields listed here are copied into a fresh TA, and any
                            // other field keeps the value that new TA() gives it. InPriority gets
                            // the same fixed default used by AddFile.
                            ta = new TA();
                            ta.Amp_Model = item.Amp_Model;
                            ta.Amp_Version = item.Amp_Version;
                            ta.Amp_Name = item.Amp_Name;
                            ta.In1_Name = item.In1_Name;
                            ta.In2_Name = item.In2_Name;
                            ta.Out1_Name = item.Out1_Name;
                            ta.Out2_Name = item.Out2_Name;
                            ta.Out3_Name = item.Out3_Name;
                            ta.Out4_Name = item.Out4_Name;
                            ta.In1 = item.In1;
                            ta.In2 = item.In2;
                            ta.Matrix = item.Matrix;
                            ta.Out1 = item.Out1;
                            ta.Out2 = item.Out2;
                            ta.Out3 = item.Out3;
                            ta.Out4 = item.Out4;
                            ta.InPriority = new InputPriority(PriorityState.PriorityOFF, InputChannelType.IN1, 0, -6, 3, 0);

                            if (item.Amp_Model == ModelType.CA4_600D)
                                Items.Add(new TA604DViewModel(ta));
                            if (item.Amp_Model == ModelType.CA4_800D)
                                Items.Add(new TA804DViewModel(ta));
                        }
                    }
                    else
                    {
                        foreach (TA item in Presets)
                        {
                            // A preset whose model is neither of the two adds no item.
                            if (item.Amp_Model == ModelType.CA4_600D)
                                Items.Add(new TA604DViewModel(item));
                            if (item.Amp_Model == ModelType.CA4_800D)
                                Items.Add(new TA804DViewModel(item));
                        }
                    }
                   
                    // Activating the first item runs ShellViewModel_ActivationProcessed, which
                    // sets ActiveDevice and the connection's device. If no preset had a known
                    // model, Items is empty, Items[0] throws, and the catch reports the file as
                    // unsupported.
                    ActivateItemAsync(Items[0]);
                }
                catch
                {
                    MessageBox.Show("Unsupported file!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        //Save
        private void OnSaveCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Writes every item, whether or not IsChanged is set, and then clears the flag.
            List<object> Presets = new List<object>();

            foreach (IAmplifier item in Items)
            {
                if (item.Amp_Model == ModelType.CA4_600D)
                {
                    Presets.Add(new TA((TA604DViewModel)item));
                }
                if (item.Amp_Model == ModelType.CA4_800D)
                {
                    Presets.Add(new TA((TA804DViewModel)item));
                }
            }

            fm.SerializeProject(Presets);
            IsChanged = false;
        }

        //Load
        private void OnLoadCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Load does nothing while the active device is connected. Otherwise all items are
            // marked disconnected before the connection is rebuilt and the load starts.
            // usb.ActiveDevice must already be set by an activation. Unsaved changes are offered
            // for saving first, as Open does before it replaces the project.
            if (!usb.ActiveDevice.IsConnected)
            {
                // MessageBoxLoad offers only Yes and No, so the load always goes on afterwards.
                if (IsChanged) { MessageBoxLoad(); }
                foreach (IAmplifier item in Items)
                {
                    item.IsConnected = false;
                }
                // The connection is reinitialized before the load sequence starts.
                usb.ConnectionInit();
                usb.DeviceLoadInit();
            }
        }

        //Store
        private void OnStoreCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // With the active device connected, a store command with no parameter is sent
            // directly. Otherwise all items are marked disconnected, the connection is rebuilt and
            // a store sequence starts. usb.ActiveDevice must already be set by an activation.
            if (usb.ActiveDevice.IsConnected)
            {
                usb.SendCommand(CommandType.CMD_STORE_DATA, AmplifierParamType.NO);
            }
            else
            {
                foreach (IAmplifier item in Items)
                {
                    item.IsConnected = false;
                }
                usb.ConnectionInit();
                usb.DeviceStoreInit();
            }
        }

        private void CanOnAddTA302DCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// The add commands are always enabled, and only the sender check in each handler limits
        /// them.
        /// </summary>
        private void CanOnAddTA604DCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CanOnAddTA804DCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Runs only when raised from a ContextMenu. The new default view model is added to Items
        /// and becomes active, which triggers the activation handler.
        /// </summary>
        private void OnAddTA604DCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(sender is System.Windows.Controls.ContextMenu)) { return; }

            ActivateItemAsync(new TA604DViewModel());
        }
        private void OnAddTA804DCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(sender is System.Windows.Controls.ContextMenu)) { return; }

            ActivateItemAsync(new TA804DViewModel());
        }
        private void CanOnAddFileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Reads one amplifier, fills in a missing InPriority with the same default Open uses, and
        /// adds it only if its model is one of the two types.
        /// </summary>
        private void OnAddFileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(sender is System.Windows.Controls.ContextMenu)) { return; }

            TA ta = fm.DeserializeAmplifier() as TA;

            // A null result means no amplifier was read, and the project is left unchanged.
            if (ta == null) { return; }
            if (ta.InPriority == null)
            {
                ta.InPriority = new InputPriority(PriorityState.PriorityOFF, InputChannelType.IN1, 0, -6, 3, 0);
            }

            if (ta.Amp_Model == ModelType.CA4_600D)
                ActivateItemAsync(new TA604DViewModel(ta));
            if (ta.Amp_Model == ModelType.CA4_800D)
                ActivateItemAsync(new TA804DViewModel(ta));
        }

        /// <summary>
        /// The button's DataContext is the amplifier's view model. Deactivating it with close set
        /// to true removes it from Items. The count check also runs when the answer is No, and once
        /// Items is empty both flags are cleared.
        /// </summary>
        private void OnRemoveAmplifierCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var btn = sender as System.Windows.Controls.Button;
            if (btn == null) return;

            if (MessageBox.Show("Do you want to delete the selected device?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DeactivateItemAsync(Items[Items.IndexOf(btn.DataContext)], close: true);
                Items.Refresh();
            }
            if (Items.Count == 0)
            {
                IsChanged = false;
                IsCanConnect = false;
            }
        }
        /// <summary>
        /// The item is found again by the button's DataContext, and one TA of its model is written
        /// as a single-amplifier file. Other models write nothing.
        /// </summary>
        private void OnSaveAmplifierCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var btn = sender as System.Windows.Controls.Button;
            if (btn == null) return;

            IAmplifier amp = (IAmplifier)Items[Items.IndexOf(btn.DataContext)];
            if (amp.Amp_Model == ModelType.CA4_600D)
            {
                fm.SerializeAmplifier(new TA((TA604DViewModel)Items[Items.IndexOf(btn.DataContext)]));
            }
            if (amp.Amp_Model == ModelType.CA4_800D)
            {
                fm.SerializeAmplifier(new TA((TA804DViewModel)Items[Items.IndexOf(btn.DataContext)]));
            }
        }

        /// <summary>
        /// Starts the update through the connection, without asking the user first and without
        /// checking the connection.
        /// </summary>
        private void OnUpdateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            usb.DeviceUpdateInit();
        }
        #endregion

        #region Event
        /// <summary>
        /// Every item's IsCanConnect is cleared, and only the active device gets the event's value,
        /// which the shell then mirrors. For example, a true value with two items leaves the active
        /// one able to connect and the other not. When the underlying USB link reports it is not
        /// ready, all items and the shell are marked disconnected.
        /// </summary>
        void Connection_ConnectionChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            Connection conn = sender as Connection;
            if (conn == null) return;

            foreach (IAmplifier item in Items)
            {
                item.IsCanConnect = false;
            }
            if (ActiveItem != null)
            {
                conn.ActiveDevice.IsCanConnect = e.NewValue;
                IsCanConnect = conn.ActiveDevice.IsCanConnect;
                IsConnected = conn.ActiveDevice.IsConnected;
            }
            if (!usb.usb.Ready())
            {
                foreach (IAmplifier item in Items)
                {
                    item.IsConnected = false;
                }
                IsConnected = false;
            }
        }

        /// <summary>
        /// Forwards the connection's transfer state so the view can reflect an active transfer.
        /// </summary>
        void Connection_IsActiveDataTransfer(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            IsActiveDataTransfer = e.NewValue;
        }
        #endregion

        /// <summary>
        /// Offers only Yes and No before a load. Yes saves all items as a project. IsChanged is
        /// cleared in both cases, so after No the unsaved edits are no longer tracked.
        /// </summary>
        private void MessageBoxLoad()
        {
            if (MessageBox.Show("Do you want to save this project?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                List<object> Presets = new List<object>();

                foreach (IAmplifier item in Items)
                {
                    if (item.Amp_Model == ModelType.CA4_600D)
                    {
                        Presets.Add(new TA((TA604DViewModel)item));
                    }
                    if (item.Amp_Model == ModelType.CA4_800D)
                    {
                        Presets.Add(new TA((TA804DViewModel)item));
                    }
                }

                fm.SerializeProject(Presets);
            }
            IsChanged = false;
        }
        /// <summary>
        /// Each command is created with this type as owner and then bound at class level. File,
        /// toolbar, remove, save-amplifier and update commands go on Button, and the add commands
        /// go on ContextMenu. The handlers are instance methods, so the bindings reach this view
        /// model.
        /// </summary>
        private void InitializeCommands()
        {
            // Create Command
            OpenCommand = new RoutedCommand("OpenCommand", typeof(ShellViewModel));
            SaveCommand = new RoutedCommand("SaveCommand", typeof(ShellViewModel));
            LoadCommand = new RoutedCommand("LoadCommand", typeof(ShellViewModel));
            StoreCommand = new RoutedCommand("StoreCommand", typeof(ShellViewModel));
            AddTA604DCommand = new RoutedCommand("AddTA604DCommand", typeof(ShellViewModel));
            AddTA804DCommand = new RoutedCommand("AddTA804DCommand", typeof(ShellViewModel));
            AddFileCommand = new RoutedCommand("AddFileCommand", typeof(ShellViewModel));
            RemoveAmplifierCommand = new RoutedCommand("RemoveAmplifierCommand", typeof(ShellViewModel));
            SaveAmplifierCommand = new RoutedCommand("SaveAmplifierCommand", typeof(ShellViewModel));
            UpdateCommand = new RoutedCommand("UpdateCommand", typeof(ShellViewModel));

            //File Command
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.Button),
                new CommandBinding(OpenCommand, OnOpenCommand));
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.Button),
                new CommandBinding(SaveCommand, OnSaveCommand));

            //Toolbar
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.Button),
                new CommandBinding(LoadCommand, OnLoadCommand));
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.Button),
                new CommandBinding(StoreCommand, OnStoreCommand));

            // Only the ContextMenu bindings supply CanExecute handlers, and each of those handlers
            // always returns true.
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.ContextMenu),
                new CommandBinding(AddTA604DCommand, OnAddTA604DCommand, CanOnAddTA604DCommand));
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.ContextMenu),
                new CommandBinding(AddTA804DCommand, OnAddTA804DCommand, CanOnAddTA804DCommand));
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.ContextMenu),
                new CommandBinding(AddFileCommand, OnAddFileCommand, CanOnAddFileCommand));

            // Remove and save-amplifier read the amplifier from the sending Button's DataContext,
            // so they must be raised by a Button bound to an item.
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.Button), 
                new CommandBinding(RemoveAmplifierCommand, OnRemoveAmplifierCommand));
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.Button),
                new CommandBinding(SaveAmplifierCommand, OnSaveAmplifierCommand));

            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Controls.Button), 
                new CommandBinding(UpdateCommand, OnUpdateCommand));
        }
    }
}
