/*
 * Represents one matrix entry as an enable flag and a gain, with gain limits fixed at -30 and 6
 * and exposed read-only. Changing IsEnable or Gain raises MatrixChanged and sets IsChanged;
 * changing IsSelected raises SelectionChanged. GetDataByte and SetDataByte convert the state to
 * and from three bytes: the enable flag, then the gain in tenths as a signed 16-bit big-endian
 * value.
 */
using System;
using System.Windows;
using Caliburn.Micro;

namespace SollaRa.Audio.Components.ViewModels
{
    public class MatrixViewModel : PropertyChangedBase,IMatrix
    {
        bool _isChanged;
        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                NotifyOfPropertyChange(() => IsChanged);
            }
        }
        bool m_isSelected;
        public bool IsSelected
        {
            get { return m_isSelected; }
            set { 
                // SelectionChanged is raised before the field changes, and it fires even when the
                // value is the same.
                OnSeletionChanged(m_isSelected, value);
                m_isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }
        bool m_IsEnable;
        public bool IsEnable
        {
            get { return m_IsEnable; }
            set {
                m_IsEnable = value;
                // The old value passed is the previous IsChanged, not the old enable state, and
                // MatrixChanged fires on every assignment, including an equal value.
                OnMatrixChanged(_isChanged, true);
                IsChanged = true;
                NotifyOfPropertyChange(() => IsEnable);
            }
        }
        double m_Gain;
        public double Gain
        {
            get { return m_Gain; }
            set
            {
                // Gain is stored as given; GainMin and GainMax are not applied here.
                m_Gain = value;
                OnMatrixChanged(_isChanged, true);
                IsChanged = true;
                NotifyOfPropertyChange(() => Gain);
            }
        }
        double MAX_GAIN = 6;
        double MIN_GAIN = -30;

        double m_GainMax;
        public double GainMax
        {
           
            get { return m_GainMax; }


        }
        double m_GainMin;
        public double GainMin 
        { 
            get { return m_GainMin; }
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> MatrixChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> SelectionChanged;

        /// <summary>
        /// Fields are set directly, so construction raises no events and IsChanged starts false;
        /// the second constructor behaves the same way.
        /// </summary>
        public MatrixViewModel()
        {
            m_isSelected = false;
            m_IsEnable = true;
            m_Gain = 0;
            m_GainMax = MAX_GAIN;
            m_GainMin = MIN_GAIN;
        }
        public MatrixViewModel(double Value,bool enable)
        {
            m_isSelected = false;
            m_IsEnable = enable;
            m_Gain = Value;
            m_GainMax = MAX_GAIN;
            m_GainMin = MIN_GAIN;
        }

        protected virtual void OnSeletionChanged(bool oldValue, bool newValue)
        {
            EventHandler<RoutedPropertyChangedEventArgs<bool>> handler = this.SelectionChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
            }

        }
        protected virtual void OnMatrixChanged(bool OldValue, bool NewValue)
        {
            EventHandler<RoutedPropertyChangedEventArgs<bool>> handler = this.MatrixChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<bool>(OldValue, NewValue));
            }

        }


        public byte[] GetDataByte()
        {
            // Example: gain -30 becomes -300, whose two's-complement low 16 bits give 0xFE, 0xD4;
            // gain 6 gives 0x00, 0x3C.
            int value = (int)(Math.Round(Gain, 1) * 10);
            byte enableData = 0; 
            if (IsEnable)
            {
                enableData = 1; 
            }
            byte valueH = (byte)((value & 0xFF00) >> 8); 
            byte valueL = (byte)(value & 0xFF);
            return new byte[] { enableData, valueH, valueL };
        }

        public void SetDataByte(byte[] data)
        {
            bool tempEnable = false; 
            // Only a byte of exactly 1 enables; any other value disables.
            if (data[0]==1)
            {
                tempEnable = true; 
            }
            // The Int16 cast restores the sign, so 0xFE, 0xD4 reads back as -300, which gives gain
            // -30.0.
            Int16 tempGain = (Int16)((data[1] << 8) | data[2]);
            // Enable is applied before gain, and each setter raises MatrixChanged, so one call
            // produces two events.
            IsEnable = tempEnable;
            Gain = tempGain / 10.0;
        }
    }
}
