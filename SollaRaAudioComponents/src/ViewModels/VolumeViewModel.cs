/*
 * Keeps a volume level clamped to the fixed range from -80 to 6, and raises ValueChanged with the
 * old and new values on each write through the Value setter. ValueMax and ValueMin are separate
 * notifying properties, and the Value setter clamps against the constants, not against them.
 * SetVolumeParamter writes the value and both bounds together without clamping.
 */
using Caliburn.Micro;
using System;
using System.Windows;
namespace SollaRa.Audio.Components.ViewModels
{
    public class VolumeViewModel : PropertyChangedBase, IVolume
    {
        #region Events
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> ValueChanged;
        #endregion

        #region Value Boundaries
        private const double VOLUME_MAX = 6.0;
        private const double VOLUME_MIN = -80.0;
        #endregion

        #region Backup Values
        /// <summary>
        /// Used only by SetVolumeParamter, to hold the value from before its write.
        /// </summary>
        private double oldValue;

        private double _Value;

        private double _ValueMax;

        private double _ValueMin;

        #endregion

        #region Public Properties
        public string Name { get; set; }
        public virtual double Value { get => _Value; set
            {
                // No equality test, so every write raises ValueChanged, and it does so before the
                // field is assigned. Writing 10 stores 6; writing -100 stores -80.
                CheckValueValidity(value, out value);
                OnValueChanged(_Value, value);
                _Value = value;
                NotifyOfPropertyChange(() => Value);
            }
        }
        public double ValueMax
        {
            get => _ValueMax; set
            {
                if(_ValueMax == value)
                {
                    return;
                }
                _ValueMax = value;
                NotifyOfPropertyChange(() => ValueMax);
            }
        }
        public double ValueMin
        {
            get => _ValueMin; set
            {
                if(_ValueMin == value)
                {
                    return;
                }
                _ValueMin = value;
                NotifyOfPropertyChange(() => ValueMin);
            }
        }
        #endregion

        public VolumeViewModel()
        {
            // Unless Value is overridden, this only sets the field, because ValueChanged has no
            // subscribers yet and OnValueChanged returns at its null test. The bounds are then
            // written to the fields directly, without notification.
            Value = 0.0;
            _ValueMax = VOLUME_MAX;
            _ValueMin = VOLUME_MIN;
        }
        #region Protected Methods
        protected virtual void OnValueChanged(double OldValue, double NewValue)
        {
            if (ValueChanged == null)
            {
                return;
            }
            ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Writes the fields directly with no clamping. The change test compares against the value
        /// held before this call, however it was set.
        /// </summary>
        public  void SetVolumeParamter(double value, double max, double min)
        {
            oldValue = _Value;
            _Value = value;
            _ValueMax = max;
            _ValueMin = min;
            // The bound notifications are raised on every call, even when the bounds are
            // unchanged. The value notification and event are raised only when the value differs.
            NotifyOfPropertyChange(() => ValueMax);
            NotifyOfPropertyChange(() => ValueMin);
            if(_Value != oldValue)
            {
                OnValueChanged(oldValue, _Value);
                oldValue = _Value;
                NotifyOfPropertyChange(() => Value);
            }
        }

        protected void CheckValueValidity(double value, out double valueOut)
        {
            // The upper limit is tested first, then the lower, and both are the constants.
            if (value > VOLUME_MAX)
            {
                value = VOLUME_MAX;
            }
            if (value < VOLUME_MIN)
            {
                value = VOLUME_MIN;
            }
            valueOut = value;
        }
        #endregion
    }
}
