/*
 * Declares amplifier models and two amplifier views. One exposes only the model type. The other
 * gives name, version, index, selection, channel names, and view models for two inputs and four
 * outputs.
 */
using SollaRa.Audio.Components.ViewModels;

namespace SollaRa.Audio.Components {
    /// <summary>
    /// None is 0 and the rest follow in order, so TA302D is 1 and CA4_800D is 7.
    /// </summary>
    public enum ModelType { None= 0, TA302D, TA604D, TA302DT, TA604DT, CA4_600D, TA804D, CA4_800D }

    public interface ITA {
        ModelType Amp_Model { get; set; }
    }

    public interface ITA604D {
        /// <summary>
        /// Here the model is a read-only string, unlike the ModelType in ITA.
        /// </summary>
        string Amp_Model { get; }
        double Amp_Version { get; set; }
        string Amp_Name { get; set; }

        int Index { get; set; }
        bool IsSelected { get; set; }
        string In1_Name { get; set; }
        string In2_Name { get; set; }
        string Out1_Name { get; set; }
        string Out2_Name { get; set; }
        string Out3_Name { get; set; }
        string Out4_Name { get; set; }

        InputChannelViewModel In1 { get; }
        InputChannelViewModel In2 { get; }
        OutputChannelViewModel Out1 { get; }
        OutputChannelViewModel Out2 { get; }
        OutputChannelViewModel Out3 { get; }
        OutputChannelViewModel Out4 { get; }
    }
}
