/*
 * Describes an output channel with the same preset arrangement as inputs, plus delay and limiter
 * values and a byte form for each. An output preset has four equalizer bands and a limiter.
 */
using System.Collections.Generic;

namespace SollaRa.Audio.Components {
    public interface IOutputChannel {
        bool IsChanged { get; set; }
        IOutputPreset CurrentPreset { get; set; }
        IOutputPreset FilePreset { get; set; }
        IList<IOutputPreset> PresetLib { get; set; }
        IOutputPreset CustomPreset { get; set; }
        int SelectedPreset { get; set; }
        string Name { get; set; }
        double Delay { get; set; }
        double Limiter { get; set; }
        /// <summary>
        /// Read-only, so the upper limiter voltage comes from the implementation and cannot be set
        /// through this interface.
        /// </summary>
        double MaxLimVoltage { get; }
        byte[] GetDelayDataByte();
        byte[] GetLimiterDataByte();
    }

    public interface IOutputPreset {
        string Name { get; set; }
        IEQ EQ1 { get; set; }
        IEQ EQ2 { get; set; }
        IEQ EQ3 { get; set; }
        IEQ EQ4 { get; set; }
        ILimiter Limiter { get; set; }
        IOutputPreset Clone();
    }
}
