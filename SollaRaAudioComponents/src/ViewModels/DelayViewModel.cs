/*
 * Keeps a delay amount, DmtValue, limited to the range from 0 to DmtValueMax, and reports each
 * write through property-change notifications and old/new events. Setting DmsValueMax also sets
 * the DmtValueMax limit, scaled by SpeedSound, without notifying DmtValueMax or re-limiting the
 * current value. SetDelayParamter is a second write path that skips the limit and raises only
 * DmtValueChanged.
 */
using Caliburn.Micro;
using System;
using System.Windows;

namespace SollaRa.Audio.Components.ViewModels
{
    public class DelayViewModel : PropertyChangedBase, IDelay
    {
        #region Events
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> ValueChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> DmsValueChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> DmtValueChanged;

        #endregion


        #region Fields
        private string _name;
        private double _DmsValue;
        private double _DmtValue;

        #endregion

        #region Public Properties
        public string Name
        {
            get => _name; set
            {
                _name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public double DmtValue
        {
            get => _DmtValue;
            set
            {
                // No equality test, so every write raises DmtValueChanged and then ValueChanged,
                // even when the limited value equals the old one. With DmtValueMax at 10, writing
                // 15 stores 10 and writing -2 stores 0.
                CheckDmtValueValidity(value, out value);
                double previousValue = _DmtValue;
                _DmtValue = value;
                NotifyOfPropertyChange(() => DmtValue);
                OnDmtValueChanged(previousValue, value);
                OnValueChanged(previousValue, value);
            }
        }
        public double DmtValueMax { get => _DmtValueMax; set
            {
                if (_DmtValueMax == value)
                {
                    return;
                }
                _DmtValueMax = value;
                NotifyOfPropertyChange(() => DmtValueMax);
            }
        }

        public double DmsValueMax { get => _DmsValueMax; set
            {
                if(_DmsValueMax == value)
                {
                    return;
                }
                _DmsValueMax = value;
                // Example: a DmsValueMax of 100 sets the DmtValueMax field to 34.3. Because the
                // field is written directly, no DmtValueMax notification is raised.
                _DmtValueMax = value * SpeedSound;
                NotifyOfPropertyChange(() => DmsValueMax);
            }
        }
        #endregion



        public DelayViewModel(string name, double mt, double mt_max)
        {
            Name = name;
            // The limit must be set before the value because the value setter clamps against
            // _DmtValueMax, which is 0 until here. With mt 5 and mt_max 10, the reversed order
            // would store 0.
            DmtValueMax = mt_max;
            DmtValue = mt;
        }


        #region Protected Methods
        protected virtual void OnValueChanged(double OldValue, double NewValue)
        {
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
        }
        protected virtual void OnDmsValueChanged(double OldValue, double NewValue)
        {
            DmsValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
        }

        protected virtual void OnDmtValueChanged(double OldValue, double NewValue)
        {
            DmtValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
        }
        #endregion

        #region Public Methods
        public void SetDelayParamter(double ms, double mt)
        {
            _DmtValue = mt;
            // oldDmtValue is updated only by this method, so the test compares with the value this
            // method last stored, starting from 0.
            if (_DmtValue != oldDmtValue)
            {
                OnDmtValueChanged(oldDmtValue, _DmtValue);
                oldDmtValue = _DmtValue;
                NotifyOfPropertyChange(() => DmtValue);
            }
        }

        protected void CheckDmtValueValidity(double mt, out double mtOut)
        {
            // The upper limit is applied first, so a negative _DmtValueMax still yields 0. With a
            // limit of -1, an input of 5 becomes -1 and then 0.
            if (mt > _DmtValueMax)
            {
                mt = _DmtValueMax;
            }
            if (mt < 0)
            {
                mt = 0;
            }
            mtOut = mt;
        }
        #endregion

        #region Backup Values
        private double oldDmsValue;
        private double oldDmtValue;
        private const double SpeedSound = 0.343;
        private double _DmtValueMax;
        private double _DmsValueMax;
        #endregion
    }
}
