/*
 * Holds the settings of one equalizer band (state, type, frequency, boost and Q). Each change made
 * through a setter raises that property's old/new event and the EQChanged event, and sets the
 * IsChanged flag. Boost and Q are clamped on write, while the constructors write the fields
 * directly, so they neither clamp nor raise anything. GetDataByte packs the band into seven bytes.
 * SetDataByte unpacks them through the setters, so loading raises the same events as an edit.
 */
using Caliburn.Micro;
using System;
using System.Windows;

namespace SollaRa.Audio.Components.ViewModels
{
    public class EQViewModel : PropertyChangedBase, IEQ
    {
        #region Value Boundaries
        private const double MAX_FREQ = 20000.0;
        private const double MIN_FREQ = 20.0;
        private const double MAX_BOOST = 12.0;
        private const double MIN_BOOST = -12.0;
        private const double MAX_Q = 10.0;
        private const double MIN_Q = 0.30f;
        #endregion

        #region Backup Values
        private double oldFreq;
        private double oldBoost;
        private double oldQ;

        /// <summary>
        /// Set to true by every property setter except its own. Nothing in this class sets it back
        /// to false.
        /// </summary>
        private bool _isChanged;
        private string _name;
        private FilterState _state;
        private int _type;
        private int _freq;
        private double _boost;
        private double _q;
        #endregion

        #region Events
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> EQChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<FilterState>> StateChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<int>> TypeChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> FrequencyChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> BoostChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> QChanged;
        #endregion

        #region Public Properties
        public bool IsChanged
        {
            get => _isChanged; 
            set
            {
                _isChanged = value;
                NotifyOfPropertyChange(() => IsChanged);
            }
        }

        public string Name
        {
            get => _name; set
            {
                _name = value;
                // Name has no equality test, so every write marks the band changed. EQChanged is
                // raised before IsChanged is updated, so its OldValue is the prior flag: (false,
                // true) on the first change and (true, true) after.
                OnEQChanged(_isChanged, true);
                IsChanged = true;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public virtual FilterState State
        {
            get => _state; set
            {
                if (_state == value)
                {
                    return;
                }
                _state = value;
                // OnStateChanged takes no values and does nothing here; it is a hook for
                // subclasses.
                OnStateChanged();
                OnEQChanged(_isChanged, true);
                IsChanged = true;
                NotifyOfPropertyChange(() => State);
            }
        }

        public virtual int Type
        {
            get => _type; set
            {
                if (_type == value)
                {
                    return;
                }
                // The event is raised before the field is assigned, so a handler that reads Type
                // still sees the old value. The same order holds for Freq, Boost and Q.
                OnTypeChanged(_type, value);
                _type = value;
                OnEQChanged(_isChanged, true);
                IsChanged = true;
                NotifyOfPropertyChange(() => Type);
            }
        }

        public virtual int Freq
        {
            get => _freq; set
            {
                if (_freq == value)
                {
                    return;
                }
                // Freq is stored as given, with no range check in this setter.
                OnFrequencyChanged(_freq, value);
                _freq = value;
                OnEQChanged(_isChanged, true);
                IsChanged = true;
                NotifyOfPropertyChange(() => Freq);
            }
        }
        public virtual double Boost
        {
            get => _boost; set
            {
                // Clamps into [-12, 12] before the equality test and any event, so a value clamped
                // to the current one changes nothing and handlers only ever receive the limited value.
                CheckBoostValidity(value, out value);
                if (_boost == value)
                {
                    return;
                }
                OnBoostChanged(_boost, value);
                _boost = value;
                OnEQChanged(_isChanged, true);
                IsChanged = true;
                NotifyOfPropertyChange(() => Boost);
            }
        }

        public virtual double Q
        {
            get => _q; set
            {
                // Clamps into [0.3, 10] before the equality test. At 10, the packed byte holds 100.
                CheckQValidity(value, out value);
                if (_q == value)
                {
                    return;
                }
                OnQChanged(_q, value);
                _q = value;
                OnEQChanged(_isChanged, true);
                IsChanged = true; 
                NotifyOfPropertyChange(() => Q);
            }
        }
        #endregion

        #region Constructor

        public EQViewModel()
        {

        }
        public EQViewModel(EQ eq)
        {
            // Copies the fields directly, so there is no clamping, no event is raised, and
            // IsChanged stays false.
            _name = eq.Name;
            _state = eq.State;
            _freq = eq.Freq;
            _boost = eq.Boost;
            _q = eq.Q;
            _type = eq.Type;
        }

        public EQViewModel(FilterState state, int type, int freq, double boost, double q)
        {
            _state = state;
            _freq = freq;
            _boost = boost;
            _q = q;
            _type = type;
        }
        public EQViewModel(string name, FilterState state, int type, int freq, double boost, double q)
        {
            _name = name;
            _state = state;
            _freq = freq;
            _boost = boost;
            _q = q;
            _type = type;
        }
        #endregion

        #region Protected Method
        protected virtual void OnEQChanged(bool OldValue, bool NewValue)
        {
            EQChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(OldValue, NewValue));
        }
        protected virtual void OnStateChanged()
        {

        }

        protected virtual void OnTypeChanged(int OldValue, int NewValue)
        {
            TypeChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<int>(OldValue, NewValue));
        }
        protected virtual void OnFrequencyChanged(double OldValue, double NewValue)
        {
            FrequencyChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
        }
        protected virtual void OnBoostChanged(double OldValue, double NewValue)
        {
            BoostChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
        }
        protected virtual void OnQChanged(double OldValue, double NewValue)
        {
            QChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
        }

