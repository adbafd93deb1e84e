/*
 * Declares priority settings between the two inputs: an on/off state, the input it applies to,
 * trigger, overrun, release and gain levels, and a byte form of all settings. There is one change
 * event per setting plus a general one.
 */
using System;
using System.Windows;

namespace SollaRa.Audio.Components {
    /// <summary>
    /// IN1 is 1 and IN2 is 2, so casting to int gives channel numbers, not zero-based indexes.
    /// </summary>
    public enum InputChannelType { IN1 = 1, IN2 }
    /// <summary>
    /// PriorityOFF is 0, so default(PriorityState) is PriorityOFF.
    /// </summary>
    public enum PriorityState { PriorityOFF = 0, PriorityON }
    public interface IInputPriority {
        bool IsChanged { get; set; }
        PriorityState State { get; set; }
        InputChannelType InputChannel { get; set; }
        double Trigger { get; set; }
        double Overrun { get; set; }
        double Release { get; set; }
        double Gain { get; set; }

        byte[] GetDataByte();
        void SetDataByte(byte[] data);

        event EventHandler<RoutedPropertyChangedEventArgs<bool>> InputPriorityChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<PriorityState>> StateChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<InputChannelType>> InputChannelChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> TriggerChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> OverrunChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> ReleaseChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> GainChanged;
    }
}
