/*
 * Serializable snapshot of the input priority settings: state, input channel, trigger, overrun,
 * release and gain. The IInputPriority constructor copies each value from a live object, and the
 * six-argument constructor sets them directly. Neither one clamps or checks ranges, so values are
 * kept exactly as given.
 */
using System;

namespace SollaRa.Audio.Components
{
    [Serializable]
    public class InputPriority
	{
		#region PROPERTIES

		public PriorityState State { get; set; }
		public InputChannelType InputChannel { get; set; }
		public double Trigger { get; set; }
		public double Overrun { get; set; }
		public double Release { get; set; }
		public double Gain { get; set; }

		#endregion

		#region CONSTRUCTORS

		public InputPriority() { }

		public InputPriority(IInputPriority priority)
		{
			this.State = priority.State;
			this.InputChannel = priority.InputChannel;
			this.Trigger = priority.Trigger;
			this.Overrun = priority.Overrun;
			this.Release = priority.Release;
			this.Gain = priority.Gain;
		}

		public InputPriority(
			PriorityState state,
			InputChannelType channel,
			double trigger,
			double overrun,
			double release,
			double gain)
		{
			this.State = state;
			this.InputChannel = channel;
			this.Trigger = trigger;
			this.Overrun = overrun;
			this.Release = release;
			this.Gain = gain;
		}

		#endregion
	}
}
