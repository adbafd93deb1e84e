/*
 * Declares a full limiter with voltage, impedance, power, their maxima, a byte form and cloning,
 * and a simpler limiter exposing only voltage. It also numbers the parameters of equalizer bands
 * and limiters.
 */
using System;
using System.Windows;

namespace SollaRa.Audio.Components {
    public interface ILimiter {
        string Name { get; set; }
        double Voltage { get; set; }
        double Impedance { get; set; }
        double Power { get; set; }
        double MaxVoltage { get; set; }
        double MaxPower { get; set; }
        byte[] GetDataByte();
        void SetDataByte(byte[] data);
        object Clone();

        event EventHandler<RoutedPropertyChangedEventArgs<bool>> LimiterChanged;
    }

    public interface ILimiterSimple {
        double Voltage { get; set; }

        event EventHandler<RoutedPropertyChangedEventArgs<double>> LimiterChanged;
    }


    /// <summary>
    /// Values run in order from NO = 0, so EQ1 is 1 and LIMITER is 6.
    /// </summary>
    public enum ParamType { NO = 0, EQ1, EQ2, EQ3, EQ4, EQ5, LIMITER }
    public enum SubParamType {
        NO = 0, EQ_STATE, EQ_TYPE, EQ_BOOST, EQ_FREQ, EQ_Q, LIMITER_VOLTAGE, LIMITER_IMPEDANCE
    }

}
