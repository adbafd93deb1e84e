/*
 * Defines what an audio channel implementation must expose: a replaceable filter list, a name, and
 * selection, volume and polarity values. Handlers learn of changes through events that carry both
 * the old and the new value. Callers can also invoke Update, which takes no arguments and returns
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SollaRa.Audio.Components
{
    public interface IChannel
    {
        #region Accessors

        /// <summary>
        /// Filters holds IFilter items such as FilterViewModel. Volume, polarity and selection each
        /// have a matching changed event below.
        /// </summary>
        System.Collections.Generic.IList<IFilter> Filters
        {
            // Because there is a setter as well as a getter, implementations must accept a whole
            // new list, not only changes to its items.
            get;
            set;
        }
        String Name
        {
            get;
            set;
        }
        Boolean IsSelected
        {
            get;
            set;
        }
        Double Volume
        {
            get;
            set;
        }
        Boolean Polarity
        {
            get;
            set;
        }
        #endregion

        #region Events

        /// <summary>
        /// The args type comes from WPF, so handlers read OldValue and NewValue as Boolean or
        /// Double.
        /// </summary>
        event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> SelectionChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<Double>> VolumeChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> PolarityChanged;
        #endregion

        #region Methods

        void Update();

        #endregion
    }
}
