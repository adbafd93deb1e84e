/*
 * Describes one amplifier as the UI sees it: model, version, name, index, selection and connection
 * flags, a progress value, name strings for In1, In2 and Out1 to Out4, and view models for each
 * input, the SysMatrix, each output and InPriority. Its byte-array methods move parameter data in
 * and out. AmplifierParamType names which block is meant, and each GetDataChanged overload also
 * receives the component that block concerns.
 */
using System;
using System.Windows;
using SollaRa.Audio.Components.ViewModels;

namespace SollaRa.Audio.Components
{
    public interface IAmplifier
    {
        #region Accessors

        double MaxOutVoltage { get; }
        double MaxOutPower { get; }

        ModelType Amp_Model { get; }
        Int32 Amp_Version { get; set; }
        String Amp_Name { get; set; }

        Int32 Index { get; set; }
        Boolean IsSelected { get; set; }
        Boolean IsCanConnect { get; set; }
        Boolean IsConnected { get; set; }
        Int32 ProgressValue { get; set; }

        String In1_Name { get; set; }
        String In2_Name { get; set; }
        String Out1_Name { get; set; }
        String Out2_Name { get; set; }
        String Out3_Name { get; set; }
        String Out4_Name { get; set; }

        InputChannelViewModel In1 { get; }
        InputChannelViewModel In2 { get; }
        Matrix_2x4ViewModel SysMatrix { get; }
        OutputChannelViewModel Out1 { get; }
        OutputChannelViewModel Out2 { get; }
        OutputChannelViewModel Out3 { get; }
        OutputChannelViewModel Out4 { get; }
        InputPriorityViewModel InPriority { get;}

        #endregion

        #region Events

        /// <summary>
        ///Occurs when the value of any property changes.
        /// </summary>
        event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> AmplifierChanged;
        /// <summary>
        /// Carries Boolean old and new values, in the same form as AmplifierChanged.
        /// </summary>
        event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> SelectionChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Takes no parameter type, unlike the GetDataChanged overloads.
        /// </summary>
        byte[] ScanDataChanged();
        byte[] GetDataChanged(AmplifierParamType type);
        byte[] GetDataChanged(AmplifierParamType type, IInputChannel channel);
        byte[] GetDataChanged(AmplifierParamType type, IMatrix_2x4 matrix);
        byte[] GetDataChanged(AmplifierParamType type, IOutputChannel channel);
        byte[] GetDataChanged(AmplifierParamType type, IInputPriority priority);
        /// <summary>
        /// Inbound counterpart of GetDataChanged: a block type and its raw bytes.
        /// </summary>
        void SetDataChanged(AmplifierParamType type, Byte[] data);

        #endregion
    }
}
