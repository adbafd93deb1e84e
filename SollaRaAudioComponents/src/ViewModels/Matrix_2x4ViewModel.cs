/*
 * Relays change state from a list of matrix cells up to listeners of this object. Each cell in the
 * list gets a MatrixChanged subscription, either in the list constructor or in the MatrixChannel
 * setter. A cell event then flows through Cell_MatrixChanged into IsChanged, which raises this
 * object's own MatrixChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;

namespace SollaRa.Audio.Components.ViewModels
{
    /// <summary>
    /// Holds the matrix cells and listens to them: a cell's MatrixChanged sets IsChanged.
    /// </summary>
    public class Matrix_2x4ViewModel : PropertyChangedBase,IMatrix_2x4
    {
        IList<IMatrix> m_Matrix;
        bool m_isChanged;
        public IList<IMatrix> MatrixChannel
        {
            get { return m_Matrix; }
            set { 
                // The setter copies the list; the constructor keeps the caller's list.
                m_Matrix = new List<IMatrix>(value);
                ListenToCells();
                NotifyOfPropertyChange(() => MatrixChannel);
            }
        }

        public bool IsChanged
        {
            get { return m_isChanged; }
            set
            {
                bool oldvalue = m_isChanged;
                if (m_isChanged != value)
                {
                    m_isChanged = value;
                    NotifyOfPropertyChange(() => IsChanged);
                }
                // MatrixChanged is raised on every set, even when the value is unchanged.
                OnMatrixChanged(oldvalue, value);

            }
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> MatrixChanged;
        /// <summary>
        /// Leaves m_Matrix null, so MatrixChannel reads null until it is assigned.
        /// </summary>
        public Matrix_2x4ViewModel() { }
        public Matrix_2x4ViewModel(List<IMatrix> matrix)
        {
            m_Matrix = matrix;
            ListenToCells();
        }

        private void ListenToCells()
        {
            foreach (IMatrix cell in m_Matrix)
            {
                // A cell listed twice is subscribed twice and runs the handler twice per event.
                cell.MatrixChanged += Cell_MatrixChanged;
            }
        }

        private void Cell_MatrixChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            // Copies the cell's NewValue instead of forcing true, so a cell reporting false clears
            // IsChanged.
            IsChanged = e.NewValue;
        }

        protected virtual void OnMatrixChanged(bool oldValue, bool newValue)
        {
            EventHandler<RoutedPropertyChangedEventArgs<bool>> handler = this.MatrixChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
            }

        }
    }
}
