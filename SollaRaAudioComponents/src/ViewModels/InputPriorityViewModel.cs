/*
 * View model for the input priority settings. It clamps numeric edits, raises a change event for
 * each field plus an overall one, and packs the settings into a ten-byte block and back. Every
 * setter for state, channel, trigger, overrun, release and gain follows the same order: return
 * when the value is unchanged, raise the field's event with the old and new values, store the
 * value, raise InputPriorityChanged, set IsChanged true, then notify. The constructors write
 * fields directly, so they neither clamp nor raise events. SetDataByte goes through the setters,
 * so decoded values are clamped and fire events just like edits.
 */
using System;
using System.Windows;

namespace SollaRa.Audio.Components.ViewModels
{
    public class InputPriorityViewModel : Caliburn.Micro.PropertyChangedBase, IInputPriority
    {
        #region CONSTANTS

        /// <summary>
        /// Allowed ranges, applied by the Check methods: trigger -40 to 6, overrun -60 to -6,
        /// release 0 to 10, gain 0 to 10.
        /// </summary>
        private const double MAX_TRIGGER = 6;
		private const double MIN_TRIGGER = -40;
		private const double MAX_OVERRUN = -6;
		private const double MIN_OVERRUN = -60;
		private const double MAX_RELEASE = 10;
		private const double MIN_RELEASE = 0;
		private const double MAX_GAIN = 10;
		private const double MIN_GAIN = 0;

        #endregion

        #region FIELDS

		private bool _isChanged;
		private PriorityState _state;
		private InputChannelType _inputChannel;
		private double _trigger;
		private double _overrun;
		private double _release;
		private double _gain;

		#endregion

		#region PROPERTIES

		public bool IsChanged
		{
			get { return _isChanged; }
			// Always notifies, even when the value is unchanged.
			set
			{
				_isChanged = value;
				NotifyOfPropertyChange(() => IsChanged);
			}
		}

		public PriorityState State
		{
			get { return _state; }
			set
			{
				if (_state == value)
					return;

				// The field event fires before the store, so its handlers still read the old State
				// from the sender.
				OnStateChanged(_state, value);
				_state = value;

				// The old value passed is the flag before this edit: the first edit reports
				// (false, true) and later ones report (true, true). Handlers of this event still
				// see the old IsChanged, because IsChanged is set on the next line.
				OnInputPriorityChanged(_isChanged, true);
				IsChanged = true;

				NotifyOfPropertyChange(() => State);
			}
		}

		public InputChannelType InputChannel
		{
			get { return _inputChannel; }
			set
			{
				if (_inputChannel == value)
					return;

				OnInputChannelChanged(_inputChannel, value);
				_inputChannel = value;

				OnInputPriorityChanged(_isChanged, true);
				IsChanged = true;

				NotifyOfPropertyChange(() => InputChannel);
			}
		}

		public double Trigger
		{
			get { return _trigger; }
			set
			{
				// Check validity, so a value clamped to the current one changes nothing
				CheckTriggerValidity(value, out value);
				// Example: with Trigger already at 6, setting 9 clamps to 6 and returns here with
				// no events.
				if (_trigger == value)
					return;
                OnTriggerChanged(_trigger, value);

                _trigger = value;
				OnInputPriorityChanged(_isChanged, true);
				IsChanged = true;

				NotifyOfPropertyChange(() => Trigger);
			}
		}

		public double Overrun
		{
			get { return _overrun; }
			set
			{
				// Check validity, so a value clamped to the current one changes nothing
				CheckOverrunValidity(value, out value);
				if (_overrun == value)
					return;
                OnOverrunChanged(_overrun, value);

                _overrun = value;
				OnInputPriorityChanged(_isChanged, true);
				IsChanged = true;

				NotifyOfPropertyChange(() => Overrun);
			}
		}

