/*
 * Event data carrying a single read-only string value.
 */
using System;

namespace SollaRa.Audio.Components
{
    public class AmplifierChangedEventArgs : EventArgs
    {
        public string Value { get; private set; }

        public AmplifierChangedEventArgs(string v) {Value = v;}
    }
}
