/*
 * Declares one matrix cell with enable, selection and gain settings plus a byte form, and a 2x4
 * matrix holding a list of such cells.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SollaRa.Audio.Components {
    public interface IMatrix {
        bool IsChanged { get; set; }
        bool IsSelected { get; set; }
        bool IsEnable { get; set; }
        double Gain { get; set; }

        byte[] GetDataByte();
        void SetDataByte(byte[] data);

        event EventHandler<RoutedPropertyChangedEventArgs<bool>> SelectionChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<bool>> MatrixChanged;
    }

    public interface IMatrix_2x4 {
        bool IsChanged { get; set; }
        /// <summary>
        /// The list is settable, so the whole cell collection can be replaced at once.
        /// </summary>
        IList<IMatrix> MatrixChannel { get; set; }
    }
}
