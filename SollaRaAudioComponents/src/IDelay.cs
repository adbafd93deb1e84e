/*
 * Declares a named delay whose two settings are set together by one method and reported through
 * separate change events.
 */
using System;
using System.Windows;

namespace SollaRa.Audio.Components {
    public interface IDelay {
        string Name { get; set; }
        double DmtValue { get; set; }
        event EventHandler<RoutedPropertyChangedEventArgs<double>> DmsValueChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> DmtValueChanged;
        void SetDelayParamter(double ms, double mt);
    }
}
