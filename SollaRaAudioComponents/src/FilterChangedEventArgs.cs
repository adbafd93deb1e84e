/*
 * Event data carrying a single read-only string value.
 */
using System;

namespace SollaRa.Audio.Components
{
    public class FilterChangedEventArgs : EventArgs
    {
        public string Value { get; private set; }

        public FilterChangedEventArgs(string v) { Value = v; }
    }
}
