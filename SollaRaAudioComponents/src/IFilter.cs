/*
 * Defines the contract for one equalizer filter. It covers the parameters (State, Type, Freq,
 * Boost, Q), the display colors, the selection and change flags, the sampled ModuleList and
 * FaseList, and the events raised when any of these change. FilterViewModel implements it. Type is
 * a plain int compared against FilterType codes. The Calculate methods take a precision that sets
 * how densely the lists are sampled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SollaRa.Audio.Components {
    /// <summary>
    /// Handler signature for limiter change notifications carrying LimiterChangedEventArgs; IFilter
    /// itself exposes no event of this type.
    /// </summary>
    public delegate void LimiterChangedEventHandler(object sender, LimiterChangedEventArgs e);
    /// <summary>
    /// Raised through FilterVisibilityChanged, passing the filter itself, with no event args.
    /// SingleFilterChangedEventHandler passes only the sender, so handlers have to read the
    /// filter's state from it.
    /// </summary>
    public delegate void SingleFilterChangedEventHandler(object sender);

    public interface IFilter {
        List<double> ModuleList { get; }
        List<double> FaseList { get; }

        Color FilterColor { get; set; }
        Color FilterColorLast { get; set; }
        bool IsEnable { get; set; }
        bool IsChanged { get; set; }
        string Name { get; set; }
        int Index { get; set; }
        FilterState State { get; set; }

        bool IsFilterOn { get; set; }
        int Type { get; set; }
        int Freq { get; set; }
        double Boost { get; set; }
        double Q { get; set; }
        double MaxBoost { get; set; }
        double MinBoost { get; set; }

        event FilterChangedEventHandler FilterChanged;
        event AudioFilterChangedEventHandler AudioFilterChanged;
        event SingleFilterChangedEventHandler FilterVisibilityChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> FrequencyChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> BoostChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> QChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<int>> TypeChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<Color>> ColorChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<bool>> SelectionChanged;

        void FilterUpdate();
        /// <summary>
        /// Sets all five parameters in one call; FilterViewModel's version bypasses the clamping
        /// that its individual setters apply.
        /// </summary>
        void SetFilterParamter(FilterState state, int type, int freq, double boost, double q);
        void CalculateFilterFase(double precision);
        void CalculateFilterFaseRad(double precision);
        void CalculateFilterModule(double precision);
    }
}
