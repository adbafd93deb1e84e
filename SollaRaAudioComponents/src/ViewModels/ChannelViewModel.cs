/*
 * Holds the observable state of one audio channel (name, selection, enabled flag, volume, polarity
 * and a filter list) and raises property-change notifications through Caliburn.Micro's
 * PropertyChangedBase. IsSelected, Volume and Polarity also raise typed events carrying the old
 * and new values, so other code can react to a change without watching PropertyChanged. Update
 * re-raises notifications for four of the properties without changing them.
 */
using System;
using System.Collections.Generic;

using Caliburn.Micro;

using System.Windows;


namespace SollaRa.Audio.Components.ViewModels
{
    public class ChannelViewModel : PropertyChangedBase, IChannel
    {
        List<IFilter> m_filters;

        public IList<IFilter> Filters
        {
            get { return m_filters; }
            // Stores a copy of the given sequence, so later changes to the caller's collection are
            // not seen here; a null value throws from the List constructor.
            set
            {

                m_filters = new List<IFilter>(value);
                NotifyOfPropertyChange(() => Filters);
            }
        }

        bool m_isSelected;
        string m_name;

        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                // Assigning the current value again returns here, so neither PropertyChanged nor
                // SelectionChanged fires.
                if (m_isSelected == value)
                {
                    return;
                }

                var oldValue = m_isSelected;
                m_isSelected = value;
                // PropertyChanged goes out before SelectionChanged here; Volume below uses the
                // opposite order.
                NotifyOfPropertyChange(() => IsSelected);
                OnSeletionChanged(oldValue, value);

            }
        }

        /// <summary>
        /// Protected so a derived class that overrides Volume can read or write the backing value
        /// directly.
        /// </summary>
        protected double m_volume;
        public virtual double Volume
        {
            get { return m_volume; }
            set
            {
                if (m_volume == value)
                {
                    return;
                }

                var oldValue = m_volume;

                m_volume = value;
                OnVolumeChanged(oldValue, value);

                NotifyOfPropertyChange(() => Volume);
            }
        }

        bool m_polarity;
        public bool Polarity
        {
            get { return m_polarity; }
            set
            {
                // There is no equality check, so assigning the same polarity still raises
                // PolarityChanged and PropertyChanged, with equal old and new values.
                var oldValue = m_polarity;

                m_polarity = value;
                OnPolarityChanged(oldValue, value);

                NotifyOfPropertyChange(() => Polarity);
            }
        }

        bool m_IsEnabled;
        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set
            {
                // Only PropertyChanged is raised; this flag has no typed event, and Update does
                // not re-announce it.
                m_IsEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }


        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> SelectionChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> VolumeChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> PolarityChanged;



        public ChannelViewModel()
        {

        }

        /// <summary>
        /// Re-raises PropertyChanged for IsSelected, Name, Volume and Polarity without touching the
        /// fields or raising the typed events; IsEnabled and Filters are left out.
        /// </summary>
        public virtual void Update()
        {
            NotifyOfPropertyChange(() => IsSelected);
            NotifyOfPropertyChange(() => Name);
            NotifyOfPropertyChange(() => Volume);
            NotifyOfPropertyChange(() => Polarity);
        }

        protected virtual void OnSeletionChanged(bool oldValue, bool newValue)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation; the other two
            // raisers follow the same pattern.
            EventHandler<RoutedPropertyChangedEventArgs<bool>> handler = this.SelectionChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
            }

        }

        protected virtual void OnVolumeChanged(double oldValue, double newValue)
        {
            EventHandler<RoutedPropertyChangedEventArgs<double>> handler = this.VolumeChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }

        }

        protected virtual void OnPolarityChanged(bool oldValue, bool newValue)
        {
            EventHandler<RoutedPropertyChangedEventArgs<bool>> handler = this.PolarityChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
            }

        }

    }
}
