/*
 * View model holding a list of amplifiers and the one currently chosen, with property notification
 * for bindings. Setting CurrentAmplifier stores the value, notifies, then raises
 * CurrentAmplifierChanged, even when the same amplifier is set again. SourseChanged is raised only
 * through its protected method, with an old and a new flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;

namespace SollaRa.Audio.Components.ViewModels
{
    public class AmplifierViewModel : PropertyChangedBase, IAmplifiers
    {
        #region FIELDS

		private List<IAmplifier> m_amplifiers = new List<IAmplifier>();
        private IAmplifier	m_currentamplifier;
	    private object		m_add_amplifier;
	    private bool		m_remove_amplifier;

        #endregion

        #region PROPERTIES

		public IList<IAmplifier> Amplifiers
		{
			get { return m_amplifiers; }
			set
			{
				// deep copy
				m_amplifiers = new List<IAmplifier>(value);

				// notify
				NotifyOfPropertyChange(() => Amplifiers);
			}
		}

		public IAmplifier CurrentAmplifier
		{
			get { return m_currentamplifier; }
			set 
			{
				m_currentamplifier = value;
				NotifyOfPropertyChange(() => CurrentAmplifier);

				OnCurrentAmplifierChanged();
			}
		}

        #endregion

		#region EVENTS

        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> SourseChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> CurrentAmplifierChanged;

        protected virtual void OnAmplifierSourseChanged(bool oldValue, bool newValue)
		{
            SourseChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
		}
		protected virtual void OnCurrentAmplifierChanged()
        {
            // Both flags are always false, so the event carries no value; handlers get the new
            // amplifier from CurrentAmplifier on the sender.
            CurrentAmplifierChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool> (false, false));
            
        }
		#endregion
	}
}