		public double Release
		{
			get { return _release; }
			set
			{
				// Check validity, so a value clamped to the current one changes nothing
				CheckReleaseValidity(value, out value);
				if (_release == value)
					return;
                OnReleaseChanged(_release, value);

                _release = value;
				OnInputPriorityChanged(_isChanged, true);
				IsChanged = true;

				NotifyOfPropertyChange(() => Release);
			}
		}

		public double Gain
		{
			get { return _gain; }
			set
			{
				// Check validity, so a value clamped to the current one changes nothing
				CheckGainValidity(value, out value);
				if (_gain == value)
					return;
                OnGainChanged(_gain, value);

                _gain = value;
				OnInputPriorityChanged(_isChanged, true);
				IsChanged = true;

				NotifyOfPropertyChange(() => Gain);
			}
		}

		#endregion

		#region EVENTS

		/// <summary>
		/// Raised after each accepted edit to any of the six fields, following that field's own
		/// event.
		/// </summary>
		public event EventHandler<RoutedPropertyChangedEventArgs<bool>> InputPriorityChanged;

		public event EventHandler<RoutedPropertyChangedEventArgs<PriorityState>> StateChanged;
		public event EventHandler<RoutedPropertyChangedEventArgs<InputChannelType>> InputChannelChanged;
		public event EventHandler<RoutedPropertyChangedEventArgs<double>> TriggerChanged;
		public event EventHandler<RoutedPropertyChangedEventArgs<double>> OverrunChanged;
		public event EventHandler<RoutedPropertyChangedEventArgs<double>> ReleaseChanged;
		public event EventHandler<RoutedPropertyChangedEventArgs<double>> GainChanged;

		#endregion

		#region CONSTRUCTORS

		public InputPriorityViewModel()
		{
			// Defaults are priority off, input IN1, trigger 0, overrun -6, release 3 and gain 0,
			// and IsChanged starts false.
			_state = PriorityState.PriorityOFF;
			_inputChannel = InputChannelType.IN1;
			_trigger = 0;
			_overrun = -6;
			_release = 3;
			_gain = 0;
		}

		/// <summary>
		/// Copies the values as stored, without clamping; a trigger of 20 stays 20 until the next
		/// set through Trigger.
		/// </summary>
		public InputPriorityViewModel(InputPriority inPriority)
		{
			_state = inPriority.State;
			_inputChannel = inPriority.InputChannel;
			_trigger = inPriority.Trigger;
			_overrun = inPriority.Overrun;
			_release = inPriority.Release;
			_gain = inPriority.Gain;
		}

		public InputPriorityViewModel(
			PriorityState state,
			InputChannelType channel,
			double trigger,
			double overrun,
			double release,
			double gain)
		{
			_state = state;
			_inputChannel = channel;
			_trigger = trigger;
			_overrun = overrun;
			_release = release;
			_gain = gain;
		}

		#endregion

		#region EVENT METHODS

		protected virtual void OnInputPriorityChanged(bool OldValue, bool NewValue)
		{
			InputPriorityChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(OldValue, NewValue));
		}

