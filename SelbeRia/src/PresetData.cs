/*
 * Builds the preset libraries that a channel reaches from preset index 2 upward. Each class fills
 * PresetLib once, in its constructor, with a single "Flat" entry whose bands are all FilterOFF:
 * five bands for input and four for output. An output library is built for a given amplifier.
 */
using System.Collections.Generic;
using SollaRa.Audio.Components;
using SollaRa.Audio.Components.ViewModels;

namespace SelbeRia
{
    /// <summary>
    /// The input preset library. PresetLib[0] is channel preset index 2, shown as "Flat".
    /// </summary>
    public class PresetDataInput
    {
        /// <summary>
        /// Set only by the constructor, but callers get the list itself, so an entry added there is
        /// what PresetLib[index - 2] then finds.
        /// </summary>
        public List<IInputPreset> PresetLib { get; private set; }

        public PresetDataInput()
        {
            PresetLib = new List<IInputPreset>
            {
                new InputPresetViewModel
                {
                    // The bands differ only in name and frequency: 50, 100, 500, 2000 and 5000.
                    Name = "Flat",
                    EQ1 = new EQViewModel("Band1", FilterState.FilterOFF, 4, 50, 0, 1),
                    EQ2 = new EQViewModel("Band2", FilterState.FilterOFF, 4, 100, 0, 1),
                    EQ3 = new EQViewModel("Band3", FilterState.FilterOFF, 4, 500, 0, 1),
                    EQ4 = new EQViewModel("Band4", FilterState.FilterOFF, 4, 2000, 0, 1),
                    EQ5 = new EQViewModel("Band5", FilterState.FilterOFF, 4, 5000, 0, 1)
                }
            };
        }
    }

    /// <summary>
    /// The output preset library, built with the amplifier so that the limiter fits its model.
    /// </summary>
    public class PresetDataOutput
    {
        public List<IOutputPreset> PresetLib { get; private set; }

        public PresetDataOutput(IAmplifier amplifier)
        {
            PresetLib = new List<IOutputPreset>
            {
                new OutputPresetViewModel("Flat", amplifier)
                {
                    // These match the first four input Flat bands; an output preset holds no fifth
                    // band.
                    EQ1 = new EQViewModel("Band1", FilterState.FilterOFF, 4, 50, 0, 1),
                    EQ2 = new EQViewModel("Band2", FilterState.FilterOFF, 4, 100, 0, 1),
                    EQ3 = new EQViewModel("Band3", FilterState.FilterOFF, 4, 500, 0, 1),
                    EQ4 = new EQViewModel("Band4", FilterState.FilterOFF, 4, 2000, 0, 1)
                }
            };
        }
    }
}
