/*
 * Holds the editable state of a two-input, four-output amplifier and converts it to and from byte
 * packets for the device. The input channels, the 2×4 matrix, the output channels and input
 * priority each raise change events into ParamChanged. ParamChanged sets IsChanged and so raises
 * AmplifierChanged, except while SetDataChanged is applying device data with _IsDataLoad set. A
 * sender calls ScanDataChanged repeatedly: each call builds the packet for the first pending part
 * in a fixed order and clears that part's flag, and null means nothing is left. Incoming packets
 * go through SetDataChanged, which dispatches by type to a parser that rebuilds presets or
 * replaces the matrix and priority objects. Setter-only command properties save or load channel
 * presets through FileManager, and three bool properties keep exactly one of three screens
 * selected.
 */
using Caliburn.Micro;
using Microsoft.Win32;
using SollaRa.Audio.Components;
using SollaRa.Audio.Components.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelbeRia.Modules
{
    /// <summary>
    /// PropertyChangedBase supplies the NotifyOfPropertyChange calls that the property setters
    /// below use to update bindings.
    /// </summary>
    public class TA604DViewModel : PropertyChangedBase, IAmplifier
    {
        #region PROPERTY
        #region VARIABLE

        /// <summary>
        /// Reads and writes preset files for the Save and Open command setters. One instance serves
        /// all six channels.
        /// </summary>
        FileManager filemanager = new FileManager();
        /// <summary>
        /// Created in each constructor. Its PresetLib is passed to both input channels, and
        /// OutputPresetLib's PresetLib is passed to all four outputs.
        /// </summary>
        PresetDataInput InputPresetLib;
        PresetDataOutput OutputPresetLib;

        private const int MAXPACKETSIZE = 60;
        private const int VERSION_SIZE = 1;
        private const int MODEL_SIZE = 1;
        private const int MODE_SIZE = 1;
        private const int CONFIG_SIZE = 1;
        private const int DELAY_SIZE = 1;
        private const int VOLUME_SIZE = 2;
        /// <summary>
        /// Bytes per EQ band in device packets. An input packet carries five bands (35 bytes) and
        /// an output packet carries four (28 bytes).
        /// </summary>
        private const int EQ_SIZE = 7;

        /// <summary>
        /// Pending-send flag for the amplifier name. ScanDataChanged checks it before anything
        /// else.
        /// </summary>
        private bool _isAmpNameChanged;

        /// <summary>
        /// One flag covers all six channel names, because a single STRINGINFO packet carries every
        /// name, changed or not.
        /// </summary>
        private bool _isChNameChanged;

        /// <summary>
        /// Amplifier-level edited state. It is raised by child parameter events and name edits, and
        /// is exposed through IsChanged and AmplifierChanged.
        /// </summary>
        private bool _isChanged;

        private bool _isCanConnect;
        private bool _IsConnected;
        /// <summary>
        /// True only while SetDataChanged(type, data) runs. ParamChanged and OnNameChanged check it
        /// to keep device data from counting as a user edit.
        /// </summary>
        private bool _IsDataLoad;
        private bool _IsSelected;

        private int _progressValue;

        //Maximum Output Voltage
        private double _maxoutvoltage = 24.5;
        //Maximum Output Power
        private double _maxoutpower = 150;

        /// <summary>
        /// Sent as the model byte of every INFO packet. Only a getter exists, so it keeps this
        /// value.
        /// </summary>
        private ModelType _amp_model = ModelType.CA4_600D;
        /// <summary>
        /// Default until SetDataInfo applies the version byte received from the device.
        /// </summary>
        private int _amp_version = 10;

        /// <summary>
        /// Written into INFO packets as up to 20 ASCII bytes.
        /// </summary>
        private string _amp_name = "Amplifier";

        /// <summary>
        /// Channel names default to short labels that fit within the 9-byte slot that STRINGINFO
        /// packets use.
        /// </summary>
        private string _in1_name = "In1";
        private string _in2_name = "In2";
        private string _out1_name = "Out1";
        private string _out2_name = "Out2";
        private string _out3_name = "Out3";
        private string _out4_name = "Out4";

        private int _index;

        /// <summary>
        /// 0, 1 or 2 for the input, matrix or output screen. The default of 0 matches
        /// _inputSelection starting true.
        /// </summary>
        private int _screenSelection;
        private bool _inputSelection = true;
        private bool _matrixSelection;
        private bool _outputSelection;

        
        /// <summary>
        /// Created only by the constructors and exposed read-only, so the same channel objects stay
        /// in place for the object's lifetime.
        /// </summary>
        private InputChannelViewModel _in1;
        private InputChannelViewModel _in2;

        /// <summary>
        /// Unlike the channels, this can be replaced. SetDataChanged(IMatrix_2x4, ...) swaps in a
        /// new instance built from device data.
        /// </summary>
        private Matrix_2x4ViewModel _sysMatrix;
        
        private OutputChannelViewModel _out1;
        private OutputChannelViewModel _out2;
        private OutputChannelViewModel _out3;
        private OutputChannelViewModel _out4;

        /// <summary>
        /// Also replaced by a new instance whenever a priority packet is received.
        /// </summary>
        private InputPriorityViewModel _inPriority;

        #endregion

        #region GETTER / SETTER

        
        /// <summary>
        /// Fixed rating values with getters only.
        /// </summary>
        public double MaxOutVoltage
        {
            get { return _maxoutvoltage; }
        }
        public double MaxOutPower
        {
            get { return _maxoutpower; }
        }
        public ModelType Amp_Model
        {
            get { return _amp_model; }
        }
        public int Amp_Version
        {
            get { return _amp_version; }
            // SetDataInfo uses this setter so that a version received from the device refreshes
            // bindings.
            set
            {
                _amp_version = value;
                NotifyOfPropertyChange(() => Amp_Version);
            }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; NotifyOfPropertyChange(() => Index); }
        }


        public int ScreenSelection
        {
            get { return _screenSelection; }
            set { _screenSelection = value; NotifyOfPropertyChange(() => ScreenSelection); }
        }
        /// <summary>
        /// Only a false-to-true change calls ScreenSelectionChanged(0), which turns the other two
        /// flags off and sets ScreenSelection.
        /// </summary>
        public bool InputSelection
        {
            get { return _inputSelection; }
            set 
            {
                // The field is still false here, so ScreenSelectionChanged runs before this flag
                // turns on. Clearing the other flags re-enters their setters with false, which
                // skip their own ScreenSelectionChanged call, so there is no recursion.
                if (!_inputSelection) 
                {
                    if (value == true)
                    {
                        ScreenSelectionChanged(0);
                    }
                }
                _inputSelection = value; 
                NotifyOfPropertyChange(() => InputSelection); 
            }
        }
        /// <summary>
        /// Same rule as InputSelection, for screen 1. For example, with Input on, setting this true
        /// clears Input and Output, sets ScreenSelection to 1, and then stores true here.
        /// </summary>
        public bool MatrixSelection
        {
            get { return _matrixSelection; }
            set
            {
                if (!_matrixSelection)
                {
                    if (value == true)
                    {
                        ScreenSelectionChanged(1);
                    }
                }
                _matrixSelection = value;
                NotifyOfPropertyChange(() => MatrixSelection);
            }
        }
        /// <summary>
        /// Same rule as InputSelection, for screen 2.
        /// </summary>
        public bool OutputSelection
        {
            get { return _outputSelection; }
            set
            {
                if (!_outputSelection)
                {
                    if (value == true)
                    {
                        ScreenSelectionChanged(2);
                    }
                }
                _outputSelection = value; 
                NotifyOfPropertyChange(() => OutputSelection); 
            }
        }

        public string Amp_Name
        {
            get { return _amp_name; }
            set
            {
                _amp_name = value;

                // Makes ScanDataChanged send an INFO packet before anything else. SetDataInfo
                // applies received names through this setter and clears the flag again, so a name
                // from the device is not sent back.
                _isAmpNameChanged = true;

                // Also marks the whole amplifier as edited, unless a device load is in progress.
                OnNameChanged();

                NotifyOfPropertyChange(() => Amp_Name);
            }
        }

        /// <summary>
        /// All six channel-name setters raise the shared _isChNameChanged flag. After any one of
        /// them changes, the next STRINGINFO packet resends all six names.
        /// </summary>
        public string In1_Name
        {
            get { return _in1_name; }
            set
            {
                _in1_name = value;

                _isChNameChanged = true;

                OnNameChanged();

                NotifyOfPropertyChange(() => In1_Name);
            }
        }
        public string In2_Name
        {
            get { return _in2_name; }
            set
            {
                _in2_name = value;

                _isChNameChanged = true;

                OnNameChanged();

                NotifyOfPropertyChange(() => In2_Name);
            }
        }
        public string Out1_Name
        {
            get { return _out1_name; }
            set
            {
                _out1_name = value;

                _isChNameChanged = true;

                OnNameChanged();

                NotifyOfPropertyChange(() => Out1_Name);
            }
        }
        public string Out2_Name
        {
            get { return _out2_name; }
            set
            {
                _out2_name = value;

                _isChNameChanged = true;

                OnNameChanged();

                NotifyOfPropertyChange(() => Out2_Name);
            }
        }
        public string Out3_Name
        {
            get { return _out3_name; }
            set
            {
                _out3_name = value;

                _isChNameChanged = true;

                OnNameChanged();

                NotifyOfPropertyChange(() => Out3_Name);
            }
        }
        public string Out4_Name
        {
            get { return _out4_name; }
            set
            {
                _out4_name = value;

                _isChNameChanged = true;

                OnNameChanged();

                NotifyOfPropertyChange(() => Out4_Name);
            }
        }
 
        /// <summary>
        /// Raises AmplifierChanged with the old and new values on every assignment, including when
        /// the value does not change.
        /// </summary>
        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                bool oldvalue = _isChanged;

                _isChanged = value;
                NotifyOfPropertyChange(() => IsChanged);

                OnAmplifierChanged(oldvalue, value);
            }
        }
       
        /// <summary>
        /// This setter only stores the value and notifies. The caller must subscribe ParamChanged
        /// to a new matrix, as SetDataChanged(IMatrix_2x4, ...) does.
        /// </summary>
        public Matrix_2x4ViewModel SysMatrix
        {
            get { return _sysMatrix; }
            set
            {
                _sysMatrix = value;
                NotifyOfPropertyChange(() => SysMatrix);
            }
        }
        /// <summary>
        /// As with SysMatrix, subscribing ParamChanged to a replacement is the caller's job.
        /// </summary>
        public InputPriorityViewModel InPriority
        {
            get { return _inPriority; }
            set
            {
                _inPriority = value;
                NotifyOfPropertyChange(() => InPriority);
            }
        }

        public InputChannelViewModel In1
        {
            get { return _in1; }
        }
        public InputChannelViewModel In2
        {
            get { return _in2; }
        }

        public OutputChannelViewModel Out1
        {
            get { return _out1; }
        }
        public OutputChannelViewModel Out2
        {
            get { return _out2; }
        }
        public OutputChannelViewModel Out3
        {
            get { return _out3; }
        }
        public OutputChannelViewModel Out4
        {
            get { return _out4; }
        }

        /// <summary>
        /// Notifies only on an actual change. IsConnected notifies on every assignment.
        /// </summary>
        public bool IsCanConnect
        {
            get { return _isCanConnect; }
            set
            {
                if (_isCanConnect == value)
                    return;
                _isCanConnect = value;
                NotifyOfPropertyChange(() => IsCanConnect);
            }
        }
        public bool IsConnected
        {
            get 
            { 
                return _IsConnected; 
            }
            set
            {
                _IsConnected = value;
                NotifyOfPropertyChange(() => IsConnected);
            }
        }
        /// <summary>
        /// SelectionChanged is raised before the field is stored. Handlers that read IsSelected
        /// during the event still see the old value.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                OnAmplifierSelectionChanged(IsSelected, value);

                _IsSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        /// <summary>
        /// The equality check avoids redundant notifications when the same progress value is set
        /// repeatedly.
        /// </summary>
        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                if (_progressValue == value)
                    return;
                _progressValue = value;
                NotifyOfPropertyChange(() => ProgressValue);
            }
        }

        /// <summary>
        /// Setter only. Assigning any non-null value saves In1's CustomPreset immediately through
        /// filemanager. The assigned object is not kept, and null does nothing.
        /// </summary>
        public ICommand In1SaveCommand
        {
            set
            {
                if (value != null)
                {
                    filemanager.SerializeInputPreset(_in1.CustomPreset);
                }
            }
        }
        /// <summary>
        /// Same save-on-assign pattern, for In2's CustomPreset.
        /// </summary>
        public ICommand In2SaveCommand
        {
            set
            {
                if (value != null)
                {
                    filemanager.SerializeInputPreset(_in2.CustomPreset);
                }
            }
        }
        /// <summary>
        /// Same save-on-assign pattern, for the output channels' CustomPreset. Output presets use
        /// SerializeOutputPreset.
        /// </summary>
        public ICommand Out1SaveCommand
        {
            set
            {
                if (value != null)
                {
                    filemanager.SerializeOutputPreset(_out1.CustomPreset);
                }
            }
        }
        public ICommand Out2SaveCommand
        {
            set
            {
                if (value != null)
                {
                    filemanager.SerializeOutputPreset(_out2.CustomPreset);
                }
            }
        }
        public ICommand Out3SaveCommand
        {
            set
            {
                if (value != null)
                {
                    filemanager.SerializeOutputPreset(_out3.CustomPreset);
                }
            }
        }
        public ICommand Out4SaveCommand
        {
            set{ 
                if (value != null)
                {
                    filemanager.SerializeOutputPreset(_out4.CustomPreset);
                }
            }
        }

        /// <summary>
        /// Assigning a non-null value loads an input preset through filemanager. A null result
        /// leaves In1's FilePreset as it was.
        /// </summary>
        public ICommand In1OpenCommand
        {
            set
            {
                if (value != null)
                {
                    IInputPreset data = filemanager.DeserializeInputPreset();
                    if(data != null)
                    {
                        _in1.FilePreset = data;
                    }
                }
            }
        }        
        /// <summary>
        /// Same load-on-assign pattern, for In2.
        /// </summary>
        public ICommand In2OpenCommand
        {
            set
            {
                if (value != null)
                {
                    IInputPreset data = filemanager.DeserializeInputPreset();
                    if(data != null)
                    {
                        _in2.FilePreset = data;
                    }
                }
            }
        }
        /// <summary>
        /// Output presets are deserialized with this amplifier passed in, just as output presets
        /// are constructed with it elsewhere. A null result leaves FilePreset unchanged.
        /// </summary>
        public ICommand Out1OpenCommand
        {
            set
            {
                if (value != null)
                {
                    IOutputPreset data = filemanager.DeserializeOutputPreset(this);
                    if(data != null)
                    {
                        _out1.FilePreset = data;
                    }
                }
            }
        }        
        /// <summary>
        /// Same load-on-assign pattern, for Out2, Out3 and Out4 respectively.
        /// </summary>
        public ICommand Out2OpenCommand
        {
            set
            {
                if (value != null)
                {
                    IOutputPreset data = filemanager.DeserializeOutputPreset(this);
                    if(data != null)
                    {
                        _out2.FilePreset = data;
                    }
                }
            }
        }        
        public ICommand Out3OpenCommand
        {
            set
            {
                if (value != null)
                {
                    IOutputPreset data = filemanager.DeserializeOutputPreset(this);
                    if(data != null)
                    {
                        _out3.FilePreset = data;
                    }
                }
            }
        }        
        public ICommand Out4OpenCommand
        {
            set
            {
                if (value != null)
                {
                    IOutputPreset data = filemanager.DeserializeOutputPreset(this);
                    if(data != null)
                    {
                        _out4.FilePreset = data;
                    }
                }
            }
        }



        /// <summary>
        /// Carries the old and new IsChanged values whenever IsChanged is assigned.
        /// </summary>
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> AmplifierChanged;

        /// <summary>
        /// Carries the old and new IsSelected values, raised just before IsSelected changes.
        /// </summary>
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> SelectionChanged;
        #endregion
        #endregion

        #region METHOD
        /// <summary>
        /// Handles EnterCommand for any TextBox: it moves focus to the next element and then clears
        /// keyboard focus. Senders that are not TextBoxes are ignored.
        /// </summary>
        private static void OnEnterCommand(object sender, ExecutedRoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                Keyboard.ClearFocus();

            }
        }

        /// <summary>
        /// Called first by both constructors.
        /// </summary>
        private void InitializeCommands()
        {
            // EnterCommand is static, and so is its class binding for every TextBox: the first
            // instance creates both, and later ones keep them.
            if (EnterCommand != null) { return; }
            EnterCommand = new RoutedCommand("EnterCommand", typeof(TA604DViewModel));
            CommandManager.RegisterClassCommandBinding(typeof(TextBox),
                        new CommandBinding(EnterCommand, OnEnterCommand));

        }

        /// <summary>
        /// Shared by all instances, so views can bind Enter to it no matter which amplifier they
        /// show.
        /// </summary>
        public static RoutedCommand EnterCommand { get; set; }
        #region Constructor
        /// <summary>
        /// Builds an amplifier with default parameters. It creates the children, clears each
        /// child's changed flag, and only then subscribes ParamChanged. Because of that order,
        /// nothing set up here reaches IsChanged.
        /// </summary>
        public TA604DViewModel()
        {
            // Initialize Commands
            InitializeCommands();

            // Initialize Preset Library
            InputPresetLib = new PresetDataInput();
            OutputPresetLib = new PresetDataOutput(this);

            #region 초기값 지정
            // Default priority: off, watching IN1, overrun -6, release 3, trigger and gain 0.
            _inPriority = new InputPriorityViewModel()
            {
                State = PriorityState.PriorityOFF,
                InputChannel = InputChannelType.IN1,
                Trigger = 0,
                Overrun = -6,
                Release = 3,
                Gain = 0
            };

            // SelectedPreset 2 is neither of the values 0 and 1 that the packet parsers map to
            // CustomPreset and FilePreset. CurrentPreset and CustomPreset are separate "Custom"
            // instances.
            _in1 = new InputChannelViewModel()
            {
                Name = "IN1",
                SelectedPreset = 2,
                CurrentPreset = new InputPresetViewModel("Custom"),
                CustomPreset = new InputPresetViewModel("Custom"),
                PresetLib = InputPresetLib.PresetLib,
            };
            _in2 = new InputChannelViewModel()
            {
                Name = "IN2",
                SelectedPreset = 2,
                CurrentPreset = new InputPresetViewModel("Custom"),
                CustomPreset = new InputPresetViewModel("Custom"),
                PresetLib = InputPresetLib.PresetLib,
            };

            // Eight matrix cells in MatrixChannel order, which is also their packet order. All
            // start at gain 0, and cells 0, 2, 5 and 7 start enabled.
            List<IMatrix> iMat = new List<IMatrix>()
            {
                new MatrixViewModel(0, true),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, true),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, true),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, true)
            };
            _sysMatrix = new Matrix_2x4ViewModel();
            _sysMatrix.MatrixChannel = iMat;

            // Each output channel and each of its presets receive this amplifier, and all four
            // share the output preset library. Defaults are delay 0 and limiter 35.
            _out1 = new OutputChannelViewModel(this)
            {
                Name = "OUT1",
                SelectedPreset = 2,
                CurrentPreset = new OutputPresetViewModel("Custom", this),
                CustomPreset = new OutputPresetViewModel("Custom", this),
                PresetLib = OutputPresetLib.PresetLib,
                Delay = 0,
                Limiter = 35
            };
            _out2 = new OutputChannelViewModel(this)
            {
                Name = "OUT2",
                SelectedPreset = 2,
                CurrentPreset = new OutputPresetViewModel("Custom", this),
                CustomPreset = new OutputPresetViewModel("Custom", this),
                PresetLib = OutputPresetLib.PresetLib,
                Delay = 0,
                Limiter = 35
            };
            _out3 = new OutputChannelViewModel(this)
            {
                Name = "OUT3",
                SelectedPreset = 2,
                CurrentPreset = new OutputPresetViewModel("Custom", this),
                CustomPreset = new OutputPresetViewModel("Custom", this),
                PresetLib = OutputPresetLib.PresetLib,
                Delay = 0,
                Limiter = 35
            };
            _out4 = new OutputChannelViewModel(this)
            {
                Name = "OUT4",
                SelectedPreset = 2,
                CurrentPreset = new OutputPresetViewModel("Custom", this),
                CustomPreset = new OutputPresetViewModel("Custom", this),
                PresetLib = OutputPresetLib.PresetLib,
                Delay = 0,
                Limiter = 35
            };
            #endregion

            // 체널 변경 상태
            _in1.IsChanged = false;
            // These resets, together with _in1's above, run before any ParamChanged subscription.
            // Any change event a child raises now is not forwarded to the amplifier.
            _in2.IsChanged = false;

            _sysMatrix.IsChanged = false;

            _out1.IsChanged = false;
            _out2.IsChanged = false;
            _out3.IsChanged = false;
            _out4.IsChanged = false;

            _inPriority.IsChanged = false;

            // 채널에 파라미터 변경 이벤트 등록
            _in1.ChannelChanged += ParamChanged;
            _in2.ChannelChanged += ParamChanged;

            _sysMatrix.MatrixChanged += ParamChanged;

            _out1.ChannelChanged += ParamChanged;
            _out2.ChannelChanged += ParamChanged;
            _out3.ChannelChanged += ParamChanged;
            _out4.ChannelChanged += ParamChanged;

            _inPriority.InputPriorityChanged += ParamChanged;
        }
        /// <summary>
        /// Builds a view model from the values stored in amp. It follows the same order as the
        /// default constructor: create the children, clear their flags, then subscribe.
        /// </summary>
        public TA604DViewModel(TA amp)
        {
            // Note Copy Constructor

            // Command Init
            InitializeCommands();

            // Preset Data Library Init
            InputPresetLib = new PresetDataInput();
            OutputPresetLib = new PresetDataOutput(this);

            #region 초기값 지정
            // Names are written to the fields directly rather than through the setters, so no name
            // flag or IsChanged is raised during construction.
            _amp_name = amp.Amp_Name;

            _in1_name = amp.In1_Name;
            _in2_name = amp.In2_Name;
            _out1_name = amp.Out1_Name;
            _out2_name = amp.Out2_Name;
            _out3_name = amp.Out3_Name;
            _out4_name = amp.Out4_Name;

            // Each stored preset is wrapped in a new InputPresetViewModel, and the channel gets
            // its selected-preset index from amp.
            _in1 = new InputChannelViewModel("IN1", amp.In1.SelectedPreset, new InputPresetViewModel(amp.In1.Preset), InputPresetLib.PresetLib);
            _in2 = new InputChannelViewModel("IN2", amp.In2.SelectedPreset, new InputPresetViewModel(amp.In2.Preset), InputPresetLib.PresetLib);

            List<IMatrix> mtList = new List<IMatrix>();

            // One cell per entry of amp.Matrix, in order. GetDataChanged(IMatrix_2x4) later reads
            // indices 0 to 7, so at least eight entries are expected.
            foreach (Matrix mt in amp.Matrix)
            {
                mtList.Add(new MatrixViewModel(mt.Gain, mt.IsEnable));
            }

            _sysMatrix = new Matrix_2x4ViewModel();
            _sysMatrix.MatrixChannel = mtList;

            // Output channels also take their delay and limiter from amp, and receive this
            // amplifier like their presets do.
            _out1 = new OutputChannelViewModel("OUT1", amp.Out1.SelectedPreset, new OutputPresetViewModel(amp.Out1.Preset, this), OutputPresetLib.PresetLib, amp.Out1.Delay, amp.Out1.Limiter, this);
            _out2 = new OutputChannelViewModel("OUT2", amp.Out2.SelectedPreset, new OutputPresetViewModel(amp.Out2.Preset, this), OutputPresetLib.PresetLib, amp.Out2.Delay, amp.Out2.Limiter, this);
            _out3 = new OutputChannelViewModel("OUT3", amp.Out3.SelectedPreset, new OutputPresetViewModel(amp.Out3.Preset, this), OutputPresetLib.PresetLib, amp.Out3.Delay, amp.Out3.Limiter, this);
            _out4 = new OutputChannelViewModel("OUT4", amp.Out4.SelectedPreset, new OutputPresetViewModel(amp.Out4.Preset, this), OutputPresetLib.PresetLib, amp.Out4.Delay, amp.Out4.Limiter, this);

            _inPriority = new InputPriorityViewModel(amp.InPriority.State, amp.InPriority.InputChannel, amp.InPriority.Trigger, amp.InPriority.Overrun, amp.InPriority.Release, amp.InPriority.Gain);
            #endregion

            // 체널 변경 상태
            _in1.IsChanged = false;
            _in2.IsChanged = false;

            _sysMatrix.IsChanged = false;

            _out1.IsChanged = false;
            _out2.IsChanged = false;
            _out3.IsChanged = false;
            _out4.IsChanged = false;

            _inPriority.IsChanged = false;

            // 채널에 파라미터 변경 이벤트 등록
            _in1.ChannelChanged += ParamChanged;
            _in2.ChannelChanged += ParamChanged;

            _sysMatrix.MatrixChanged += ParamChanged;

            _out1.ChannelChanged += ParamChanged;
            _out2.ChannelChanged += ParamChanged;
            _out3.ChannelChanged += ParamChanged;
            _out4.ChannelChanged += ParamChanged;

            _inPriority.InputPriorityChanged += ParamChanged;
        }
        #endregion
        #region Method

        /// <summary>
        /// Copies the delegate to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null handler.
        /// </summary>
        protected void OnAmplifierChanged(bool oldValue, bool newValue)
        {
            var handler = AmplifierChanged;
            if (handler != null)
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        /// <summary>
        /// IsChanged takes the NewValue of whichever child raised the event, so the most recent
        /// child event decides it. During a device load the event is dropped.
        /// </summary>
        void ParamChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            if (!_IsDataLoad)
            {
                IsChanged = e.NewValue;
            }
        }

        /// <summary>
        /// Like ParamChanged, names applied from the device do not mark the amplifier as edited.
        /// </summary>
        void OnNameChanged()
        {
            // Names applied by SetDataInfo or SetDataStringInfo arrive while _IsDataLoad is true
            // and so do not raise IsChanged.
            if (!_IsDataLoad)
            {
                IsChanged = true;
            }
        }

        protected void OnAmplifierSelectionChanged(bool oldValue, bool newValue)
        {
            var handler = SelectionChanged;
            if (handler != null)
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }
        /// <summary>
        /// 변경사항이 있는 채널의 파라미터 전송 패킷 생성 함수
        /// </summary>
        /// <returns></returns>
        public byte[] ScanDataChanged()
        {

            // Returns at most one packet per call, checking in this order: amp name, channel
            // names, In1, In2, matrix, Out1 to Out4, then priority. Each builder clears the flag
            // it serves, so repeated calls drain the queue. For example, if In2 and Out1 are
            // changed, the first call returns the IN2 packet, the second returns OUT1, and the
            // third returns null.
            if (_isAmpNameChanged)
            {
                return GetDataChanged(AmplifierParamType.INFO);
            }
            else if (_isChNameChanged)
            {
                return GetDataChanged(AmplifierParamType.STRINGINFO);
            }
            else if (In1.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.IN1, In1);
            }
            else if (In2.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.IN2, In2);
            }
            else if (SysMatrix.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.MATRIX, SysMatrix);
            }
            else if (Out1.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.OUT1, Out1);
            }
            else if (Out2.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.OUT2, Out2);
            }
            else if (Out3.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.OUT3, Out3);
            }
            else if (Out4.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.OUT4, Out4);
            }
            else if (InPriority.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.INPUTPRIORITY, InPriority);
            }

            // Null tells the caller that nothing is pending.
            return null;

        }


        /// <summary>
        /// Amplifier 정보를 전송 패킷으로 전환하는 함수
        /// </summary>
        /// <returns></returns>
        public byte[] GetDataChanged(AmplifierParamType type)
        {
            // For any type other than INFO or STRINGINFO, the list stays empty and an empty array
            // is returned.
            List<Byte> data = new List<Byte>();

            if (type == AmplifierParamType.INFO)
            {
                byte[] name = new byte[20];
                // Shorter names are zero-padded to 20 bytes, and a longer one is cut to its first
                // 20 characters. ASCII turns non-ASCII characters into '?'. The packet is type,
                // model, version and name: 23 bytes.
                Encoding.ASCII.GetBytes(Amp_Name, 0, Math.Min(Amp_Name.Length, name.Length), name, 0);

                // INFO layout: type at byte 0, model at 1, version at 2, name at 3 to 22.
                // SetDataInfo reads the same offsets.
                data.Add((byte)type);
                data.Add((byte)Amp_Model);
                data.Add((byte)Amp_Version);
                data.AddRange(name);

                // Without this reset, ScanDataChanged would keep returning the INFO packet on
                // every call.
                _isAmpNameChanged = false;
            }
            else if (type == AmplifierParamType.STRINGINFO)
            {
                // Each channel name gets 9 zero-padded bytes, and one longer than 9 characters is
                // cut to 9. The packet is 1 + 6 × 9 = 55 bytes.
                int len = 9;

                byte[] in1_name = new byte[len];
                byte[] in2_name = new byte[len];
                byte[] out1_name = new byte[len];
                byte[] out2_name = new byte[len];
                byte[] out3_name = new byte[len];
                byte[] out4_name = new byte[len];

                Encoding.ASCII.GetBytes(In1_Name, 0, Math.Min(In1_Name.Length, in1_name.Length), in1_name, 0);
                Encoding.ASCII.GetBytes(In2_Name, 0, Math.Min(In2_Name.Length, in2_name.Length), in2_name, 0);
                Encoding.ASCII.GetBytes(Out1_Name, 0, Math.Min(Out1_Name.Length, out1_name.Length), out1_name, 0);
                Encoding.ASCII.GetBytes(Out2_Name, 0, Math.Min(Out2_Name.Length, out2_name.Length), out2_name, 0);
                Encoding.ASCII.GetBytes(Out3_Name, 0, Math.Min(Out3_Name.Length, out3_name.Length), out3_name, 0);
                Encoding.ASCII.GetBytes(Out4_Name, 0, Math.Min(Out4_Name.Length, out4_name.Length), out4_name, 0);


                // Name slots start at byte 1 and then at every ninth byte (1, 10, 19, 28, 37, 46).
                // SetDataStringInfo reads the same offsets.
                data.Add((byte)type);
                data.AddRange(in1_name);
                data.AddRange(in2_name);
                data.AddRange(out1_name);
                data.AddRange(out2_name);
                data.AddRange(out3_name);
                data.AddRange(out4_name);

                // Clears the single flag that all six name setters share.
                _isChNameChanged = false;
            }



            return data.ToArray();
        }

        /// <summary>
        /// 입력 채널 정보를 전송 패킷으로 전환하는 함수
        /// param)  type : 채널 종류 지정
        /// param)  channel : 변경할 채널 정보
        /// </summary>
        /// <returns></returns>
        public byte[] GetDataChanged(AmplifierParamType type, IInputChannel channel)
        {
            // Input layout: type, selected preset, 20-byte preset name, then EQ1 to EQ5.
            // SetDataChanged(IInputChannel, ...) reads the bands back at 7 bytes each, starting at
            // offset 22.
            List<Byte> data = new List<Byte>();
            byte[] name = new byte[20];

            // The preset name is padded or cut to 20 bytes like the amp name.
            Encoding.ASCII.GetBytes(channel.CurrentPreset.Name, 0, Math.Min(channel.CurrentPreset.Name.Length, name.Length), name, 0);


            data.Add((byte)type);
            // The selected-preset index is truncated to one byte by the cast.
            data.Add((byte)channel.SelectedPreset);
            data.AddRange(name);
            data.AddRange(channel.CurrentPreset.EQ1.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ2.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ3.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ4.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ5.GetDataByte());
            // Clearing the channel's flag is what lets ScanDataChanged move on to the next pending
            // part.
            channel.IsChanged = false;

            return data.ToArray();
        }

        /// <summary>
        /// Matrix 정보를 전송 패킷으로 전환하는 함수
        /// param)  type : 채널 종류 지정
        /// param)  matrix : 변경할 매트릭스 정보
        /// </summary>
        /// <returns></returns>
        public byte[] GetDataChanged(AmplifierParamType type, IMatrix_2x4 matrix)
        {
            // Matrix layout: the type byte followed by the eight cells in MatrixChannel order. The
            // parser reads each cell as 3 bytes starting at offset 1.
            List<Byte> data = new List<Byte>
            {
                (byte)type
            };

            data.AddRange(matrix.MatrixChannel[0].GetDataByte());
            data.AddRange(matrix.MatrixChannel[1].GetDataByte());
            data.AddRange(matrix.MatrixChannel[2].GetDataByte());
            data.AddRange(matrix.MatrixChannel[3].GetDataByte());
            data.AddRange(matrix.MatrixChannel[4].GetDataByte());
            data.AddRange(matrix.MatrixChannel[5].GetDataByte());
            data.AddRange(matrix.MatrixChannel[6].GetDataByte());
            data.AddRange(matrix.MatrixChannel[7].GetDataByte());


            // Clears the matrix flag so the next scan moves on to the outputs.
            matrix.IsChanged = false;

            return data.ToArray();
        }

        /// <summary>
        /// 출력 채널 정보를 전송 패킷으로 전환하는 함수
        /// param)  type : 채널 종류 지정
        /// param)  channel : 변경할 채널 정보
        /// </summary>
        /// <returns></returns>
        public byte[] GetDataChanged(AmplifierParamType type, IOutputChannel channel)
        {
            // Output layout: type, selected preset, 20-byte preset name, the channel's delay and
            // limiter bytes, EQ1 to EQ4, then the preset's own limiter bytes.
            List<Byte> data = new List<Byte>();

            byte[] name = new byte[20];

            Encoding.ASCII.GetBytes(channel.CurrentPreset.Name, 0, Math.Min(channel.CurrentPreset.Name.Length, name.Length), name, 0);


            data.Add((byte)type);
            data.Add((byte)channel.SelectedPreset);
            data.AddRange(name);
            data.AddRange(channel.GetDelayDataByte());
            data.AddRange(channel.GetLimiterDataByte());
            data.AddRange(channel.CurrentPreset.EQ1.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ2.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ3.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ4.GetDataByte());
            data.AddRange(channel.CurrentPreset.Limiter.GetDataByte());

            // Clears the output channel's flag so the next scan moves on.
            channel.IsChanged = false;

            return data.ToArray();
        }

        /// <summary>
        /// Priority 정보를 전송 패킷으로 전환하는 함수
        /// param)  type : 채널 종류 지정
        /// </summary>
        /// <returns></returns>
        public byte[] GetDataChanged(AmplifierParamType type, IInputPriority priority)
        {
            // Priority layout: the type byte followed by the priority's own encoding. The parser
            // reads that encoding as the 10 bytes after the type.
            List<Byte> data = new List<Byte>
            {
                (byte)type
            };

            data.AddRange(priority.GetDataByte());

            priority.IsChanged = false;

            return data.ToArray();
        }

        /// <summary>
        /// 장비에서 받은 데이터를 전환하는 함수
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public void SetDataChanged(AmplifierParamType type, byte[] data)
        {

            // While this is set, ParamChanged ignores child change events, so values applied from
            // the device do not mark the amplifier as edited. OnNameChanged checks it too.
            _IsDataLoad = true;

            // Each parser expects data[0] to be the type byte and reads from offset 1. Types
            // without a case are ignored, apart from the flag being set and cleared.
            switch (type)
            {
                case AmplifierParamType.INFO:
                    SetDataInfo(data); break;
                case AmplifierParamType.STRINGINFO:
                    SetDataStringInfo(data); break;
                case AmplifierParamType.IN1:
                    SetDataChanged(In1, data); break;
                case AmplifierParamType.IN2:
                    SetDataChanged(In2, data); break;
                case AmplifierParamType.MATRIX:
                    SetDataChanged(SysMatrix, data); break;
                case AmplifierParamType.OUT1:
                    SetDataChanged(Out1, data); break;
                case AmplifierParamType.OUT2:
                    SetDataChanged(Out2, data); break;
                case AmplifierParamType.OUT3:
                    SetDataChanged(Out3, data); break;
                case AmplifierParamType.OUT4:
                    SetDataChanged(Out4, data); break;
                case AmplifierParamType.INPUTPRIORITY:
                    SetDataChanged(InPriority, data); break;
            }

            // From here, child events and name edits count as user changes again.
            _IsDataLoad = false;

        }

        /// <summary>
        /// 장비에서 받은 Info 데이터를 전환하는 함수
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public void SetDataInfo(byte[] data)
        {

            // Offset 1 skips the type byte. data must hold at least 23 bytes: model at 1, version
            // at 2, name at 3 to 22.
            int length = 1;

            int version;

            int namelen = 20;

            byte[] name = new byte[namelen];

            // The model byte is read and stepped over, so the version is taken from offset 2.
            int model = data[length]; length++;

            version = data[length]; length++;

            Array.Copy(data, length, name, 0, namelen);
            
            // Goes through the setter, so bindings see the new version.
            Amp_Version = version;
            // Strips the zero padding, and every other NUL as well, not just trailing ones. The
            // setter's flag is cleared, since the device already holds this name.
            Amp_Name = Encoding.ASCII.GetString(name).Replace("\0", "");
            _isAmpNameChanged = false;
        }

        /// <summary>
        /// 장비에서 받은 StringInfo 데이터를 전환하는 함수
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public void SetDataStringInfo(byte[] data)
        {
            // data must hold at least 55 bytes: the type byte plus six 9-byte name slots.
            int length = 1;

            int len = 9;

            byte[] in1_name = new byte[len];
            byte[] in2_name = new byte[len];
            byte[] out1_name = new byte[len];
            byte[] out2_name = new byte[len];
            byte[] out3_name = new byte[len];
            byte[] out4_name = new byte[len];

            Array.Copy(data, length, in1_name, 0, len); length += len;
            Array.Copy(data, length, in2_name, 0, len); length += len;
            Array.Copy(data, length, out1_name, 0, len); length += len;
            Array.Copy(data, length, out2_name, 0, len); length += len;
            Array.Copy(data, length, out3_name, 0, len); length += len;
            Array.Copy(data, length, out4_name, 0, len); length += len;

            // Each setter sets _isChNameChanged, cleared below, since the device holds these names.
            In1_Name = Encoding.ASCII.GetString(in1_name).Replace("\0", "");
            In2_Name = Encoding.ASCII.GetString(in2_name).Replace("\0", "");
            Out1_Name = Encoding.ASCII.GetString(out1_name).Replace("\0", "");
            Out2_Name = Encoding.ASCII.GetString(out2_name).Replace("\0", "");
            Out3_Name = Encoding.ASCII.GetString(out3_name).Replace("\0", "");
            Out4_Name = Encoding.ASCII.GetString(out4_name).Replace("\0", "");
            // Must come after all six setters, because each of them raises the flag again.
            _isChNameChanged = false;

        }

        /// <summary>
        /// 장비에서 받은 입력 채널 데이터를 전환하는 함수
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public void SetDataChanged(IInputChannel channel, byte[] data)
        {
            // The channel shows preset 2 while the update runs. The received selection is applied
            // only after CurrentPreset has been replaced.
            channel.SelectedPreset = 2;

            // Offsets: select at 1, name at 2 to 21, EQ bands at 22, 29, 36, 43 and 50. data must
            // hold at least 57 bytes.
            int length = 1;

            int select;

            int namelen = 20;

            byte[] name = new byte[namelen];
            byte[] eq1 = new byte[EQ_SIZE];
            byte[] eq2 = new byte[EQ_SIZE];
            byte[] eq3 = new byte[EQ_SIZE];
            byte[] eq4 = new byte[EQ_SIZE];
            byte[] eq5 = new byte[EQ_SIZE];


            select = data[length]; length++;

            Array.Copy(data, length, name, 0, namelen); length += namelen;

            Array.Copy(data, length, eq1, 0, EQ_SIZE); length += EQ_SIZE;
            Array.Copy(data, length, eq2, 0, EQ_SIZE); length += EQ_SIZE;
            Array.Copy(data, length, eq3, 0, EQ_SIZE); length += EQ_SIZE;
            Array.Copy(data, length, eq4, 0, EQ_SIZE); length += EQ_SIZE;
            Array.Copy(data, length, eq5, 0, EQ_SIZE); length += EQ_SIZE;


            // A new preset object is built every time, so earlier presets the channel held are not
            // modified.
            InputPresetViewModel preset = new InputPresetViewModel
            {
                Name = Encoding.ASCII.GetString(name).Replace("\0", "")
            };
            preset.EQ1.SetDataByte(eq1);
            preset.EQ2.SetDataByte(eq2);
            preset.EQ3.SetDataByte(eq3);
            preset.EQ4.SetDataByte(eq4);
            preset.EQ5.SetDataByte(eq5);

            // Select 0 also stores it into CustomPreset and 1 into FilePreset. Whatever the
            // select, the received preset becomes the current one.
            if (select == 0)
            {
                channel.CustomPreset = preset;
            }
            else if (select == 1)
            {
                channel.FilePreset = preset;
            }
            channel.CurrentPreset = preset;

            channel.SelectedPreset = select;

            // Resets the flag that the preset and selection setters may have raised, so the
            // received values are not queued to be sent back.
            channel.IsChanged = false;
        }

        /// <summary>
        /// 장비에서 받은 Matrix 데이터를 전환하는 함수
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public void SetDataChanged(IMatrix_2x4 matrix, byte[] data)
        {
            // Eight 3-byte cells start at offsets 1, 4, 7, ... 22. data must hold at least 25
            // bytes.
            int length = 1;

            int len = 3;

            byte[] m1 = new byte[len];
            byte[] m2 = new byte[len];
            byte[] m3 = new byte[len];
            byte[] m4 = new byte[len];
            byte[] m5 = new byte[len];
            byte[] m6 = new byte[len];
            byte[] m7 = new byte[len];
            byte[] m8 = new byte[len];

            Array.Copy(data, length, m1, 0, len); length += len;
            Array.Copy(data, length, m2, 0, len); length += len;
            Array.Copy(data, length, m3, 0, len); length += len;
            Array.Copy(data, length, m4, 0, len); length += len;
            Array.Copy(data, length, m5, 0, len); length += len;
            Array.Copy(data, length, m6, 0, len); length += len;
            Array.Copy(data, length, m7, 0, len); length += len;
            Array.Copy(data, length, m8, 0, len); length += len;

            // Each cell starts at gain 0 and disabled, and is then overwritten by its SetDataByte
            // call.
            List<IMatrix> mList = new List<IMatrix>()
            {
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, false),
                new MatrixViewModel(0, false)
            };

            mList[0].SetDataByte(m1);
            mList[1].SetDataByte(m2);
            mList[2].SetDataByte(m3);
            mList[3].SetDataByte(m4);
            mList[4].SetDataByte(m5);
            mList[5].SetDataByte(m6);
            mList[6].SetDataByte(m7);
            mList[7].SetDataByte(m8);

            // SysMatrix is replaced by a new instance, so ParamChanged is joined to it again.
            SysMatrix = new Matrix_2x4ViewModel(mList);
            // Cleared before the subscription on the next line, so the reset does not reach
            // ParamChanged.
            SysMatrix.IsChanged = false;
            SysMatrix.MatrixChanged += ParamChanged;
        }

        /// <summary>
        /// 장비에서 받은 출력 채널 데이터를 전환하는 함수
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public void SetDataChanged(IOutputChannel channel, byte[] data)
        {
            // As with inputs, the channel shows preset 2 until the received selection is applied
            // at the end.
            channel.SelectedPreset = 2;

            // Offsets: select at 1, name at 2 to 21, delay at 22 and 23, limiter at 24 and 25, EQ
            // bands at 28, 35, 42 and 49, preset limiter at 56 to 59. data must hold at least 60
            // bytes.
            int length = 1;

            int select;

            int namelen = 20;

            int limlen = 4;

            byte[] name = new byte[namelen];
            byte[] eq1 = new byte[EQ_SIZE];
            byte[] eq2 = new byte[EQ_SIZE];
            byte[] eq3 = new byte[EQ_SIZE];
            byte[] eq4 = new byte[EQ_SIZE];
            byte[] lim = new byte[limlen];

            select = data[length]; length++;

            Array.Copy(data, length, name, 0, namelen);
            length += namelen;

            // Big-endian signed 16-bit value, high byte first. For example, 0x01 0xF4 gives 500.
            short del = (short)(data[length] << 8 | data[length + 1]);
            length += 2;

            short limt = (short)(data[length] << 8 | data[length + 1]);
            length += 2;

            //skip-bit
            // These two bytes are stepped over. The EQ offsets that follow depend on this gap of
            // 2.
            length += 2;

            Array.Copy(data, length, eq1, 0, EQ_SIZE);
            length += EQ_SIZE;
            Array.Copy(data, length, eq2, 0, EQ_SIZE);
            length += EQ_SIZE;
            Array.Copy(data, length, eq3, 0, EQ_SIZE);
            length += EQ_SIZE;
            Array.Copy(data, length, eq4, 0, EQ_SIZE);
            length += EQ_SIZE;
            Array.Copy(data, length, lim, 0, limlen);
            length += limlen;

            // "Default" is the constructor's name argument, and the initializer immediately
            // replaces it with the received name.
            OutputPresetViewModel preset = new OutputPresetViewModel("Default", this)
            {
                Name = Encoding.ASCII.GetString(name).Replace("\0", "")
            };
            preset.EQ1.SetDataByte(eq1);
            preset.EQ2.SetDataByte(eq2);
            preset.EQ3.SetDataByte(eq3);
            preset.EQ4.SetDataByte(eq4);
            preset.Limiter.SetDataByte(lim);

            // Delay arrives in hundredths and the limiter in tenths. For example, a raw delay of
            // 500 becomes 5.0 and a raw limiter of 350 becomes 35.0.
            channel.Delay = (double)del / 100;
            channel.Limiter = (double)limt / 10;

            // Select 0 also stores it into CustomPreset and 1 into FilePreset. Whatever the
            // select, the received preset becomes the current one.
            if (select == 0)
            {
                channel.CustomPreset = preset;
            }
            else if (select == 1)
            {
                channel.FilePreset = preset;
            }
            channel.CurrentPreset = preset;

            channel.SelectedPreset = select;

            // Resets the flag that the delay, limiter, preset and selection setters may have
            // raised.
            channel.IsChanged = false;
        }

        /// <summary>
        /// 장비에서 받은 Priority 데이터를 전환하는 함수
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public void SetDataChanged(IInputPriority priority, byte[] data)
        {
            // The 10 setting bytes follow the type byte, so data must hold at least 11 bytes.
            byte[] setting = new byte[10];

            Array.Copy(data, 1, setting, 0, 10);

            // The bytes are decoded into a temporary object, and a fresh InPriority is built from
            // its decoded fields.
            InputPriorityViewModel parsed = new InputPriorityViewModel();
            parsed.SetDataByte(setting);
            // InPriority is replaced by a new instance built from the parsed values, so
            // ParamChanged is joined to it again.
            InPriority = new InputPriorityViewModel(parsed.State, parsed.InputChannel, parsed.Trigger, parsed.Overrun, parsed.Release, parsed.Gain);
            InPriority.InputPriorityChanged += ParamChanged;

        }

        /// <summary>
        /// Clears the two flags that do not belong to the given screen, then records the screen.
        /// Any value other than 0, 1 or 2 returns early and leaves every flag and ScreenSelection
        /// unchanged.
        /// </summary>
        protected void ScreenSelectionChanged(int screen)
        {
            if (screen == 0)
            {
                MatrixSelection = false;
                OutputSelection = false;
            }
            else if (screen == 1)
            {
                InputSelection = false;
                OutputSelection = false;
            }
            else if (screen == 2)
            {
                InputSelection = false;
                MatrixSelection = false;
            }
            else
            {
                return;
            }

            // Set last, after both other flags are off.
            ScreenSelection = screen;
        }

        #endregion
        #endregion

    }
}