        public byte[] GetDataByte()
        {
            // Boost is rounded to tenths and scaled by 10, then split into two bytes as a 16-bit
            // two's-complement value. Example: -3.5 gives -35, stored as 0xFF, 0xDD.
            int boostInt = (int)(Math.Round(Boost, 1) * 10);
            byte state = (byte)State;
            byte type = (byte)Type;
            // The layout is state, type, frequency high and low byte, boost high and low byte,
            // then Q. Example: Freq 1000 (0x03E8) gives 0x03, 0xE8, and any bits above 16 are
            // dropped.
            byte freq1 = (byte)((Freq & 0xFF00) >> 8);
            byte freq2 = (byte)(Freq & 0x00FF);
            byte boost1 = (byte)((boostInt & 0xFF00) >> 8);
            byte boost2 = (byte)((boostInt & 0x00FF));
            // Q is rounded to tenths and scaled by 10 into one byte, so 0.7 gives 7.
            byte q = (byte)(Math.Round(Q, 1) * 10);
            return new byte[] { state, type, freq1, freq2, boost1, boost2, q };
        }

        public void SetDataByte(byte[] data)
        {
            // Needs at least seven bytes. A shorter array throws IndexOutOfRangeException at the
            // first missing index, after the earlier properties have already been set.
            State = (FilterState)(data[0]);
            Type = data[1];
            // Freq is written once, from both bytes, so its events see only the combined value.
            Freq = (data[2] << 8) | data[3];
            // The cast to short restores the sign: 0xFF, 0xDD gives -35, so Boost becomes -3.5.
            // Values outside ±12 are then clamped by the setter.
            short boostShort = (short)((data[4] << 8) | data[5]);
            Boost = boostShort / 10.0;

            // A byte yields 0 to 25.5, which the Q setter clamps into [0.3, 10].
            Q = data[6] / 10.0;
        }

        protected void CheckFreqValidity(double freq, out double freqOut)
        {
            // Clamps into [20, 20000]. As in the other checks, the upper bound is tested first.
            if (freq > MAX_FREQ)
            {
                freq = MAX_FREQ;
            }
            if (freq < MIN_FREQ)
            {
                freq = MIN_FREQ;
            }
            freqOut = freq;
        }

        protected void CheckBoostValidity(double boost, out double boostOut)
        {
            if (boost > MAX_BOOST)
            {
                boost = MAX_BOOST;
            }
            if (boost < MIN_BOOST)
            {
                boost = MIN_BOOST;
            }
            boostOut = boost;
        }
        protected void CheckQValidity(double q, out double qOut)
        {
            if (q > MAX_Q)
            {
                q = MAX_Q;
            }
            if (q < MIN_Q)
            {
                q = MIN_Q;
            }
            qOut = q;
        }


        public object Clone()
        {
            // The copy goes through the setters, so Boost and Q are clamped again. The Name setter
            // also sets the copy's IsChanged to true, whatever the source's flag is.
            return new EQViewModel
            {
                Name = Name,
                State = State,
                Type = Type,
                Freq = Freq,
                Boost = Boost,
                Q = Q
            };
        }
        #endregion
    }
}
