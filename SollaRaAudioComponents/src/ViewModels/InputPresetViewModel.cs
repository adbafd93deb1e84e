/*
 * View model for a five-band input preset, each band an IEQ, with property notification on every
 * setter. The parameterless constructor and the name constructor build the same five default bands
 * and differ only in the name. The InputPreset constructor wraps each stored EQ in a new
 * EQViewModel. Clone produces a separate preset by cloning every band.
 */
using System;
using System.Windows;
using Caliburn.Micro;

namespace SollaRa.Audio.Components.ViewModels
{
    public class InputPresetViewModel : PropertyChangedBase, IInputPreset
    {
        #region FIELDS

        private bool m_isChanged;
		private string m_name;
		private IEQ m_eq1;
		private IEQ m_eq2;
		private IEQ m_eq3;
		private IEQ m_eq4;
		private IEQ m_eq5;

        #endregion

        #region PROPERTIES

        public bool IsChanged
		{
			get { return m_isChanged; }
			set
			{
				// Notification fires only when the flag actually changes, and no event is raised.
				if (m_isChanged != value)
				{
					m_isChanged = value;
					NotifyOfPropertyChange(() => IsChanged);
				}
			}
		}

		public string Name
		{
			get { return m_name; }
			set
			{
				m_name = value;
				NotifyOfPropertyChange(() => Name);
			}
		}

		public IEQ EQ1
		{
			get { return m_eq1; }
			set
			{
				m_eq1 = value;
				NotifyOfPropertyChange(() => EQ1);
			}
		}

		public IEQ EQ2
		{
			get { return m_eq2; }
			set
			{
				m_eq2 = value;
				NotifyOfPropertyChange(() => EQ2);
			}
		}

		public IEQ EQ3
		{
			get { return m_eq3; }
			set
			{
				m_eq3 = value;
				NotifyOfPropertyChange(() => EQ3);
			}
		}

		public IEQ EQ4
		{
			get { return m_eq4; }
			set
			{
				m_eq4 = value;
				NotifyOfPropertyChange(() => EQ4);
			}
		}

		public IEQ EQ5
		{
			get { return m_eq5; }
			set
			{
				m_eq5 = value;
				NotifyOfPropertyChange(() => EQ5);
			}
		}

		#endregion

		#region CONSTRUCTORS 

		public InputPresetViewModel()
		{
			Name = "Default";

			// All five default bands are FilterON and share the values 4, 0 and 1. Band1 to Band5
			// differ only in 50, 100, 500, 2000 and 5000.
			EQ1 = new EQViewModel("Band1", FilterState.FilterON, 4, 50, 0, 1);
			EQ2 = new EQViewModel("Band2", FilterState.FilterON, 4, 100, 0, 1);
			EQ3 = new EQViewModel("Band3", FilterState.FilterON, 4, 500, 0, 1);
			EQ4 = new EQViewModel("Band4", FilterState.FilterON, 4, 2000, 0, 1);
			EQ5 = new EQViewModel("Band5", FilterState.FilterON, 4, 5000, 0, 1);
		}


		public InputPresetViewModel(string name)
		{
			Name = name;

			EQ1 = new EQViewModel("Band1", FilterState.FilterON, 4, 50, 0, 1);
			EQ2 = new EQViewModel("Band2", FilterState.FilterON, 4, 100, 0, 1);
			EQ3 = new EQViewModel("Band3", FilterState.FilterON, 4, 500, 0, 1);
			EQ4 = new EQViewModel("Band4", FilterState.FilterON, 4, 2000, 0, 1);
			EQ5 = new EQViewModel("Band5", FilterState.FilterON, 4, 5000, 0, 1);
		}

		public InputPresetViewModel(InputPreset preset)
		{
			Name = preset.Name;

			EQ1 = new EQViewModel(preset.EQ1);
			EQ2 = new EQViewModel(preset.EQ2);
			EQ3 = new EQViewModel(preset.EQ3);
			EQ4 = new EQViewModel(preset.EQ4);
			EQ5 = new EQViewModel(preset.EQ5);
		}

		#endregion

		#region EVENTS

        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> InputPresetChanged;

        protected virtual void OnInputPresetChanged()
		{
            // Both flags are always true; the event signals a preset change without carrying any
            // value.
            InputPresetChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(true, true));
		}

		#endregion

		public IInputPreset Clone()
		{
			// The default constructor first builds five default bands, and the clones below
			// replace all of them. IsChanged is not copied, so the clone starts with it false.
			InputPresetViewModel model = new InputPresetViewModel();
			model.Name = Name;

			// Each cast needs the band's Clone to return an EQViewModel; any other type throws
			// InvalidCastException.
			model.EQ1 = (EQViewModel)EQ1.Clone();
			model.EQ2 = (EQViewModel)EQ2.Clone();
			model.EQ3 = (EQViewModel)EQ3.Clone();
			model.EQ4 = (EQViewModel)EQ4.Clone();
			model.EQ5 = (EQViewModel)EQ5.Clone();

			return model;
		}
	}
}
