/*
 * Describes an input channel holding current, file and custom presets plus a preset library chosen
 * by SelectedPreset, and an input preset made of five equalizer bands.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SollaRa.Audio.Components {
    public interface IInputChannel {
        bool IsChanged { get; set; }
        IInputPreset CurrentPreset { get; set; }
        IInputPreset FilePreset { get; set; }
        IInputPreset CustomPreset { get; set; }
        IList<IInputPreset> PresetLib { get; set; }
        int SelectedPreset { get; set; }
        string Name { get; set; }
    }

    public interface IInputPreset {
        bool IsChanged { get; set; }
        string Name { get; set; }
        IEQ EQ1 { get; set; }
        IEQ EQ2 { get; set; }
        IEQ EQ3 { get; set; }
        IEQ EQ4 { get; set; }
        IEQ EQ5 { get; set; }
        /// <summary>
        /// Returns IInputPreset, so the copy needs no cast, unlike IEQ.Clone.
        /// </summary>
        IInputPreset Clone();

        event EventHandler<RoutedPropertyChangedEventArgs<bool>> InputPresetChanged;
    }
}
