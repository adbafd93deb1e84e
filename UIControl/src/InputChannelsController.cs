/*
 * A WPF templated control that lets the user choose an EQ preset for one input channel and keeps
 * the five EQ bands of the chosen preset wired back to it. OnApplyTemplate finds the named parts,
 * fills the combo with Custom, Load file and Flat, and binds its index two-way to
 * InputChannel.SelectedPreset. Loaded turns that index into CurrentPreset, then hooks the bands,
 * the combo and the channel; Unloaded removes those handlers. Index 0 maps to CustomPreset, 1 to
 * FilePreset and 2 or above to PresetLib[index - 2]. Editing any band copies the preset into
 * CustomPreset and moves the selection back to 0.
 */
namespace UIControl
{
    using Caliburn.Micro;
    using SollaRa.Audio.Components;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;

    [TemplatePart(Name = "PART_PRESET", Type = typeof(ComboBox))]
    [TemplatePart(Name = "PART_PRESETEQ1", Type = typeof(EQControl))]
    [TemplatePart(Name = "PART_PRESETEQ2", Type = typeof(EQControl))]
    [TemplatePart(Name = "PART_PRESETEQ3", Type = typeof(EQControl))]
    [TemplatePart(Name = "PART_PRESETEQ4", Type = typeof(EQControl))]
    [TemplatePart(Name = "PART_PRESETEQ5", Type = typeof(EQControl))]
    [TemplatePart(Name = "PART_BUTTONSAVE", Type = typeof(Button))]
    [TemplatePart(Name = "PART_BUTTONOPEN", Type = typeof(Button))]
    [TemplatePart(Name = "PART_PRESETNAME", Type = typeof(TextBlock))]
    public class InputChannelsController : Control
    {
        /// <summary>
        /// Registers the four dependency properties, creates ButtonClickCommand with its class
        /// binding, and points the default style key at this type, so the theme style keyed by it
        /// supplies the template carrying the PART_ elements.
        /// </summary>
        static InputChannelsController()
        {
            // The channel's events are not hooked on this change; they are hooked in the Loaded
            // handler, so a channel assigned after Loaded is not wired until the control loads
            // again.
            InputChannelProperty = DependencyProperty.Register(nameof(InputChannel), typeof(IInputChannel), typeof(InputChannelsController), new PropertyMetadata(OnInputChannelPropertyChanged));
            // Registered under the literal name "FilePreset"; the preset logic below reads
            // InputChannel.FilePreset, not this property.
            FilePresetProperty = DependencyProperty.Register("FilePreset", typeof(IInputPreset), typeof(InputChannelsController), new PropertyMetadata(OnFilePresetPropertyChanged));
            // OpenCommand and SaveCommand have no default value and stay null until OnButtonClick
            // assigns ButtonClickCommand to one of them.
            OpenCommandProperty = DependencyProperty.Register(nameof(OpenCommand), typeof(ICommand), typeof(InputChannelsController));
            SaveCommandProperty = DependencyProperty.Register(nameof(SaveCommand), typeof(ICommand), typeof(InputChannelsController));
            InitializeCommands();
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputChannelsController), new FrameworkPropertyMetadata(typeof(InputChannelsController)));
        }
        /// <summary>
        /// Filled in OnApplyTemplate with "as", so each field is null when the template lacks that
        /// part or it has a different type.
        /// </summary>
        private ComboBox m_Preset;
        private EQControl m_PresetEQ1;
        private EQControl m_PresetEQ2;
        private EQControl m_PresetEQ3;
        private EQControl m_PresetEQ4;
        private EQControl m_PresetEQ5;
        private Button m_ButtonSave;
        private Button m_ButtonOpen;
        private TextBlock m_PresetName;

        /// <summary>
        /// Identifies the <see cref="InputChannel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputChannelProperty;

        /// <summary>
        /// Gets or sets the input channel.
        /// </summary>
        public IInputChannel InputChannel
        {
            get { return (IInputChannel)GetValue(InputChannelProperty); }
            set { SetValue(InputChannelProperty, value); }
        }

        /// <summary>
        /// Identifies the FilePreset dependency property.
        /// </summary>
        public static readonly DependencyProperty FilePresetProperty;

        public static DependencyProperty OpenCommandProperty;

        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        public static DependencyProperty SaveCommandProperty;

        public ICommand SaveCommand
        {
            get { return (ICommand)GetValue(SaveCommandProperty); }
            set { SetValue(SaveCommandProperty, value); }
        }

        /// <summary>
        /// One command shared by every instance; OnButtonCommand sends it back to the instance that
        /// handled it through the sender.
        /// </summary>
        public static RoutedCommand ButtonClickCommand { get; set; }

        private static void OnInputChannelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var inputChannelController = sender as InputChannelsController;
            if (inputChannelController == null)
            {
                return;
            }
            var oldChannel = e.OldValue;
            var newChannel = e.NewValue;

            if (oldChannel != null)
            {
                ;
            }

            if (newChannel != null)
            {
                ;
            }
        }

        private static void OnCurrentPresetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

        }
        private static void OnFilePresetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

        }

        public override void OnApplyTemplate()
        {
            // Empties the old template's combo before its field is replaced, so an earlier
            // template does not keep stale items. Its handler and binding go first, so that the
            // emptied combo's index -1 reaches neither the presets nor the channel.
            if (m_Preset != null)
            {
                m_Preset.SelectionChanged -= preset_SelectionChanged;
                BindingOperations.ClearBinding(m_Preset, ComboBox.SelectedIndexProperty);
                m_Preset.Items.Clear();
            }
            // FindName with this control as templated parent resolves names inside this control's
            // own template instance.
            m_Preset = Template.FindName("PART_PRESET", this) as ComboBox;
            m_PresetEQ1 = Template.FindName("PART_PRESETEQ1", this) as EQControl;
            m_PresetEQ2 = Template.FindName("PART_PRESETEQ2", this) as EQControl;
            m_PresetEQ3 = Template.FindName("PART_PRESETEQ3", this) as EQControl;
            m_PresetEQ4 = Template.FindName("PART_PRESETEQ4", this) as EQControl;
            m_PresetEQ5 = Template.FindName("PART_PRESETEQ5", this) as EQControl;
            m_ButtonSave = Template.FindName("PART_BUTTONSAVE", this) as Button;
            m_ButtonOpen = Template.FindName("PART_BUTTONOPEN", this) as Button;
            m_PresetName = Template.FindName("PART_PRESETNAME", this) as TextBlock;
            // The label is cleared on every template apply; for Load file it is set again by
            // Loaded, a selection or a click.
            m_PresetName.Text = "";
            m_PresetName.ToolTip = null;

            if (m_Preset != null)
            {
                // The insertion order fixes what each index means: Flat at index 2 maps to
                // PresetLib[0].
                m_Preset.Items.Add("Custom");
                m_Preset.Items.Add("Load file");
                m_Preset.Items.Add("Flat");
            }

            // Set before SelectionChanged is hooked in the Loaded handler, so restoring the saved
            // index does not run preset_SelectionChanged or mark the channel changed. A channel
            // bound later reaches the combo through the binding below.
            if (InputChannel != null) { m_Preset.SelectedIndex = InputChannel.SelectedPreset; }
            // Bound two-way once the items are there, so that the combo and the channel agree.
            m_Preset.SetBinding(ComboBox.SelectedIndexProperty, new Binding("InputChannel.SelectedPreset") { Source = this, Mode = BindingMode.TwoWay });

            // Removed first, so that a template applied again does not hook them twice.
            Loaded -= InputChannelsController_Loaded;
            Unloaded -= InputChannelsController_Unloaded;
            Loaded += InputChannelsController_Loaded;
            Unloaded += InputChannelsController_Unloaded;
        }

        /// <summary>
        /// Marking the preview event handled keeps the wheel from reaching the combo, so scrolling
        /// over it does not change the preset.
        /// </summary>
        void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Runs when any band of the current preset raises EQChanged. It stores a clone of the
        /// edited preset as CustomPreset named "Custom", selects index 0 and marks the channel
        /// changed; when the channel reports SelectedPreset, the two-way binding moves the combo to
        /// Custom as well.
        /// </summary>
        private void InputChannelControllerChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            InputChannel.CustomPreset = InputChannel.CurrentPreset.Clone();
            InputChannel.CustomPreset.Name = "Custom";
            InputChannel.SelectedPreset = 0;
            InputChannel.IsChanged = true;
        }
        /// <summary>
        /// Runs on a combo selection after Loaded has hooked it. The bands of the outgoing preset
        /// are unhooked first because CurrentPreset is replaced below, and AttachPresetHandlers
        /// hooks the new one at the end.
        /// </summary>
        void preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InputChannel.CurrentPreset.EQ1.EQChanged -= InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ2.EQChanged -= InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ3.EQChanged -= InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ4.EQChanged -= InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ5.EQChanged -= InputChannelControllerChanged;

            var cmb = sender as ComboBox;
            if (cmb == null)
                return;
            if (cmb.SelectedIndex == 0) //Custom
            {
                // A clone is used here, so later band edits reach CustomPreset only through the
                // copy made in InputChannelControllerChanged.
                InputChannel.CurrentPreset = InputChannel.CustomPreset.Clone();

                m_ButtonSave.Visibility = Visibility.Visible;
                m_ButtonOpen.Visibility = Visibility.Hidden;
                m_PresetName.Text = "";
                m_PresetName.ToolTip = null;


            }
            else if (cmb.SelectedIndex == 1)  //Load file
            {
                m_ButtonSave.Visibility = Visibility.Hidden;
                m_ButtonOpen.Visibility = Visibility.Visible;
                m_PresetName.Text = "";
                m_PresetName.ToolTip = null;
                if (InputChannel.FilePreset == null)
                {
                    // With no file preset yet, choosing Load file runs the click logic directly,
                    // which publishes OpenCommand and shows "Default" as the name.
                    OnButtonClick();
                }
                else
                {
                    // An existing file preset is applied as a clone and its name shown in both
                    // text and tooltip.
                    InputChannel.CurrentPreset = InputChannel.FilePreset.Clone();
                    m_PresetName.Text = InputChannel.FilePreset.Name;
                    m_PresetName.ToolTip = InputChannel.FilePreset.Name;
                }

            }
            else
            {
                m_ButtonSave.Visibility = Visibility.Hidden;
                m_ButtonOpen.Visibility = Visibility.Hidden;

                m_PresetName.Text = "";
                m_PresetName.ToolTip = null;
                // Library presets start at index 2: index 2 reads PresetLib[0], index 4 reads
                // PresetLib[2].
                InputChannel.CurrentPreset = InputChannel.PresetLib[cmb.SelectedIndex - 2].Clone();
            }

            AttachPresetHandlers();
            // Set on every selection, including a return to Custom.
            InputChannel.IsChanged = true;
        }

        /// <summary>
        /// Restores the saved selection before any handler is attached, so the restore itself
        /// neither runs preset_SelectionChanged nor marks the channel changed.
        /// </summary>
        private void InputChannelsController_Loaded(object sender, RoutedEventArgs e)
        {
            if (InputChannel == null)
                return;
            // Any index past the library falls back to Custom: with three library presets the
            // valid indices are 0 to 4, so 5 becomes 0.
            if (InputChannel.SelectedPreset >= InputChannel.PresetLib.Count + 2)
                InputChannel.SelectedPreset = 0;
            if (InputChannel.SelectedPreset == 0) //Custom
            {
                // The custom preset is assigned here without cloning, so edits write straight into
                // CustomPreset. File and library presets below are cloned, so FilePreset and
                // PresetLib stay unchanged.
                InputChannel.CurrentPreset = InputChannel.CustomPreset;

                m_ButtonSave.Visibility = Visibility.Visible;
                m_ButtonOpen.Visibility = Visibility.Hidden;
                m_PresetName.Text = "";
                m_PresetName.ToolTip = null;

            }
            else if (InputChannel.SelectedPreset == 1)  //Load file
            {
                m_ButtonSave.Visibility = Visibility.Hidden;
                m_ButtonOpen.Visibility = Visibility.Visible;
                m_PresetName.Text = "";
                m_PresetName.ToolTip = null;
                if (InputChannel.FilePreset != null)
                {
                    // As in preset_SelectionChanged, the file preset is cloned and its name shown;
                    // with no file preset CurrentPreset keeps its value.
                    InputChannel.CurrentPreset = InputChannel.FilePreset.Clone();
                    m_PresetName.Text = InputChannel.FilePreset.Name;
                    m_PresetName.ToolTip = InputChannel.FilePreset.Name;
                }

            }
            else
            {
                m_ButtonSave.Visibility = Visibility.Hidden;
                m_ButtonOpen.Visibility = Visibility.Hidden;

                m_PresetName.Text = "";
                m_PresetName.ToolTip = null;
                InputChannel.CurrentPreset =InputChannel.PresetLib[InputChannel.SelectedPreset - 2].Clone();
            }

            // Hooked directly because InputChannel_PropertyChanged is attached only below and so
            // does not see the assignment above.
            InputChannel.CurrentPreset.EQ1.EQChanged += InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ2.EQChanged += InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ3.EQChanged += InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ4.EQChanged += InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ5.EQChanged += InputChannelControllerChanged;

            // Attached after the restore so that only later selections run
            // preset_SelectionChanged.
            m_Preset.SelectionChanged += preset_SelectionChanged;
            m_Preset.PreviewMouseWheel += ComboBox_PreviewMouseWheel;
            // Only a channel that implements INotifyPropertyChanged gets its replaced presets
            // rehooked automatically.
            if (InputChannel is INotifyPropertyChanged channel)
            {
                channel.PropertyChanged += InputChannel_PropertyChanged;
            }
        }

        /// <summary>
        /// A preset that the model puts in place itself, as a device Load does, gets the band
        /// handlers too.
        /// </summary>
        private void InputChannel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null preset is skipped because AttachPresetHandlers reads its bands.
            if (e.PropertyName == nameof(IInputChannel.CurrentPreset) && InputChannel.CurrentPreset != null)
            {
                AttachPresetHandlers();
            }
        }

        /// <summary>
        /// Hooks the current preset's bands, removing the handlers first, so that a preset never
        /// holds them twice when an assignment has already hooked it through PropertyChanged.
        /// </summary>
        private void AttachPresetHandlers()
        {
            InputChannel.CurrentPreset.EQ1.EQChanged -= InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ2.EQChanged -= InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ3.EQChanged -= InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ4.EQChanged -= InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ5.EQChanged -= InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ1.EQChanged += InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ2.EQChanged += InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ3.EQChanged += InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ4.EQChanged += InputChannelControllerChanged;
            InputChannel.CurrentPreset.EQ5.EQChanged += InputChannelControllerChanged;
        }

        /// <summary>
        /// Reverses the Loaded handler, so a control that leaves the tree no longer reacts to band
        /// edits or channel changes; Loaded hooks everything again if it returns.
        /// </summary>
        private void InputChannelsController_Unloaded(object sender, RoutedEventArgs e)
        {
            if (InputChannel != null)
            {
                // Removing a handler that is not attached does nothing in C#, so this runs safely
                // even if no band was hooked.
                InputChannel.CurrentPreset.EQ1.EQChanged -= InputChannelControllerChanged;
                InputChannel.CurrentPreset.EQ2.EQChanged -= InputChannelControllerChanged;
                InputChannel.CurrentPreset.EQ3.EQChanged -= InputChannelControllerChanged;
                InputChannel.CurrentPreset.EQ4.EQChanged -= InputChannelControllerChanged;
                InputChannel.CurrentPreset.EQ5.EQChanged -= InputChannelControllerChanged;
            }

            m_Preset.SelectionChanged -= preset_SelectionChanged;
            m_Preset.PreviewMouseWheel -= ComboBox_PreviewMouseWheel;
            if (InputChannel is INotifyPropertyChanged channel)
            {
                channel.PropertyChanged -= InputChannel_PropertyChanged;
            }
        }


        /// <summary>
        /// Handler of the class command binding; the sender is the control on which the command was
        /// handled, and any other sender is ignored.
        /// </summary>
        protected static void OnButtonCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var controller = sender as InputChannelsController;
            if (controller == null)
            {
                return;
            }

            controller.OnButtonClick();
        }
        /// <summary>
        /// For Custom, saves a snapshot of the current EQ and exposes the command as SaveCommand.
        /// For Load file, exposes it as OpenCommand. The property is cleared first, so that it
        /// changes, and its binding runs, on every click.
        /// </summary>
        protected void OnButtonClick()
        {
            if (InputChannel.SelectedPreset == 0)
            {
                // For Custom, a snapshot of the current preset becomes CustomPreset.
                InputChannel.CustomPreset = InputChannel.CurrentPreset.Clone();
                SaveCommand = null;
                SaveCommand = ButtonClickCommand;
                return;
            }
            if (InputChannel.SelectedPreset == 1)
            {
                OpenCommand = null;
                OpenCommand = ButtonClickCommand;
                if (InputChannel.FilePreset != null)
                {
                    // When a file preset is already present, the click replaces the current preset
                    // with a fresh clone of it, dropping band edits made since; the outgoing bands
                    // are unhooked first because they stop being CurrentPreset.
                    InputChannel.CurrentPreset.EQ1.EQChanged -= InputChannelControllerChanged;
                    InputChannel.CurrentPreset.EQ2.EQChanged -= InputChannelControllerChanged;
                    InputChannel.CurrentPreset.EQ3.EQChanged -= InputChannelControllerChanged;
                    InputChannel.CurrentPreset.EQ4.EQChanged -= InputChannelControllerChanged;
                    InputChannel.CurrentPreset.EQ5.EQChanged -= InputChannelControllerChanged;

                    InputChannel.CurrentPreset = InputChannel.FilePreset.Clone();
                    m_PresetName.Text = InputChannel.FilePreset.Name;
                    m_PresetName.ToolTip = InputChannel.FilePreset.Name;

                    AttachPresetHandlers();
                    InputChannel.IsChanged = true;
                }
                else
                {
                    // With no file preset, the label shows "Default" and CurrentPreset is left
                    // unchanged.
                    m_PresetName.Text = "Default";
                    m_PresetName.ToolTip = "Default";
                }
            }
        }
        /// <summary>
        /// Called once from the static constructor; the class binding routes ButtonClickCommand on
        /// any instance of this type to OnButtonCommand.
        /// </summary>
        private static void InitializeCommands()
        {
            ButtonClickCommand = new RoutedCommand("ButtonClickCommand", typeof(InputChannelsController));
            CommandManager.RegisterClassCommandBinding(typeof(InputChannelsController), new CommandBinding(ButtonClickCommand, OnButtonCommand));
        }

    }
}
