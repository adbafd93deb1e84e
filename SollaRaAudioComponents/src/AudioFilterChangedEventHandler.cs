/*
 * Declares the handler signature for AudioFilterChanged, which carries a filter's current audio
 * parameters.
 */
using System.Windows;

namespace SollaRa.Audio.Components
{
    public delegate void AudioFilterChangedEventHandler(object sender, AudioFilterChangedEventArgs e);
}
