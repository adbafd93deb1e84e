/*
 * Models an output limiter as a voltage, a load impedance and the resulting power. Values are kept
 * within a maximum voltage and maximum power fixed at construction, and within a fixed impedance
 * range of 2 to 96. The Voltage and Impedance setters clamp their input and then recompute Power
 * as voltage squared over impedance, and the Power setter clamps again, raises LimiterChanged and
 * sets IsChanged. When impedance drops below 4, voltage is lowered if needed to hold the current
 * power. GetDataByte and SetDataByte convert voltage and impedance to and from four bytes in
 * tenths.
 */
using System;
using System.Windows;
using Caliburn.Micro;

namespace SollaRa.Audio.Components.ViewModels
{
    public class LimiterViewModel : PropertyChangedBase, ILimiter
    {
        bool _isChanged;
        public bool IsChanged
        {
            get { return _isChanged; }
            set { 
                _isChanged = value;
                NotifyOfPropertyChange(() => IsChanged);
            }
        }
        string _name;
        public string Name
        {
            get { return _name; }
            set 
            {
                _name = value;
                // LimiterChanged receives the previous IsChanged as its old value and true as its
                // new value, and runs before IsChanged itself is set; Power does the same.
                OnLimiterChanged(_isChanged, true);
                IsChanged = true;
                NotifyOfPropertyChange(() => Name); 
            }
        }

        double _voltage;

        private const Double MAX_IMPEDANCE = 96;
        private const Double MIN_IMPEDANCE = 2;

        public double Voltage
        { 
            get { return _voltage; }
            set 
            {
                // Clamps to 0..MaxVoltage, then down to the highest voltage that stays within
                // MaxPower at the current impedance; power is then recomputed through the Power
                // setter, which is what raises LimiterChanged for a voltage change.
                CheckVoltageValidity(value, out value);

                _voltage = value;
                NotifyOfPropertyChange(() => Voltage);
                CalculatePower(); 
            }
        }
        double _impedance;
        public double Impedance
        {
            get { return _impedance; }
            set 
            {
                CheckImpedanceValidity(value, out value);
                _impedance = value;
                NotifyOfPropertyChange(() => Impedance);
                //阻抗小于4时调整电压
                if (_impedance < 4)
                {
                    // Example with MaxPower 200, impedance 8 and power 100 (voltage about 28.28):
                    // at impedance 2 that voltage would give 400, so CalculateVoltage sets the
                    // voltage to sqrt(100 × 2) ≈ 14.14, and power stays at 100.
                    CalculateVoltage();
                }
                else
                {
                    // At 4 or above, voltage is kept as it is and power is recomputed from it.
                    CalculatePower();
                }
            
            }

        }
        double _power;
        public double Power
        {
            get { return _power; }
            set 
            {
                // Every voltage or impedance change reaches this setter through CalculatePower, so
                // each one raises LimiterChanged and sets IsChanged.
                CheckPowerValidity(value, out value);
                _power = value;
                NotifyOfPropertyChange(() => Power);
                OnLimiterChanged(_isChanged, true);
                IsChanged = true;
               
            }
        }
        double _maxvoltage;
        public double MaxVoltage
        {
            get { return _maxvoltage; }
            set { 
                _maxvoltage = value;
                NotifyOfPropertyChange(() => MaxVoltage);
            }
        }
        double _maxpower;
        public double MaxPower
        {
            get { return _maxpower; }
            set { _maxpower = value;
            NotifyOfPropertyChange(() => MaxPower);
            }
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> LimiterChanged;

        public LimiterViewModel(string name, double voltage, double impedance, double maxvoltage,double maxpower)
        {
            _name = name;
            // The max values must be stored before the checks below, because both checks read
            // them.
            _maxvoltage = maxvoltage;
            _maxpower = maxpower;

            //先进行阻抗合理性检测,尽量维持功率
            CheckImpedanceValidity(impedance, out _impedance);
            // This check divides by _impedance, so it depends on the impedance having been
            // validated just above.
            CheckVoltageValidity(voltage, out _voltage);

            // Goes through the Power setter, so a newly built limiter already has IsChanged true;
            // LimiterChanged is also raised, though no handler can be attached yet.
            CalculatePower();
        }
        protected virtual void OnLimiterChanged(bool OldValue, bool NewValue)
        {
            EventHandler<RoutedPropertyChangedEventArgs<bool>> handler = this.LimiterChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<bool>(OldValue, NewValue));
            }

        }
        /// <summary>
        /// Writes voltage and impedance without the clamping their setters apply; only the
        /// recomputed power is validated, in the Power setter.
        /// </summary>
        public void SetLimiterParamter(double voltage, double impedance)
        {
            _voltage = voltage;
            _impedance = impedance;
            NotifyOfPropertyChange(() => Voltage);
            NotifyOfPropertyChange(() => Impedance);
            CalculatePower();
        }


