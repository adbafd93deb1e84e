/*
 * Keeps the editable state of one amplifier (two inputs, eight matrix entries, four outputs and an
 * input-priority block) and turns it into byte packets and back. Edits arrive through the child
 * view models' change events and the name setters, which set IsChanged and per-area flags.
 * ScanDataChanged returns one packet per call for the first pending area and clears that area's
 * flag, so calling it until it returns null sends every pending edit. Replies go through
 * SetDataChanged, which holds _IsDataLoad true while it runs so applied values mark nothing
 * changed. Preset files are saved and opened by assigning the write-only command properties, and
 * the three selection flags act as one choice of screen.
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
    /// Caliburn.Micro's PropertyChangedBase supplies NotifyOfPropertyChange. AmplifierChanged and
    /// SelectionChanged pass the old and new values of IsChanged and IsSelected to listeners
    /// outside the class.
    /// </summary>
    public class TA804DViewModel : PropertyChangedBase, IAmplifier
    {
        /// <summary>
        /// Preset sources for the channels. The input library is handed to both input channels, and
        /// the output library, built with this amplifier, is handed to all four outputs.
        /// </summary>
        private PresetDataInput InputPresetLib;
        private PresetDataOutput OutputPresetLib;
        /// <summary>
        /// Reads and writes the preset files used by the Save and Open command properties.
        /// </summary>
        private FileManager filemanager = new FileManager();

        #region Constant Variable
        /// <summary>
        /// The output-channel reply parsed by SetDataChanged(IOutputChannel, byte[]) spans
        /// 1+1+20+2+2+2+4×7+4 = 60 bytes, the same as this value.
        /// </summary>
        private const int MAXPACKETSIZE = 60;

        private const int VERSION_SIZE = 1;
        private const int MODEL_SIZE = 1;
        private const int MODE_SIZE = 1;
        private const int CONFIG_SIZE = 1;

        private const int DELAY_SIZE = 1;
        private const int VOLUME_SIZE = 2;
        /// <summary>
        /// Byte length of one EQ band in the replies: 1+2+2+2 = 7. Five bands make 35 bytes of an
        /// input reply, and four bands make 28 bytes of an output reply.
        /// </summary>
        private const int EQ_SIZE = 1+2+2+2;
        #endregion

        #region Public Variable
        /// <summary>
        /// Read-only values with no setter and no other assignment in this class.
        /// </summary>
        private double _maxoutvoltage = 28.3;
        private double _maxoutpower = 200.0;

        /// <summary>
        /// Has no setter, so it stays at this value. GetDataChanged(INFO) sends it as one byte.
        /// </summary>
        private ModelType _amp_model = ModelType.CA4_800D;
        /// <summary>
        /// Sent as one byte in the INFO packet, so only the low eight bits reach the device: 10
        /// goes out as 0x0A.
        /// </summary>
        private int _amp_version = 10;
        /// <summary>
        /// The amplifier name goes out as 20 ASCII bytes in the INFO packet. Each channel name
        /// below goes out as 9 bytes in the STRINGINFO packet.
        /// </summary>
        private string _amp_name = "Amplifier";
        private string _in1_name = "In1";
        private string _in2_name = "In2";
        private string _out1_name = "Out1";
        private string _out2_name = "Out2";
        private string _out3_name = "Out3";
        private string _out4_name = "Out4";

        /// <summary>
        /// Set by the name setters and cleared when the matching packet is built or a reply is
        /// applied. ScanDataChanged checks these two flags before any channel.
        /// </summary>
        private bool _isAmpNameChanged;
        private bool _isChNameChanged;
        /// <summary>
        /// Backing field of IsChanged. ScanDataChanged does not read it; it only drives
        /// AmplifierChanged.
        /// </summary>
        private bool _isChanged;

        private bool _isCanConnect = false;
        private bool _IsConnected = false;
        /// <summary>
        /// True only while SetDataChanged applies a reply. While it is true, ParamChanged and
        /// OnNameChanged leave IsChanged alone.
        /// </summary>
        private bool _IsDataLoad = false;
        private bool _IsSelected = false;
        private int _progressValue;

        private int _index = 0;
        /// <summary>
        /// 0 is the input screen, 1 the matrix and 2 the output screen. ScreenSelectionChanged
        /// keeps this value in step with the three flags below.
        /// </summary>
        private int _screenSelection = 0;
        /// <summary>
        /// Only the input flag starts true, matching ScreenSelection 0.
        /// </summary>
        private bool _inputSelection = true;
        private bool _matrixSelection = false;
        private bool _outputSelection = false;

        /// <summary>
        /// Child view models created in the constructors. Their change events are routed to
        /// ParamChanged.
        /// </summary>
        private InputChannelViewModel _in1;
        private InputChannelViewModel _in2;
        private Matrix_2x4ViewModel _sysMatrix;
        private OutputChannelViewModel _out1;
        private OutputChannelViewModel _out2;
        private OutputChannelViewModel _out3;
        private OutputChannelViewModel _out4;
        private InputPriorityViewModel _inPriority;

        public double MaxOutVoltage
        {
            get
            {
                return _maxoutvoltage;
            }
        }
        public double MaxOutPower
        {
            get
            {
                return _maxoutpower;
            }
        }
        public ModelType Amp_Model
        {
            get
            {
                return _amp_model;
            }
        }
        public int Amp_Version
        {
            get
            {
                return _amp_version;
            }

            set
            {
                _amp_version = value;
                NotifyOfPropertyChange(() => Amp_Version);
            }
        }
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                NotifyOfPropertyChange(() => Index);
            }
        }
        /// <summary>
        /// Setting this directly does not update the three selection flags. Only those flags'
        /// setters go through ScreenSelectionChanged.
        /// </summary>
        public int ScreenSelection
        {
            get
            {
                return _screenSelection;
            }

            set
            {
                _screenSelection = value;
                NotifyOfPropertyChange(() => ScreenSelection);
            }
        }
        public bool InputSelection
        {
            get
            {
                return _inputSelection;
            }

            // Only a change from false to true calls ScreenSelectionChanged(0), which sets the
            // other two flags false. Those false assignments do not call back, since only a move
            // to true does, so the chain stops after one level. Setting true when the flag is
            // already true only notifies.
            set
            {
                if(_inputSelection == false)
                {
                    if(value == true)
                    {
                        ScreenSelectionChanged(0);
                    }
                }

                _inputSelection = value;
                NotifyOfPropertyChange(() => InputSelection);
            }
        }
        public bool MatrixSelection
        {
            get
            {
                return _matrixSelection;
            }

            // Same rule as InputSelection, for screen 1.
            set
            {
                if (_matrixSelection == false)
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
        public bool OutputSelection
        {
            get
            {
                return _outputSelection;
            }

            // Same rule as InputSelection, for screen 2.
            set
            {
                if (_outputSelection == false)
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
            get
            {
                return _amp_name;
            }
            // Every assignment, even of the same text, flags the name for the INFO packet.
            // SetDataInfo clears the flag again after it assigns a received name.
            set
            {
                _amp_name = value;
                _isAmpNameChanged = true;
                OnNameChanged();

                NotifyOfPropertyChange(() => Amp_Name);
            }
        }
        public string In1_Name
        {
            get
            {
                return _in1_name;
            }

            // Any channel-name edit sets one shared flag, so ScanDataChanged sends all six names
            // together in one STRINGINFO packet.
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
            get
            {
                return _in2_name;
            }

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
            get
            {
                return _out1_name;
            }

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
            get
            {
                return _out2_name;
            }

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
            get
            {
                return _out3_name;
            }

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
            get
            {
                return _out4_name;
            }
            set
            {
                _out4_name = value;
                _isChNameChanged = true;
                OnNameChanged();

                NotifyOfPropertyChange(() => Out4_Name);
            }
        }

        public bool IsChanged
        {
            get
            {
                return _isChanged;
            }
            // AmplifierChanged fires on every assignment, with the previous and the new value,
            // even when the two are equal.
            set
            {
                bool oldValue = this._isChanged;

                _isChanged = value;
                NotifyOfPropertyChange(() => IsChanged);
                OnAmplifierChanged(oldValue, value);
            }

        }
        public Matrix_2x4ViewModel SysMatrix
        {
            get
            {
                return _sysMatrix;
            }
            // Replacing the matrix here does not attach ParamChanged. SetDataChanged(IMatrix_2x4,
            // byte[]) attaches it after assigning.
            set
            {
                _sysMatrix = value;
                NotifyOfPropertyChange(() => SysMatrix);

            }
        }
        public InputPriorityViewModel InPriority
        {
            get
            {
                return _inPriority;
            }
            // As with SysMatrix, the setter attaches no handler. SetDataChanged(IInputPriority,
            // byte[]) attaches ParamChanged to the new instance itself.
            set
            {
                _inPriority = value;
                NotifyOfPropertyChange(() => InPriority);
            }
        }
        public InputChannelViewModel In1
        {
            get
            {
                return _in1;
            }
        }
        public InputChannelViewModel In2
        {
            get
            {
                return _in2;
            }
        }
        public OutputChannelViewModel Out1
        {
            get
            {
                return _out1;
            }
        }
        public OutputChannelViewModel Out2
        {
            get
            {
                return _out2;
            }

        }
        public OutputChannelViewModel Out3
        {
            get
            {
                return _out3;
            }

        }
        public OutputChannelViewModel Out4
        {
            get
            {
                return _out4;
            }

        }
        public bool IsCanConnect
        {
            get
            {
                return _isCanConnect;
            }
            // Equal values return early, so no notification is raised. IsConnected has no such
            // check.
            set
            {
                if (_isCanConnect == value)
                {
                    return;
                }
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
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }

            // SelectionChanged fires before the field changes, with the current IsSelected as the
            // old value. Listeners that read IsSelected during the event still see the old state.
            // The event fires even when the value is unchanged.
            set
            {
                OnAmplifierSelectionChanged(IsSelected, value);

                this._IsSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }
        public int ProgressValue
        {
            get
            {
                return _progressValue;
            }

            set
            {
                if (_progressValue == value)
                {
                    return;
                }
                _progressValue = value;
                NotifyOfPropertyChange(() => ProgressValue);
            }
        }
        #endregion

        #region AmplifierViewModel

        /// <summary>
        /// Builds an amplifier with default settings. Both inputs and all outputs start on preset
        /// index 2 with fresh Custom presets, and outputs start with zero delay and limiter 35.
        /// InitializeCommands runs first so the Enter binding exists before any view uses it.
        /// </summary>
        public TA804DViewModel()
        {
            InitializeCommands();
            InputPresetLib = new PresetDataInput();
            OutputPresetLib = new PresetDataOutput(this);

            _inPriority = new InputPriorityViewModel()
            {
                State = PriorityState.PriorityOFF,
                InputChannel = InputChannelType.IN1,
                Trigger = 0.0,
                Overrun = -6.0,
                Release = 3.0,
                Gain = 0.0
            };

            _in1 = new InputChannelViewModel()
            {
                Name = "IN1",
                SelectedPreset = 2,
                CurrentPreset = new InputPresetViewModel("Custom"),
                CustomPreset = new InputPresetViewModel("Custom"),
                PresetLib = InputPresetLib.PresetLib
            };
            _in2 = new InputChannelViewModel()
            {
                Name = "IN2",
                SelectedPreset = 2,
                CurrentPreset = new InputPresetViewModel("Custom"),
                CustomPreset = new InputPresetViewModel("Custom"),
                PresetLib = InputPresetLib.PresetLib
            };
            // Eight matrix entries, all at gain 0.0, with entries 0, 2, 5 and 7 enabled.
            // GetDataChanged sends them in this list order.
            List<IMatrix> _matrix = new List<IMatrix>()
            {
                new MatrixViewModel(0.0,true),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,true),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,true),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,true),
            };
            _sysMatrix = new Matrix_2x4ViewModel();
            _sysMatrix.MatrixChannel = _matrix;
            _out1 = new OutputChannelViewModel(this)
            {
                Name = "OUT1",
                SelectedPreset = 2,
                CurrentPreset = new OutputPresetViewModel("Custom", this),
                CustomPreset = new OutputPresetViewModel("Custom", this),
                PresetLib = OutputPresetLib.PresetLib,
                Delay = 0.0,
                Limiter = 35
            };
            _out2 = new OutputChannelViewModel(this)
            {
                Name = "OUT2",
                SelectedPreset = 2,
                CurrentPreset = new OutputPresetViewModel("Custom", this),
                CustomPreset = new OutputPresetViewModel("Custom", this),
                PresetLib = OutputPresetLib.PresetLib,
                Delay = 0.0,
                Limiter = 35
            };
            _out3 = new OutputChannelViewModel(this)
            {
                Name = "OUT3",
                SelectedPreset = 2,
                CurrentPreset = new OutputPresetViewModel("Custom", this),
                CustomPreset = new OutputPresetViewModel("Custom", this),
                PresetLib = OutputPresetLib.PresetLib,
                Delay = 0.00,
                Limiter = 35
            };
            _out4 = new OutputChannelViewModel(this)
            {
                Name = "OUT4",
                SelectedPreset = 2,
                CurrentPreset = new OutputPresetViewModel("Custom", this),
                CustomPreset = new OutputPresetViewModel("Custom", this),
                PresetLib = OutputPresetLib.PresetLib,
                Delay = 0.0,
                Limiter = 35
            };

            // The flags are cleared before the handlers below are attached, so the clearing cannot
            // reach ParamChanged and the new amplifier starts with IsChanged false.
            _in1.IsChanged = false;
            _in2.IsChanged = false;
            _sysMatrix.IsChanged = false;
            _out1.IsChanged = false;
            _out2.IsChanged = false;
            _out3.IsChanged = false;
            _out4.IsChanged = false;
            _inPriority.IsChanged = false;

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
        /// Rebuilds an amplifier from a stored TA object. Names are written to the fields, not
        /// through the setters, so no name flag is set and nothing is queued for sending.
        /// </summary>
        public TA804DViewModel(TA amp)
        {
            InitializeCommands();
            InputPresetLib = new PresetDataInput();
            OutputPresetLib = new PresetDataOutput(this);

            this._amp_name = amp.Amp_Name;
            this._in1_name = amp.In1_Name;
            this._in2_name = amp.In2_Name;
            this._out1_name = amp.Out1_Name;
            this._out2_name = amp.Out2_Name;
            this._out3_name = amp.Out3_Name;
            this._out4_name = amp.Out4_Name;

            _in1 = new InputChannelViewModel(
                  "IN1",
                  amp.In1.SelectedPreset,
                  new InputPresetViewModel(amp.In1.Preset),
                  InputPresetLib.PresetLib
                );
            _in2 = new InputChannelViewModel(
                  "IN2",
                  amp.In2.SelectedPreset,
                  new InputPresetViewModel(amp.In2.Preset),
                  InputPresetLib.PresetLib
                );

            // Entries keep the order of amp.Matrix. The matrix GetDataChanged reads indexes 0 to
            // 7, so a later send needs amp.Matrix to hold at least eight entries.
            List<IMatrix> matrix = new List<IMatrix>();

            foreach (var m in amp.Matrix)
            {
                matrix.Add(new MatrixViewModel(m.Gain, m.IsEnable));
            }
            _sysMatrix = new Matrix_2x4ViewModel();
            _sysMatrix.MatrixChannel = matrix;
            // Output channels take delay and limiter directly from the stored amp, alongside its
            // preset and preset index.
            _out1 = new OutputChannelViewModel(
                    "OUT1",
                    amp.Out1.SelectedPreset,
                    new OutputPresetViewModel(amp.Out1.Preset, this),
                    OutputPresetLib.PresetLib,
                    amp.Out1.Delay,
                    amp.Out1.Limiter,
                    this
                );
            _out2 = new OutputChannelViewModel(
                    "OUT2",
                    amp.Out2.SelectedPreset,
                    new OutputPresetViewModel(amp.Out2.Preset, this),
                    OutputPresetLib.PresetLib,
                    amp.Out2.Delay,
                    amp.Out2.Limiter,
                    this
                );
            _out3 = new OutputChannelViewModel(
                    "OUT3",
                    amp.Out3.SelectedPreset,
                    new OutputPresetViewModel(amp.Out3.Preset, this),
                    OutputPresetLib.PresetLib,
                    amp.Out3.Delay,
                    amp.Out3.Limiter,
                    this
                );
            _out4 = new OutputChannelViewModel(
                    "OUT4",
                    amp.Out4.SelectedPreset,
                    new OutputPresetViewModel(amp.Out4.Preset, this),
                    OutputPresetLib.PresetLib,
                    amp.Out4.Delay,
                    amp.Out4.Limiter,
                    this
                );
            // The input priority is copied field by field from amp.InPriority into a new view
            // model.
            _inPriority = new InputPriorityViewModel(
                    amp.InPriority.State,
                    amp.InPriority.InputChannel,
                    amp.InPriority.Trigger,
                    amp.InPriority.Overrun,
                    amp.InPriority.Release,
                    amp.InPriority.Gain
                );

            _in1.IsChanged = false;
            _in2.IsChanged = false;
            _sysMatrix.IsChanged = false;
            _out1.IsChanged = false;
            _out2.IsChanged = false;
            _out3.IsChanged = false;
            _out4.IsChanged = false;
            _inPriority.IsChanged = false;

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

        #region UiCommand
        /// <summary>
        /// These properties only have setters. Binding or assigning any non-null value runs the
        /// action at once, and the value itself is not kept. Saving always writes the channel's
        /// CustomPreset, whatever preset is current.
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
            set
            {
                if (value != null)
                {
                    filemanager.SerializeOutputPreset(_out4.CustomPreset);
                }
            }
        }
        public ICommand In1OpenCommand
        {
            set
            {
                if (value != null)
                {
                    // A null result leaves FilePreset unchanged; otherwise the loaded preset
                    // replaces it.
                    IInputPreset preset = filemanager.DeserializeInputPreset();
                    if (preset != null)
                    {
                        _in1.FilePreset = preset;
                    }
                }
            }
        }
        public ICommand In2OpenCommand
        {
            set
            {
                if (value != null)
                {
                    IInputPreset preset = filemanager.DeserializeInputPreset();
                    if (preset != null)
                    {
                        _in2.FilePreset = preset;
                    }
                }
            }
        }
        public ICommand Out1OpenCommand
        {
            set
            {
                if (value != null)
                {
                    // The output reader is given this amplifier, as the output presets built in
                    // the constructors are.
                    IOutputPreset preset = filemanager.DeserializeOutputPreset(this);
                    if (preset != null)
                    {
                        _out1.FilePreset = preset;
                    }
                }
            }
        }
        public ICommand Out2OpenCommand
        {
            set
            {
                if (value != null)
                {
                    IOutputPreset preset = filemanager.DeserializeOutputPreset(this);
                    if (preset != null)
                    {
                        _out2.FilePreset = preset;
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
                    IOutputPreset preset = filemanager.DeserializeOutputPreset(this);
                    if (preset != null)
                    {
                        _out3.FilePreset = preset;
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
                    IOutputPreset preset = filemanager.DeserializeOutputPreset(this);
                    if (preset != null)
                    {
                        _out4.FilePreset = preset;
                    }
                }
            }
        }
        #endregion

        #region EventHandler
        public event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> AmplifierChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> SelectionChanged;
        /// <summary>
        /// Raised from the IsChanged setter with its previous and new value. The null check skips
        /// raising when nothing is subscribed.
        /// </summary>
        protected void OnAmplifierChanged(Boolean oldValue, Boolean newValue)
        {
            if (AmplifierChanged != null)
                AmplifierChanged(this, new RoutedPropertyChangedEventArgs<Boolean>(oldValue, newValue));
        }
        /// <summary>
        /// Shared handler for all eight child events. The amplifier flag takes the new value of
        /// whichever child raised the latest event. During a reply load the event is ignored.
        /// </summary>
        private void ParamChanged(object sender, RoutedPropertyChangedEventArgs<Boolean> e)
        {
            if (_IsDataLoad == false)
            {
                this.IsChanged = e.NewValue;
            }
        }
        /// <summary>
        /// Any name edit marks the amplifier changed, in addition to the name-specific flags that
        /// ScanDataChanged reads; a name applied from a device reply does not.
        /// </summary>
        private void OnNameChanged()
        {
            if (_IsDataLoad == false)
            {
                this.IsChanged = true;
            }
        }
        /// <summary>
        /// Called from the IsSelected setter before the new value is stored.
        /// </summary>
        protected void OnAmplifierSelectionChanged(Boolean oldValue, Boolean newValue)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, new RoutedPropertyChangedEventArgs<Boolean>(oldValue, newValue));
        }
        #endregion
        #region Input Function

        /// <summary>
        /// Returns one packet per call and checks areas in a fixed order: amplifier name, channel
        /// names, IN1, IN2, matrix, OUT1 to OUT4, input priority. Each builder clears its own flag,
        /// so the next call moves on, and null means nothing is left. For example, after Amp_Name
        /// and Out2 are edited, the first call returns the 23-byte INFO packet, the second the OUT2
        /// packet, and the third null.
        /// </summary>
        public byte[] ScanDataChanged()
        {
            if (_isAmpNameChanged)
            {
                return GetDataChanged(AmplifierParamType.INFO);
            }
            if (_isChNameChanged)
            {
                return GetDataChanged(AmplifierParamType.STRINGINFO);
            }
            if (In1.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.IN1, In1);
            }
            if (In2.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.IN2, In2);
            }
            if (SysMatrix.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.MATRIX, SysMatrix);
            }
            if (Out1.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.OUT1, Out1);
            }
            if (Out2.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.OUT2, Out2);
            }
            if (Out3.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.OUT3, Out3);
            }
            if (Out4.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.OUT4, Out4);
            }
            if (InPriority.IsChanged)
            {
                return GetDataChanged(AmplifierParamType.INPUTPRIORITY, InPriority);
            }

            return null;
        }
        /// <summary>
        /// Builds only INFO and STRINGINFO packets. For any other type the list stays empty and a
        /// zero-length array is returned.
        /// </summary>
        public byte[] GetDataChanged(AmplifierParamType type)
        {
            List<Byte> data = new List<byte>();
            if (type == AmplifierParamType.INFO)
            {
                byte[] name = new byte[20];
                // The name is zero-padded to 20 bytes. A name longer than 20 characters is cut to
                // 20, the field's size.
                Encoding.ASCII.GetBytes(this.Amp_Name, 0, Math.Min(this.Amp_Name.Length, name.Length), name, 0);
                // INFO packet: type, model, version, then the 20 name bytes, 23 bytes in all.
                // Amp_Name must not be null, since its Length is read above. Characters outside
                // ASCII are written as '?' by the ASCII encoder.
                data.Add((byte)type);
                data.Add((byte)Amp_Model);
                data.Add((byte)Amp_Version);
                data.AddRange(name);

                // Clearing this flag is what lets the next ScanDataChanged call move past the INFO
                // check.
                _isAmpNameChanged = false;
            }
            else if (type == AmplifierParamType.STRINGINFO)
            {
                // Each name is limited to 9 characters, and a longer one is cut to 9. Shorter names
                // are zero-padded.
                int len = 9;
                byte[] name1 = new byte[len];
                byte[] name2 = new byte[len];
                byte[] out1 = new byte[len];
                byte[] out2 = new byte[len];
                byte[] out3 = new byte[len];
                byte[] out4 = new byte[len];

                Encoding.ASCII.GetBytes(this.In1_Name, 0, Math.Min(this.In1_Name.Length, name1.Length), name1, 0);
                Encoding.ASCII.GetBytes(this.In2_Name, 0, Math.Min(this.In2_Name.Length, name2.Length), name2, 0);
                Encoding.ASCII.GetBytes(this.Out1_Name, 0, Math.Min(this.Out1_Name.Length, out1.Length), out1, 0);
                Encoding.ASCII.GetBytes(this.Out2_Name, 0, Math.Min(this.Out2_Name.Length, out2.Length), out2, 0);
                Encoding.ASCII.GetBytes(this.Out3_Name, 0, Math.Min(this.Out3_Name.Length, out3.Length), out3, 0);
                Encoding.ASCII.GetBytes(this.Out4_Name, 0, Math.Min(this.Out4_Name.Length, out4.Length), out4, 0);

                // STRINGINFO packet: the type byte, then the IN1, IN2 and OUT1 to OUT4 names at 9
                // bytes each, 1+6×9 = 55 bytes. SetDataStringInfo reads the names back in the same
                // order. Every name must be non-null.
                data.Add((byte)type);
                data.AddRange(name1);
                data.AddRange(name2);
                data.AddRange(out1);
                data.AddRange(out2);
                data.AddRange(out3);
                data.AddRange(out4);

                _isChNameChanged = false;
            }
            return data.ToArray();
        }
        /// <summary>
        /// Input channel packet: type, preset index, CurrentPreset name zero-padded or cut to 20
        /// bytes, then EQ1 to EQ5. Clearing the channel flag lets ScanDataChanged
        /// move on to the next source.
        /// </summary>
        public byte[] GetDataChanged(AmplifierParamType type, IInputChannel channel)
        {
            List<Byte> data = new List<byte>();
            byte[] name = new byte[20];
            Encoding.ASCII.GetBytes(channel.CurrentPreset.Name, 0, Math.Min(channel.CurrentPreset.Name.Length, name.Length), name, 0);

            data.Add((byte)type);
            data.Add((byte)channel.SelectedPreset);
            data.AddRange(name);
            // The bands go in order EQ1 to EQ5. SetDataChanged(IInputChannel, byte[]) reads them
            // back in the same order, EQ_SIZE bytes each.
            data.AddRange(channel.CurrentPreset.EQ1.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ2.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ3.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ4.GetDataByte());
            data.AddRange(channel.CurrentPreset.EQ5.GetDataByte());

            channel.IsChanged = false;
            return data.ToArray();
        }
        /// <summary>
        /// Matrix packet: the type byte followed by the eight entries in list order. MatrixChannel
        /// must hold at least eight entries, or the indexing throws. Clearing IsChanged lets
        /// ScanDataChanged go on to OUT1.
        /// </summary>
        public byte[] GetDataChanged(AmplifierParamType type, IMatrix_2x4 matrix)
        {
            List<Byte> data = new List<byte>();
            data.Add((byte)type);
            data.AddRange(matrix.MatrixChannel[0].GetDataByte());
            data.AddRange(matrix.MatrixChannel[1].GetDataByte());
            data.AddRange(matrix.MatrixChannel[2].GetDataByte());
            data.AddRange(matrix.MatrixChannel[3].GetDataByte());
            data.AddRange(matrix.MatrixChannel[4].GetDataByte());
            data.AddRange(matrix.MatrixChannel[5].GetDataByte());
            data.AddRange(matrix.MatrixChannel[6].GetDataByte());
            data.AddRange(matrix.MatrixChannel[7].GetDataByte());
            matrix.IsChanged = false;
            return data.ToArray();
        }
        /// <summary>
        /// Output packet: type, preset index, and the CurrentPreset name zero-padded or cut to 20
        /// bytes. Then come the channel's delay and limiter bytes, EQ1 to EQ4, and the preset's
        /// limiter block. Unlike the input packet, it carries four EQ bands, not five.
        /// </summary>
        public byte[] GetDataChanged(AmplifierParamType type, IOutputChannel channel)
        {
            List<Byte> data = new List<byte>();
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

            channel.IsChanged = false;
            return data.ToArray();
        }
        /// <summary>
        /// Priority packet: the type byte followed by the bytes that the priority's GetDataByte
        /// returns.
        /// </summary>
        public byte[] GetDataChanged(AmplifierParamType type, IInputPriority priority)
        {
            List<Byte> data = new List<byte>();

            data.Add((byte)type);
            data.AddRange(priority.GetDataByte());

            priority.IsChanged = false;
            return data.ToArray();
        }

        /// <summary>
        /// data[0] holds the type byte, and every parser below starts reading at offset 1.
        /// _IsDataLoad is consulted by ParamChanged and OnNameChanged, so while a reply is applied,
        /// child change events and received names do not mark the amplifier as changed.
        /// </summary>
        public void SetDataChanged(AmplifierParamType type, byte[] data)
        {
            _IsDataLoad = true;

            switch (type)
            {
                case AmplifierParamType.INFO:
                    SetDataInfo(data);
                    break;
                case AmplifierParamType.STRINGINFO:
                    SetDataStringInfo(data);
                    break;
                case AmplifierParamType.IN1:
                    SetDataChanged(In1, data);
                    break;
                case AmplifierParamType.IN2:
                    SetDataChanged(In2, data);
                    break;
                case AmplifierParamType.MATRIX:
                    SetDataChanged(SysMatrix, data);
                    break;
                case AmplifierParamType.OUT1:
                    SetDataChanged(Out1, data);
                    break;
                case AmplifierParamType.OUT2:
                    SetDataChanged(Out2, data);
                    break;
                case AmplifierParamType.OUT3:
                    SetDataChanged(Out3, data);
                    break;
                case AmplifierParamType.OUT4:
                    SetDataChanged(Out4, data);
                    break;
                case AmplifierParamType.INPUTPRIORITY:
                    SetDataChanged(InPriority, data);
                    break;
            }
            // Reset after the switch. A type with no case still ends here with _IsDataLoad false
            // and nothing applied.
            _IsDataLoad = false;
        }

        #endregion

        #region Output Function

        /// <summary>
        /// The INFO reply matches the outgoing layout: type at 0, model at 1, version at 2 and name
        /// at 3 to 22, so data needs at least 23 bytes. The model byte is read, but Amp_Model has
        /// no setter and keeps its value. If called outside SetDataChanged, _IsDataLoad is false
        /// and the Amp_Name setter marks the amplifier changed.
        /// </summary>
        public void SetDataInfo(byte[] data)
        {
            int pos = 1;
            int version = 0;
            int len_name = 20;
            byte[] name = new byte[len_name];

            // 0xXX Model

            // 0xXX Version
            byte model = data[pos];
            pos += 1;

            version = data[pos];
            pos += 1;

            Array.Copy(data, pos, name, 0, len_name);

            Amp_Version = version;
            // Removes the zero padding, along with any zero byte inside the name. The device
            // already holds this name, so it is not queued to be sent back.
            Amp_Name = Encoding.ASCII.GetString(name).Replace("\0", "");
            _isAmpNameChanged = false;

        }

        /// <summary>
        /// Reads the six 9-byte names from offsets 1, 10, 19, 28, 37 and 46, so data needs 55
        /// bytes. Each assignment goes through a setter that sets _isChNameChanged. The flag is
        /// cleared at the end so the received names are not sent back.
        /// </summary>
        public void SetDataStringInfo(byte[] data)
        {
            int pos = 1;
            int len_name = 9;
            byte[] name1 = new byte[len_name];
            byte[] name2 = new byte[len_name];
            byte[] out1 = new byte[len_name];
            byte[] out2 = new byte[len_name];
            byte[] out3 = new byte[len_name];
            byte[] out4 = new byte[len_name];




            Array.Copy(data, pos, name1, 0, len_name);
            pos += len_name;
            Array.Copy(data, pos, name2, 0, len_name);
            pos += len_name;
            Array.Copy(data, pos, out1, 0, len_name);
            pos += len_name;
            Array.Copy(data, pos, out2, 0, len_name);
            pos += len_name;
            Array.Copy(data, pos, out3, 0, len_name);
            pos += len_name;
            Array.Copy(data, pos, out4, 0, len_name);
            pos += len_name;

            // As in SetDataInfo, zero bytes are removed. Bytes above 0x7F decode as '?'.
            In1_Name = Encoding.ASCII.GetString(name1).Replace("\0", "");
            In2_Name = Encoding.ASCII.GetString(name2).Replace("\0", "");
            Out1_Name = Encoding.ASCII.GetString(out1).Replace("\0", "");
            Out2_Name = Encoding.ASCII.GetString(out2).Replace("\0", "");
            Out3_Name = Encoding.ASCII.GetString(out3).Replace("\0", "");
            Out4_Name = Encoding.ASCII.GetString(out4).Replace("\0", "");
            _isChNameChanged = false;
        }

        /// <summary>
        /// Input reply: preset index at 1 and name at 2 to 21, then five EQ bands of EQ_SIZE bytes,
        /// 57 bytes in all. The bands start at 22, 29, 36, 43 and 50, and EQ5 ends at 56.
        /// </summary>
        public void SetDataChanged(IInputChannel channel, byte[] data)
        {
            // The channel is put on index 2, the index the default constructor starts with, before
            // its presets are replaced. The received index is set only after them.
            channel.SelectedPreset = 2;

            int pos = 1;
            int selected;
            int len_name = 20;
            int len_eq = EQ_SIZE;
            byte[] name = new byte[len_name];
            byte[] eq1 = new byte[len_eq];
            byte[] eq2 = new byte[len_eq];
            byte[] eq3 = new byte[len_eq];
            byte[] eq4 = new byte[len_eq];
            byte[] eq5 = new byte[len_eq];


            selected = data[pos];
            pos += 1;

            Array.Copy(data, pos, name, 0, len_name);
            pos += len_name;
            Array.Copy(data, pos, eq1, 0, len_eq);
            pos += len_eq;
            Array.Copy(data, pos, eq2, 0, len_eq);
            pos += len_eq;
            Array.Copy(data, pos, eq3, 0, len_eq);
            pos += len_eq;
            Array.Copy(data, pos, eq4, 0, len_eq);
            pos += len_eq;
            Array.Copy(data, pos, eq5, 0, len_eq);
            pos += len_eq;

            // A fresh preset receives the name and bands. The channel's existing preset objects
            // are replaced, not edited.
            InputPresetViewModel inputPreset = new InputPresetViewModel();
            inputPreset.Name = Encoding.ASCII.GetString(name).Replace("\0", "");
            inputPreset.EQ1.SetDataByte(eq1);
            inputPreset.EQ2.SetDataByte(eq2);
            inputPreset.EQ3.SetDataByte(eq3);
            inputPreset.EQ4.SetDataByte(eq4);
            inputPreset.EQ5.SetDataByte(eq5);

            // DEFAULT replaces the stored custom preset and FILE the file preset. Any other index
            // replaces neither.
            if (selected == (int)PresetDefault.DEFAULT)
            {
                channel.CustomPreset = inputPreset ;
            }
            else if (selected == (int)PresetDefault.FILE)
            {
                channel.FilePreset = inputPreset;
            }
            // Whatever the selection, the received preset becomes the current one.
            channel.CurrentPreset = inputPreset;
            channel.SelectedPreset = selected;

            // Cleared last, so the assignments above leave nothing queued for ScanDataChanged.
            channel.IsChanged = false;
        }
        /// <summary>
        /// Matrix reply: eight 3-byte entries starting at offsets 1, 4, 7, 10, 13, 16, 19 and 22,
        /// so data needs 25 bytes.
        /// </summary>
        public void SetDataChanged(IMatrix_2x4 matrix, byte[] data)
        {
            int pos = 1;
            int len_entry = 3;
            byte[] m1 = new byte[len_entry];
            byte[] m2 = new byte[len_entry];
            byte[] m3 = new byte[len_entry];
            byte[] m4 = new byte[len_entry];
            byte[] m5 = new byte[len_entry];
            byte[] m6 = new byte[len_entry];
            byte[] m7 = new byte[len_entry];
            byte[] m8 = new byte[len_entry];

            Array.Copy(data, pos, m1, 0, len_entry);
            pos += len_entry;
            Array.Copy(data, pos, m2, 0, len_entry);
            pos += len_entry;
            Array.Copy(data, pos, m3, 0, len_entry);
            pos += len_entry;
            Array.Copy(data, pos, m4, 0, len_entry);
            pos += len_entry;
            Array.Copy(data, pos, m5, 0, len_entry);
            pos += len_entry;
            Array.Copy(data, pos, m6, 0, len_entry);
            pos += len_entry;
            Array.Copy(data, pos, m7, 0, len_entry);
            pos += len_entry;
            Array.Copy(data, pos, m8, 0, len_entry);
            pos += len_entry;

           // Each entry starts disabled at gain 0.0 and is then overwritten from its 3 bytes.
           List<IMatrix> _matrix = new List<IMatrix>()
            {
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,false),
                new MatrixViewModel(0.0,false),
            };
            _matrix[0].SetDataByte(m1);
            _matrix[1].SetDataByte(m2);
            _matrix[2].SetDataByte(m3);
            _matrix[3].SetDataByte(m4);
            _matrix[4].SetDataByte(m5);
            _matrix[5].SetDataByte(m6);
            _matrix[6].SetDataByte(m7);
            _matrix[7].SetDataByte(m8);

            // A new matrix object replaces the old one through the SysMatrix setter, which
            // notifies the view. Its flag is cleared before the handler is attached.
            this.SysMatrix = new Matrix_2x4ViewModel(_matrix);
            this.SysMatrix.IsChanged = false;
            // The new instance is joined to ParamChanged, as the constructors join the first one.
            this.SysMatrix.MatrixChanged += ParamChanged;
        }
        /// <summary>
        /// Output reply, 60 bytes: index at 1, name at 2 to 21, then delay at 22 and limiter at 24
        /// as big-endian 16-bit values. Two status bytes sit at 26, EQ1 to EQ4 start at 28 with 7
        /// bytes each, and the 4-byte preset limiter sits at 56.
        /// </summary>
        public void SetDataChanged(IOutputChannel channel, byte[] data)
        {
            channel.SelectedPreset = 2;

            int pos = 1;
            int selected;
            short delay;
            short limiter;
            int len_name = 20;
            int len_eq = EQ_SIZE;
            int len_limiter = 4;
            byte[] name = new byte[len_name];
            byte[] eq1 = new byte[len_eq];
            byte[] eq2 = new byte[len_eq];
            byte[] eq3 = new byte[len_eq];
            byte[] eq4 = new byte[len_eq];
            byte[] lim = new byte[len_limiter];

            selected = data[pos];
            pos += 1;

            Array.Copy(data, pos, name, 0, len_name);
            pos += len_name;
            // The high byte comes first, and the cast to short makes the value signed: 0x01 0xF4
            // gives 500, and 0xFF 0x38 gives -200.
            delay = (short)((data[pos] << 8) | data[pos + 1]); pos += 2;
            limiter = (short)((data[pos] << 8) | data[pos + 1]); pos += 2;
            // Only the top bit of each status byte is tested. The other bits are ignored, and pos
            // skips both bytes.
            bool _cut = ((data[pos] & 0x80) != 0);
            bool _overload = ((data[pos + 1] & 0x80) != 0);
            pos += 2;
            Array.Copy(data, pos, eq1, 0, len_eq);
            pos += len_eq;
            Array.Copy(data, pos, eq2, 0, len_eq);
            pos += len_eq;
            Array.Copy(data, pos, eq3, 0, len_eq);
            pos += len_eq;
            Array.Copy(data, pos, eq4, 0, len_eq);
            pos += len_eq;
            Array.Copy(data, pos, lim, 0, len_limiter);
            pos += len_limiter;


            // The "Default" name given here is overwritten by the received name on the next line.
            OutputPresetViewModel outPreset = new OutputPresetViewModel("Default", this);
            outPreset.Name = Encoding.ASCII.GetString(name).Replace("\0", "");
            outPreset.EQ1.SetDataByte(eq1);
            outPreset.EQ2.SetDataByte(eq2);
            outPreset.EQ3.SetDataByte(eq3);
            outPreset.EQ4.SetDataByte(eq4);
            outPreset.Limiter.SetDataByte(lim);

            // The values arrive as scaled integers: delay in hundredths, limiter in tenths. A
            // delay of 500 becomes 5.00, and a limiter of 350 becomes 35.0.
            channel.Delay = (double)delay / 100;
            channel.Limiter = (double)limiter / 10;

            // Any other preset index replaces neither stored preset; whatever the index, the
            // received preset becomes the current one.
            if (selected == (int)PresetDefault.DEFAULT)
            {
                channel.CustomPreset = outPreset;
            }
            else if (selected == (int)PresetDefault.FILE)
            {
                channel.FilePreset = outPreset;
            }
            channel.CurrentPreset = outPreset;
            channel.SelectedPreset = selected;

            channel.IsChanged = false;
        }
        /// <summary>
        /// Reply layout, 11 bytes: the type byte, then 10 priority bytes from offset 1. They are
        /// decoded into a scratch instance and copied through the constructor into a new
        /// InPriority, which is joined to ParamChanged.
        /// </summary>
        public void SetDataChanged(IInputPriority priority, byte[] data)
        {
            byte[] setting = new byte[10];
            Array.Copy(data, 1, setting, 0, 10);

            InputPriorityViewModel parsed = new InputPriorityViewModel();
            parsed.SetDataByte(setting);
            // Assigning through InPriority notifies the view. The previous instance is replaced,
            // not updated.
            InPriority = new InputPriorityViewModel(
                parsed.State,
                parsed.InputChannel,
                parsed.Trigger,
                parsed.Overrun,
                parsed.Release,
                parsed.Gain
                );
            InPriority.InputPriorityChanged += ParamChanged;
        }

        /// <summary>
        /// Makes the three selection flags act as one choice. The two flags other than the chosen
        /// screen are set false, then ScreenSelection records the screen. For example, screen 1
        /// sets InputSelection and OutputSelection false and ScreenSelection to 1. Any value other
        /// than 0, 1 or 2 returns without changing anything.
        /// </summary>
        protected void ScreenSelectionChanged(int screen)
        {
            switch (screen)
            {
                case 0:
                    MatrixSelection = false;
                    OutputSelection = false;
                    break;
                case 1:
                    InputSelection = false;
                    OutputSelection = false;
                    break;
                case 2:
                    InputSelection = false;
                    MatrixSelection = false;
                    break;
                default:
                    return;
            }
            ScreenSelection = screen;
        }

        /// <summary>
        /// Static because a class command binding is not tied to one instance. Focus moves to the
        /// next element, and then keyboard focus is cleared. Senders other than a TextBox are
        /// ignored.
        /// </summary>
        private static void OnEnterCommand(object sender, ExecutedRoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                Keyboard.ClearFocus();
            }
            
        }
        /// <summary>
        /// A class binding applies to every TextBox in the application, not only to those in this
        /// view, so it is registered once, by the first instance.
        /// </summary>
        private void InitializeCommands()
        {
            // The check works because EnterCommand is static. Its public setter lets other code
            // replace it, and a null value makes the next constructor register again.
            if (EnterCommand != null) { return; }
            EnterCommand = new RoutedCommand("EnterCommand", typeof(TA804DViewModel));

            CommandManager.RegisterClassCommandBinding(
                typeof(TextBox),
                new CommandBinding(EnterCommand, new ExecutedRoutedEventHandler(OnEnterCommand))
            );
        }

        #endregion
        /// <summary>
        /// Stays null until the first constructor runs InitializeCommands.
        /// </summary>
        public static RoutedCommand EnterCommand { get; set; }
    }
}
