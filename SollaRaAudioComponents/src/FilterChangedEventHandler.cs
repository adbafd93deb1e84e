/*
 * Declares the handler signature for FilterChanged, which FilterViewModel raises with an empty
 * message.
 */
using System.Windows;

namespace SollaRa.Audio.Components
{
     public delegate void FilterChangedEventHandler(object sender, FilterChangedEventArgs e);
}
