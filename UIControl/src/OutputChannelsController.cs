/*
 * Lets the user pick, edit, save and open the preset of one output channel. OnApplyTemplate finds
 * the template parts, fills the combo and binds its index two-way to OutputChannel.SelectedPreset.
 * It must run before Loaded, which puts the preset for that index into CurrentPreset and hooks the
 * handlers. A selection puts a clone of the custom preset, the file preset or a library entry into
 * CurrentPreset. Any edit of the current bands or limiter copies them to CustomPreset and selects
 * Custom. On a selection or an opened file, the handlers are detached from the old current preset
 * before the swap and attached to the new one after it.
 */
namespace UIControl
{
    using SollaRa.Audio.Components;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// The output counterpart of InputChannelsController: preset choice, four EQ bands and the
    /// preset limiter of one output channel, with Save and Open raised through SaveCommand and
    /// OpenCommand.
    /// </summary>
    [TemplatePart(Name = "PART_PRESET", Type = typeof(ComboBox))]
    [TemplatePart(Name = "PART_BUTTONSAVE", Type = typeof(Button))]
    [TemplatePart(Name = "PART_BUTTONOPEN", Type = typeof(Button))]
    [TemplatePart(Name = "PART_PRESETNAME", Type = typeof(TextBlock))]
    public class OutputChannelsController : Control
    {
        static OutputChannelsController()
        {
            OutputChannelProperty = DependencyProperty.Register(nameof(OutputChannel), typeof(IOutputChannel), typeof(OutputChannelsController));
            OpenCommandProperty = DependencyProperty.Register(nameof(OpenCommand), typeof(ICommand), typeof(OutputChannelsController));
            SaveCommandProperty = DependencyProperty.Register(nameof(SaveCommand), typeof(ICommand), typeof(OutputChannelsController));
            // A click routed as ButtonClickCommand from inside any instance reaches
            // OnButtonCommand through the class binding made here.
            InitializeCommands();
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OutputChannelsController), new FrameworkPropertyMetadata(typeof(OutputChannelsController)));
        }
        /// <summary>
        /// Template parts. OnApplyTemplate sets them, and Loaded, ShowButtons and OnButtonClick use
        /// them after that.
        /// </summary>
        private ComboBox m_Preset;
        private Button m_ButtonSave;
        private Button m_ButtonOpen;
        private TextBlock m_PresetName;

        /// <summary>
        /// Identifies the <see cref="OutputChannel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OutputChannelProperty;

        public IOutputChannel OutputChannel
        {
            get { return (IOutputChannel)GetValue(OutputChannelProperty); }
            set { SetValue(OutputChannelProperty, value); }
        }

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

        public static RoutedCommand ButtonClickCommand { get; set; }

        /// <summary>
        /// Same combo order as the input control: 0 Custom, 1 Load file, 2 onward PresetLib[index - 2].
        /// </summary>
        public override void OnApplyTemplate()
        {
            // When the template is applied again, the old combo loses its handler, its binding and
            // its items before the new parts are looked up.
            if (m_Preset != null)
            {
                m_Preset.SelectionChanged -= preset_SelectionChanged;
                BindingOperations.ClearBinding(m_Preset, ComboBox.SelectedIndexProperty);
                m_Preset.Items.Clear();
            }
            m_Preset = Template.FindName("PART_PRESET", this) as ComboBox;
            m_ButtonSave = Template.FindName("PART_BUTTONSAVE", this) as Button;
            m_ButtonOpen = Template.FindName("PART_BUTTONOPEN", this) as Button;
            m_PresetName = Template.FindName("PART_PRESETNAME", this) as TextBlock;
            m_PresetName.Text = "";
            m_PresetName.ToolTip = null;

            // The items are fixed, so index 2 is the only library entry listed. That matches the
            // one preset PresetDataOutput builds.
            m_Preset.Items.Add("Custom");
            m_Preset.Items.Add("Load file");
            m_Preset.Items.Add("Flat");

            // The index is set before the binding, while the new combo has no SelectionChanged
            // handler, so showing the model's choice replaces no preset.
            if (OutputChannel != null) { m_Preset.SelectedIndex = OutputChannel.SelectedPreset; }
            m_Preset.SetBinding(ComboBox.SelectedIndexProperty, new Binding("OutputChannel.SelectedPreset") { Source = this, Mode = BindingMode.TwoWay });

            // Removing before adding keeps a single Loaded and a single Unloaded handler, however
            // often the template is applied.
            Loaded -= OutputChannelsController_Loaded;
            Unloaded -= OutputChannelsController_Unloaded;
            Loaded += OutputChannelsController_Loaded;
            Unloaded += OutputChannelsController_Unloaded;
        }

        void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview handled keeps the wheel from reaching the combo, so scrolling
            // over it leaves the selection alone.
            e.Handled = true;
        }

        /// <summary>
        /// An edit of a band or of the preset limiter turns the current setting into the custom
        /// preset, as on the input control.
        /// </summary>
        private void OutputChannelControllerChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            // For example, after editing a band while Flat (2) is chosen, CustomPreset becomes a
            // clone of the edited preset and SelectedPreset becomes 0. If that reaches the combo,
            // preset_SelectionChanged then makes CurrentPreset a clone of CustomPreset. While
            // Custom is already chosen, the index does not change and CurrentPreset stays the
            // object being edited.
            OutputChannel.CustomPreset = OutputChannel.CurrentPreset.Clone();
            OutputChannel.CustomPreset.Name = "Custom";
            OutputChannel.SelectedPreset = 0;
            OutputChannel.IsChanged = true;
        }

        /// <summary>
        /// Detaches first, so that the current preset never holds the handler twice.
        /// </summary>
        private void AttachPresetHandlers()
        {
            DetachPresetHandlers();
            OutputChannel.CurrentPreset.EQ1.EQChanged += OutputChannelControllerChanged;
            OutputChannel.CurrentPreset.EQ2.EQChanged += OutputChannelControllerChanged;
            OutputChannel.CurrentPreset.EQ3.EQChanged += OutputChannelControllerChanged;
            OutputChannel.CurrentPreset.EQ4.EQChanged += OutputChannelControllerChanged;
            OutputChannel.CurrentPreset.Limiter.LimiterChanged += OutputChannelControllerChanged;
        }

        private void DetachPresetHandlers()
        {
            // Works on whatever CurrentPreset is now, so it has to run before CurrentPreset is
            // replaced, or the old preset keeps calling this control.
            OutputChannel.CurrentPreset.EQ1.EQChanged -= OutputChannelControllerChanged;
            OutputChannel.CurrentPreset.EQ2.EQChanged -= OutputChannelControllerChanged;
            OutputChannel.CurrentPreset.EQ3.EQChanged -= OutputChannelControllerChanged;
            OutputChannel.CurrentPreset.EQ4.EQChanged -= OutputChannelControllerChanged;
            OutputChannel.CurrentPreset.Limiter.LimiterChanged -= OutputChannelControllerChanged;
        }

        /// <summary>
        /// Shows Save for Custom, Open and the file preset's name for Load file, neither for a
        /// library preset.
        /// </summary>
        private void ShowButtons(int selectedPreset)
        {
            // Hidden, not Collapsed, keeps each button's space in the layout.
            m_ButtonSave.Visibility = selectedPreset == 0 ? Visibility.Visible : Visibility.Hidden;
            m_ButtonOpen.Visibility = selectedPreset == 1 ? Visibility.Visible : Visibility.Hidden;
            m_PresetName.Text = "";
            m_PresetName.ToolTip = null;
            // With no file preset yet, the name stays empty.
            if (selectedPreset == 1 && OutputChannel.FilePreset != null)
            {
                m_PresetName.Text = OutputChannel.FilePreset.Name;
                m_PresetName.ToolTip = OutputChannel.FilePreset.Name;
            }
        }

        void preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs before CurrentPreset changes below; the new current preset is hooked at the
            // end.
            DetachPresetHandlers();

            var cmb = sender as ComboBox;
            if (cmb == null)
                return;
            ShowButtons(cmb.SelectedIndex);
            if (cmb.SelectedIndex == 0) //Custom
            {
                // A clone, so edits to the current preset leave CustomPreset as it is until the
                // next edit copies it again.
                OutputChannel.CurrentPreset = OutputChannel.CustomPreset.Clone();
            }
            else if (cmb.SelectedIndex == 1)  //Load file
            {
                // With no file preset, OnButtonClick sets OpenCommand and CurrentPreset keeps its
                // object, which is hooked again at the end.
                if (OutputChannel.FilePreset == null)
                {
                    OnButtonClick();
                }
                else
                {
                    OutputChannel.CurrentPreset = OutputChannel.FilePreset.Clone();
                }
            }
            else
            {
                // Combo index 2 maps to PresetLib[0]. The clone keeps edits out of the library
                // entry.
                OutputChannel.CurrentPreset = OutputChannel.PresetLib[cmb.SelectedIndex - 2].Clone();
            }

            AttachPresetHandlers();
            // Set on every selection, even when CurrentPreset kept its object.
            OutputChannel.IsChanged = true;
        }

        private void OutputChannelsController_Loaded(object sender, RoutedEventArgs e)
        {
            if (OutputChannel == null)
                return;
            // A stored index past the listed presets falls back to Custom. With one library entry,
            // indexes 0 to 2 are kept and 3 or more become 0.
            if (OutputChannel.SelectedPreset >= OutputChannel.PresetLib.Count + 2)
                OutputChannel.SelectedPreset = 0;
            ShowButtons(OutputChannel.SelectedPreset);
            if (OutputChannel.SelectedPreset == 0) //Custom
            {
                // Unlike the other branches, this uses CustomPreset itself, not a clone.
                OutputChannel.CurrentPreset = OutputChannel.CustomPreset;
            }
            else if (OutputChannel.SelectedPreset == 1)  //Load file
            {
                // With no file preset, CurrentPreset stays as the model had it.
                if (OutputChannel.FilePreset != null)
                {
                    OutputChannel.CurrentPreset = OutputChannel.FilePreset.Clone();
                }
            }
            else
            {
                OutputChannel.CurrentPreset = OutputChannel.PresetLib[OutputChannel.SelectedPreset - 2].Clone();
            }

            AttachPresetHandlers();

            // Hooked only now, so the index fix-up above does not run preset_SelectionChanged.
            m_Preset.SelectionChanged += preset_SelectionChanged;
            m_Preset.PreviewMouseWheel += ComboBox_PreviewMouseWheel;
            if (OutputChannel is INotifyPropertyChanged channel)
            {
                channel.PropertyChanged += OutputChannel_PropertyChanged;
            }
        }

        /// <summary>
        /// A preset that the model puts in place itself, as a device Load does, gets the handlers
        /// too.
        /// </summary>
        private void OutputChannel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The null check is needed because AttachPresetHandlers reads the bands and limiter of
            // CurrentPreset.
            if (e.PropertyName == nameof(IOutputChannel.CurrentPreset) && OutputChannel.CurrentPreset != null)
            {
                AttachPresetHandlers();
            }
        }

        private void OutputChannelsController_Unloaded(object sender, RoutedEventArgs e)
        {
            if (OutputChannel != null)
            {
                // Detaches from the preset that is current now. The channel handler goes as well,
                // so an unloaded control no longer reacts to the channel.
                DetachPresetHandlers();
            }

            m_Preset.SelectionChanged -= preset_SelectionChanged;
            m_Preset.PreviewMouseWheel -= ComboBox_PreviewMouseWheel;
            if (OutputChannel is INotifyPropertyChanged channel)
            {
                channel.PropertyChanged -= OutputChannel_PropertyChanged;
            }
        }

        protected static void OnButtonCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The class binding passes the control as sender; any other sender is ignored.
            var controller = sender as OutputChannelsController;
            if (controller == null)
            {
                return;
            }

            controller.OnButtonClick();
        }

        /// <summary>
        /// As on the input control; the property is cleared first, so that every click reaches the
        /// bound setter.
        /// </summary>
        protected void OnButtonClick()
        {
            // On Custom, CustomPreset takes a clone of the current state before SaveCommand is
            // set.
            if (OutputChannel.SelectedPreset == 0)
            {
                OutputChannel.CustomPreset = OutputChannel.CurrentPreset.Clone();
                SaveCommand = null;
                SaveCommand = ButtonClickCommand;
                return;
            }
            // Library presets (2 and up) pass both checks and nothing happens.
            if (OutputChannel.SelectedPreset == 1)
            {
                OpenCommand = null;
                OpenCommand = ButtonClickCommand;
                // FilePreset is read again after OpenCommand is set. If one is there by then, it
                // becomes the current preset, with the handlers moved; otherwise "Default" shows
                // as the name.
                if (OutputChannel.FilePreset != null)
                {
                    DetachPresetHandlers();
                    OutputChannel.CurrentPreset = OutputChannel.FilePreset.Clone();
                    ShowButtons(1);
                    AttachPresetHandlers();
                    OutputChannel.IsChanged = true;
                }
                else
                {
                    m_PresetName.Text = "Default";
                    m_PresetName.ToolTip = "Default";
                }
            }
        }

        private static void InitializeCommands()
        {
            // Created once, in the static constructor, and shared by every instance.
            ButtonClickCommand = new RoutedCommand("ButtonClickCommand", typeof(OutputChannelsController));
            CommandManager.RegisterClassCommandBinding(typeof(OutputChannelsController), new CommandBinding(ButtonClickCommand, OnButtonCommand));
        }
    }
}
