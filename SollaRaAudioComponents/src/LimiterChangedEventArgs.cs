/*
 * Event data with a limiter's voltage, impedance and power, fixed at construction. Power is passed
 * in and is not computed from the other two.
 */
using System;

namespace SollaRa.Audio.Components
{
    public class LimiterChangedEventArgs : EventArgs
    {
		#region PROPERTIES

		public double Voltage { get; private set; }
        public double Impedance { get; private set; }
		public double Power { get; private set; }
        #endregion

        #region CONSTRUCTOR

        public LimiterChangedEventArgs(double voltage, double impedance, double power)
        {
            Voltage = voltage;
            Impedance = impedance;
			Power = power;

		}

		#endregion
	}
}
