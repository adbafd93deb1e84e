/*
 * View model for one input channel with three preset slots (custom, file and current) plus a
 * preset library. It reports edits through events and property notification. SelectedPreset uses
 * the same numbering as InputChannel: 0 is custom, 1 is file, and 2 and up is the library entry at
 * that value minus 2. The full constructor puts the given preset into the slot that number picks.
 * It falls back to the custom slot when the library entry's name doesn't match.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SollaRa.Audio.Components.ViewModels
{
    public class InputChannelViewModel : Caliburn.Micro.PropertyChangedBase, IInputChannel
    {
        #region CONSTANTS

        private const double MAX_DELAY_MS = 10;
		private const double MIN_DELAY_MS = 0;
		private const double MAX_LIMITER_VPK = 35;
		private const double MIN_LIMITER_VPK = 0;

        #endregion

        #region FIELDS

        private bool m_isChanged;
		private int m_selectedPreset;
		private IInputPreset m_currentpreset;
		private IInputPreset m_filepreset;
		private IInputPreset m_custompreset;
		private List<IInputPreset> m_presetlib;
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Notification fires only on a real change, but ChannelChanged fires on every set with the
        /// old and new flag. Setting true twice gives (false, true) and then (true, true).
        /// </summary>
        public bool IsChanged
		{
			get { return m_isChanged; }
			set
			{
				bool oldValue = m_isChanged;

				if (m_isChanged != value)
				{
					m_isChanged = value;
					NotifyOfPropertyChange(() => IsChanged);
				}

				OnChannelChanged(oldValue, value);
			}
		}

		private string m_name = "IN";
		public string Name
		{
			get { return m_name; }
			set
			{
				m_name = value;
				NotifyOfPropertyChange(() => Name);
			}
		}

		public int SelectedPreset
		{
			get { return m_selectedPreset; }
			set
			{
				// SelectionChanged fires before the field is stored, so a handler reading
				// SelectedPreset still sees the old index. It fires even when the value is
				// unchanged.
				OnSeletionChanged(m_selectedPreset, value);
				m_selectedPreset = value;
				NotifyOfPropertyChange(() => SelectedPreset);
			}
		}

		public IInputPreset CurrentPreset
		{
			get { return m_currentpreset; }
			set
			{
				m_currentpreset = value;
                // CurrentPresetChanged is raised before the property notification. Its flags are
                // always (false, true) and it carries no preset; FilePreset below follows the same
                // order.
                OnCurrentPresetChanged();

                NotifyOfPropertyChange(() => CurrentPreset);
			}
		}

		public IInputPreset FilePreset
		{
			get { return m_filepreset; }
			set
			{
				m_filepreset = value;
                OnFilePresetChanged();

                NotifyOfPropertyChange(() => FilePreset);
			}
		}
		public IInputPreset CustomPreset
		{
			get { return m_custompreset; }
			set
			{
				m_custompreset = value;
				NotifyOfPropertyChange(() => CustomPreset);
			}
		}

		public IList<IInputPreset> PresetLib
		{
			get { return m_presetlib; }
			set
			{
				// The library is copied into a new list, so later changes to the caller's list
				// don't reach it; a null value throws.
				m_presetlib = new List<IInputPreset>(value);
				NotifyOfPropertyChange(() => PresetLib);
			}
		}

        #endregion

        #region EVENTS

        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> ChannelChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<int>> SelectionChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> FilePresetChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> CurrentPresetChanged;
        #endregion

        #region CONSTRUCTORS 

        /// <summary>
        /// Leaves the preset slots and the library null and the selection at 0, so PresetLib
        /// returns null until it is set.
        /// </summary>
        public InputChannelViewModel()
		{

		}

		public InputChannelViewModel(
			string name, 
			int selectedPreset,
			InputPresetViewModel preset,
			List<IInputPreset> presetLib)
		{
			m_name = name;
			m_selectedPreset = selectedPreset;
			m_filepreset = new InputPresetViewModel("File");
			m_custompreset = new InputPresetViewModel("Custom");
			// The library list is stored as passed, not copied the way the PresetLib setter copies
			// it, so the caller's later edits to it show here.
			m_presetlib = presetLib;

			// The given preset is always the current one, whatever slot it also fills. For
			// example, selectedPreset 1 makes it both the current and the file preset, while the
			// custom slot keeps the fresh preset named Custom.
			m_currentpreset = preset;

			if (selectedPreset == 0)
			{
				m_custompreset = preset;
			}
			else if (selectedPreset == 1)
			{
				m_filepreset = preset;
			}
			else
			{
				// For a selection of 2 and up, the preset goes into neither slot unless the check
				// fails. In that case it moves into the custom slot and the selection becomes 0.
				CheckPresetValidity(preset);
			}
		}

		#endregion

		#region EVENTS METHODS

		protected virtual void OnChannelChanged(bool oldValue, bool newValue)
		{
			ChannelChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
		}

		protected virtual void OnSeletionChanged(int oldValue, int newValue)
		{
			SelectionChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<int>(oldValue, newValue));
		}

        protected virtual void OnCurrentPresetChanged()
        {
            CurrentPresetChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(false, true));
        }

        protected virtual void OnFilePresetChanged()
        {
            FilePresetChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(false, true));
        }
        #endregion

        #region METHODS

        /// <summary>
        /// Falls back to the custom slot when the index is outside the library or the names differ;
        /// only Name is compared. Example: with three presets, selection 5 gives index 3, and
        /// selection -1 gives -3, which reset the selection to 0. The || short-circuit keeps the
        /// indexer from running outside the list.
        /// </summary>
        protected void CheckPresetValidity(IInputPreset preset)
		{
			if (m_selectedPreset - 2 < 0 || m_selectedPreset - 2 >= m_presetlib.Count || preset.Name != m_presetlib[m_selectedPreset - 2].Name)
			{
				// Fields are written directly, so this reset raises neither SelectionChanged nor
				// property notification.
				m_selectedPreset = 0;
				m_custompreset = preset;
			}
		}

		#endregion

	}
}