		protected virtual void OnInputChannelChanged(InputChannelType OldValue, InputChannelType NewValue)
		{
            InputChannelChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<InputChannelType>(OldValue, NewValue));
		}

		protected virtual void OnStateChanged(PriorityState OldValue, PriorityState NewValue)
		{
            StateChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<PriorityState>(OldValue, NewValue));
		}

		protected virtual void OnTriggerChanged(double OldValue, double NewValue)
		{
            TriggerChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
		}

		protected virtual void OnOverrunChanged(double OldValue, double NewValue)
		{
            OverrunChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
		}

		protected virtual void OnReleaseChanged(double OldValue, double NewValue)
		{
            ReleaseChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
		}

		protected virtual void OnGainChanged(double OldValue, double NewValue)
		{
            GainChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
		}

		#endregion

		#region Methods

		/// <summary>
		/// Packs ten bytes: state, channel, then trigger, overrun, release and gain as big-endian
		/// 16-bit values. Each of those four is rounded to one decimal and scaled, by 1000 for
		/// release and by 10 for the others, then cast to int. Example: release 3 becomes 3000,
		/// giving bytes 0x0B 0xB8. Overrun -6 becomes -60; shifting right keeps the sign, so the
		/// bytes are 0xFF 0xC4.
		/// </summary>
		public byte[] GetDataByte()
		{
			int trigger = (int)(Math.Round(Trigger, 1) * 10);
			int overrun = (int)(Math.Round(Overrun, 1) * 10);
			int release = (int)(Math.Round(Release, 1) * 1000);
			int gain = (int)(Math.Round(Gain, 1) * 10);

			return new byte[]
			{
				(byte)State,
				(byte)InputChannel,
				(byte)(trigger >> 8),
				(byte) (trigger & 0xFF),
				(byte) (overrun >> 8),
				(byte) (overrun & 0xFF),
				(byte) (release >> 8),
				(byte) (release & 0xFF),
				(byte) (gain >> 8),
				(byte) (gain & 0xFF),
			};
		}

		/// <summary>
		/// Reads the same ten-byte layout that GetDataByte writes. An array shorter than ten bytes
		/// throws IndexOutOfRangeException partway through, after the earlier fields have already
		/// been set.
		/// </summary>
		public void SetDataByte(byte[] data)
		{
			// State and channel are set first; the enum casts accept any byte, whether or not it
			// names a defined member.
			State = (PriorityState)data[0];
			InputChannel = (InputChannelType)data[1];
			// Each pair is joined high byte first and cast to short, so values above 0x7FFF turn
			// negative. For example, 0xFF 0xC4 gives -60, and dividing by 10 gives -6. The setters
			// then clamp the result and raise events only for values that differ.
			Trigger = (short)(((data[2]) << 8) | (data[3]))/10d;
			Overrun = (short)(((data[4]) << 8) | (data[5]))/10d;
			// Release is divided by 1000, matching its scale in GetDataByte: 0x0B 0xB8 gives 3000
			// and so 3.
			Release = (short)(((data[6]) << 8) | (data[7]))/1000d;
			Gain = (short)(((data[8]) << 8) | (data[9]))/10d;
		}

		#endregion

		#region Control Value

		/// <summary>
		/// Caps at the maximum first, then raises to the minimum, so 9 gives 6 and -50 gives -40.
		/// NaN fails both comparisons, comes out unchanged and is then stored by the setter.
		/// </summary>
		protected void CheckTriggerValidity(double trigger, out double triggerOut)
		{
			if (trigger > MAX_TRIGGER)
				trigger = MAX_TRIGGER;
			if (trigger < MIN_TRIGGER)
				trigger = MIN_TRIGGER;
			triggerOut = trigger;
		}

		/// <summary>
		/// The overrun range is entirely negative, so 0 gives -6 and -70 gives -60.
		/// </summary>
		protected void CheckOverrunValidity(double overrun, out double overrunOut)
		{
			if (overrun > MAX_OVERRUN)
				overrun = MAX_OVERRUN;
			if (overrun < MIN_OVERRUN)
				overrun = MIN_OVERRUN;
			overrunOut = overrun;
		}

		/// <summary>
		/// For release, 12 gives 10 and -1 gives 0.
		/// </summary>
		protected void CheckReleaseValidity(double release, out double releaseOut)
		{
			if (release > MAX_RELEASE)
				release = MAX_RELEASE;
			if (release < MIN_RELEASE)
				release = MIN_RELEASE;
			releaseOut = release;
		}

		/// <summary>
		/// For gain, 15 gives 10 and -2 gives 0.
		/// </summary>
		protected void CheckGainValidity(double gain, out double gainOut)
		{
			if (gain > MAX_GAIN)
				gain = MAX_GAIN;
			if (gain < MIN_GAIN)
				gain = MIN_GAIN;
			gainOut = gain;
		}

		#endregion
	}
}
