/*
 * Holds one output channel's settings: a delay, a limiter level, and which output preset is active
 * among a custom preset, a file preset and a preset library. SelectedPreset chooses the source: 0
 * is the custom preset, 1 the file preset, and 2 or more an entry of PresetLib offset by two. The
 * Delay and Limiter setters clamp their input, ignore unchanged values, raise their own event and
 * set IsChanged, whose setter always raises ChannelChanged. GetDelayDataByte and
 * GetLimiterDataByte pack values into big-endian bytes, and the limiter bytes also carry the
 * current preset's limiter impedance.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Caliburn.Micro;

namespace SollaRa.Audio.Components.ViewModels
{
    public class OutputChannelViewModel : PropertyChangedBase, IOutputChannel
    {
        /// <summary>
        /// Default name kept when the amplifier-only constructor is used.
        /// </summary>
        string m_name = "SPK";
        bool m_isChanged;
        public bool IsChanged
        {
            get { return m_isChanged; }
            set 
            {
                // ChannelChanged fires on every assignment, even when the value is unchanged,
                // while PropertyChanged fires only on a real change; Delay and Limiter assign true
                // on each change, so each change raises ChannelChanged again.
                bool oldvalue = m_isChanged;
                if (m_isChanged != value)
                {
                    m_isChanged = value;
                    NotifyOfPropertyChange(() => IsChanged);
                }
                OnChannelChanged(oldvalue, value);

            }
        }


        /// <summary>
        /// 通道名称
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { 
                m_name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        /// <summary>
        /// 选中预设参数
        /// </summary>
        int m_selectedPreset;
        /// <summary>
        /// 0 stands for CustomPreset, 1 for FilePreset, and 2 or more for PresetLib[value - 2];
        /// this setter only stores the number and does not switch CurrentPreset.
        /// </summary>
        public int SelectedPreset
        {
            get { return m_selectedPreset; }
            set { m_selectedPreset = value;
            NotifyOfPropertyChange(() => SelectedPreset);
            
            }
        }


        /// <summary>
        /// 输出延时
        /// </summary>
        double m_delay;
        private const Double MAX_DELAY_MS = 8.75;
        private const Double MIN_DELAY_MS = 0;
        public double Delay
        {
            get { return m_delay; }
            set {
                // Clamps to 0–8.75 ms before the comparison, so setting 10 while already at 8.75
                // changes nothing.
                CheckDelayValidity(value, out value);
                if (m_delay == value)
                {
                    return;
                }

                double oldValue = m_delay;
                m_delay = value;

                OnDelayChanged(oldValue, value);

                // ChannelChanged is raised after DelayChanged and before PropertyChanged for
                // Delay.
                IsChanged = true;
                NotifyOfPropertyChange(() => Delay);
            }
        }
        /// <summary>
        /// 变量
        /// </summary>
        double m_limiter;
        private const Double MAX_LIMITER_VPK = 35;
        private const Double MIN_LIMITER_VPK = 0;

        public double Limiter
        {
            get { return m_limiter; }
            set {
                // Clamped to 0..35 before the comparison, in the same way as Delay.
                CheckLimiterValidity(value, out value);
                if (m_limiter == value)
                {
                    return;
                }

                double oldValue = m_limiter;
                m_limiter = value;

                OnLimiterChanged(oldValue, value);
                IsChanged = true;
                NotifyOfPropertyChange(() => Limiter);
            }
        }
        /// <summary>
        /// 变量
        /// </summary>
        double m_maxlimvoltage;
        /// <summary>
        /// Taken from the amplifier at construction and read-only afterwards.
        /// </summary>
        public double MaxLimVoltage
        {
            get { return m_maxlimvoltage; }
        }

        /// <summary>
        /// 文件预设值
        /// </summary>
        IOutputPreset m_filepreset;
        public IOutputPreset FilePreset
        {
            get { return m_filepreset; }
            set { m_filepreset = value;
            // FilePresetChanged is raised on every assignment, including when the same preset is
            // assigned again.
            OnFilePresetChanged();
            NotifyOfPropertyChange(() => FilePreset);
            }
        }
        /// <summary>
        /// 当前预设值
        /// </summary>
        IOutputPreset m_currentpreset;
        public IOutputPreset CurrentPreset
        {
            get { return m_currentpreset; }
            set {
                
                m_currentpreset = value;
                OnCurrentPresetChanged();
                NotifyOfPropertyChange(() => CurrentPreset);
            }
        }

        /// <summary>
        /// 预设库
        /// </summary>
        List<IOutputPreset> m_presetlib;
        public IList<IOutputPreset> PresetLib
        {
            get { return m_presetlib; }
            // Copies the given list, whereas the full constructor keeps the caller's list itself.
            set { 
                m_presetlib = new List<IOutputPreset>(value);
                NotifyOfPropertyChange(() => PresetLib); }
        }
        /// <summary>
        /// 自定义预设值
        /// </summary>
        IOutputPreset m_custompreset;
        public IOutputPreset CustomPreset
        {
            get { return m_custompreset; }
            set { m_custompreset = value;
            NotifyOfPropertyChange(() => CustomPreset);
            }
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> ChannelChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> DelayChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> LimiterChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> FilePresetChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> CurrentPresetChanged;

        /// <summary>
        /// Only the voltage limit is set: the name stays "SPK", the presets and PresetLib stay
        /// null, and delay and limiter are 0.
        /// </summary>
        public OutputChannelViewModel(IAmplifier amplifier)
        {
            m_maxlimvoltage = amplifier.MaxOutVoltage;
        }
        /// <summary>
        /// Starts with new default File and Custom presets built from the amplifier, then puts the
        /// passed preset into the slot that selectedPreset names; for library indexes it only
        /// checks that the preset matches the library entry.
        /// </summary>
        public OutputChannelViewModel(string name, int selectedPreset, OutputPresetViewModel preset, List<IOutputPreset> presetLib, double delay, double limiter, IAmplifier amplifier)
        {
 

            m_name = name;
            m_maxlimvoltage = amplifier.MaxOutVoltage;
            m_selectedPreset = selectedPreset;
            m_filepreset = new OutputPresetViewModel("File",amplifier);
            m_custompreset = new OutputPresetViewModel("Custom",amplifier);

            // PresetLib must be stored before CheckPresetValidity below, which reads it.
            m_presetlib = presetLib;
            m_currentpreset = preset;
            if (selectedPreset == 0)
            {
                m_custompreset = preset;
            }
            else if (selectedPreset == 1)
            {
                m_filepreset = preset;
            }
            else
            {
                // Negative values also end up here and fall back to custom.
                CheckPresetValidity(preset);
            }

            // Delay and limiter are stored as given, without the clamping their setters apply.
            m_delay = delay;
            m_limiter = limiter;
        }

        protected virtual void OnChannelChanged(bool oldValue, bool newValue)
        {
            EventHandler<RoutedPropertyChangedEventArgs<bool>> handler = this.ChannelChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
            }

        }

        /// <summary>
        /// Passes a fixed false→true pair instead of the old and new presets, as
        /// OnFilePresetChanged does, so handlers learn only that a change happened.
        /// </summary>
        protected virtual void OnCurrentPresetChanged()
        {
            EventHandler<RoutedPropertyChangedEventArgs<bool>> handler = this.CurrentPresetChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<bool>(false, true));
            }

        }

        protected virtual void OnFilePresetChanged()
        {
            EventHandler<RoutedPropertyChangedEventArgs<bool>> handler = this.FilePresetChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<bool>(false, true));
            }

        }
        protected virtual void OnDelayChanged(double oldValue, double newValue)
        {
            EventHandler<RoutedPropertyChangedEventArgs<double>> handler = this.DelayChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }

        }

        protected virtual void OnLimiterChanged(double oldValue, double newValue)
        {
            EventHandler<RoutedPropertyChangedEventArgs<double>> handler = this.LimiterChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }

        }

        protected void CheckDelayValidity(double delay, out double delayOut)
        {
            if (delay > MAX_DELAY_MS)
            {
                delay = MAX_DELAY_MS;
            }
            if (delay < 0)
            {
                delay = 0;
            }
            delayOut = delay;
        }

        protected void CheckLimiterValidity(double limiter, out double limiterOut)
        {
            if (limiter > MAX_LIMITER_VPK)
            {
                limiter = MAX_LIMITER_VPK;
            }

            if (limiter < 0)
            {
                limiter = 0;
            }
            limiterOut = limiter;
        }

        protected void CheckPresetValidity(IOutputPreset preset)
        {
            // Uses index SelectedPreset - 2, so 3 maps to PresetLib[1]. The range tests run first,
            // so an index outside the list never reaches the indexer. On a mismatch the channel
            // falls back to custom with this preset.
            if (m_selectedPreset - 2 < 0 || m_selectedPreset - 2 >= m_presetlib.Count || preset.Name != m_presetlib[m_selectedPreset - 2].Name)
            {
                m_selectedPreset = 0;
                m_custompreset = preset;
            }
        }
        public byte[] GetDelayDataByte()
        {
            // Delay goes out in hundredths as a 16-bit big-endian value: the maximum of 8.75
            // becomes 875, which gives bytes 0x03, 0x6B.
            int data = (int)Math.Round(Delay * 100);
            byte dataH = (byte)((data & 0xFF00) >> 8);
            byte dataL = (byte)(data & 0xFF);
            return new byte[] { dataH, dataL };
        }
        /// <summary>
        /// Uses the same four-byte layout as LimiterViewModel.GetDataByte, but the first pair is
        /// this channel's Limiter level and the second is the current preset's limiter impedance;
        /// CurrentPreset and its Limiter must be set. Example: Limiter 35 with impedance 8 gives
        /// 350 and 80, bytes 0x01, 0x5E, 0x00, 0x50.
        /// </summary>
        public byte[] GetLimiterDataByte()
        {
            int value = (int)(Math.Round(Limiter, 1) * 10);
            int impedance = (int)(Math.Round(CurrentPreset.Limiter.Impedance, 1) * 10);
            byte valueH = (byte)((value & 0xFF00) >> 8);
            byte valueL = (byte)(value & 0xFF);
            byte impedanceH = (byte)((impedance & 0xFF00) >> 8);
            byte impedanceL = (byte)(impedance & 0xFF);
            return new byte[] { valueH, valueL, impedanceH, impedanceL };
        }
    }
}
