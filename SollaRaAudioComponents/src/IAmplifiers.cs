/*
 * Holds a list of IAmplifier and the one marked current, with SourseChanged reporting changes as
 * Boolean old and new pairs.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SollaRa.Audio.Components
{
    /// <summary>
    /// Represents the IAmplifiers interface.
    /// </summary>
    public interface IAmplifiers
    {
        #region Accessors

            System.Collections.Generic.IList<IAmplifier>Amplifiers{get;set;}
            IAmplifier CurrentAmplifier { get; set; }

        #endregion

        #region Events

            event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> SourseChanged;

        #endregion
    }
}
