/*
 * Declares the handler signature for amplifier change events, taking a sender and
 * AmplifierChangedEventArgs.
 */
using System.Windows;

namespace SollaRa.Audio.Components
{
    public delegate void AmplifierChangedEventHandler(object sender, AmplifierChangedEventArgs e);
}