        protected void CalculatePower()
        {
            Power = Voltage * Voltage / Impedance;
        }

        protected void CalculateVoltage()
        {
            // Computes the power at the new impedance using the old voltage; if it stays under
            // MaxPower, the voltage is kept.
            if (Voltage * Voltage / Impedance < _maxpower)
            {
                CalculatePower();
            }
            else
            {
                // Solves P = V²/Z for V using the power held before the impedance change; the
                // Voltage setter then re-checks the result and recomputes power.
                Voltage = Math.Sqrt(Power * Impedance);
            }

        }

        protected void CheckVoltageValidity(double voltage, out double voltageOut)
        {
            if (voltage > _maxvoltage)
            {
                voltage = _maxvoltage;

            }
            if (voltage < 0)
            {
                voltage = 0;
            }

           //当前电压下的功率超限
            if (voltage * voltage / _impedance > _maxpower)
            {
                // Rounded to one decimal. Example: MaxPower 100 at impedance 4 gives sqrt(400) =
                // 20.0.
                voltage = Math.Round(Math.Sqrt(_maxpower * _impedance), 1);
            }

            voltageOut = voltage;
        }
        protected void CheckImpedanceValidity(double impedance, out double impedanceOut)
        {
            if (impedance > MAX_IMPEDANCE)
            {
                impedance = MAX_IMPEDANCE;
            }

            if (impedance < MIN_IMPEDANCE)
            {
                impedance = MIN_IMPEDANCE;
            }
            impedanceOut = impedance;
        }
        protected void CheckPowerValidity(double power, out double powerOut)
        {
            if (power > _maxpower)
            {
                power = _maxpower;
                
            }
            if (power < 0)
            {
                power = 0;
            }
            powerOut = power;
        }

        public byte[] GetDataByte()
        {
            // Both values go out as 16-bit big-endian counts of tenths: voltage 20 and impedance 4
            // become 200 and 40, giving bytes 0x00, 0xC8, 0x00, 0x28.
            int value = (int)(Math.Round(Voltage, 1) * 10);
            int impedance = (int)(Math.Round(Impedance, 1) * 10); 
            byte valueH= (byte)((value & 0xFF00) >> 8); 
            byte valueL= (byte)(value & 0xFF);
            byte impedanceH= (byte)((impedance & 0xFF00) >> 8);
            byte impedanceL= (byte)(impedance & 0xFF);
            return new byte[] { valueH, valueL, impedanceH, impedanceL };
        }

        /// <summary>
        /// Needs at least 4 bytes. Impedance is set first, so the voltage is checked against the
        /// impedance it was sent with, not the one it replaces.
        /// </summary>
        public void SetDataByte(byte[] data)
        {
            // The Int16 cast reads each pair as signed, so a high byte of 0x80 or more gives a
            // negative value, which the setters then clamp to 0 for voltage and to 2 for
            // impedance.
            Int16 tempVolt = (Int16)((data[0] << 8) | data[1]);
            Int16 tempImpedance = (Int16)((data[2] << 8) | data[3]);
            Impedance = tempImpedance / 10.0;
            Voltage = tempVolt / 10.0;
        }

        /// <summary>
        /// Rebuilt through the constructor, so the copy's values are clamped again, it has no event
        /// handlers, and its IsChanged is true.
        /// </summary>
        public object Clone()
        {
            return new LimiterViewModel(this.Name,this.Voltage,this.Impedance,this.MaxVoltage,this.MaxPower);
        }
    }
}
