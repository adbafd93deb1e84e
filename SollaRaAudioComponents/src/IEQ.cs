/*
 * Declares one equalizer band: its filter state, type, frequency, boost and Q, a byte-array form
 * of the whole band, and one change event per setting, each carrying the old and new values.
 */
using System;
using System.Windows;

namespace SollaRa.Audio.Components {
    public interface IEQ {
        bool IsChanged { get; set; }
        string Name { get; set; }
        FilterState State { get; set; }
        int Type { get; set; }
        int Freq { get; set; }
        double Boost { get; set; }
        double Q { get; set; }
        byte[] GetDataByte();
        void SetDataByte(byte[] data);
        /// <summary>
        /// Returns object, so callers cast the copy back to the implementing type.
        /// </summary>
        object Clone();

        event EventHandler<RoutedPropertyChangedEventArgs<bool>> EQChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<int>> TypeChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> FrequencyChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> BoostChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> QChanged;
    }
}
