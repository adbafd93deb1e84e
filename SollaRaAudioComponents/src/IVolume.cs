/*
 * Declares a named volume with bounds, set together by one method and reported through a change
 * event carrying old and new values.
 */
using System;
using System.Windows;

namespace SollaRa.Audio.Components {
    public interface IVolume {
        string Name { get; set; }
        double Value { get; set; }
        double ValueMax { get; set; }
        double ValueMin { get; set; }
        event EventHandler<RoutedPropertyChangedEventArgs<double>> ValueChanged;
        void SetVolumeParamter(double value, double max,double min);
    }
}
